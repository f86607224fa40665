/*
 * Shows the current user's purchase deals, newest first, as a stack of swipeable buttons, and
 * rebuilds that stack whenever the list is reloaded. The constructor loads _dealList, then F5
 * clears the panel on the UI thread and adds one button per deal, animating them in only on the
 * first load. A completed swipe action on a button, or a Summary page opened by clicking one that
 * reports IsDone, calls Fetch and then F5(false). Both paths refresh the shared _dealList before
 * redrawing. A QR scan popup opens a Summary for the scanned deal, and another handler opens a
 * Source page to start a new deal.
 */
using System;
using System.Linq;
using System.ComponentModel;
using System.Threading.Tasks;
using System.Collections.Generic;
using Autofac;

using Acr.UserDialogs;

using Rg.Plugins.Popup.Extensions;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using SyneRex.CoreShared.DependencyInjection;
using SyneRex.CoreShared.Logger;
using SyneRex.CoreShared.Common.Enum;

using Melreza.Core.Views.Control;
using Melreza.Core.Models.Deal;
using Melreza.Core.BU.Interface;
using Melreza.Core.Service.Interface;

namespace Melreza.Core.Views.Pages.Deal.Purchase
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Start : ContentPage
    {
        // Manager
        private IDealManager _dealManager;
        // Object
        private List<DealEntity> _dealList;

        public bool CanF5 { get; set; }

        private QrLecteur _reader;

        public Start()
        {
            InitializeComponent();
            MessageNoMovement.Text = Localisation.AppResources.LabelAlertNoMovement;

            // Manager
            _dealManager = AppContainer.Container.Resolve<IDealManager>();

            // Data
            _dealList = new List<DealEntity>();
            // Blocking on .Result makes the constructor wait for the manager before the first
            // draw. Sorting by CreationDate descending puts the newest deal at the top.
            _dealList = Task.Run(() => _dealManager.GetAllPurchaseForMe()).Result.OrderByDescending(mv => mv.CreationDate).ToList();

            // Refresh Stack Panel step by step
            CanF5 = true;
            // F5 is not awaited, so construction finishes while buttons are still being added and
            // animated.
            Task.Run(() => F5(true));
        }

        protected override void OnAppearing()
        {
            // Each time the page appears, the purchase badge counter is reset.
            AppContainer.Container.Resolve<IBadgerService>().Reset(Enumerator.IconBadgeIndex.Purchase);
            base.OnAppearing();
        }

        private async Task Fetch()
        {
            _dealList = (await _dealManager.GetAllPurchaseForMe()).OrderByDescending(mv => mv.CreationDate).ToList();
        }
        
        internal void StartRefreshing()
        {
            // Only the badge reset in OnAppearing runs here; _dealList is not reloaded.
            OnAppearing();
        }

        private async Task F5(bool firstTime)
        {
            // Init last loading
            Device.BeginInvokeOnMainThread(() =>
            {
                // An empty list collapses MainRow to zero height and gives VoidRow all the space,
                // so only the no-movement message shows; otherwise the rows swap.
                if (!_dealList.Any())
                {
                    StackMessageNoMovement.IsVisible = true;
                    MainRow.Height = 0;
                    VoidRow.Height = new GridLength(1, GridUnitType.Star);
                }
                else
                {
                    StackMessageNoMovement.IsVisible = false;
                    MainRow.Height = new GridLength(1, GridUnitType.Star);
                    VoidRow.Height = 0;
                }

                // Clear all views
                foreach (var item in MainStackPanel.Children.Where(i => i is SwipableButtonDeal).ToList()) 
                {
                    (item as SwipableButtonDeal).IsVisible = false;
                }
                // Clearing the panel first means a redraw after Fetch replaces the old buttons
                // instead of appending duplicates.
                MainStackPanel.Children.Clear();
            });
            
            foreach (var dealEntity in _dealList)
            {
                var button = new SwipableButtonDeal(dealEntity);
                // PropertyChanged fires for any property change, so ActionFromSwipeHasBeenTaken
                // filters on ActionHasBeenTaken.
                button.PropertyChanged += ActionFromSwipeHasBeenTaken;
                button.Clicked += Button_Clicked;

                // Children.Add must run on the UI thread, so it is posted after the clearing block
                // queued above.
                Device.BeginInvokeOnMainThread(() =>
                {
                    if (firstTime)
                        button.Scale = 0.1;

                    MainStackPanel.Children.Add(button);
                });

                if (firstTime) // Animation
                {
                    // On the first load each button jumps off-screen to the left in 1 ms at scale
                    // 0.1. It then slides back over 750 ms while growing to full size over 1000
                    // ms. That second animation is not awaited, so the next button starts while
                    // this one is still moving.
                    await Task.WhenAll(button.TranslateTo(-App.ScreenWidth, 0, 1));
                    Task.WhenAll(button.TranslateTo(0, 0, length: 750, easing: Easing.CubicInOut),
                                    button.ScaleTo(1, 1000));
                }
            }
        }

        private async void ActionFromSwipeHasBeenTaken(object sender, PropertyChangedEventArgs e)
        {
            try
            {
                SwipableButtonDeal ownerButton = (SwipableButtonDeal)sender;

                if (ownerButton.ActionHasBeenTaken)
                {
                    // Unsubscribing before the reload stops later property changes on the same
                    // button from triggering another Fetch and redraw.
                    ownerButton.PropertyChanged -= ActionFromSwipeHasBeenTaken;
                    await Fetch();
                    await F5(false);
                }
            }
            catch (Exception ex)
            {
                await AppContainer.Container.Resolve<IAppCenterEventHandlerService>().PostExceptionAsync(ex);
            }
        }

        private async void Button_Clicked(object sender, EventArgs e)
        {
            // The clicked button's ObjectId is matched against the current _dealList. Passing
            // false here differs from the QR path, which passes true.
            var movement = new Summary(_dealList.Find(mov => mov.Id == ((SwipableButtonDeal)sender).ObjectId), false, Enumerator.DealType.Purchase);
            movement.PropertyChanged += Summary_PropertyChanged;
            await Navigation.PushAsync(movement);
        }

        private async void Summary_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            try
            {
                Summary mov = (Summary)sender;
                if (mov.IsDone)
                {
                    mov.PropertyChanged -= Summary_PropertyChanged;
                    await Fetch();
                    await F5(false);
                }
            }
            catch (Exception)
            {

            }
        }

        private void StartNewDeal_Clicked(object sender, EventArgs e)
        {
            Navigation.PushAsync(new Source(null), true);
        }


        private void ScanQr_Clicked(object sender, EventArgs e)
        {
            _reader = new QrLecteur(false);
            _reader.WhenHasScanTransport += QrReader_WhenHasScanTransport;

            // _reader is kept in a field so the scan handler can unsubscribe from that same
            // instance.
            Navigation.PushPopupAsync(_reader);
        }

        private void QrReader_WhenHasScanTransport(object sender, EventArgs e)
        {
            try
            {
                _reader.WhenHasScanTransport -= QrReader_WhenHasScanTransport;
                // The scanned deal arrives as the event sender. If the cast or the navigation
                // throws, the error is logged and an invalid QR code alert is shown.
                DealEntity dealEntity = (DealEntity)sender;
                
                Navigation.PushAsync(new Summary(dealEntity, true, Enumerator.DealType.Purchase), true);
            }
            catch (Exception ex)
            {
                AppContainer.Container.Resolve<IAppCenterEventHandlerService>().PostExceptionAsync(ex);
                UserDialogs.Instance.AlertAsync(Localisation.AppResources.AlertInvalidQrCode, null, Localisation.AppResources.BoutonOk);
            }
        }
    }
}

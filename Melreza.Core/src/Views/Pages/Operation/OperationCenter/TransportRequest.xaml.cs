/*
 * Shows up to 30 archived transport request deals, newest first by When, as swipeable buttons
 * stacked in MainStackPanel. Initialize loads the list under a loading indicator and draws it.
 * Tapping a button opens a Summary page. Closing that page, or finishing a swipe action, fetches
 * the list again and redraws it. Fetch and F5 share _notificationList, so each refresh awaits
 * Fetch before F5 reads it.
 */
using Acr.UserDialogs;
using SyneRex.CoreShared.DependencyInjection;
using SyneRex.CoreShared.Logger;
using Autofac;
using Melreza.Core.BU.Interface;
using Melreza.Core.Localisation;
using Melreza.Core.Models.Deal;
using Melreza.Core.Views.Control;
using Melreza.Core.Views.Pages.TransportRequest;
using System;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Melreza.Core.Views.Pages.Operation.OperationCenter
{
    [XamlCompilation(XamlCompilationOptions.Compile)]


    public partial class TransportRequest : ContentView
    {
        /// <summary>
        /// Resolved from the Autofac container in the constructor and used by both loading paths.
        /// </summary>
        private IDealManager _dealManager;
        public bool CanF5 { get; }

        public TransportRequest()
        {
            InitializeComponent();
            _dealManager = AppContainer.Container.Resolve<IDealManager>();

            // Starts empty, so F5 finds no null list if it runs before any fetch.
            _notificationList = new System.Collections.Generic.List<DealEntity>();
            CanF5 = true;
        }

        private System.Collections.Generic.List<DealEntity> _notificationList;


        internal async Task Initialize()
        {
            UserDialogs.Instance.ShowLoading(AppResources.AlertPleaseWait, MaskType.None);
            try
            {
            System.Collections.Generic.List<DealEntity> notificationList;

            notificationList = await _dealManager.GetAllTransportRequestArchived();

            // Keeps only the 30 most recent by When; for example, 45 archived deals leave the
            // newest 30.
            _notificationList = notificationList.OrderByDescending(mv => mv.When).Take(30).ToList();


            await F5(false);
            }
            finally
            {
                UserDialogs.Instance.HideLoading();
            }
        }


        private async Task Fetch()
        {
            System.Collections.Generic.List<DealEntity> l;

            l = await _dealManager.GetAllTransportRequestArchived();

            // Same ordering and cap as Initialize, but with no loading indicator, because it runs
            // behind the already shown view.
            _notificationList = l.OrderByDescending(mv => mv.When).Take(30).ToList();

        }

        private async Task F5(bool firstTime)
        {
            // Queued on the main thread before any button is added below, so the clear runs ahead
            // of the additions.
            Device.BeginInvokeOnMainThread(() =>
            {
                StackMessageNoMovement.IsVisible = !_notificationList.Any();
                foreach (var item in MainStackPanel.Children.Where(i => i is SwipableButtonDeal).ToList())
                    (item as SwipableButtonDeal).IsVisible = false;

                MainStackPanel.Children.Clear();
            });


            foreach (var c in _notificationList)
            {
                var button = new SwipableButtonDeal(c);
                button.Clicked += Button_Clicked;
                button.WhenActionHasBeenTaken += ActionFromSwipeHasBeenTaken;
                Device.BeginInvokeOnMainThread(() =>
                {
                    // On a first draw each button starts at scale 0.1, jumps off the left edge in
                    // 1 ms, then slides back over 750 ms while growing over 1000 ms.
                    if (firstTime)
                        button.Scale = 0.1;

                    MainStackPanel.Children.Add(button);
                });
                if (firstTime)
                {
                    await Task.WhenAll(new[] { button.TranslateTo(-App.ScreenWidth, 0, 1) });

                    // This pair is not awaited, so buttons animate in overlapping one another.
                    Task.WhenAll(new[] { button.TranslateTo(0, 0, 750, Easing.CubicInOut), button.ScaleTo(1, 1000) });
                }

            }

            // Reaching the 30-item cap adds a bottom label after the buttons.
            if (_notificationList.Count >= 30)
                Device.BeginInvokeOnMainThread(() => { MainStackPanel.Children.Add(new Control.BottomLabel()); });
        }

        private async void Button_Clicked(object sender, EventArgs e)
        {
            // Matches the tapped button to its deal by ObjectId.
            var dealDetail = new Summary(_notificationList.Find(mov => mov.Id == (sender as SwipableButtonDeal).ObjectId));
            dealDetail.WhenIsDone += Summary_WhenIsDone;
            await Navigation.PushAsync(dealDetail);
        }


        private async void ActionFromSwipeHasBeenTaken(object sender, EventArgs e)
        {
            // Exceptions are posted to the app-center service, so none escapes this async void
            // handler.
            try
            {
                (sender as SwipableButtonDeal).PropertyChanged -= ActionFromSwipeHasBeenTaken;
                await Fetch();
                await F5(false);
            }
            catch (Exception ex)
            {
                await AppContainer.Container.Resolve<IAppCenterEventHandlerService>().PostExceptionAsync(ex);
            }
        }

        private async void Summary_WhenIsDone(object sender, EventArgs e)
        {
            // Detaches first so one Summary page triggers one refresh; any failure is ignored
            // here.
            try
            {
                (sender as Summary).WhenIsDone -= Summary_WhenIsDone;
                await Fetch();
                await F5(false);
            }
            catch (Exception)
            {
            }
        }
    }
}

/*
 * Shows the 30 newest food-chain notifications as a stack of tappable buttons. Initialize loads
 * the notifications, starts a background status download for them, then calls F5 to rebuild the
 * panel. Tapping a button opens its Summary page. Fetch and F5 share _notificationList: Fetch
 * replaces it and F5 renders it, so a refresh calls Fetch before F5, as both event handlers do. UI
 * changes are queued on the main thread.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Autofac;
using Acr.UserDialogs;
using SyneRex.CoreShared.DependencyInjection;
using SyneRex.CoreShared.Logger;
using Melreza.Core.BU.Interface;
using Melreza.Core.Localisation;
using Melreza.Core.Models.Notification;
using Melreza.Core.Views.Control;
using Melreza.Core.Views.CustomControls;
using Melreza.Core.Views.Pages.Operation.OperationCenter.Control;
using Melreza.Core.Views.Pages.Sortie;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Melreza.Core.Views.Pages.Operation.OperationCenter
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SortieAbattoir
    {
        /// <summary>
        /// Holds at most 30 notifications, newest first. Initialize and Fetch replace it whole; F5
        /// renders it, and Button_Clicked uses it to map a button's ObjectId back to its
        /// notification.
        /// </summary>
        List<FoodChainNotification> _notificationList;
        IFoodChainNotificationManager _manager;
        public bool CanF5 { get; }

        public SortieAbattoir()
        {
            // Resolved once here, and every load on this page goes through this instance.
            _manager = AppContainer.Container.Resolve<IFoodChainNotificationManager>();
            _notificationList = new List<FoodChainNotification>();

            InitializeComponent();
            CanF5 = true;
        }

        //INIT
        internal async Task Initialize()
        {
            // Every path through this method must reach HideLoading, so the body runs inside a
            // try/finally.
            UserDialogs.Instance.ShowLoading(AppResources.AlertPleaseWait);
            try
            {

            var temp = await _manager.GetAll(false);

            // Sorting by When descending before Take(30) keeps the newest 30. For example, 45
            // fetched notifications leave 30, and the oldest 15 are dropped.
            _notificationList = temp.OrderByDescending(mv => mv.When).Take(30).ToList();

            // Not awaited, so the list renders without waiting for the download to finish.
            Task.Run(() => AppContainer.Container.Resolve<ICeriseXmlStatusManager>().Download(_notificationList));

            // Passing false skips the slide-in animation.
            await F5(false);

            }
            finally
            {
                UserDialogs.Instance.HideLoading();
            }
        }

        //FETCH
        async Task Fetch()
        {
            var mouvements = await _manager.GetAll(false);

            _notificationList = mouvements.OrderByDescending(mv => mv.When).Take(30).ToList();
        }

        //F5
        async Task F5(bool firstTime)
        {

            Device.BeginInvokeOnMainThread(() =>
            {
                // The empty-list message reflects the list as it stands when this queued action
                // runs.
                StackMessageNoMovement.IsVisible = !_notificationList.Any();

                foreach (var item in MainStackPanel.Children.Where(i => i is ContentButtonPage).ToList())
                {
                    ((ContentButtonPage)item).IsVisible = false;
                }
                // The clear runs in the same queued action, ahead of the add actions queued below,
                // so the new buttons go into an emptied panel.
                MainStackPanel.Children.Clear();
            });

            foreach (var movement in _notificationList)
            {
                ContentButtonPage button;
                TapGestureRecognizer dbTapGesture;
                {

                    //GENERATION DU BOUTON
                    button = new ContentButtonPage(movement.GenrateFirstLineString(), movement.GenerateSecondLineString(), movement.Id, null, movement.NOTP_CDE, movement.NotificationStatus, null, movement.CeriseXmlStatus);

                    button.Clicked += Button_Clicked;
                    dbTapGesture = new TapGestureRecognizer
                    {
                        NumberOfTapsRequired = 2
                    };
                    // The lambda captures this iteration's movement, so each button passes its own
                    // notification Id.
                    dbTapGesture.Tapped += (sender, e) =>
                    {
                        DeleteThisOne(movement.Id);
                    };
                    button.GestureRecognizers.Add(dbTapGesture);

                    Device.BeginInvokeOnMainThread(() =>
                    {
                        // Shrinking the button before adding it lets the ScaleTo below grow it
                        // from 0.1 to full size.
                        if (firstTime)
                            button.Scale = 0.1;

                        //ON L'AJOUTE AU PARENT
                        MainStackPanel.Children.Add(button);
                    });

                    //BUTTON ADDED
                    if (firstTime)
                    {
                        // A 1 ms move places the button one screen width to the left. The next
                        // step slides it back to 0 over 750 ms while scaling it up over 1000 ms.
                        // Each animation is awaited before the next button is built, so the
                        // buttons appear one after another.
                        await Task.WhenAll(
                        button.TranslateTo(-App.ScreenWidth, 0, 1)
                    );
                        await Task.WhenAll(
                        button.TranslateTo(0, 0, 750, Easing.CubicInOut),
                        button.ScaleTo(1, 1000));
                    }

                }
            }

            // A count of 30 means the Take(30) cap was reached and older notifications may have
            // been cut, so a footer label is appended after the buttons.
            if (_notificationList.Count >= 30)
            {
                Device.BeginInvokeOnMainThread(() =>
                {
                    MainStackPanel.Children.Add(new BottomLabel());
                });
            }
        }

        private void DeleteThisOne(Guid id)
        {
        }

        //ON LANCE LES MESSAGES
        private async void Button_Clicked(object sender, EventArgs e)
        {
            // Matches on the Id given to the button's constructor. Find returns null when no
            // notification has that Id.
            var mouvement = _notificationList.Find(mov => mov.Id == ((ContentButtonPage)sender).ObjectId);

            await Navigation.PushAsync(new Summary(mouvement, false));
        }

        #region Event

        private async void ActionFromSwipeHasBeenTaken(object sender, EventArgs e)
        {
            try
            {
                var summary = (SwipableButtonDeal)sender;
                if (summary.ActionHasBeenTaken)
                {
                    // Unsubscribing before refreshing means later property changes from the same
                    // control trigger no further reloads.
                    summary.PropertyChanged -= ActionFromSwipeHasBeenTaken;
                    await Fetch();
                    await F5(false);
                }

            }
            catch (Exception error)
            {
                await AppContainer.Container.Resolve<IAppCenterEventHandlerService>().PostExceptionAsync(error);
            }


        }
        private async void Summary_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            try
            {
                // Uses the same refresh pattern once the deal summary reports IsDone.
                var summary = (global::Melreza.Core.Views.Pages.Deal.Summary)sender;
                if (summary.IsDone)
                {
                    summary.PropertyChanged -= Summary_PropertyChanged;
                    await Fetch();
                    await F5(false);
                }

            }
            catch (Exception)
            {
            }


        }
        #endregion


    }
}

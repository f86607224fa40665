/*
 * Shows up to the 30 most recent outgoing-movement notifications as tappable buttons and opens a
 * summary page when one is tapped. Initialize shows a loading dialog, loads and sorts the
 * notifications, starts a background status download, then builds the list through F5. F5 clears
 * the panel and adds one button per notification, with every visual change posted to the main
 * thread. _notificationList is the shared state: Initialize and Fetch replace it, and F5 and
 * Button_Clicked read it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Acr.UserDialogs;
using SyneRex.CoreShared.DependencyInjection;
using Autofac;
using Melreza.Core.BU.Interface;
using Melreza.Core.Localisation;
using Melreza.Core.Models.Notification;
using Melreza.Core.Views.CustomControls;
using Melreza.Core.Views.Pages.Operation.OperationCenter.Control;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using DealSummary = Melreza.Core.Views.Pages.Deal.Summary;
using SortieSummary = Melreza.Core.Views.Pages.Sortie.Summary;

namespace Melreza.Core.Views.Pages.Operation.OperationCenter
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Sortie : ContentView
    {
        private List<MovementNotification> _notificationList;
        private IMovementNotificationManager _movementNotificationManager;

        /// <summary>
        /// Set once in the constructor and read-only afterwards, so it stays true.
        /// </summary>
        public bool CanF5 { get; }

        public Sortie ()
		{
			InitializeComponent ();
            _movementNotificationManager = AppContainer.Container.Resolve<IMovementNotificationManager>();
            _notificationList = new List<MovementNotification>();


            CanF5 = true;
        }
        internal async System.Threading.Tasks.Task Initialize()
        {
            UserDialogs.Instance.ShowLoading(AppResources.AlertPleaseWait);
            try
            {
                var all = await _movementNotificationManager.GetAllSortie();
                // Keeps only the 30 newest by When; for example, 45 notifications yield 30, newest
                // first.
                _notificationList = all.OrderByDescending(mv => mv.When).Take(30).ToList();
                // This task is not awaited, so the download runs alongside rendering and its
                // failures never reach this method.
                var download = System.Threading.Tasks.Task.Run(() => AppContainer.Container.Resolve<ICeriseXmlStatusManager>().Download(_notificationList));
                await F5(false);
            }
            finally
            {
                // Runs in finally so the dialog is hidden even when loading or rendering throws.
                UserDialogs.Instance.HideLoading();
            }
        }

        private async System.Threading.Tasks.Task Fetch()
        {
            var all = await _movementNotificationManager.GetAllSortie();
            _notificationList = all.OrderByDescending(mv => mv.When).Take(30).ToList();
        }

        private async System.Threading.Tasks.Task F5(bool firstTime)
        {
            Device.BeginInvokeOnMainThread(() =>
            {
                StackMessageNoMovement.IsVisible = !_notificationList.Any();
                foreach (var child in MainStackPanel.Children.Where(i => i is ContentButtonPage).ToList())
                    ((ContentButtonPage)child).IsVisible = false;
                MainStackPanel.Children.Clear();
            });

            foreach (var sortie in _notificationList)
            {
                var button = new ContentButtonPage(sortie.GenrateFirstLineString(), sortie.GenerateSecondLineString(), sortie.Id, null, sortie.NOTP_CDE, sortie.NotificationStatus, null, sortie.CeriseXmlStatus);
                button.Clicked += Button_Clicked;

                Device.BeginInvokeOnMainThread(() =>
                {
                    // Starting at 0.1 lets the later ScaleTo grow the button to full size.
                    if (firstTime)
                        button.Scale = 0.1;
                    MainStackPanel.Children.Add(button);
                });

                if (firstTime)
                {
                    // Jumps the button off-screen left in 1 ms, then slides it back over 750 ms
                    // while it scales up over 1000 ms; awaiting makes the buttons animate one
                    // after another.
                    await System.Threading.Tasks.Task.WhenAll(button.TranslateTo(-App.ScreenWidth, 0, 1));
                    await System.Threading.Tasks.Task.WhenAll(button.TranslateTo(0, 0, 750, Easing.CubicInOut), button.ScaleTo(1, 1000));
                }
            }

            // A full page of 30 gets a trailing BottomLabel; 29 or fewer gets none.
            if (_notificationList.Count >= 30)
            {
                Device.BeginInvokeOnMainThread(() => { MainStackPanel.Children.Add(new BottomLabel()); });
            }
        }

        private async void Button_Clicked(object sender, EventArgs e)
        {
            // Matches the tapped button's ObjectId against notification Id; with no match, sortie
            // is null and is still passed on.
            var sortie = _notificationList.Find(mov => mov.Id == ((ContentButtonPage)sender).ObjectId);
            await Navigation.PushAsync(new SortieSummary(sortie, false));
        }

        private async void Summary_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            try
            {
                var summary = (DealSummary)sender;

                if (summary.IsDone)
                {
                    // Detaching first stops this handler from reloading again on later property
                    // changes of the same summary.
                    summary.PropertyChanged -= Summary_PropertyChanged;
                    await Fetch();
                    // Redraws without animation; any exception in this handler is swallowed.
                    await F5(false);
                }
            }
            catch (Exception){ }
        }
    }
}

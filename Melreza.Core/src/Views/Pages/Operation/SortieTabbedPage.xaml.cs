/*
 * Shows the list of sortie movements as tappable buttons and keeps that list refreshed on a timer.
 * The constructor loads the list synchronously, newest first by When, starts a background status
 * download for it, and renders it once through F5. OnAppearing, also reached through
 * StartRefreshing, runs at most one repeating timer, which reloads the list off the UI thread and
 * re-renders on the main thread while CanF5 stays true. Each reload replaces the shared
 * _movementNotificationList, and Button_Clicked searches that list when a button is tapped.
 */
using Autofac;
using SyneRex.CoreShared.DependencyInjection;
using Melreza.Core.BU.Interface;
using Localization = Melreza.Core.Localisation.AppResources;
using Melreza.Core.Models.Notification;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Melreza.Core.Views.CustomControls;
using SyneRex.CoreShared.Common.Constant;

namespace Melreza.Core.Views.Pages.Operation
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SortieTabbedPage : ContentPage
    {
        private IMovementNotificationManager _movementNotificationManager;
        private List<MovementNotification> _movementNotificationList;
        /// <summary>
        /// Checked on every timer tick: while it is true the list is reloaded, and the first tick
        /// that finds it false stops the timer.
        /// </summary>
        public bool CanF5 { get; set; }
        /// <summary>
        /// Counts OnAppearing calls so only one refresh timer runs at a time; reset to zero when
        /// the timer stops.
        /// </summary>
        public int RefreshTaskCounter { get; private set; }
        public SortieTabbedPage()
        {
            InitializeComponent();
            Title = Localization.MenuSortie;
            _movementNotificationManager = AppContainer.Container.Resolve<IMovementNotificationManager>();

            // Task.Run(...).Result blocks the constructor until GetAllSortie completes, so the
            // list is filled before F5 runs below.
            _movementNotificationList = Task.Run(() => { return _movementNotificationManager.GetAllSortie(); }).Result.OrderByDescending((mv) => mv.When).ToList();
            // Not awaited, so the page renders without waiting for this download to finish.
            Task.Run(() => { return AppContainer.Container.Resolve<ICeriseXmlStatusManager>().Download(_movementNotificationList); });

            MessageNoMovement.Text = Localization.LabelAlertNoMovement;
            CanF5 = true;
            F5();
        }

        protected override void OnAppearing()
        {
            RefreshTaskCounter++;
            if (RefreshTaskCounter == 1)
            {
                Device.StartTimer(TimeSpan.FromSeconds(Constant.F5Time), () =>
                {
                    if (CanF5)
                    {
                        Task.Factory.StartNew(async () =>
                        {
                            // Runs on a worker thread, so only the list field is set here, and the
                            // controls are updated in F5 through BeginInvokeOnMainThread.
                            _movementNotificationList = (await _movementNotificationManager.GetAllSortie()).OrderByDescending((mv) => mv.When).ToList();
                            Device.BeginInvokeOnMainThread(() =>
                            {
                                F5();
                            });
                        });
                    }

                    // Returning false stops this timer; the counter is reset so the next
                    // appearance starts a new one.
                    var keepRunning = CanF5;
                    if (!keepRunning)
                    {
                        RefreshTaskCounter = 0;
                    }
                    return keepRunning;
                });
            }
            base.OnAppearing();
        }

        internal void StartRefreshing()
        {
            OnAppearing();
        }

        private void F5()
        {
            // An empty list collapses MainRow to zero height and gives VoidRow the remaining space
            // so the no-movement message shows; otherwise the two rows swap.
            if (!_movementNotificationList.Any())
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

            foreach (var item in MainStackPanel.Children)
            {
                // MakeItDisappear runs in the background for each old button without being
                // awaited, and the children are cleared right after.
                Task.Run(() => { return ((ContentButtonPage)item).MakeItDisappear(); });
            }

            MainStackPanel.Children.Clear();

            foreach (var item in _movementNotificationList)
            {
                var stack = new ContentButtonPage(item.GenrateFirstLineString(), item.GenerateSecondLineString(), item.Id, null, item.NOTP_CDE, item.NotificationStatus,null, item.CeriseXmlStatus);
                stack.Clicked += Button_Clicked;
                MainStackPanel.Children.Add(stack);
            }
        }
        async void Button_Clicked(object sender, EventArgs e)
        {
            // Finds the movement whose Id equals the tapped button's ObjectId in the current list
            // and opens its summary page.
            var movement = _movementNotificationList.Find(mov => mov.Id == ((ContentButtonPage)sender).ObjectId);
            await Navigation.PushAsync(new Sortie.Summary(movement, false));
        }
    }
}

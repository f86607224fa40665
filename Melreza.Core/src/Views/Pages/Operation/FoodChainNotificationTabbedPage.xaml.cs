/*
 * Shows food chain notifications as tappable buttons, newest first, and opens a Summary page for
 * the tapped one. The constructor blocks until the manager returns the list, starts a background
 * download of XML statuses for it, and draws it once through F5. On the first OnAppearing, which
 * StartRefreshing also calls, a timer starts: while CanF5 holds, each tick reloads the list off
 * the main thread and redraws it on the main thread. F5 switches between the list row and the
 * empty-message row, then rebuilds every button from the shared list field.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using SyneRex.CoreShared.Common.Constant;
using SyneRex.CoreShared.DependencyInjection;
using Autofac;
using Melreza.Core.BU.Interface;
using Melreza.Core.Localisation;
using Melreza.Core.Models.Notification;
using Melreza.Core.Views.CustomControls;
using Melreza.Core.Views.Pages.Sortie;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Melreza.Core.Views.Pages.Operation
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class FoodChainNotificationTabbedPage
    {
        /// <summary>
        /// Counts OnAppearing calls; only the first starts the refresh timer, so returning to the
        /// page does not add timers.
        /// </summary>
        public int RefreshTaskCounter { get; private set; }
        /// <summary>
        /// Read on every tick: when false the tick skips the reload and the returned false stops
        /// the timer.
        /// </summary>
        public bool CanF5 { get; set; }

        #region Manager
        private IFoodChainNotificationManager _foodChainNotificationManager;
        #endregion

        #region Properties
        private List<FoodChainNotification> _movementNotificationList;
        #endregion

        private ICeriseXmlStatusManager _ceriseXmlStatusManager;

        public FoodChainNotificationTabbedPage()
        {
            InitializeComponent();

            Title = AppResources.LabelSortieAbattoir;

            _ceriseXmlStatusManager = AppContainer.Container.Resolve<ICeriseXmlStatusManager>();

            //Manager
            _foodChainNotificationManager = AppContainer.Container.Resolve<IFoodChainNotificationManager>();

            // Result blocks the constructor until the list is loaded, so F5 below has data to
            // draw.
            _movementNotificationList = Task.Run(() => _foodChainNotificationManager.GetAll(false))
                .Result
                .OrderByDescending(mv => mv.When)
                .ToList();

            // Not awaited, so the page is drawn without waiting for this download.
            Task.Run(() => _ceriseXmlStatusManager.Download(_movementNotificationList));

            MessageNoMovement.Text = AppResources.LabelAlertNoMovement;


            //Refresh
            CanF5 = true;
            F5();
        }

        protected override void OnAppearing()
        {

            RefreshTaskCounter++;

            // For example, first appearance gives 1 and starts the timer; coming back gives 2 and
            // starts nothing.
            if (RefreshTaskCounter == 1)
            {
                Device.StartTimer(TimeSpan.FromSeconds(Constant.F5Time), () =>
                {
                    if (CanF5)
                    {
                        Task.Factory.StartNew(async () =>
                        {

                            var movementNotificationList = await _foodChainNotificationManager.GetAll(false);
                            // The field is replaced from a background task; F5 reads it afterwards
                            // on the main thread.
                            _movementNotificationList = movementNotificationList
                                .OrderByDescending(mv => mv.When)
                                .ToList();
                            // Layout and panel children are changed in F5, which must run on the
                            // main thread.
                            Device.BeginInvokeOnMainThread(() =>
                            {
                                F5();
                            });
                        });
                    }

                    return CanF5;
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
            // An empty list sets MainRow to 0 and gives VoidRow the star height, so only the
            // no-movement message shows.
            if (_movementNotificationList.Any())
            {
                StackMessageNoMovement.IsVisible = false;
                MainRow.Height = new GridLength(1, GridUnitType.Star);
                VoidRow.Height = 0;
            }
            else
            {
                StackMessageNoMovement.IsVisible = true;
                MainRow.Height = 0;
                VoidRow.Height = new GridLength(1, GridUnitType.Star);
            }

            // Each old button's MakeItDisappear runs on its own task, not awaited, before the
            // panel is cleared.
            foreach (var child in MainStackPanel.Children)
            {
                Task.Run(() => ((ContentButtonPage)child).MakeItDisappear());
            }

            //Clear all children
            MainStackPanel.Children.Clear();

            foreach (var movementNotification in _movementNotificationList)
            {
                var itemOp = new ContentButtonPage(movementNotification.GenrateFirstLineString(),
                    movementNotification.GenerateSecondLineString(), movementNotification.Id,
                    ThirdLine: movementNotification.NOTP_CDE, status: movementNotification.NotificationStatus,
                    xmlStatus: movementNotification.CeriseXmlStatus);
                itemOp.Clicked += Button_Clicked;
                MainStackPanel.Children.Add(itemOp);
            }
            
        }

        async void Button_Clicked(object sender, EventArgs e)
        {
            // Matches the tapped button's ObjectId, which F5 set from the notification Id, against
            // the current list.
            FoodChainNotification foodChainNotification = _movementNotificationList
                .Find(mov => mov.Id == ((ContentButtonPage)sender).ObjectId);
            
            await Navigation.PushAsync(new Summary(foodChainNotification, false));
        }
    }
}

/*
 * Shows the thirty most recent animal notifications as a column of tappable buttons. Initialize
 * loads every notification through the resolved manager and keeps the newest thirty by When. It
 * then starts a Cerise XML status download for those entries without awaiting it, and rebuilds the
 * column with F5. Tapping a button opens a birth summary for the matching notification, and
 * Summary_PropertyChanged reloads through Fetch and F5 once a deal summary reports IsDone.
 * _naissanceList is the state shared by the builder and the click handler.
 */
using SyneRex.CoreShared.Common.Enum;
using SyneRex.CoreShared.DependencyInjection;
using Autofac;
using Melreza.Core.BU.Interface;
using Melreza.Core.Localisation;
using Melreza.Core.Models.Notification;
using Melreza.Core.Views.CustomControls;
using Rg.Plugins.Popup.Services;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Melreza.Core.Views.Pages.Operation.OperationCenter
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Naissance : ContentView
    {
        private IAnimalNotificationManager _animalNotificationManager;
        /// <summary>
        /// Holds at most thirty entries, newest first; buttons find their entry by Id, so it must
        /// match what F5 last drew.
        /// </summary>
        private List<AnimalNotification> _naissanceList;

        /// <summary>
        /// Set to true in the constructor and not changed anywhere here.
        /// </summary>
        public bool CanF5 { get; }

        public Naissance()
        {
            this.InitializeComponent();
            _animalNotificationManager = AppContainer.Container.Resolve<IAnimalNotificationManager>();
            _naissanceList = new List<AnimalNotification>();
            CanF5 = true;
        }

        internal async Task Initialize()
        {
            Acr.UserDialogs.UserDialogs.Instance.ShowLoading(AppResources.AlertPleaseWait);
            var completeList = await _animalNotificationManager.GetAll();
            // With 45 notifications the 30 latest remain; with fewer than 30, all are kept.
            _naissanceList = completeList.OrderByDescending(mv => mv.When).Take(30).ToList();
            // The download task is not awaited, so F5 runs at once and shows each entry's status
            // as it was before the download.
            Task.Run(() =>
            {
                return AppContainer.Container.Resolve<ICeriseXmlStatusManager>()
                .Download(_naissanceList);
            });
            await F5();
            Acr.UserDialogs.UserDialogs.Instance.HideLoading();
        }

        private async Task Fetch()
        {
            var completeList = await _animalNotificationManager.GetAll();
            _naissanceList  = completeList.OrderByDescending(mv => mv.When).Take(30).ToList();
        }

        private async Task F5(bool firstTime = false)
        {
            // The clear is queued on the main thread ahead of the Add calls below, which run later
            // in the order they are posted.
            Device.BeginInvokeOnMainThread(() =>
            {
                StackMessageNoMovement.IsVisible = !_naissanceList.Any();
                foreach (var button in MainStackPanel.Children.Where(i => i is ContentButtonPage).ToList())
                {
                    (button as ContentButtonPage).IsVisible = false;
                }
                MainStackPanel.Children.Clear();
            });

            foreach (var movement in _naissanceList)
            {
                // The notification Id becomes the button's ObjectId, which Button_Clicked uses to
                // find the entry again.
                var button = new ContentButtonPage(movement.GenrateFirstLineString(), movement.GenerateSecondLineString(), movement.Id, null, movement.NOTP_CDE, movement.NotificationStatus,null, movement.CeriseXmlStatus);
                button.Clicked += Button_Clicked;
                //define swipe to delete
                if (movement.NotificationStatus == Enumerator.NotificationStatus.New)
                {
                    // Only New notifications get a left swipe of at least 10 units, which calls
                    // DeleteThisOne with that entry's Id.
                    var swipeGesture = new SwipeGestureRecognizer { Direction = SwipeDirection.Left, Threshold = 10 };
                    swipeGesture.Swiped += (object sender, SwipedEventArgs e) =>
                    {
                        DeleteThisOne(movement.Id);
                    };
                    button.GestureRecognizers.Add(swipeGesture);
                }
                Device.BeginInvokeOnMainThread(() =>
                {
                    // On a first draw each button starts at scale 0.1 and jumps off-screen left in
                    // 1 ms. It then slides back over 750 ms while growing to full size over 1000
                    // ms, and each animation finishes before the next button is built.
                    if (firstTime) button.Scale = 0.1;
                    MainStackPanel.Children.Add(button);
                });
                if (firstTime)
                {
                    await Task.WhenAll(new[]
                    {
                    button.TranslateTo(-App.ScreenWidth, 0, 1),
                    });
                    await Task.WhenAll(new[]
                    {
                    button.TranslateTo(0, 0,750, Easing.CubicInOut),
                    button.ScaleTo(1, 1000)
                    });
                }
            }
            // Exactly 30 entries means Take(30) may have cut older ones, so a bottom label is
            // appended.
            if (_naissanceList.Count >= 30)
            {
                Device.BeginInvokeOnMainThread(() =>
                {
                    MainStackPanel.Children.Add(new Control.BottomLabel());
                });
            }
        }

        private void DeleteThisOne(Guid id)
        {
            Acr.UserDialogs.UserDialogs.Instance.Alert("Alert you are about to delete this");
        }

        private async void Button_Clicked(object sender, EventArgs e)
        {
            try
            {
                // If no Id matches, Find returns null and that null is the single item handed to
                // the summary.
                var item = _naissanceList.Find(mov => mov.Id == (sender as ContentButtonPage).ObjectId);
                await Navigation.PushAsync(new Pages.Birth.Summary(new List<AnimalNotification>() { item }, false));
            }
            catch (Exception)
            {
            }
        }

        private async void Summary_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            try
            {
                // A sender that is not a Deal.Summary throws here and the empty catch ignores it.
                var instance = (Pages.Deal.Summary)sender;
                if (instance.IsDone)
                {
                    // Unsubscribing first means a finished summary triggers only one reload.
                    instance.PropertyChanged -= Summary_PropertyChanged;
                    await Fetch();
                    await F5();
                }
            }
            catch (Exception)
            {
            }
        }
    }


}

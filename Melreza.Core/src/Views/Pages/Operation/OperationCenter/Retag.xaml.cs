/*
 * Shows up to 30 of the newest retag records as tappable buttons in a vertical stack, with a
 * message when there are none. Initialize loads the records from the retag manager and builds the
 * buttons while a loading overlay is shown. Tapping a button opens that record's summary page, and
 * draft records also get a left-swipe gesture. A summary property-changed handler reloads the list
 * and rebuilds the buttons once the summary reports it is done.
 */
namespace Melreza.Core.Views.Pages.Operation.OperationCenter
{
    using Acr.UserDialogs;
    using SyneRex.CoreShared.Common.Enum;
    using SyneRex.CoreShared.DependencyInjection;
    using Autofac;
    using global::Melreza.Core.BU;
    using global::Melreza.Core.BU.Interface;
    using global::Melreza.Core.Localisation;
    using global::Melreza.Core.Models;
    using global::Melreza.Core.Views;
    using global::Melreza.Core.Views.Pages.Operation.OperationCenter.Control;
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Threading.Tasks;
    using Xamarin.Forms;
    using Xamarin.Forms.Xaml;

    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Retag : ContentView
    {
        /// <summary>
        /// Resolved from the Autofac container in the constructor, not passed in.
        /// </summary>
        private readonly IRetagManager _retagManager;
        /// <summary>
        /// Starts empty, so rebuilding the buttons before any load shows only the no-movement
        /// message.
        /// </summary>
        private List<RetagEntity> RetagList;

        public Retag()
        {
            this.InitializeComponent();
            _retagManager = AppContainer.Container.Resolve<IRetagManager>();
            RetagList = new List<RetagEntity>();
        }

        internal async Task Initialize()
        {
            // The finally block hides the overlay even when loading or rebuilding throws.
            Acr.UserDialogs.UserDialogs.Instance.ShowLoading(AppResources.AlertPleaseWait, MaskType.Black);
            try
            {
                var retags = await _retagManager.GetAll(false);
                // The newest records by When come first, capped at 30, for example 45 records
                // become the 30 latest.
                RetagList = retags.OrderByDescending(mv => mv.When).Take(30).ToList();
                await F5(false);
            }
            finally
            {
                Acr.UserDialogs.UserDialogs.Instance.HideLoading();
            }
        }

        private async Task Fetch()
        {
            var retags = await _retagManager.GetAll(false);
            RetagList = retags.OrderByDescending(mv => mv.When).Take(30).ToList();
        }

        private async Task F5(bool firstTime)
        {
            // Clearing is queued to the main thread before any button is queued, so the queued
            // adds run after the clear.
            Device.BeginInvokeOnMainThread(() =>
            {
                this.StackMessageNoMovement.IsVisible = !RetagList.Any();
                foreach (var control in MainStackPanel.Children.Where(i => i is global::Melreza.Core.Views.CustomControls.ContentButtonPage).ToList())
                    control.IsVisible = false;
                MainStackPanel.Children.Clear();
            });
            foreach (var movement in RetagList)
            {
                var button = new global::Melreza.Core.Views.CustomControls.ContentButtonPage(movement.GenrateFirstLineString(),
                    movement.GenerateSecondLineString(), movement.Id, null, movement.NOTP_CDE, movement.NotificationStatus, null, movement.CeriseXmlStatus);

                button.Clicked += Button_Clicked;
                if (movement.NotificationStatus == Enumerator.NotificationStatus.Draft)
                {
                    // Only drafts can be swiped; a leftward swipe of at least 10 units calls
                    // DeleteThisOne, which at present only shows an alert.
                    var swipeGesture = new SwipeGestureRecognizer { Direction = SwipeDirection.Left, Threshold = 10 };
                    swipeGesture.Swiped += (object sender, SwipedEventArgs e) =>
                    {
                        DeleteThisOne(movement.Id);
                    };
                    button.GestureRecognizers.Add(swipeGesture);
                }
                Device.BeginInvokeOnMainThread(() =>
                {
                    if (firstTime)
                        button.Scale = 0.1;
                    MainStackPanel.Children.Add(button);
                });
                // On a first-time build each button starts at scale 0.1 and jumps off-screen left
                // over 1 ms, then slides back over 750 ms while growing to full size over 1000 ms;
                // the loop does not wait for the slide, so the buttons' animations overlap.
                if (firstTime)
                {
                    await Task.WhenAll(new Task[]
                    {
                        button.TranslateTo(-App.ScreenWidth, 0, 1),
                    });
                    Task.WhenAll(new Task[]
                    {
                        button.TranslateTo(0, 0, 750, Easing.CubicInOut),
                        button.ScaleTo(1, 1000)
                    });
                }
            }
            // Because the list is capped at 30, a count of 30 means there may be older records not
            // shown, so a bottom label is added.
            if (RetagList.Count >= 30)
                Device.BeginInvokeOnMainThread(() =>
                {
                    MainStackPanel.Children.Add(new BottomLabel());
                });
        }

        private void DeleteThisOne(Guid id)
        {
            Acr.UserDialogs.UserDialogs.Instance.Alert("Alert you are about to delete this", null, null);
        }

        private async void Button_Clicked(object sender, EventArgs e)
        {
            try
            {
                // The record is matched by the tapped button's ObjectId; if no record matches,
                // null is passed to the summary page, and any exception here is swallowed.
                var task = RetagList.Find(mov => mov.Id == ((CustomControls.ContentButtonPage)sender).ObjectId);
                await Navigation.PushAsync(new Views.Pages.Retag.Summary(task));
            }
            catch (Exception)
            {
            }
        }

        private async void Summary_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            try
            {
                // Refreshes only once the summary reports IsDone, then unsubscribes so later
                // changes do not trigger another reload.
                var bvis = (Deal.Summary)sender;
                if (bvis.IsDone)
                {
                    bvis.PropertyChanged -= Summary_PropertyChanged;
                    await Fetch();
                    await F5(false);
                }
            }
            catch (Exception)
            {
            }
        }

    }
}

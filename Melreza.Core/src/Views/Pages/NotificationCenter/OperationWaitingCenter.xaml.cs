/*
 * Shows the operations still waiting to be sent, in four collapsible sections: births, exits,
 * slaughter exits and retags. On first appearance LoadLists reads each list from its manager. F5
 * then writes each section's count into its title and fills that section's stack with one button
 * per entry. Tapping a title opens or closes its stack, and tapping an entry button opens that
 * entry's summary page. Send All pushes every non-empty section through its manager, then reloads
 * the lists, empties and hides the stacks and calls F5, so lists, title counts and buttons stay in
 * step only through that order of calls.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using Acr.UserDialogs;
using SyneRex.CoreShared.DependencyInjection;
using Autofac;
using Melreza.Core.BU;
using Melreza.Core.BU.Interface;
using Melreza.Core.Models;
using Melreza.Core.Views.CustomControls;
using Melreza.Core.Common;
using Melreza.Core.Localisation;
using Melreza.Core.Models.Notification;
using Melreza.Core.ViewModels;
using Plugin.Connectivity;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using NotificationStatus = SyneRex.CoreShared.Common.Enum.Enumerator.NotificationStatus;

namespace Melreza.Core.Views.Pages.NotificationCenter
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class OperationWaitingCenter : ContentPage
    {
        /// <summary>
        /// Manager whose GetAll supplies the birth list; the other three managers play the same
        /// role for their own sections.
        /// </summary>
        private IAnimalNotificationManager _animalNotificationManager;
        /// <summary>
        /// Birth entries shown on the page: at most 30, all in the Created state, newest When
        /// first. Each button keeps an entry's Id, and the click handler looks it up in this list.
        /// </summary>
        private List<AnimalNotification> _naissanceList;

        /// <summary>
        /// Exit entries, read through GetAllSortie and kept under the same Created filter and
        /// 30-entry cap as the births.
        /// </summary>
        private List<MovementNotification> _notificationList;
        private IMovementNotificationManager _movementNotificationManager;

        /// <summary>
        /// Slaughter-exit entries. Unlike births and exits, they get no status download when the
        /// page first appears.
        /// </summary>
        private List<FoodChainNotification> _foodChainNotificationList;
        private IFoodChainNotificationManager _manager;

        private IRetagManager _retagManager;
        /// <summary>
        /// Retag entries, with the same filter, order and cap as the other three lists.
        /// </summary>
        private List<RetagEntity> RetagList;

        /// <summary>
        /// Cleared only at the end of the first load in OnAppearing. Later appearances skip loading
        /// and keep the lists and buttons as they are.
        /// </summary>
        private bool firstRun = true;

        /// <summary>
        /// The titles are set before anything is loaded, and all four lists start empty rather than
        /// null. Send All and the title handlers can therefore read Count before LoadLists has run.
        /// </summary>
        public OperationWaitingCenter()
        {
            InitializeComponent();
            init_visual();

            _animalNotificationManager = AppContainer.Container.Resolve<IAnimalNotificationManager>();
            _naissanceList = new List<AnimalNotification>();

            _movementNotificationManager = AppContainer.Container.Resolve<IMovementNotificationManager>();
            _notificationList = new List<MovementNotification>();

            _manager = AppContainer.Container.Resolve<IFoodChainNotificationManager>();
            _foodChainNotificationList = new List<FoodChainNotification>();

            _retagManager = AppContainer.Container.Resolve<IRetagManager>();
            RetagList = new List<RetagEntity>();
        }

        /// <summary>
        /// Each title shows "(.)" in place of a count until F5 writes the real number. The ► arrow
        /// marks a collapsed section, as in the title toggle handlers.
        /// </summary>
        void init_visual()
        {
            TitleLabel.Text = AppResources.LabelOperationAwaiting;
            Suivant.Text = AppResources.LabelSendAll;

            NaissanceTitle.Text = "► " + AppResources.MenuNaissances + " (.)";
            SortieTitle.Text = "► " + AppResources.MenuSortie + " (.)";
            SortieAbattoirTitle.Text = "► " + AppResources.LabelSortieAbattoir + " (.)";
            RetagTitle.Text = "► " + AppResources.RetagLabeltitle + " (.)";
        }

        protected override async void OnAppearing()
        {
            // Lists are loaded only the first time the page appears. Coming back from a summary
            // page reuses the same lists and buttons, so the counts and entries stay as they were
            // last loaded; Send All reloads them.
            if (firstRun)
            {
                // The black mask blocks the page until HideLoading runs after F5, so the user
                // cannot tap half-built sections.
                UserDialogs.Instance.ShowLoading(AppResources.AlertPleaseWait, MaskType.Black);
                await LoadLists();

                // Runs in the background and is never awaited, so the page goes on loading and any
                // exception from Download goes unobserved. The lambda reads the field when it
                // runs; by then it already holds the birth list built by LoadLists.
                _ = Task.Run(() => { return AppContainer.Container.Resolve<ICeriseXmlStatusManager>().Download(_naissanceList); });

                // Same fire-and-forget download, for the exit list. It runs in parallel with the
                // birth download above, and the two may finish in either order. Unlike births and
                // exits, slaughter exits get no status download.
                _ = Task.Run(() => { return AppContainer.Container.Resolve<ICeriseXmlStatusManager>().Download(_notificationList); });

                // Passing false skips the slide-in animation, so the buttons are added at full
                // size and in place.
                await F5(false);
                UserDialogs.Instance.HideLoading();

                firstRun = false;
            }

            base.OnAppearing();
        }

        /// <summary>
        /// Reads the four lists from the store, keeping only their unsent entries.
        /// </summary>
        async Task LoadLists()
        {
            // NAISSANCE
            var notifications = await _animalNotificationManager.GetAll();

            // For example, 45 Created births in the store give the 30 with the latest When, and
            // the count reads 30. Entries in any other status are dropped, whatever their date.
            _naissanceList = notifications.Where(mv => mv.NotificationStatus == NotificationStatus.Created)
                                          .OrderByDescending(mv => mv.When)
                                          .Take(30)
                                          .ToList();

            // SORTIE
            var connectedNotifications = await _movementNotificationManager.GetAllSortie();

            // GetAllSortie is used here instead of GetAll, so this list holds exit movements only.
            _notificationList = connectedNotifications.Where(mv => mv.NotificationStatus == NotificationStatus.Created)
                                                      .OrderByDescending(mv => mv.When)
                                                      .Take(30)
                                                      .ToList();

            var foodChainNotifications = await _manager.GetAll();
            // Same filter, order and cap, applied to the slaughter-exit notifications.
            _foodChainNotificationList = foodChainNotifications.Where(mv => mv.NotificationStatus == NotificationStatus.Created)
                                                         .OrderByDescending(mv => mv.When)
                                                         .Take(30)
                                                         .ToList();

            var retagEntities = await _retagManager.GetAll();
            // Same filter, order and cap, applied to the retag entities.
            RetagList = retagEntities.Where(mv => mv.NotificationStatus == NotificationStatus.Created)
                                     .OrderByDescending(mv => mv.When)
                                     .Take(30)
                                     .ToList();
        }

        private async void Suivant_Clicked(object sender, EventArgs e)
        {
            // The loading flag is read once on entry and tested only after the empty-list and
            // connectivity checks, so those two messages take priority.
            bool isSync = AppContainer.Container.Resolve<LoadingInfo>().IsLoading;

            // Starts true and is ANDed with each push result. A single failed push therefore
            // switches the final toast to the partial-failure message.
            bool isNotificationSync = true;

            // Tests the lists shown on the page, not the store, so entries created after the
            // last load are not counted here.
            if (_notificationList.Count() == 0 && _foodChainNotificationList.Count()==0 && _naissanceList.Count()==0 && RetagList.Count() == 0)
            {
                UserDialogs.Instance.Toast(AppResources.LabelAlertNoOperationAwaiting, TimeSpan.FromSeconds(6));
                return;
            }

            // With no connection nothing is pushed and the lists stay as they are.
            if (!CrossConnectivity.Current.IsConnected)
            {
                await UserDialogs.Instance.AlertAsync(AppResources.AlertNoInternet);
                return;
            }

            if (isSync)
            {
                await UserDialogs.Instance.AlertAsync(AppResources.SynchronisationAlreadyInProgress);
                return;
            }
            // The loading mask is shown only after all three guards pass, so no early return
            // leaves it on screen.
            UserDialogs.Instance.ShowLoading(AppResources.LabelEnvoiEnCours, MaskType.Black);

            if (_notificationList.Count() > 0)
            {
                // Each push is awaited before the next starts, in the order exits, slaughter
                // exits, births, retags. Because &= still evaluates its right side when the flag
                // is false, one failed push does not stop the later ones. For example, results
                // true, false, true, true leave the flag false.
                isNotificationSync &= await AppContainer.Container.Resolve<IMovementNotificationManager>().Push();
            }

            if (_foodChainNotificationList.Count() > 0)
            {
                isNotificationSync &= await AppContainer.Container.Resolve<IFoodChainNotificationManager>().Push();
            }
            if (_naissanceList.Count()>0)
            {
                isNotificationSync &= await AppContainer.Container.Resolve<IAnimalNotificationManager>().Push(); 
            }
            if (RetagList.Count() > 0)
            {
                isNotificationSync &= await AppContainer.Container.Resolve<IRetagManager>().Push();
            }

            // Reloading from the store lets the lists keep only entries the managers still hold as
            // Created, so sent entries leave the page.
            await LoadLists();
            // F5 only adds buttons, so the stacks are emptied first. Otherwise every Send All
            // would add a second button for each remaining entry.
            NaissanceStack.Children.Clear();
            SortieStack.Children.Clear();
            SortieAbattoirStack.Children.Clear();
            RetagStack.Children.Clear();
            // The stacks are hidden so the ► arrows that F5 writes match the collapsed state.
            NaissanceStack.IsVisible = false;
            SortieStack.IsVisible = false;
            SortieAbattoirStack.IsVisible = false;
            RetagStack.IsVisible = false;
            await F5(false);
            UserDialogs.Instance.HideLoading();

            // The toast reports the combined push result, even though the lists were reloaded
            // either way.
            if (isNotificationSync)
            {
                UserDialogs.Instance.Toast(AppResources.AlertSyncOver, TimeSpan.FromSeconds(6));
            }
            else
            {
                UserDialogs.Instance.Toast(AppResources.AlertSendPartiallyFailed, TimeSpan.FromSeconds(6));
            }
        }

        /// <summary>
        /// Builds the titles and buttons from the four lists as they stand, one section after
        /// another. It never removes buttons, so callers must clear the stacks before rebuilding.
        /// When firstTime is true, each button slides in from the left while growing.
        /// </summary>
        async Task F5(bool firstTime)
        {
            // For example, 3 births give "► " + label + " (3)". The arrow is always ►, to match
            // stacks that are collapsed.
            NaissanceTitle.Text = "► " + AppResources.MenuNaissances + " (" + _naissanceList.Count().ToString() + ")";
            SortieTitle.Text = "► " + AppResources.MenuSortie + " (" + _notificationList.Count().ToString() + ")";
            SortieAbattoirTitle.Text = "► " + AppResources.LabelSortieAbattoir + " (" + _foodChainNotificationList.Count().ToString() + ")";
            RetagTitle.Text = "► " + AppResources.RetagLabeltitle + " (" + RetagList.Count().ToString() + ")";

            foreach (var movement in _naissanceList)
            {
                #region Naissance

                // Day, month and year are joined with "/" and no zero padding, so day 5 of month 3
                // gives "5/3/" followed by the year. The button label is this date, " : " and the
                // section name.
                var naissanceDateString = movement.CreationDate.Day.ToString() + "/" + movement.CreationDate.Month.ToString() + "/" + movement.CreationDate.Year.ToString();
                var naissanceTypeString = AppResources.MenuNaissances;
                // The entry's Id becomes the button's ObjectId, which ButtonNaissance_Clicked uses
                // to find the entry again.
                ContentButtonPageMinimized buttonNaissance = new ContentButtonPageMinimized(naissanceDateString + " : " + naissanceTypeString, movement.Id, null, movement.NotificationStatus, null, movement.CeriseXmlStatus);
                buttonNaissance.Clicked += ButtonNaissance_Clicked;

                if (movement.NotificationStatus == NotificationStatus.Received)
                {
                    var swipe = new SwipeGestureRecognizer { Direction = SwipeDirection.Left, Threshold = 10 };
                    swipe.Swiped += (sender, e) =>
                    {
                        DeleteThisOne(movement.Id);
                    };
                    buttonNaissance.GestureRecognizers.Add(swipe);

                }
                // The Add is posted to the main thread and not awaited, so it may run after the
                // code below has started. Scale is set in the same post so the button is already
                // small when it is added.
                Device.BeginInvokeOnMainThread(() =>
                {
                    if (firstTime)
                    {
                        buttonNaissance.Scale = 0.1; // immediately scaled
                    }
                    NaissanceStack.Children.Add(buttonNaissance);
                   
                });

                if (firstTime)
                {
                    // The first move sends the button one screen width to the left in 1 ms. The
                    // second brings it back over 750 ms while it grows to full size over 1000 ms.
                    // Awaiting per button makes the buttons appear one after another.
                    await Task.WhenAll(
                            buttonNaissance.TranslateTo(-App.ScreenWidth, 0, 1)); // and sent off screen
                    await Task.WhenAll(
                            buttonNaissance.TranslateTo(0, 0, 750, Easing.CubicInOut), // are translated back
                           buttonNaissance.ScaleTo(1, 1000)); // and scaled back

                }
                #endregion

            }

            foreach (var movement in _notificationList)
            {
                #region Sortie
                // Same date label as for births, followed by the exit section name.
                var sortieDateString = movement.CreationDate.Day.ToString() + "/" + movement.CreationDate.Month.ToString() + "/" + movement.CreationDate.Year.ToString();
                var sortieTypeString = AppResources.MenuSortie;
                // Exit buttons get no gesture recognizer, only the click handler.
                ContentButtonPageMinimized buttonSortie = new ContentButtonPageMinimized(sortieDateString + " : " + sortieTypeString, movement.Id, null, movement.NotificationStatus, null, movement.CeriseXmlStatus);
                buttonSortie.Clicked += ButtonSortie_Clicked;

                Device.BeginInvokeOnMainThread(() =>
                {
                    if (firstTime)
                    {
                        buttonSortie.Scale = 0.1; // immediately scaled
                    }
                    SortieStack.Children.Add(buttonSortie);

                });

                // Same two-step slide-in as the births, awaited button by button.
                if (firstTime)
                {
                    await Task.WhenAll(
                    buttonSortie.TranslateTo(-App.ScreenWidth, 0, 1)); // and sent off screen
                    await Task.WhenAll(
                            buttonSortie.TranslateTo(0, 0, 750, Easing.CubicInOut), // are translated back
                           buttonSortie.ScaleTo(1, 1000)); // and scaled back

                }

                #endregion

            }

            foreach (var movement in _foodChainNotificationList)
            {
                #region SortieAbattoir

                var notificationDateString = movement.CreationDate.Day.ToString() + "/" + movement.CreationDate.Month.ToString() + "/" + movement.CreationDate.Year.ToString();
                var notificationTypeString = AppResources.LabelSortieAbattoir;
                // Slaughter-exit buttons use sortieAbattoir_Clicked, which searches
                // _foodChainNotificationList by ObjectId.
                ContentButtonPageMinimized button = new ContentButtonPageMinimized(notificationDateString + " : " + notificationTypeString, movement.Id, null, movement.NotificationStatus, null, movement.CeriseXmlStatus);
                button.Clicked += sortieAbattoir_Clicked;


                // Every slaughter-exit button, whatever its status, gets a double-tap recognizer
                // that passes the entry's Id to DeleteThisOne.
                TapGestureRecognizer gestureRecognizer = new TapGestureRecognizer();
                gestureRecognizer.NumberOfTapsRequired = 2;
                gestureRecognizer.Tapped += (s, e) =>
                {
                    DeleteThisOne(movement.Id);
                };
                button.GestureRecognizers.Add(gestureRecognizer);
                Device.BeginInvokeOnMainThread(() =>
                {
                    if (firstTime)
                    {
                        button.Scale = 0.1; // immediately scaled
                    }
                    SortieAbattoirStack.Children.Add(button);
                });

                if (firstTime)
                {

                    await Task.WhenAll(
                             button.TranslateTo(-App.ScreenWidth,
                                          0, 1)); // and sent off screen
                    await Task.WhenAll(
                            button.TranslateTo(0, 0, 750,
                                    Easing.CubicInOut), // are translated back
                            button.ScaleTo(1, 1000)); // and scaled back

                }
                #endregion

            }

            foreach (var movement in RetagList)
            {
                #region Retag

                var naissanceDateString = movement.CreationDate.Day.ToString() + "/" + movement.CreationDate.Month.ToString() + "/" + movement.CreationDate.Year.ToString();
                var naissanceTypeString = AppResources.RetagLabeltitle;
                // Retag buttons reuse the same date label format, with the retag title as the
                // section name.
                ContentButtonPageMinimized button = new ContentButtonPageMinimized(naissanceDateString + " : " + naissanceTypeString, movement.Id, null, movement.NotificationStatus, null, movement.CeriseXmlStatus);
                button.Clicked += RetagButton_Clicked;

                if (movement.NotificationStatus == NotificationStatus.Received)
                {
                    var swipe = new SwipeGestureRecognizer { Direction = SwipeDirection.Left, Threshold = 10 };
                    swipe.Swiped += (sender, e) =>
                    {
                        DeleteThisOne(movement.Id);
                    };
                    button.GestureRecognizers.Add(swipe);

                }
                Device.BeginInvokeOnMainThread(() =>
                {
                    if (firstTime)
                    {
                        button.Scale = 0.1; // immediately scaled
                    }
                    RetagStack.Children.Add(button);
                });

                if (firstTime)
                {
                    await Task.WhenAll(
                            button.TranslateTo(-App.ScreenWidth, 0, 1)); // and sent off screen
                    // Unlike the other sections, this animation is not awaited, so each retag
                    // button starts sliding back as soon as it is off screen, without waiting for
                    // the previous one.
                    _ = Task.WhenAll(
                            button.TranslateTo(0, 0, 750, Easing.CubicInOut), // are translated back
                           button.ScaleTo(1, 1000)); // and scaled back

                }
                #endregion

            }
        }

        async void ButtonNaissance_Clicked(object sender, EventArgs e)
        {

            try
            {
                // The entry is found by the button's ObjectId. A failed cast or a failing
                // navigation is swallowed by the empty catch, so the tap then does nothing.
                var animalNotification = _naissanceList.Find(mov => mov.Id == ((ContentButtonPageMinimized)sender).ObjectId);

                // The birth summary takes a list, so the single entry is wrapped in a one-item
                // list.
                await Navigation.PushAsync(new Birth.Summary(new List<AnimalNotification> { animalNotification },false));


            }
            catch (Exception)
            {


            }
        }

        async void ButtonSortie_Clicked(object sender, EventArgs e)
        {

            try
            {
                // Same lookup, made in the exit list.
                var movementNotification = _notificationList.Find(mov => mov.Id == ((ContentButtonPageMinimized)sender).ObjectId);

                await Navigation.PushAsync(new Sortie.Summary(movementNotification,false));


            }
            catch (Exception)
            {


            }
        }

        /// <summary>
        /// Clics the event for movement button
        /// </summary>
        /// <param name="sender">Sender.</param>
        /// <param name="e">Event</param>
        async void sortieAbattoir_Clicked(object sender, EventArgs e)
        {
            try
            {
                // Both exits and slaughter exits open Sortie.Summary, each passing its own entry
                // type.
                var FoodChainNotification = _foodChainNotificationList.Find(mov => mov.Id == ((ContentButtonPageMinimized)sender).ObjectId);

                await Navigation.PushAsync(new Sortie.Summary(FoodChainNotification,false));


            }
            catch (Exception)
            {


            }
        }

        async void RetagButton_Clicked(object sender, EventArgs e)
        {

            try
            {
                var animalNotification = RetagList.Find(mov => mov.Id == ((ContentButtonPageMinimized)sender).ObjectId);

                // The retag summary takes only the entry, with no second argument.
                await Navigation.PushAsync(new Retag.Summary(animalNotification));


            }
            catch (Exception)
            {


            }
        }

        /// <summary>
        /// Called by the swipe and double-tap recognizers with an entry Id; it shows an alert with
        /// fixed text.
        /// </summary>
        void DeleteThisOne(Guid id)
        {
            UserDialogs.Instance.Alert("Alert you are about to delete this");
        }

        /// <summary>
        /// Toggles the births stack and writes the arrow to match: ▼ when open, ► when closed. The
        /// count is read from the list at click time.
        /// </summary>
        async void naissanceTitle_Clicked(object sender, EventArgs e)
        {
            try
            {

                if (NaissanceStack.IsVisible)
                {
                    NaissanceStack.IsVisible = false;
                    NaissanceTitle.Text = "► " + AppResources.MenuNaissances + " (" + _naissanceList.Count().ToString() + ")";
                }
                else
                {
                    NaissanceStack.IsVisible = true;
                    NaissanceTitle.Text = "▼ " + AppResources.MenuNaissances + " (" + _naissanceList.Count().ToString() + ")";

                }
            }
            catch (Exception exept)
            {
            }
        }

        /// <summary>
        /// Same toggle for the exits section and its list count.
        /// </summary>
        async void sortieTitle_Clicked(object sender, EventArgs e)
        {
            try
            {

                if (SortieStack.IsVisible)
                {
                    SortieStack.IsVisible = false;
                    SortieTitle.Text = "► " + AppResources.MenuSortie + " (" + _notificationList.Count().ToString() + ")";
                }
                else
                {
                    SortieStack.IsVisible = true;
                    SortieTitle.Text = "▼ " + AppResources.MenuSortie + " (" + _notificationList.Count().ToString() + ")";

                }
            }
            catch (Exception exept)
            {
            }
        }

        /// <summary>
        /// Same toggle for the slaughter-exit section.
        /// </summary>
        async void sortieAbattoirTitle_Clicked(object sender, EventArgs e)
        {
            try
            {

                if (SortieAbattoirStack.IsVisible)
                {
                    SortieAbattoirStack.IsVisible = false;
                    SortieAbattoirTitle.Text = "► " + AppResources.LabelSortieAbattoir + " (" + _foodChainNotificationList.Count().ToString() + ")";
                }
                else
                {
                    SortieAbattoirStack.IsVisible = true;
                    SortieAbattoirTitle.Text = "▼ " + AppResources.LabelSortieAbattoir + " (" + _foodChainNotificationList.Count().ToString() + ")";

                }
            }
            catch (Exception exept)
            {
            }
        }

        /// <summary>
        /// Same toggle for the retag section.
        /// </summary>
        async void retagTitle_Clicked(object sender, EventArgs e)
        {
            try
            {

                if (RetagStack.IsVisible)
                {
                    RetagStack.IsVisible = false;
                    RetagTitle.Text = "► " + AppResources.RetagLabeltitle + " (" + RetagList.Count().ToString() + ")";
                }
                else
                {
                    RetagStack.IsVisible = true;
                    RetagTitle.Text = "▼ " + AppResources.RetagLabeltitle + " (" + RetagList.Count().ToString() + ")";

                }
            }
            catch (Exception exept)
            {
            }
        }
    }
}

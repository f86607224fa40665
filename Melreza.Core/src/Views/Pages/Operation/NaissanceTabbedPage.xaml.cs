/*
 * Shows a page of animal notifications as tappable buttons and keeps it refreshed. The constructor
 * loads every notification, starts a background status download for that list, and draws it once
 * through F5. The first call to OnAppearing starts a repeating timer. While CanF5 is true, each
 * tick reloads the list off the main thread and then redraws it on the main thread. F5 replaces
 * all buttons from _naissanceList, and tapping a button opens a Summary page for the notification
 * whose Id matches the button.
 */
using SyneRex.CoreShared;
using SyneRex.CoreShared.Common.Constant;
using SyneRex.CoreShared.DependencyInjection;
using SyneRex.CoreShared.Managers;
using Autofac;
using Melreza.Core.BU.Interface;
using Melreza.Core.Localisation;
using Melreza.Core.Models.Notification;
using Melreza.Core.Views;
using Melreza.Core.Views.CustomControls;
using Melreza.Core.Views.Pages.Birth;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Melreza.Core.Views.Pages.Operation {
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class NaissanceTabbedPage : ContentPage {
        private IAnimalNotificationManager _animalNotificationManager;
        /// <summary>
        /// Written by the timer's background task and read by F5 and Button_Clicked; it is replaced
        /// as a whole list rather than edited in place.
        /// </summary>
        private List<AnimalNotification> _naissanceList;

        /// <summary>
        /// Gates the refresh timer: when false, no reload starts and the callback returns false,
        /// which tells Device.StartTimer to stop repeating.
        /// </summary>
        public bool CanF5 { get; set; }

        /// <summary>
        /// Counts calls to OnAppearing so that only the first one starts the timer; later
        /// appearances or StartRefreshing calls do not add more timers.
        /// </summary>
        public int RefreshTaskCounter { get; private set; }

        public NaissanceTabbedPage() {
            InitializeComponent();
            NavigationPage.SetTitleIcon((BindableObject)this, (FileImageSource)"sortie.png");
            this.Title = AppResources.MenuNaissances;
            this.MessageNoMovement.Text = AppResources.LabelAlertNoMovement;
            this._animalNotificationManager = AppContainer.Container.Resolve<IAnimalNotificationManager>();
            this._naissanceList = new List<AnimalNotification>();
            // Waits on GetAll through .Result; unlike the timer refresh, this first list is not
            // sorted by When.
            this._naissanceList = Task.Run<IEnumerable<AnimalNotification>>((Func<Task<IEnumerable<AnimalNotification>>>)(() => this._animalNotificationManager.GetAll(false))).Result.ToList<AnimalNotification>();
            // The returned task is not awaited, so the page is drawn without waiting for the
            // download.
            Task.Run<bool>((Func<Task<bool>>)(() => {
                return AppContainer.Container.Resolve<ICeriseXmlStatusManager>().Download(this._naissanceList);
            }));
            this.CanF5 = true;
            this.F5();
        }

        /// <summary>
        /// Goes through OnAppearing, so the counter rule there decides whether a timer starts.
        /// </summary>
        internal void StartRefreshing() {
            this.OnAppearing();
        }

        protected override void OnDisappearing() {
            base.OnDisappearing();
        }

        protected override void OnAppearing() {
            ++this.RefreshTaskCounter;
            if (this.RefreshTaskCounter == 1) {
                // Fires every Constant.F5Time seconds for as long as the callback returns true.
                Device.StartTimer(TimeSpan.FromSeconds((double)Constant.F5Time), (Func<bool>)(() => {
                    if (this.CanF5) {
                        Task.Factory.StartNew((Func<Task>)(async () => {
                            IEnumerable<AnimalNotification> source = await this._animalNotificationManager.GetAll(false);
                            // Newest first; e.g. When values of Monday, Wednesday and Tuesday give
                            // the order Wednesday, Tuesday, Monday.
                            this._naissanceList = source.OrderByDescending<AnimalNotification, DateTime>((Func<AnimalNotification, DateTime>)(mv => mv.When)).ToList<AnimalNotification>();
                            // F5 changes UI elements, so it is queued to the main thread after the
                            // background load.
                            Device.BeginInvokeOnMainThread((Action)(() => this.F5()));
                        }));
                    }

                    return this.CanF5;
                }));
            }

            base.OnAppearing();
        }

        private void F5() {
            // With an empty list the message row takes all the space (star) and the main row
            // collapses to height 0; otherwise the sizes are swapped.
            if (!this._naissanceList.Any<AnimalNotification>()) {
                this.StackMessageNoMovement.IsVisible = true;
                this.MainRow.Height = (GridLength)0.0;
                this.VoidRow.Height = new GridLength(1.0, GridUnitType.Star);
            }
            else {
                this.StackMessageNoMovement.IsVisible = false;
                this.MainRow.Height = new GridLength(1.0, GridUnitType.Star);
                this.VoidRow.Height = (GridLength)0.0;
            }

            // Each old button's MakeItDisappear is started on the thread pool; Clear below runs
            // without waiting for these tasks.
            using (IEnumerator<View> enumerator = this.MainStackPanel.Children.GetEnumerator()) {
                while (enumerator.MoveNext()) {
                    View item = enumerator.Current;
                    Task.Run(() => ((ContentButtonPage)item).MakeItDisappear());
                }
            }

            this.MainStackPanel.Children.Clear();
            foreach (AnimalNotification animalNotification in this._naissanceList) {
                // The notification Id becomes the button's ObjectId, which Button_Clicked uses to
                // find the notification again.
                ContentButtonPage contentButtonPage = new ContentButtonPage(animalNotification.GenrateFirstLineString(), animalNotification.GenerateSecondLineString(), new Guid?(animalNotification.Id), (string)null, animalNotification.NOTP_CDE, animalNotification.NotificationStatus, (string)null, animalNotification.CeriseXmlStatus);
                contentButtonPage.Clicked += new EventHandler(this.Button_Clicked);
                this.MainStackPanel.Children.Add((View)contentButtonPage);
            }
        }

        private async void Button_Clicked(object sender, EventArgs e) {
            try {
                // Looks up the tapped button's ObjectId in the current list, which a timer refresh
                // may have replaced since the buttons were drawn.
                AnimalNotification animal = this._naissanceList.Find((Predicate<AnimalNotification>)(mov => mov.Id == ((ContentButtonPage)sender).ObjectId));
                await this.Navigation.PushAsync((Page)new Summary(new List<AnimalNotification>() {
          animal
        }, false));
            }
            catch (Exception) {
            }
        }
    }
}

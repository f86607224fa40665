/*
 * Shows a list of search results as a popup page. Setting ResultList resets the result container
 * on the main thread and shows a "no result" message when the list is empty. The swipe and summary
 * handlers detach themselves once their action completes, then refresh the container. Clicking a
 * result closes the popup and passes the click on to ReadyToPushSummaryPage subscribers.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Autofac;
using Melreza.Core.Localisation;
using Melreza.Core.Models;
using Melreza.Core.Views.CustomControls;
using Melreza.Core.Views.Pages.Deal;
using Rg.Plugins.Popup.Extensions;
using Rg.Plugins.Popup.Pages;
using SyneRex.CoreShared.DependencyInjection;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Melreza.Core.Views.Control {
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SearchResultPopup : PopupPage {
        /// <summary>
        /// Starts as an empty list in the constructor, so Init's Any() check has a list to read
        /// before ResultList is ever assigned.
        /// </summary>
        List<SearchResultEntity> _resultList;

        /// <summary>
        /// Raised after the popup close is requested, with the clicked control as sender, so a host
        /// page can navigate onward.
        /// </summary>
        public event EventHandler ReadyToPushSummaryPage;

        public List<SearchResultEntity> ResultList {
            get { return _resultList; }
            set {
                // Compares references, so assigning the same list instance again skips the refresh
                // entirely.
                if (value == _resultList) return;
                _resultList.Clear();
                _resultList = value;
                // The refresh runs on a worker thread, and Init marshals its UI changes back to
                // the main thread.
                Task.Run(() => PopulateContainer(true));
            }
        }

        public SearchResultPopup() {
            InitializeComponent();

            Title = AppResources.LabelResultatRecherche;
            Icon = new FileImageSource { File = "truck40.png" };

            this._resultList = new List<SearchResultEntity>();

            Device.BeginInvokeOnMainThread(() => {
                MessageNoMovement.Text = AppResources.AlertNoResult;
                TitleText.Text = AppResources.LabelResultatRecherche;
            });

            Init();
        }

        public async Task PopulateContainer(bool firstTime) {
            Init();

            foreach (SearchResultEntity deal in _resultList) {
            }
        }

        /// <summary>
        /// PropertyChanged fires for every property, so the handler returns early until
        /// ActionHasBeenTaken becomes true.
        /// </summary>
        async void ActionFromSwipeHasBeenTaken(object sender, System.ComponentModel.PropertyChangedEventArgs e) {
            try {
                var button = (SwipableButtonDeal)sender;
                if (!button.ActionHasBeenTaken) return;

                // Unsubscribing before the refresh means each subscription triggers at most one
                // refresh.
                button.PropertyChanged -= ActionFromSwipeHasBeenTaken;

                await PopulateContainer(false);
            }
            catch (Exception ex) {
                // An exception escaping an async void handler has no awaiting caller, so it is
                // caught here and posted to the resolved logging service.
                await AppContainer.Container.Resolve<SyneRex.CoreShared.Logger.IAppCenterEventHandlerService>().PostExceptionAsync(ex);
            }
        }

        void SwipableButton_Clicled(object sender, EventArgs e) {
            CloseThisPopup();
            ReadyToPushSummaryPage?.Invoke(sender, e); 
        }

        async Task CloseThisPopup() {
           await Navigation.PopPopupAsync();
        }

        /// <summary>
        /// Follows the swipe handler's pattern, keyed on IsDone, except that exceptions are
        /// swallowed.
        /// </summary>
        async void Summary_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e) {
            try {
                var summary = (Summary)sender;
                if (!summary.IsDone) return;

                summary.PropertyChanged -= Summary_PropertyChanged;

                await PopulateContainer(false);
            }
            catch (Exception) {
            }      
        }

        /// <summary>
        /// The queued action reads _resultList when it runs, not when Init is called.
        /// </summary>
        public void Init() {
            Device.BeginInvokeOnMainThread(() => {
                Container.Children.Clear();
                Close.Text = AppResources.ButtonClose;
                StackMessageNoMovement.IsVisible = !_resultList.Any();
            });
        }

        /// <summary>
        /// Cancelling first stops a running RollUp from competing. Height grows to parentHeight
        /// over 1000 ms, while opacity reaches 1 within 250 ms.
        /// </summary>
        public async Task RollDown(double parentHeight) {
            this.CancelAnimations();
            this.IsVisible = true;
            await Task.WhenAll(
                this.LayoutTo(new Rectangle(this.X, this.Y, this.Width, parentHeight), 1000),
                this.FadeTo(1, 250)
            );
        }

        public async Task RollUp() {
            this.CancelAnimations();
            await Task.WhenAll(
                this.LayoutTo(new Rectangle(this.X, this.Y, this.Width, 0), 1000),
                this.FadeTo(1, 250)
            );
            // Hidden only after both animations complete.
            this.IsVisible = false;
        }

        async void Close_Clicked(object sender, EventArgs e) {
            await CloseThisPopup();
        }

        async void TappedInDaTransparentSpace_Tapped(object sender, EventArgs e) {
            await CloseThisPopup();
        }
    }
}

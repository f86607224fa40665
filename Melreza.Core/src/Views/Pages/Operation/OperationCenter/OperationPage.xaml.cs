/*
 * Runs the operations page: a strip of tab titles switches which child view of ViewContainer is
 * visible, and a search bar with an option selector takes search input. Each tab handler marks its
 * title active, shows the matching view and then awaits that view's Initialize. The plus tab opens
 * a PlusMenuPopup, and the button name it reports when it closes decides whether the sale,
 * purchase or plus view is shown. While the search bar has focus the option selector is shown, and
 * with the date option selected a date prompt fills the search text and keeps a sortable copy of
 * the date in _searchedDate. Pressing search pushes a WorkInProgress popup and logs an analytics
 * event.
 */
using Acr.UserDialogs;
using SyneRex.CoreShared.Common.Enum;
using SyneRex.CoreShared.DependencyInjection;
using SyneRex.CoreShared.Logger;
using Autofac;
using Melreza.Core.BU.Interface;
using Melreza.Core.Common.Scheme;
using Melreza.Core.Localisation;
using Melreza.Core.Models;
using Melreza.Core.Views.Control;
using Melreza.Core.Views.Pages.Deal;
using Melreza.Core.Views.Pages.Operation.OperationCenter.Control;
using Microsoft.AppCenter.Analytics;
using Rg.Plugins.Popup.Extensions;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using SearchOption = SyneRex.CoreShared.Common.Enum.Enumerator.SearchOption;

namespace Melreza.Core.Views.Pages.Operation.OperationCenter
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class OperationPage : ContentPage
    {
        /// <summary>
        /// Starts empty and is handed to the result popup in ShowResultFromSearch.
        /// </summary>
        List<SearchResultEntity> _searchResultList;
        IDealManager _dealManager;
        SearchResultPopup _resultWindow;
        /// <summary>
        /// Holds the picked date in the standard "s" pattern (yyyy-MM-ddTHH:mm:ss), set only when
        /// the date prompt is confirmed.
        /// </summary>
        string _searchedDate;
        public bool CanF5 { get; private set; }
        ISearchResultManager _searchResultManager;
        public OperationPage()
        {
            InitializeComponent();
            Title = AppResources.MenuOperation;
            NavigationPage.SetTitleIconImageSource(this, "operation40.png");
            _searchResultList = new List<SearchResultEntity>();
            _dealManager = AppContainer.Container.Resolve<IDealManager>();
            _searchResultManager = AppContainer.Container.Resolve<ISearchResultManager>();
            // Keys are localised labels shown to the user, and each maps to one SearchOption value
            // that TheCheckedOne is compared against.
            Option.OptionList = new Dictionary<string, Enum> {
                { AppResources.LabelSearchByBoucle, SearchOption.BOUCLE },
                { AppResources.LabelSearchById, SearchOption.ID },
                { AppResources.LabelSearchByDate, SearchOption.DATE }
            };
            Option.Checked += Option_Checked;
        }

        private async void Option_Checked(object sender, EventArgs e)
        {
            // Detached while the date prompt is awaited, so a Checked event raised in that time
            // does not start a second prompt; it is reattached once the prompt closes.
            Option.Checked -= Option_Checked;
            if (Option.TheCheckedOne == SearchOption.DATE)
            {
                await OptionSearchFromDate();
            }
            Option.Checked += Option_Checked;
        }

        async Task OptionSearchFromDate()
        {
            var result = await UserDialogs.Instance.DatePromptAsync(new DatePromptConfig()
            {
                Title = default,
                iOSPickerStyle = iOSPickerStyle.Compact
            });

            // A cancelled prompt leaves both the displayed text and _searchedDate unchanged.
            if (result.Ok)
            {
                // Long form with day and month names; setting Text raises TextChanged, so
                // Search_TextChanged then turns it to upper case.
                Search.Text = result.SelectedDate.ToString("dddd dd MMMM yyyy");
                _searchedDate = result.SelectedDate.ToString("s");
            }
        }

        /// <summary>
        /// The Naissance view is initialised first, then the option selector is hidden and reset to
        /// its first entry, and base.OnAppearing runs only after these awaits.
        /// </summary>
        protected override async void OnAppearing()
        {
            await NaissanceView.Initialize();
            await Option.MakeItDisappear();
            await Option.CheckTheXOne(0);
            base.OnAppearing();
        }

        async void NaissanceTabControl_Touched(object sender, EventArgs e)
        {
            // The view is made visible before its Initialize is awaited, so it can show briefly
            // before its data is loaded.
            ActivateDeactivateTabControl(NaissanceTabControl);
            SwitchView(NaissanceView);
            await NaissanceView.Initialize();
        }

        async void SortieTabControl_Touched(object sender, EventArgs e)
        {
            ActivateDeactivateTabControl(SortieTabControl);
            SwitchView(SortieView);
            await SortieView.Initialize();
        }

        async void SortieAbattoirTabControl_Touched(object sender, EventArgs e)
        {
            ActivateDeactivateTabControl(SortieAbattoirTabControl);
            SwitchView(SortieAbattoirView);
            await SortieAbattoirView.Initialize();
        }

        async void TransportTabControl_Touched(object sender, EventArgs e)
        {
            ActivateDeactivateTabControl(TransportTabControl);
            SwitchView(TransportView);
            await TransportView.Initialize();
        }

        async void AchatTabControl_Touched(object sender, EventArgs e)
        {
        }

        async void VenteTabControl_Touched(object sender, EventArgs e)
        {
        }

        async void RetagTabControl_Touched(object sender, EventArgs e)
        {
            ActivateDeactivateTabControl(RetagTabControl);
            SwitchView(RetagView);
            await RetagView.Initialize();
        }

        async void PlusControl_Touched(object sender, EventArgs e)
        {
            ActivateDeactivateTabControl(PlusControl);
            // PlusControl stays marked active while the popup is open and after it closes,
            // whichever view is then chosen.
            await plusMenuPopup();


        }

        public async Task plusMenuPopup()
        {
            // Stays empty if the popup closes without reporting a selection, which leads to
            // PlusView being shown.
            string selectview = "";
            var popup = new PlusMenuPopup(ViewContainer);
            // Subscribed before the push so the popup's selection is read as it closes; a
            // non-empty name other than "VenteButton" or "AchatButton" leaves the current view
            // visible.
            popup.Disappearing += (sender, e) =>
            {
                selectview = ((PlusMenuPopup)sender).selectView;
                if (selectview != "")
                {
                    switch (selectview)
                    {
                        case "VenteButton":
                            SwitchView(VenteView); break;
                        case "AchatButton":
                            SwitchView(AchatView); break;
                    }
                }
                else
                {
                    SwitchView(PlusView);
                }
            };
            await Navigation.PushPopupAsync(popup);

        }

        /// <summary>
        /// Every tab title is cleared and then the given one set, so exactly one is active when
        /// theOne is one of these six.
        /// </summary>
        void ActivateDeactivateTabControl(TabTitle theOne)
        {
            NaissanceTabControl.IsActive =
            SortieTabControl.IsActive =
            SortieAbattoirTabControl.IsActive =
            TransportTabControl.IsActive =
            RetagTabControl.IsActive =
            PlusControl.IsActive = false;

            theOne.IsActive = true;
        }

        void SwitchView(ContentView view)
        {
            // Every child is cast to ContentView, so a child of any other type would throw
            // InvalidCastException here.
            foreach (var TheView in ViewContainer.Children)
            {
                ((ContentView)TheView).IsVisible = false;
            }

            view.IsVisible = true;
        }

        async void SearchBar_SearchButtonPressed(object sender, EventArgs e)
        {
            try
            {
                await Navigation.PushPopupAsync(new WorkInProgress());
                // The WHEN value is the local time in the sortable "s" pattern.
                Analytics.TrackEvent("UserTriesToUseTheSearchBarSearch", new Dictionary<string, string>
                {
                    { "WHEN", $"{DateTime.Now.ToString("s")}" }
                });
            }
            catch (Exception ex)
            {
                // Any failure from the push or the tracking call is posted through the resolved
                // app-center service instead of propagating from this async void handler.
                var appCenter = AppContainer.Container.Resolve<IAppCenterEventHandlerService>();
                await appCenter.PostExceptionAsync(ex);
            }
            finally
            {
                // Runs on every path, including after an exception.
                UserDialogs.Instance.HideLoading();
            }
        }

        async Task ShowResultFromSearch()
        {
            // A new popup is built on each call, and its summary handler is attached before it is
            // pushed.
            _resultWindow = new SearchResultPopup();
            _resultWindow.ReadyToPushSummaryPage += ResultWindow_ReadyToPushSummaryPage;
            await Navigation.PushPopupAsync(_resultWindow);
            // The list is assigned only after the push has completed.
            _resultWindow.ResultList = _searchResultList;
            UserDialogs.Instance.HideLoading();
        }

        async void ResultWindow_ReadyToPushSummaryPage(object sender, EventArgs e)
        {
        }

        async void SummaryFromSearch_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            try
            {
                // A sender that is not a Summary throws here and is caught below.
                var summary = (Summary)sender;
                if (summary.IsDone)
                {
                    // The flag is reset before the results are shown, so the next time IsDone
                    // becomes true the results are shown again.
                    summary.IsDone = false;
                    await ShowResultFromSearch();
                }
            }
            catch (Exception)
            {


            }
        }

        private async void Search_Focused(object sender, FocusEventArgs e)
        {
            // With the date option already selected, focusing the bar opens the date prompt
            // straight away, without waiting for a Checked event.
            await Option.MakeItAppear();
            if (Option.TheCheckedOne == SearchOption.DATE)
            {
                await OptionSearchFromDate();
            }
        }

        private async void Search_Unfocused(object sender, FocusEventArgs e)
        {
            await Option.MakeItDisappear();
        }

        private void Search_TextChanged(object sender, TextChangedEventArgs e)
        {
            // The null-conditional keeps a null Text as null instead of throwing.
            Search.Text = Search.Text?.ToUpper();
        }
    }
}

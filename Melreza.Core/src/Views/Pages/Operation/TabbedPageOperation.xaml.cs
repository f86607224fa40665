/*
 * Hosts the operation tabs, including the Naissance, Sortie and food chain notification pages,
 * sets the title icon and localized title, and hides the loading indicator once it is built. When
 * it disappears, it clears CanF5 on those three pages so their refresh timers stop on the next
 * tick. When it appears, it sets the flag back to true.
 */
using Acr.UserDialogs;
using Melreza.Core.BU.Interface;
using SyneRex.CoreShared.DependencyInjection;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Localization = Melreza.Core.Localisation.AppResources;

namespace Melreza.Core.Views.Pages.Operation
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class TabbedPageOperation :TabbedPage
    {
        public TabbedPageOperation()
        {
            InitializeComponent();
            NavigationPage.SetTitleIcon(this, "operation_blanc.png");
            Title = Localization.MenuOperation;
            UserDialogs.Instance.HideLoading();
        }

        protected override void OnDisappearing()
        {
            NaissanceTabbedPagePage.CanF5 = false;
            SortieTabbedPagePage.CanF5 = false;
            FoodChainNotificationTabbedPage.CanF5 = false;
            base.OnDisappearing();
        }

        protected override void OnAppearing()
        {
            if (!NaissanceTabbedPagePage.CanF5)
                NaissanceTabbedPagePage.CanF5 = true;
            // For SortieTabbedPage this only sets the flag; a timer that has already stopped
            // starts again only when that page's own OnAppearing or StartRefreshing runs.
            if (!SortieTabbedPagePage.CanF5)
                SortieTabbedPagePage.CanF5 = true;
            if (!FoodChainNotificationTabbedPage.CanF5)
                FoodChainNotificationTabbedPage.CanF5 = true;
            base.OnAppearing();
        }
    }
}

/*
 * Builds a slide-out menu page: a bold white header label above a MenuListView, stacked vertically
 * on the themed page background. The constructor calls CreateMenu, which replaces Menu and Content
 * on every call, then sets the title again.
 */
using Xamarin.Forms;
using Rg.Plugins.Popup.Pages;
using SyneRex.CoreShared.Common;
using Melreza.Core.Localisation;
using Melreza.Core.Views.Pages.Accueil.Control;

namespace Melreza.Core.Views.Pages.Accueil
{
    public class MenuPage : ContentPage
    {
        public ListView Menu { get; set; }

        public MenuPage()
        {
            CreateMenu();
            Title = AppResources.MenuMenu;
        }

        public void CreateMenu()
        {
            Menu = new MenuListView();
            Icon = "hamburger.png";

            Title = AppResources.MenuMenu;

            // A dynamic resource makes the background follow later changes to the
            // PageBackgroundColor application resource instead of a fixed color.
            base.SetDynamicResource(BackgroundColorProperty, "PageBackgroundColor");

            var stack = new StackLayout { Spacing = 1 };
            stack.VerticalOptions = LayoutOptions.FillAndExpand;
            stack.SetDynamicResource(BackgroundColorProperty, "PageBackgroundColor");
            stack.Children.Add(new ContentView
            {
                Content = new Label
                {
                    TextColor = Color.White,
                    FontSize = EleveurStyles.defaultTextSize + 2,
                    FontAttributes = FontAttributes.Bold,
                    FontFamily = EleveurStyles.defaultFontFamilyMenu,
                    Text = AppResources.MenuMenu
                },
                Padding = EleveurStyles.slideMenuPadding
            });

            // Added after the header so the list sits beneath it, and FillAndExpand lets the stack
            // take the page's full height.
            stack.Children.Add(Menu);
            Content = stack;
        }
    }
}

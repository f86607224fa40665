/*
 * Builds the app's menu list: a header grid that shows a logo chosen by affiliation code, items
 * taken from MenuListData, and each item drawn as a MenuCell at a fixed height. The constructor
 * does all the setup in one pass.
 */
using System;
using System.Threading.Tasks;
using SyneRex.CoreShared.DependencyInjection;
using SyneRex.CoreShared.Managers;
using SyneRex.CoreShared.Models;
using Autofac;
using Melreza.Core.Config;
using Xamarin.Forms;

namespace Melreza.Core.Views.Pages.Accueil.Control
{
    public class MenuListView : ListView
    {
        public MenuListView()
        {
            var data = new MenuListData();

            // The logo goes in column 1, row 2, so the 10-unit side columns act as margins and the
            // 30- and 80-unit rows leave 110 units of empty space above it.
            var nv_grid = new Grid {
                ColumnDefinitions = {
                    new ColumnDefinition { Width = 10 },
                    new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) },
                    new ColumnDefinition { Width = 10 }
                },
                RowDefinitions = {
                    new RowDefinition { Height = 30 },
                    new RowDefinition { Height = 80 },
                    new RowDefinition { Height = GridLength.Auto },
                    new RowDefinition { Height = 10 }
                }
            };
            // Dynamic resources follow later changes to "PageBackgroundColor", so the header and
            // the list recolor together.
            nv_grid.SetDynamicResource(BackgroundColorProperty, "PageBackgroundColor");

            _ = Task.Run(async () => await AppContainer.Container.Resolve<IUserManager>()
                    .GetUser("CurrentUser")).Result;

            if (MelrezaConfiguration.Affiliation_CODE == MelrezaConfiguration.VELVALIN_CODE)
            {
                nv_grid.Children.Add(new Image
                {
                    HeightRequest = 60,
                    Source = "logowhite.png"
                }, 1, 2);
            }
            else
            {
                // Any affiliation other than the Velvalin code falls through to this logo, which
                // gets no height request and sizes itself.
                nv_grid.Children.Add(new Image { Source = "ralvatec_logo_white.png" }, 1, 2);
            }

            // A ListView header scrolls with the items.
            Header = nv_grid;

            ItemsSource = data;
            VerticalOptions = LayoutOptions.FillAndExpand;

            this.SetDynamicResource(BackgroundColorProperty, "PageBackgroundColor");
            HorizontalOptions = LayoutOptions.FillAndExpand;
            // Every row uses this 50-unit height.
            RowHeight = 50;

            // The template creates one MenuCell for each item in data.
            var cell_template = new DataTemplate(typeof(MenuCell));
            ItemTemplate = cell_template;
        }
    }
}

/*
 * Builds a home menu by placing eight icon tiles, each an image file and a label, in the
 * XAML-declared Grid: three per row across two rows, then two in the third.
 */
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using Melreza.Core.Views.CustomControls;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Melreza.Core.Views.Pages.Accueil
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class HomePage : ContentPage
    {
        private readonly List<Icon> _iconMenuList;
        public HomePage()
        {
            // Must run first, because it creates the XAML Grid that the Add calls below use.
            InitializeComponent();

            _iconMenuList = new List<Icon>
            {

            };

            // The two numbers are column then row, so this tile sits at the top-left cell.
            Grid.Children.Add(new Icon("ic_caddie_noir.png", "Acheter"), 0, 0);


            Grid.Children.Add(new Icon("ic_main_noir.png", "Vendre"), 1, 0);

            
            Grid.Children.Add(new Icon("ic_logout_rouge.png", "Sortie"), 2, 0);

            
            Grid.Children.Add(new Icon("ic_barcode.png", "Naissance"), 0, 1);

            
            Grid.Children.Add(new Icon("ic_camion_noir.png", "Transport"), 1, 1);
            
            Grid.Children.Add(new Icon("ic_list_melreza_noir.png", "Mes bovins"), 2, 1);

            // The third row starts here and holds only two tiles.
            Grid.Children.Add(new Icon("ic_lis_operations_noir.png", "Opération"), 0, 2);

            Grid.Children.Add(new Icon("ic_favoris_noir.png", "Favoris"), 1, 2);
        }
    }
}

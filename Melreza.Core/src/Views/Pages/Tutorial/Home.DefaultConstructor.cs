/*
 * Constructs the Home popup page, whose content is declared in XAML.
 */
using Rg.Plugins.Popup.Pages;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Melreza.Core.Views.Pages.Tutorial
{
    public partial class Home : PopupPage
    {
        public Home()
        {
            // Builds the XAML-declared elements, so the page has content once constructed.
            InitializeComponent();
        }
    }
}

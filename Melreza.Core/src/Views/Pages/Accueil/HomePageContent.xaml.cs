/*
 * Content view whose Add method appends any view to the MainStack layout declared in its XAML, so
 * callers fill the home page after construction.
 */
using SyneRex.CoreShared.Common;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Melreza.Core.Localisation;

namespace Melreza.Core.Views.Pages.Accueil
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class HomePageContent : ContentView
    {
        public HomePageContent()
        {
            // Must run first, since it creates MainStack, which Add relies on.
            InitializeComponent();
        }

        internal void Add(View element)
        {
            this.MainStack.Children.Add(element);
        }

        private void Close_Tapped(object sender, System.EventArgs e)
        {
        }
    }
}

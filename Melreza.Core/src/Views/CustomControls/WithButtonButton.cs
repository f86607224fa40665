/*
 * Content view whose content comes entirely from its XAML; the code only loads it.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Melreza.Core.Views.CustomControls
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class WithButtonButton : ContentView
    {

        public WithButtonButton()
        {
            InitializeComponent();
        }

    }
}

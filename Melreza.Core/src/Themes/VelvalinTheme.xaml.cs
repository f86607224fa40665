/*
 * Code-behind that loads the compiled XAML theme ThemeService applies when the code is not
 * "VELVALIN".
 */
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Melreza.Core.Themes
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class VelvalinTheme : ResourceDictionary
    {
        public VelvalinTheme()
        {
            InitializeComponent();
        }
    }
}

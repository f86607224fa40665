/*
 * A StackLayout whose contents come from its paired XAML, compiled at build time.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Melreza.Core.Views.Pages.Melreza.Control
{
    [XamlCompilationAttribute(XamlCompilationOptions.Compile)]
    public partial class TroupeauStack : StackLayout
    {
        public TroupeauStack()
        {
            // Loads the XAML-declared children; without this call they never appear.
            InitializeComponent();
        }
    }
}

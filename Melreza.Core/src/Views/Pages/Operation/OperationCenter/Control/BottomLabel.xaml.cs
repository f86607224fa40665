/*
 * A Label subclass whose look comes from its build-compiled XAML.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Melreza.Core.Views.Pages.Operation.OperationCenter.Control
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class BottomLabel : Label
    {
        public BottomLabel()
        {
            // Applies the XAML markup; without this call it stays a plain Label.
            InitializeComponent();
        }
    }
}

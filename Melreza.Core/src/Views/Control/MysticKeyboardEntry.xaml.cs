/*
 * Entry whose constructor loads its XAML and then clears Text and Keyboard, overriding anything
 * the markup set.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Melreza.Core.Views.Control
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MysticKeyboardEntry : Entry
    {
        public MysticKeyboardEntry()
        {
            InitializeComponent();
            Text = null;
            Keyboard = null;
        }
    }
}

/*
 * Extends ScrollView with one bindable flag, IsAlwaysVisibleEnabled, held by the bindable property
 * system rather than a field.
 */
using Xamarin.Forms;
using Xamarin.Forms.Shapes;

namespace Melreza.Core.Views.CustomControls
{
    public class CustomScrollBarView : ScrollView
    {

        /// <summary>
        /// The default of true means the flag is on until a binding, style or setter changes it.
        /// </summary>
        public static readonly BindableProperty IsAlwaysVisibleEnabledProperty = BindableProperty.Create(nameof(IsAlwaysVisibleEnabled), typeof(bool), typeof(CustomScrollBarView), true);

        public bool IsAlwaysVisibleEnabled
        {
            get { return (bool)GetValue(IsAlwaysVisibleEnabledProperty); }
            set { SetValue(IsAlwaysVisibleEnabledProperty, value); }
        }

        public CustomScrollBarView()
        {

        }
    }
}

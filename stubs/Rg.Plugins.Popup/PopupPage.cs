// Stand-in for the Rg.Plugins.Popup package: PopupPage, a page shown above the app's pages.
using Rg.Plugins.Popup.Contracts;
using Xamarin.Forms;

namespace Rg.Plugins.Popup.Pages
{
    /// <summary>
    /// A content page pushed on the popup stack (PopupNavigation) rather than on a navigation page.
    /// </summary>
    public class PopupPage : ContentPage
    {
        public static readonly BindableProperty AnimationProperty = BindableProperty.Create(nameof(Animation), typeof(IPopupAnimation), typeof(PopupPage));

        /// <summary>
        /// How the popup comes in and goes out; nothing moves on this device, so it is only kept.
        /// </summary>
        public IPopupAnimation Animation
        {
            get => (IPopupAnimation)GetValue(AnimationProperty);
            set => SetValue(AnimationProperty, value);
        }

        /// <summary>
        /// Asked when the user taps outside the popup: true lets the popup close.
        /// </summary>
        protected virtual bool OnBackgroundClicked()
        {
            return true;
        }

        /// <summary>
        /// Called once the popup has finished coming in, right after it appears here.
        /// </summary>
        protected virtual void OnAppearingAnimationEnd()
        {
        }

        /// <summary>
        /// The back key: false lets the popup close, true keeps it.
        /// </summary>
        protected override bool OnBackButtonPressed()
        {
            return false;
        }

        internal void SendAppearingAnimationEnd()
        {
            OnAppearingAnimationEnd();
        }
    }
}

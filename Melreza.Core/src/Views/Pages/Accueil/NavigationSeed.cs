/*
 * Navigation page that styles its bar per runtime platform: black bar text on iOS, macOS, UWP and
 * Android, a white bar on Android, and the themed page background on the other three.
 */
using Xamarin.Forms;

namespace Melreza.Core.Views.Pages.Accueil
{
    public class NavigationSeed : NavigationPage
    {
        private readonly Page _page;

        public NavigationSeed()
        {
            // With no root page, _page stays null, so no navigation bar flag is set.
            SetOnPlateform();
        }

        public NavigationSeed(Page page)
            : base(page)
        {
            Title = "";
            _page = page;
            SetOnPlateform();
        }

        private void SetOnPlateform()
        {
            // Other platform names match no case and get no bar styling.
            switch (Device.RuntimePlatform)
            {
                case Device.iOS:
                case Device.macOS:
                case Device.UWP:
                    base.SetDynamicResource(BackgroundColorProperty, "PageBackgroundColor");
                    this.BarTextColor = Color.Black;
                    break;
                case Device.Android:
                    this.BarBackgroundColor = Color.White;
                    this.BarTextColor = Color.Black;
                    break;
            }
            // Only the constructor's root page is marked; pages pushed later keep their own
            // setting.
            if (_page != null)
                SetHasNavigationBar(_page, true);
        }
    }
}

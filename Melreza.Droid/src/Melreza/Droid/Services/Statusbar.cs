/*
 * Sets the status bar colour of the current activity's window from a Xamarin.Forms colour.
 */
using Android.OS;
using SyneRex.CoreShared.Services;
using Plugin.CurrentActivity;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

namespace Melreza.Droid.Services
{
    public class Statusbar : IStatusBarPlatformSpecific
    {
        public Statusbar()
        {

        }

        public void SetStatusBarColor(Color color)
        {
            // Window.SetStatusBarColor exists only from API level 21, so on older devices nothing
            // happens.
            if ((int)Build.VERSION.SdkInt >= 21)
            {
                var window = CrossCurrentActivity.Current.Activity.Window;
                var androidColor = color.ToAndroid();
                window.SetStatusBarColor(androidColor);
            }         
        }
    }
}

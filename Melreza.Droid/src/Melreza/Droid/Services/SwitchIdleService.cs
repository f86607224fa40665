/*
 * Keeps the screen on, or lets it sleep, by setting or clearing KeepScreenOn on the activity's
 * window.
 */
using Android.App;
using Android.OS;
using Android.Views;
using Melreza.Core.Service.Interface;
using Xamarin.Forms;

namespace Melreza.Droid.Services

{
    public class SwitchIdleService : ISwitchIdleService
    {
        public void SwitchIt(bool state)
        {
            // Forms.Context must be an Activity; otherwise the cast gives null and reading Window
            // throws.
            Window window = (Forms.Context as Activity).Window;
            if (state)
            {
                window.AddFlags(WindowManagerFlags.KeepScreenOn);
            }
            else
            {
                window.ClearFlags(WindowManagerFlags.KeepScreenOn);
            }
        }
    }
}

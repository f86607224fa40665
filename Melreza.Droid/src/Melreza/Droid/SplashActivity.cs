/*
 * Launcher activity, shown with the splash theme, that immediately starts MainActivity and
 * forwards any intent extras. Because NoHistory is set, it is not kept in the back stack.
 */
namespace Melreza.Droid
{
    using System;
    using Android.App;
    using Android.Content;
    using Android.OS;
    using AndroidHUD;
    using Xamarin.Forms;
    using Xamarin.Forms.Platform.Android;
    using Xamarin.Forms.Platform.Android.AppCompat;


    [Activity(Label = "Mobile Melreza", Icon = "@drawable/icon", MainLauncher = true, NoHistory = true, Theme = "@style/Splash",
              ScreenOrientation = Android.Content.PM.ScreenOrientation.Portrait)]
    public class SplashActivity : Activity
    {
        protected override void OnCreate(Bundle savedInstanceState)
        {
            try
            {
                base.OnCreate(savedInstanceState);
                // With extras, ClearTop brings an existing MainActivity to the top, closing any
                // activities above it, and the extras are copied across. Without extras,
                // MainActivity is started plainly.
                if (Intent.Extras != null)
                {
                    var intent = new Intent(this, typeof(MainActivity));
                    intent.AddFlags(ActivityFlags.ClearTop);
                    intent.PutExtras(Intent.Extras);
                    StartActivity(intent);
                }
                else
                {
                    var intent = new Intent(this, typeof(MainActivity));
                    StartActivity(intent);
                }
            }
            catch (Exception)
            {
            }
        }

        public static void SetIcon(Context ctx, int cnt)
        {
        }
    }
}

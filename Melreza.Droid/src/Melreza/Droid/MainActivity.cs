/*
 * Hosts the shared Xamarin.Forms app on Android. On creation it registers platform service
 * implementations in an Autofac builder, starts the popup, dialog, analytics, Essentials, Forms
 * and ZXing plugins, and stores the screen size in density-independent units. It then installs
 * unhandled-exception hooks and passes the builder, still unbuilt, to the shared App, so every
 * registration must come before LoadApplication. Rotation and keyboard changes are handled in
 * place, and the stored screen size is recomputed each time. Permission results are forwarded to
 * the Permissions plugin.
 */
using System;

using Acr.UserDialogs;

using Android.App;
using Android.Content.PM;
using Android.OS;
using Android.Runtime;
using Android.Util;
using SyneRex.CoreShared.Data;

using AndroidX.AppCompat.App;


using Autofac;

using Melreza.Core;
using Melreza.Core.Helpers;
using Melreza.Core.Service;
using Melreza.Core.Service.Interface;
using Melreza.Droid.Services;

using Microsoft.AppCenter;
using Microsoft.AppCenter.Analytics;
using Microsoft.AppCenter.Crashes;

using Plugin.CurrentActivity;

using Rg.Plugins.Popup;

using System.Threading.Tasks;

using Xamarin.Essentials;

using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using Plugin.Permissions;

namespace Melreza.Droid
{
    /// <summary>
    /// Because these ConfigurationChanges are declared, Android calls OnConfigurationChanged
    /// instead of recreating the activity, which is why the screen size is refreshed there;
    /// MainLauncher is false, so another activity must start this one.
    /// </summary>
    [Activity(Label = "Mobile Melreza", Icon = "@drawable/icon", Theme = "@style/MainTheme", MainLauncher = false, ConfigurationChanges = ConfigChanges.ScreenSize | ConfigChanges.Orientation | ConfigChanges.KeyboardHidden | ConfigChanges.Keyboard | ConfigChanges.LayoutDirection)]
    public class MainActivity : FormsAppCompatActivity
    {
        /// <summary>
        ///   Method in charge of the activity
        ///   This is a view of the creation of the MainActivity
        ///   Create IOC container
        ///   Register the instance that we want to link to Xamarin Forms
        ///   Managed exceptions
        /// </summary>
        /// <param name="bundle"></param>
        protected override void OnCreate(Bundle bundle)
        {
            // The AndroidRuntimeException clause must stay before the Java.Lang.Exception clause
            // because it is a subtype; exceptions it catches produce no analytics event.
            try
            {
                //Create IOC container
                var builder = new ContainerBuilder();

                //INTERFACE TO REGISTER
                builder.RegisterType<DroidSQLite>().As<ISqLite>().SingleInstance();
                // SingleInstance makes each of these interfaces resolve to one shared object for
                // the lifetime of the container built from this builder.
                builder.RegisterType<BarcodeService>().As<IBarcodeService>().SingleInstance();
                builder.RegisterType<BuildNumberProvider>().As<IBuildNumberProvider>().SingleInstance();
                builder.RegisterType<SwitchIdleService>().As<ISwitchIdleService>().SingleInstance();
                builder.RegisterType<UpdateService>().As<IUpdateService>().SingleInstance();
                builder.RegisterType<MystifySoftKeyboardService>().As<IMystifySoftKeyboardService>().SingleInstance();
                builder.RegisterType<BluetoothPlateformSpecificic>().As<IBluetoothPlateformSpecificic>().SingleInstance();
                builder.RegisterType<Statusbar>().As<SyneRex.CoreShared.Services.IStatusBarPlatformSpecific>().SingleInstance();

                //POPUP : init popup
                Popup.Init(this);

                // Analytics.TrackEvent in the Java exception handler below only reports once this
                // call has run, so failures thrown earlier in setup go unreported.
                AppCenter.Start("YOUR_APPCENTER_APP_SECRET", typeof(Analytics), typeof(Crashes));

                CrossCurrentActivity.Current.Init(this, bundle);
                UserDialogs.Init(this);

                // Pixels divided by density gives density-independent units, truncated by the
                // cast: 1920 px at density 3.0 gives 640.
                global::Melreza.Core.App.ScreenHeight = (int)(Resources.DisplayMetrics.HeightPixels / Resources.DisplayMetrics.Density);
                global::Melreza.Core.App.ScreenWidth = (int)(Resources.DisplayMetrics.WidthPixels / Resources.DisplayMetrics.Density);

                // Forces the light theme whatever the system night-mode setting is.
                AppCompatDelegate.DefaultNightMode = AppCompatDelegate.ModeNightNo;

                base.OnCreate(bundle);

                Xamarin.Essentials.Platform.Init(this, bundle);
                Xamarin.Forms.Forms.Init(this, bundle);

                // The ZXing Forms renderers need this before any scanner view is shown.
                ZXing.Net.Mobile.Forms.Android.Platform.Init();

                //MANAGED EXCEPTIONS
                Java.Lang.Thread.DefaultUncaughtExceptionHandler = new CustomExceptionHandler(Java.Lang.Thread.DefaultUncaughtExceptionHandler);

                // Runs when a managed exception reaches the Android runtime on a Java-hosted
                // thread.
                AndroidEnvironment.UnhandledExceptionRaiser += delegate (object sender, RaiseThrowableEventArgs args)
                {
                    // Pauses only when a debugger is attached.
                    System.Diagnostics.Debugger.Break();
                    // Leaving the throwable unhandled lets the runtime end the process and report
                    // the crash for exceptions raised through this path.
                    args.Handled = false;
                };


                // This handler only breaks into the debugger; it does not stop the process from
                // ending.
                AppDomain.CurrentDomain.UnhandledException += delegate (object sender, UnhandledExceptionEventArgs args)
                {
                    System.Diagnostics.Debugger.Break();
                };
                // The handler does not call SetObserved, so the exception stays unobserved.
                System.Threading.Tasks.TaskScheduler.UnobservedTaskException += delegate (object sender, System.Threading.Tasks.UnobservedTaskExceptionEventArgs args)
                {
                    System.Diagnostics.Debugger.Break();
                };


                //we load the content of the application that we want to display
                LoadApplication(new App(builder));
            }
            //BEGIN OF MANAGING EXCEPTIONS
            //MANAGE THE FORM EXCEPTION
            catch (AndroidRuntimeException ex)
            {
                //catch all android exceptions
            }
            //MANAGE THE RUNTIME EXCEPTION
            catch (Java.Lang.Exception java_exception_runtime)
            {
                // Catched the Java exeception

                // event name with android problem
                var eventName = "--CRASH-APP-CRASH--";
                // error message
                var messageDetails = java_exception_runtime.Message;
                // source of the error message
                var source = java_exception_runtime.Source;
                // the error message stack
                var stackTracknew = java_exception_runtime.StackTrace;

                // Crash Info Dictionary
                var crashDatainformation = new System.Collections.Generic.Dictionary<string, string>();
                // Dictionary.Add throws on a duplicate key; the three keys here are distinct, and
                // Source or StackTrace may be null.
                crashDatainformation.Add("REASON", messageDetails);
                crashDatainformation.Add("SOURCE", source);
                crashDatainformation.Add("STACKTRACE", stackTracknew);
                Analytics.TrackEvent(eventName, crashDatainformation);
            }
        }

        public override void OnRequestPermissionsResult(int requestCode, string[] permissions, [GeneratedEnum] Android.Content.PM.Permission[] grantResults)
        {
            // Lets Plugin.Permissions complete its pending permission request before the base
            // activity handles the same result.
            PermissionsImplementation.Current.OnRequestPermissionsResult(requestCode, permissions, grantResults);
            base.OnRequestPermissionsResult(requestCode, permissions, grantResults);
        }

        public override void OnConfigurationChanged(Android.Content.Res.Configuration newConfig)
        {
            // A Java exception thrown here is swallowed, and if it comes from the size update, the
            // base call is skipped.
            try
            {

                // Same formula as in OnCreate; after rotation a 640 by 360 screen is stored as 360
                // by 640.
                global::Melreza.Core.App.ScreenHeight = (int)(Resources.DisplayMetrics.HeightPixels / Resources.DisplayMetrics.Density);
                global::Melreza.Core.App.ScreenWidth = (int)(Resources.DisplayMetrics.WidthPixels / Resources.DisplayMetrics.Density);

                // The base call lets Forms apply the new configuration after the stored size is
                // updated.
                base.OnConfigurationChanged(newConfig);
            }
            catch (Java.Lang.Exception)
            {
            }
        }
    }
}

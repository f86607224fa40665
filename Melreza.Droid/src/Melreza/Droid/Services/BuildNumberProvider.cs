/*
 * Reads the installed app's own package info from the Android package manager to report its
 * version code and version name.
 */
using SyneRex.CoreShared.Data;
using Android.Content;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using Android.OS;
using Android.Graphics;
using Xamarin.Forms;
using Android;

namespace Melreza.Droid.Services
{
    public class BuildNumberProvider : IBuildNumberProvider
    {
        /// <summary>
        /// Returns the integer versionCode, for example 12, while GetBuildVersion returns the
        /// display string, for example "1.2.0". Both look up the package with no flags on every
        /// call.
        /// </summary>
        public int GetBuildNumber()
        {
            Android.Content.Context context = global::Android.App.Application.Context;
            Android.Content.PM.PackageManager manager = context.PackageManager;
            Android.Content.PM.PackageInfo info = manager.GetPackageInfo(context.PackageName, 0);
            return info.VersionCode;
        }
        public string GetBuildVersion()
        {
            Android.Content.Context context = global::Android.App.Application.Context;
            Android.Content.PM.PackageManager manager = context.PackageManager;
            Android.Content.PM.PackageInfo info = manager.GetPackageInfo(context.PackageName, 0);
            return info.VersionName;
        }
    }
}

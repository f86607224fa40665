// Stand-in for the Xamarin.Essentials package: VersionTracking, giving the version of the program that runs the app.
using System;
using System.Reflection;

namespace Xamarin.Essentials
{
    /// <summary>
    /// On a phone these are the installed package's version name and build number. Here the
    /// starting program's assembly version gives both: its first three parts are the version, its
    /// fourth the build.
    /// </summary>
    public static class VersionTracking
    {
        private static Version Version => Assembly.GetEntryAssembly()?.GetName().Version ?? new Version(1, 0, 0, 0);

        public static string CurrentVersion => Version.ToString(3);

        public static string CurrentBuild => Math.Max(Version.Revision, 0).ToString();
    }
}

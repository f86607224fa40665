/*
 * Checks for a newer release by scraping the app's Play Store page, and opens the store listing.
 * IsUpdateAvailable compares the version text found on the page with the caller's version string.
 * GoToStore opens the store app and falls back to the web page.
 */
using Android.Content;
using Android.Net;
using Melreza.Core.Service.Interface;
using Xamarin.Forms;
using System;
using System.Net;
using SyneRex.CoreShared.Connectivity;
using SyneRex.CoreShared.DependencyInjection;
using SyneRex.CoreShared.Logger;

namespace Melreza.Droid.Services
{
    public class UpdateService : IUpdateService
    {
        /// <summary>
        /// Fixed package id used for the lookup and the store links; GetBundleId instead reads the
        /// running package's name.
        /// </summary>
        public const string PACKAGENAME = "melreza.velvalin.be";

        public string GetBundleId()
        {
            return Android.App.Application.Context.PackageName;
        }

        /// <summary>
        /// Downloads the page synchronously, blocking the caller until it arrives or the request
        /// fails.
        /// </summary>
        public bool IsUpdateAvailable(string buildVersion)
        {
            try
            {
                string link = "https://play.google.com/store/apps/details?id=" + PACKAGENAME + "&hl=en";

                using (WebClient client = new WebClient())
                {
                    // The version is the text between this marker and the next </span>; for
                    // example "...>2.3.1</span>" yields "2.3.1".
                    var begin = "Current Version</div><span class=\"htlgb\"><div><span class=\"htlgb\">";
                    var end = "</span>";
                    
                    string webData = client.DownloadString(link);

                    // If the start marker is missing, IndexOf gives -1 and no update is reported.
                    int Begin_index = webData.IndexOf(begin, StringComparison.InvariantCultureIgnoreCase);
                    if (Begin_index < 0)
                    {
                        return false;
                    }
                    int Begin_position = Begin_index + begin.Length;
                    // If no closing tag follows, End_position is -1 and Substring throws, which
                    // the catch turns into false.
                    int End_position = webData.IndexOf(end, Begin_position, StringComparison.Ordinal);
                    string new_version = Convert.ToString(webData.Substring(Begin_position, End_position - Begin_position).Trim());

                    // Any difference counts as an update, including an older store version or a
                    // different format such as "2.3" against "2.3.0".
                    if (new_version.ToString() != buildVersion.ToString())
                    {
                        return true;
                    }                    
                }

                return false;
            }
            catch (Exception)
            {
                // Network, parsing and null-argument failures all report no update.
                return false;
            }
        }

        /// <summary>
        /// langue only sets the hl parameter of the web fallback address.
        /// </summary>
        public void GoToStore(string langue)
        {
            try
            {
                var intent = new Intent(Intent.ActionView);
                intent.SetData(Android.Net.Uri.Parse("market://details?id=" + PACKAGENAME));
                // NewTask is required to start an activity from the application context.
                intent.SetFlags(ActivityFlags.NewTask);
                Android.App.Application.Context.StartActivity(intent);
            }
            catch (Exception)
            {
                Device.OpenUri(new System.Uri("https://play.google.com/store/apps/details?id=" + PACKAGENAME + "&hl=" + langue));
            }
        }
    }
}

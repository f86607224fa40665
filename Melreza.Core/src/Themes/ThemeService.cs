/*
 * Swaps the app's theme at runtime. It clears the current application's merged resource
 * dictionaries, then adds RalvatecTheme or VelvalinTheme depending on
 * MelrezaConfiguration.RALVATEC_CODE. Finally it pushes that theme's "StatusBarColor" to the
 * platform through DependencyService. Application.Current and its Resources must already exist
 * when this runs.
 */
using SyneRex.CoreShared.Common;
using Melreza.Core.Common.Constant;
using SyneRex.CoreShared.DependencyInjection;
using SyneRex.CoreShared.Helpers;
using SyneRex.CoreShared.Services;
using Plugin.Connectivity;
using Rg.Plugins.Popup.Services;
using Rg.Plugins.Popup.Pages;
using Xamarin.Forms;
using SyneRex.CoreShared.Data;
using SyneRex.CoreShared.Common.Enum;
using SyneRex.CoreShared.Logger;
using Autofac;
using Melreza.Core.Config;
using SyneRex.CoreShared.Managers;
using SyneRex.CoreShared.Models;
using SyneRex.CoreShared.Common.Extension;
using Melreza.Core.Service.Interface;
using System.Net.Http;
using Melreza.Core.Common;
using Xamarin.Essentials;
using System.Net.Http.Headers;
using System.Security.Cryptography.X509Certificates;
using SyneRex.CoreShared.Common.Theme;
using Microsoft.AppCenter;

namespace Melreza.Core.Themes
{
    public static class ThemeService
    {
        public static void ApplyAffiliationTheme()
        {

            // The blue theme is used only when the configured code equals "VELVALIN"; any other
            // value gets the green theme.
            if ("VELVALIN" == MelrezaConfiguration.RALVATEC_CODE)
            {
                // Only the merged dictionaries are replaced; keys defined directly in the
                // application's own resources stay in place.
                var mergedDictionaries = Xamarin.Forms.Application.Current.Resources.MergedDictionaries;
                if (mergedDictionaries != null)
                {
                    // Clearing first means repeated calls leave only the newly added theme merged.
                    mergedDictionaries.Clear();

                    var ralvatecTheme = new RalvatecTheme();
                    mergedDictionaries.Add(ralvatecTheme);

                    // DependencyService.Get returns null when the platform registers no
                    // implementation, and the status bar is then left as it was.
                    var statusBarPlateformSpecific = Xamarin.Forms.DependencyService.Get<IStatusBarPlatformSpecific>();

                    if (statusBarPlateformSpecific != null)
                    {
                        // The indexer throws if the theme lacks the key, and the cast requires the
                        // entry to be a Color.
                        Color barStatusColor = (Color)ralvatecTheme["StatusBarColor"];
                        statusBarPlateformSpecific.SetStatusBarColor(barStatusColor);
                    }
                }
            }
            else
            {
                var mergedDictionaries = Xamarin.Forms.Application.Current.Resources.MergedDictionaries;
                if (mergedDictionaries != null)
                {
                    mergedDictionaries.Clear();

                    var velvalinTheme = new VelvalinTheme();
                    mergedDictionaries.Add(velvalinTheme);

                    // Same steps as the branch above, using the other theme dictionary.
                    var statusBarColorKey = Xamarin.Forms.DependencyService.Get<IStatusBarPlatformSpecific>();
                    if (statusBarColorKey != null)
                    {
                        Color barStatusColor = (Color)velvalinTheme["StatusBarColor"];
                        statusBarColorKey.SetStatusBarColor(barStatusColor);
                    }
                }
            }


        }
    }
}

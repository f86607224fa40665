/*
 * Code-behind for a compiled XAML resource dictionary. ThemeService applies it when the configured
 * code is "VELVALIN" and reads its "StatusBarColor" entry, so the XAML must define that key as a
 * Color.
 */
using Melreza.Core.Config;
using Melreza.Core.Service.Interface;
using SyneRex.CoreShared.Common.Enum;
using SyneRex.CoreShared.Helpers;
using SyneRex.CoreShared.Services;
using Rg.Plugins.Popup.Pages;
using SyneRex.CoreShared.Common.Extension;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.StyleSheets;
using Xamarin.Forms.Xaml;

using Melreza.Core.Views.Pages.Accueil;
using Melreza.Core.Common.Constant;
using SyneRex.CoreShared.Logger;
using SyneRex.CoreShared.Managers;
using Melreza.Core.BU.Interface;
using Melreza.Core.Common;
using SyneRex.CoreShared.Common.Theme;

namespace Melreza.Core.Themes
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class RalvatecTheme : ResourceDictionary
    {
        public RalvatecTheme()
        {
            // Loads the compiled XAML entries. Without this call the dictionary is empty and the
            // StatusBarColor lookup fails.
            InitializeComponent();
        }
    }
}

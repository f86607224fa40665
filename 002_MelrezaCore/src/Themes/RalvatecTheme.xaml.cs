using Melreza.Core.Config;
using Melreza.Core.DependencyInjection;
using Melreza.Core.Helper;
using Melreza.Core.Service.Interface;
using SyneRex.CoreShared.Common.Enum;
using SyneRex.CoreShared.Helpers;
using SyneRex.CoreShared.Services;
using Rg.Plugins.Popup.Pages;
using SyneRex.CoreShared.Common.Localisation;
using SyneRex.CoreShared.Common.Extension;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.StyleSheets;
using Xamarin.Forms.Xaml;

using Melreza.Core.Views.Pages.Accueil;
using Melreza.Core.Models.Deal.Serializable;
using Melreza.Core.Common.Constant;
using SyneRex.CoreShared.App;
using SyneRex.CoreShared.Logger;
using Melreza.Core.Handler;
using Melreza.Core.BLL.Handler.Interface;
using SyneRex.CoreShared.Repository;
using SyneRex.CoreShared.Managers;
using Melreza.Core.BU.Interface;
using Melreza.Core.Common;
using Melreza.Core.DependencyInjection.Service;
using SyneRex.CoreShared.Common.Paged;
using SyneRex.CoreShared.Utils;
using SyneRex.CoreShared.Navigation;
using SyneRex.CoreShared.Common.Theme;
using Melreza.Core.UserControls;

namespace Melreza.Core.Themes
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class RalvatecTheme : ResourceDictionary
    {
        /// <summary>
        /// Loads the blue colour set; it defines the same keys as the green theme, including
        /// StatusBarColor, which ThemeService reads by name.
        /// </summary>
        public RalvatecTheme()
        {
            InitializeComponent();
        }
    }
}

namespace Melreza.Core.Views.Pages.Tutorial
{
    using Acr.UserDialogs;
    using Autofac;
    using Melreza.Core.API;
    using Melreza.Core.API.Service.Institutionnel;
    using Melreza.Core.API.Service.Tutorial;
    using Melreza.Core.Common.CustomException;
    using Melreza.Core.Common.Exception;
    using Melreza.Core.Common.Manager;
    using Melreza.Core.Databases.Manager;
    using Melreza.Core.Entity.Base;
    using Melreza.Core.Entity.Institutionnel;
    using Melreza.Core.Entity.Security;
    using Melreza.Core.Entity.Tutorial;
    using Melreza.Core.Resources.Language;
    using Rg.Plugins.Popup.Extensions;
    using Rg.Plugins.Popup.Pages;
    using Rg.Plugins.Popup.Services;
    using Xamarin.Forms;
    using Xamarin.Forms.Xaml;
    using static Melreza.Core.Entity.Base.DataEnum;

    public partial class Home : PopupPage
    {
   
    }
}

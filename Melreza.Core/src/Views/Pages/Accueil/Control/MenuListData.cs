/*
 * The fixed side-menu entries, in display order: profile, synchronisation, settings, helpdesk
 * contact and logout. Each entry pairs a localised title, an icon file name and the page type to
 * open. The titles are read from AppResources when the list is constructed.
 */
using System.Collections.Generic;
using Melreza.Core.Models.Views.Pages.Accueil.Control;
using Melreza.Core.Views.Pages;
using Melreza.Core.Views.Pages.MenuPages;
using Melreza.Core.Localisation;
using Melreza.Core.Config;

namespace Melreza.Core.Views.Pages.Accueil.Control
{
    /// <summary>
    /// Deriving from List&lt;MasterButton&gt; lets callers enumerate, index or change the entries
    /// like any list.
    /// </summary>
    public class MenuListData: List<MasterButton>
    {
		public MenuListData()
		{
            // The order of the Add calls sets the order in which the entries appear.
            Add(new MasterButton() {
                Title = AppResources.SideMenuMonProfil,
                IconSource = "user.png",
                TargetType = typeof(Profil)
            });

            Add(new MasterButton() {
                Title = AppResources.SideMenuSynchronize,
                IconSource = "sync_blanc.png",
                TargetType = typeof(Synchronisation)
            });

            Add(new MasterButton() {
                Title = AppResources.SideMenuSettings,
                IconSource = "setting_blanc.png",
                TargetType = typeof(SettingPage)
            });

            Add(new MasterButton() {
                Title = AppResources.LabelContactHelpdesk,
                IconSource = "contact.png",
                TargetType = typeof(Contact)
            });

            // Logout is added last, so it sits at the bottom of the menu.
            Add(new MasterButton() {
                Title = AppResources.SideMenuSeDeconnecter,
                IconSource = "logout_blanc.png",
                TargetType = typeof(Logout)
            });
		}
    }
}

/*
 * Builds a tabbed page with one tab for each herd belonging to the current user, followed by a lot
 * list tab. The constructor waits for the user and the full herd list, then keeps only herds whose
 * NumeroOperateur equals the user's Numero_Operateur. Init styles the bar and adds the tabs. Any
 * exception there is posted through the resolved event handler service, and the page pops to the
 * root.
 */
using SyneRex.CoreShared.DependencyInjection;
using SyneRex.CoreShared.Logger;
using SyneRex.CoreShared.Managers;
using SyneRex.CoreShared.Models;
using Autofac;
using Melreza.Core.BU.Interface;
using Melreza.Core.Localisation;
using Melreza.Core.Models;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace Melreza.Core.Views.Pages.Melreza
{
    internal class MelrezaList : TabbedPage
    {
        private UserEntity _user;

        private readonly List<TroupeauEntity> _userTroupeau;

        public MelrezaList()
        {
            // Task.Run with .Result makes the constructor wait until the user has been fetched
            // before the herd filter below runs.
            _user = Task.Run(() => AppContainer.Container.Resolve<IUserManager>().GetUser("CurrentUser")).Result;
            _userTroupeau = Task.Run(() => AppContainer.Container.Resolve<ITroupeauManager>().GetAll()).Result.Where(t => t.NumeroOperateur == _user.Numero_Operateur).ToList();

            Title = AppResources.MenuBovins;
            Init();
        }

        private void Init()
        {
            try
            {
                SetDynamicResource(BarBackgroundColorProperty, "PageBackgroundColor");
                HeightRequest = 20;

                NavigationPage.SetTitleIcon(this, "melreza_blanc.png");

                foreach (TroupeauEntity troupeau in _userTroupeau)
                {
                    // Each herd tab is built from the herd's Id and is titled with that same Id.
                    Children.Add(new TabbedCattleContentPage_v2(troupeau.Id) { Title = troupeau.Id });
                }

                // The lot tab always comes after the herd tabs, so with two matching herds it is
                // the third tab.
                Children.Add(new LotList() { Title = AppResources.LabelLot });
            }
            catch (Exception ex)
            {
                AppContainer.Container.Resolve<IAppCenterEventHandlerService>().PostExceptionAsync(ex);
                Navigation.PopToRootAsync();
            }
        }
    }
}

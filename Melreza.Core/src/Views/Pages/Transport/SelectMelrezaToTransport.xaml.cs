/*
 * Lists active sortie records as buttons and opens a transport request page for the one tapped.
 * The constructor waits synchronously for all records from the sortie manager and keeps those in
 * the Actif state. It adds one typed button per record to Container. Each button carries its
 * record, which the click handler reads back and passes to DemandeDeTransport.
 */
using System;
using System.Threading.Tasks;
using Acr.UserDialogs;
using SyneRex.CoreShared.DependencyInjection;
using Melreza.Core.BU.Interface;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using System.Collections.Generic;
using System.Linq;
using SyneRex.CoreShared.Common.Enum;
using Autofac;
using Melreza.Core.Models;
using Melreza.Core.Views.CustomControls;
using SyneRex.CoreShared.Logger;
using Enumerator = SyneRex.CoreShared.Common.Enum.Enumerator;

namespace Melreza.Core.Views.Pages.Transport
{
    //thes bovins will be used to build the transport request
    [XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class SelectMelrezaToTransport : ContentPage
    {
        private ISortieManager _sortieManager;
        private IEnumerable<SortieEntity> _sortieList;
		public SelectMelrezaToTransport ()
		{
			InitializeComponent();
            NavigationPage.SetTitleIcon(this, "camion_blanc.png");
            this.Title = "Selection des bovins pour une demande de transport";
            _sortieManager = AppContainer.Container.Resolve<ISortieManager>();

            // The filter to Actif runs inside the task. Its Result is then materialized, so later
            // enumerations do not query the manager again.
            _sortieList = Task.Run(async () => (await _sortieManager.GetAll()).Where(sortie => sortie.State == Enumerator.State.Actif)).Result.ToList();
            foreach (var sortie in _sortieList.ToList())
            {
                // The count is the number of comma-separated entries in MelrezaList; for example,
                // "a,b,c" gives 3 bovins. An empty string still splits into one entry and reads as
                // 1.
                var defaultButton =
                    new DefaultButtonTyped<SortieEntity>(sortie)
                    {
                        Text =
                            "Acheteur: " + sortie.NumeroOperateurAcheteur + " Vendeur: " + sortie.NumeroOperateurVendeur +
                            " le " +
                            sortie.DateDeDeclaration.ToString("dd-MM-yyyy") + " " +
                            sortie.MelrezaList.Split(new char[] {','}).Count().ToString() + " bovins"
                    };
                defaultButton.Clicked += Button_Clicked;
                Container.Children.Add(defaultButton);
            }
        }
        private async void Button_Clicked(object sender, EventArgs e)
        {
            try
            {
                // The sender is always one of the typed buttons added in the constructor, so the
                // cast recovers the clicked record.
                var sortie = ((DefaultButtonTyped<SortieEntity>) sender).Object;
                await Navigation.PushAsync(new DemandeDeTransport(sortie));
            }
            catch (Exception exception)
            {
                await AppContainer.Container.Resolve<IAppCenterEventHandlerService>().PostExceptionAsync(exception);
            }
        }
    }
}

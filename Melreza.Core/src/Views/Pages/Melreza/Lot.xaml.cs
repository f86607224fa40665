/*
 * Shows one button for adding a lot, then one button for each lot that the resolved lot manager
 * returns. The constructor builds the add button first and then starts the asynchronous load,
 * which appends the lot buttons after it. Tapping a lot button pushes a LotModificator built with
 * that lot. Tapping the add button pushes one built with no argument.
 */
using SyneRex.CoreShared.DependencyInjection;
using SyneRex.CoreShared.Logger;
using Autofac;
using Melreza.Core.BU.Interface;
using Melreza.Core.Localisation;
using Melreza.Core.Models;
using Melreza.Core.Views.CustomControls;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Melreza.Core.Views.Pages.Melreza
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Lot : ContentPage
    {
        private ILotManager _lotManager;

        /// <summary>
        /// Holds the result of the last load, or an empty list after a failure, so the button loop
        /// then adds nothing.
        /// </summary>
        private List<LotEntity> _listLot;

        public Lot()
        {
            InitializeComponent();
            _lotManager = AppContainer.Container.Resolve<ILotManager>();

            DefaultButton addLotButton = new DefaultButton
            {
                Text = AppResources.LabelAjouterUnLot
            };
            addLotButton.Clicked += ButtonAdd_ClickedAsync;
            Container.Children.Add(addLotButton);

            // Loads the groups without blocking the constructor; the add button is already first
            // in Container, so group buttons follow it.
            _ = LoadLotsAsync();
        }

        private async Task LoadLotsAsync()
        {
            try
            {
                // ToList materialises the manager's sequence once, so the loop below works on a
                // fixed list.
                _listLot = (await _lotManager.GetAll(false)).ToList();
            }
            catch (Exception ex)
            {
                // Any failure is written to debug output only, and the page is left with just the
                // add button.
                System.Diagnostics.Debug.WriteLine(ex);
                _listLot = new List<LotEntity>();
            }

            foreach (LotEntity lot in _listLot)
            {
                // The typed button carries its entity, so the click handler reads it back through
                // Object without a lookup.
                DefaultButtonTyped<LotEntity> b = new DefaultButtonTyped<LotEntity>(lot);
                b.Text = lot.Nom;
                b.Clicked += LotButton_Clicked;
                Container.Children.Add(b);
            }
        }

        private async void LotButton_Clicked(object sender, EventArgs e)
        {
            // The cast holds because this handler is attached only to the
            // DefaultButtonTyped<LotEntity> buttons built in LoadLotsAsync.
            await Navigation.PushAsync(new LotModificator(((DefaultButtonTyped<LotEntity>)sender).Object));
        }

        private async void ButtonAdd_ClickedAsync(object sender, EventArgs e)
        {
            await Navigation.PushAsync(new LotModificator());
        }
    }
}

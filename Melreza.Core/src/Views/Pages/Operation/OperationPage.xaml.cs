/*
 * Builds a row of buttons showing item counts loaded through two managers taken from the app
 * container. The constructor resolves both managers, then queues Fetch on the main thread. Fetch
 * adds one button with the naissance count and two with the sortie count, and only the first
 * sortie button gets a click handler. Operation0_Clicked reloads the naissance items and appends
 * another count button.
 */
using System;
using SyneRex.CoreShared.DependencyInjection;
using SyneRex.CoreShared.Services;
using Autofac;
using Melreza.Core.BU.Interface;
using Xamarin.Forms.Xaml;
using System.Threading.Tasks;
using System.Linq;
using System.Collections.Generic;
using Melreza.Core.ViewModels;
using SyneRex.CoreShared.Managers;
using Melreza.Core.Models;
using Melreza.Core.Views.CustomControls;

namespace Melreza.Core.Views.Pages.Operation
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class OperationPage
    {
        private INaissanceManager _naissanceManager;
        private ISortieManager _sortieManager;
        
        public OperationPage()
        {
            InitializeComponent();

            _naissanceManager = AppContainer.Container.Resolve<INaissanceManager>();
            _sortieManager = AppContainer.Container.Resolve<ISortieManager>();
            // Fetch runs after the constructor returns, on the main thread where the stack panel's
            // children are changed, and its returned task is discarded.
            Xamarin.Forms.Device.BeginInvokeOnMainThread(() => { _ = Fetch(); });
        }

        private async Task<bool> Fetch()
        {
            IEnumerable<NaissanceEntity> naissanceItems = await _naissanceManager.GetAll(false);
            // Count() enumerates the loaded sequence, so three items give a button labelled "3".
            OperationTypeStackPanel.Children.Add(new DefaultButton() { Text = naissanceItems.Count().ToString() });

            IEnumerable<SortieEntity> sortieItems = await _sortieManager.GetAll(false);
            var defautButton = new DefaultButton() { Text = sortieItems.Count().ToString() };
            defautButton.Clicked += Defauts_Clicked;
            OperationTypeStackPanel.Children.Add(defautButton);
            OperationTypeStackPanel.Children.Add(new DefaultButton() { Text = sortieItems.Count().ToString() });

            return true;
        }

        private void Defauts_Clicked(object sender, EventArgs e)
        {
        }

        private async void Operation0_Clicked(object sender, EventArgs e)
        {
            try
            {
                IEnumerable<NaissanceEntity> naissanceItems = await _naissanceManager.GetAll(false);
                OperationTypeStackPanel.Children.Add(new DefaultButton() { Text = naissanceItems.Count().ToString() });
            }
            catch (Exception ex)
            {
                // Any error from loading is caught here and shown as an alert with the exception's
                // message, so it doesn't leave this async void handler.
                await DisplayAlert("Oooops", ex.Message, "☻");
            }
        }
    }
}

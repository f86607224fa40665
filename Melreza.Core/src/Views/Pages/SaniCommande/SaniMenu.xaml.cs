/*
 * Localized menu page with two buttons: one shows a loading indicator and pushes a RetagPage onto
 * the navigation stack, the other shows a fixed three-language alert. The constructor builds the
 * XAML controls and then fills their texts from AppResources.
 */
using System;
using Acr.UserDialogs;
using Melreza.Core.Localisation;
using Melreza.Core.Views.CustomControls;
using Melreza.Core.Views.Pages.Retag;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Melreza.Core.Views.Pages.SaniCommande
{
    [XamlCompilation(XamlCompilationOptions.Compile)]

    public partial class SaniMenu : ContentPage
    {
        #region Constructor

        public SaniMenu()
        {
            InitializeComponent();
            // INIT must follow InitializeComponent, because the labels it sets are created there.
            INIT();
        }

        #endregion

        #region Methods

        void INIT()
        {
            TitleLabel.Text = AppResources.LabelSaniCommande;
            BouclePerdue.Text = AppResources.LabelSaniCommandeBouclePerdue;
            MaterielIdentification.Text = AppResources.LabelSanicommandeToolIdentification;
        }

        #endregion

        #region Event

        async void BouclePerdue_Clicked(object sender, EventArgs e)
        {
            try
            {
                UserDialogs.Instance.ShowLoading();
                await System.Threading.Tasks.Task.Run(() =>
                {
                    // Navigation is posted to the main thread, since the surrounding task runs on
                    // a pool thread.
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        Navigation.PushAsync(new RetagPage(), true);
                    });
                });
            }
            catch (Exception)
            {
            }
            finally
            {
                // Runs on success or exception, so the indicator shown above is always hidden.
                UserDialogs.Instance.HideLoading();
            }
        }

        async void MaterielIdentification_Clicked(object sender, EventArgs e)
        {
            await UserDialogs.Instance.AlertAsync("Bientôt disponible\r\nBinnenkort beschikbaar\r\ndemnächst zur Verfügung stehen");
        }

        #endregion
    }
}

/*
 * Displays a QR code for one MelrezaEntity. Each time the page appears, OnAppearing either shows a
 * red notice for an immobilized entity or starts GenerateQr on a background task. GenerateQr gets
 * the QR string from the manager, checks connectivity, renders an image and animates the wait
 * image out and the QR image in. Every outcome, failure included, ends on the main thread, either
 * with that animation or with red text in WaitText and the loading indicator hidden.
 */
using System;
using System.Threading.Tasks;

using SyneRex.CoreShared.DependencyInjection;

using Autofac;

using Melreza.Core.BU.Interface;
using Melreza.Core.Localisation;
using Melreza.Core.Models;
using Melreza.Core.Service;

using Plugin.Connectivity;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using ZXing;

namespace Melreza.Core.Views.Pages.Melreza.Details
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Qr : ContentPage
    {
        /// <summary>
        /// Resolved once in the constructor; GenerateQr uses it to turn the QR string into an image
        /// stream.
        /// </summary>
        private IBarcodeService _barcodeService;
        private MelrezaEntity _melreza;

        public Qr(MelrezaEntity melreza)
        {
            InitializeComponent();
            _melreza = melreza;
            Title = "QR code";
            Icon = (FileImageSource)"qrsmall.png";

            WaitText.Text = AppResources.AlertLoading;

            NavigationPage.SetTitleIcon(this, (FileImageSource)"sortie_blanc.png");
            _barcodeService = AppContainer.Container.Resolve<IBarcodeService>();
        }

        public Boolean IsLoaded { get; set; }

        protected override void OnAppearing()
        {
            // Status is null-checked first; only the exact code "IMMTR" blocks generation, so a
            // missing status falls through.
            if (_melreza.Status != null && _melreza.Status.ImmobilityStatus == "IMMTR")
            {
                Device.BeginInvokeOnMainThread(() =>
                {
                    this.WaitText.Text = AppResources.AlertNoQRCodeMelrezaImmobilized;
                    WaitText.TextColor = Color.Red;
                    loading.IsVisible = false;
                });
            }
            else if (WaitImage.IsVisible)
            {
                // GenerateQr hides WaitImage after a successful render, so this condition stops a
                // later appearance from rendering the code again.
                Task.Run(() => GenerateQr());
            }

            base.OnAppearing();
        }

        private async Task GenerateQr()
        {
            try
            {
                var urlContent = await AppContainer.Container.Resolve<IMelrezaManager>().ToQRSanitelString(_melreza);

                // The manager call has already run, so connectivity only decides which result is
                // shown.
                if (CrossConnectivity.Current.IsConnected)
                {
                    if (!string.IsNullOrWhiteSpace(urlContent))
                    {
                        var imageStream = _barcodeService.ConvertImageStream(urlContent, 720, 720);

                        Device.BeginInvokeOnMainThread(async () =>
                        {
                            // Starting at scale and opacity zero lets the later ScaleTo and FadeTo
                            // bring the image in from invisible rather than flashing at full size.
                            QrImage.Scale = 0;
                            QrImage.Opacity = 0;

                            // GenerateQr runs via Task.Run, so the property changes and animations
                            // are marshalled back to the main thread.
                            await Task.WhenAll(WaitImage.ScaleTo(0, 500), WaitImage.FadeTo(0, 500));
                            WaitImage.IsVisible = false;
                            QrImage.Source = ImageSource.FromStream(() => imageStream);
                            QrImage.IsVisible = true;

                            // Both animations run together over 500 ms, matching the wait image's
                            // exit.
                            await Task.WhenAll(QrImage.ScaleTo(1, 500), QrImage.FadeTo(1, 500));
                        });
                    }
                    else
                    {
                        Device.BeginInvokeOnMainThread(() =>
                        {
                            WaitText.Text = AppResources.AlertQRnotAivalable;
                            loading.IsVisible = false;
                            WaitText.TextColor = Color.Red;
                        });
                    }
                }
                else
                {
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        this.WaitText.Text = AppResources.AlertConsultWontWorkOffline;
                        WaitText.TextColor = Color.Red;
                        loading.IsVisible = false;
                    });
                }
            }
            catch (Exception ex)
            {
                // Rethrowing from the Task.Run body leaves the fault unobserved by OnAppearing,
                // so the error message is shown first.
                Device.BeginInvokeOnMainThread(() =>
                {
                    WaitText.Text = AppResources.AlertQRnotAivalable;
                    loading.IsVisible = false;
                    WaitText.TextColor = Color.Red;
                });
                // The exception still faults the background task, but the user has already been
                // told.
                throw;
            }
        }
    }
}

/*
 * Shows a transport record as a QR code. The constructor serializes the given TransportEntity to
 * XML, encrypts that text, has the barcode service render it as a 720 by 720 image stream and
 * binds it to QrImage. The next button returns to the navigation root only after the user
 * confirms.
 */
using Acr.UserDialogs;
using SyneRex.CoreShared.Common;
using SyneRex.CoreShared.DependencyInjection;
using Melreza.Core.BU.Interface;
using Melreza.Core.Models;
using Melreza.Core.Service;
using Melreza.Core.Service.Xml;
using System;
using Autofac;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Melreza.Core.Views.Pages.Transport
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class Qr_Transport : ContentPage
    {
        private TransportEntity _transportEntity;
        private IBarcodeService _barcodeService;
        private ITransportManager _transportManager;
		
        public Qr_Transport (TransportEntity transportEntity)
		{
			InitializeComponent ();
            NavigationPage.SetTitleIcon(this, "camion_blanc.png");
            this.Title = "Qr code";
            
            _transportEntity = transportEntity;

            // The QR payload is the encrypted XML, so a reader has to decrypt it before it can be
            // deserialized back into a TransportEntity.
            string qrCodeText = CryptoHelper.Encrypt(XmlParser<TransportEntity>.ObjectToXML(_transportEntity));

            _barcodeService = AppContainer.Container.Resolve<IBarcodeService>();

            var result = _barcodeService.ConvertImageStream(qrCodeText, 720, 720);

            _transportManager = AppContainer.Container.Resolve<ITransportManager>();

            QrImage.Source = ImageSource.FromStream(() => { return result; });
        }

        public async void Suivant_Clicked(object sender, EventArgs e)
        {
            
            // If the user declines, the page stays open so the code can still be scanned.
            if (await UserDialogs.Instance.ConfirmAsync("Le transporteur as t-il lu le qr code?"))
            {    
                await Navigation.PopToRootAsync();
            }
        }
    }
}

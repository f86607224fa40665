/*
 * Shows a QR code image on a page titled with an exit icon, built from the entity passed to a
 * constructor. A plain entity is encoded from its string form, while a notification is serialized
 * to XML and encrypted first. In both cases the barcode service is resolved from the container and
 * turns the text into a 720 by 720 image stream. The button handler asks for confirmation before
 * returning to the root page.
 */
using Melreza.Core.BU.Interface;
using Melreza.Core.Models;
using Melreza.Core.Models.Notification;
using Melreza.Core.Service;
using Acr.UserDialogs;
using SyneRex.CoreShared.Common;
using SyneRex.CoreShared.DependencyInjection;
using Autofac;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Melreza.Core.Views.Pages.Sortie
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Qr : ContentPage
    {
        private SanitraceNotification _sortieEntity;

        private ISortieManager _sortieManager;
        private IBarcodeService _barcodeService;

        public Qr(MelrezaEntity melreza)
        {
            InitializeComponent();
            NavigationPage.SetTitleIcon(this, "sortie_blanc.png");
            var qrStr = melreza.ToString();

            // Ensuite
            _barcodeService = AppContainer.Container.Resolve<IBarcodeService>();
            var imageStream = _barcodeService.ConvertImageStream(qrStr, 720, 720);

            // The lambda returns the same stream object each time it is called; it does not create
            // a new one.
            QrImage.Source = ImageSource.FromStream(() => imageStream);
        }

        public Qr(SanitraceNotification sortie)
        {
            InitializeComponent();
            NavigationPage.SetTitleIcon(this, "sortie_blanc.png");

            _sortieEntity = sortie;


            string qrStr = "";

            // Any notification that is not a movement notification is cast to a food chain
            // notification, so any other subtype makes this cast throw.
            if (sortie is MovementNotification)
            {
                qrStr = ((MovementNotification)_sortieEntity).ToXML();
            }
            else
            {
                qrStr = ((FoodChainNotification)_sortieEntity).ToXML();
            }

            // Ensuite
            var encryptedStr = CryptoHelper.Encrypt(qrStr);
            _barcodeService = AppContainer.Container.Resolve<IBarcodeService>();
            var imageStream = _barcodeService.ConvertImageStream(encryptedStr, 720, 720);

            QrImage.Source = ImageSource.FromStream(() => imageStream);
        }

        /// <summary>
        /// This overload assigns no image source.
        /// </summary>
        public Qr(SortieEntity sortie)
        {
            InitializeComponent();
            NavigationPage.SetTitleIcon(this, "sortie_blanc.png");
        }

        /// <summary>
        /// The page pops to root only if the user confirms. If they decline, the page stays as it
        /// is.
        /// </summary>
        public async void Suivant_Clicked(object sender, EventArgs e)
        {
            if (await UserDialogs.Instance.ConfirmAsync("L'acheteur as t-il lu le qr code?"))
                    await Navigation.PopToRootAsync();
        }
    }
}

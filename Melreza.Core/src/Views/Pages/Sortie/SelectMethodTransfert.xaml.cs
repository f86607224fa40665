/*
 * Lets the user pick how a sortie or a transport request is sent: over the network, by QR code or
 * by NFC. Each constructor stores its entity, resolves the matching manager from the Autofac
 * container, builds the page through Init and subscribes the Suivant handler for that entity type.
 * Methode holds the choice; it starts as Internet and MethodeBtn_Clicked replaces it with the
 * tapped button's ClassId. On Suivant, Internet saves then pushes and returns to the root page on
 * success, QrCode opens a QR page, and Nfc only shows a notice.
 */
using SyneRex.CoreShared.Common.Enum;
using SyneRex.CoreShared.DependencyInjection;
using SyneRex.CoreShared.Logger;
using Autofac;
using Melreza.Core.BU.Interface;
using Melreza.Core.Models;
using Acr.UserDialogs;
using System;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using MethodeTransfert = SyneRex.CoreShared.Common.Enum.Enumerator.MethodeTransfert;
using Melreza.Core.Common.Scheme;

namespace Melreza.Core.Views.Pages.Sortie
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SelectMethodTransfert : ContentPage
    {
        MethodeTransfert Methode;
        /// <summary>
        /// Only the entity and manager of the constructor that ran are set; the other pair stays
        /// null, and each constructor subscribes only the handler that reads its own pair.
        /// </summary>
        SortieEntity _sortieEntity;
        TransportEntity _transportEntity;
        ISortieManager _sortieManager;
        ITransportManager _transportManager;

        public SelectMethodTransfert(TransportEntity transport)
        {
            _transportEntity = transport;
            _transportManager = AppContainer.Container.Resolve<ITransportManager>();
            // The count is the number of comma-separated entries, so an empty MelrezaList still
            // yields 1 and a trailing comma adds one more. A null MelrezaList throws before the page
            // is built.
            Init(transport.MelrezaList.Split(',').Count());
            // Subscribed after Init because Suivant exists only once InitializeComponent has run.
            Suivant.Clicked += Suivant_Clicked_Transport;
        }

        public SelectMethodTransfert(SortieEntity sortie)
        {
            _sortieEntity = sortie;
            _sortieManager = AppContainer.Container.Resolve<ISortieManager>();
            Init(sortie.MelrezaList.Split(',').Count());
            Suivant.Clicked += Suivant_Clicked_Sortie;
        }

        /// <summary>
        /// Must run before any named control is touched, since InitializeComponent creates them.
        /// The count goes into the button label, so "a,b,c" gives "Suivant 3".
        /// </summary>
        private void Init(int NombreBovins)
        {
            InitializeComponent();
            NavigationPage.SetTitleIcon(this, "sortie_blanc.png");
            this.Title = "Methode de transfert";
            // Used when no method button is tapped.
            Methode = MethodeTransfert.Internet;
            Suivant.Text = "Suivant " + NombreBovins.ToString();
        }

        private void MethodeBtn_Clicked(object sender, EventArgs e)
        {
            // Resets all three buttons to black first so only the tapped one ends up red.
            TurnsToDarkness();
            Button button = (Button)sender;
            button.BorderColor = Theme.Red;
            button.TextColor = Theme.Red;
            // ClassId must match an enum member name such as "QrCode"; otherwise Enum.Parse
            // throws, and this handler has no catch.
            Methode = (MethodeTransfert)Enum.Parse(typeof(MethodeTransfert), button.ClassId);
        }

        private void TurnsToDarkness()
        {
            Internet.BorderColor = Color.Black;
            Internet.TextColor = Color.Black;
            QrCode.BorderColor = Color.Black;
            QrCode.TextColor = Color.Black;
            Nfc.BorderColor = Color.Black;
            Nfc.TextColor = Color.Black;
        }

        /// <summary>
        /// Async void event handler, so every failure is caught here and reported rather than shown
        /// to the user.
        /// </summary>
        private async void Suivant_Clicked_Sortie(object sender, EventArgs e)
        {
            try
            {
                switch (Methode)
                {
                    case MethodeTransfert.Internet:
                        // Both calls are awaited before the check, so Push runs even when
                        // InsertOrUpdate returned false; success needs both to be true.
                        var test = await _sortieManager.InsertOrUpdate(_sortieEntity);
                        var test2 = await _sortieManager.Push();
                        if (test && test2)
                        {
                            await UserDialogs.Instance.AlertAsync("Votre sortie a été synchronisé avec success");
                            // Only on success; after an error the page stays open so the user can
                            // retry or pick another method.
                            await this.Navigation.PopToRootAsync();
                        }
                        else
                        {
                            await UserDialogs.Instance.AlertAsync("Une erreur est survenue");
                            return;
                        }
                        break;
                    case MethodeTransfert.Nfc:
                        await UserDialogs.Instance.AlertAsync("Fonctionnalité bientôt disponible");
                        break;
                    case MethodeTransfert.QrCode:
                        // The QR page takes the same entity to encode it instead of sending it
                        // over the network.
                        await this.Navigation.PushAsync(new Qr(_sortieEntity));
                        break;
                        
                }
            }
            catch (Exception ex)
            {
                await AppContainer.Container.Resolve<IAppCenterEventHandlerService>().PostExceptionAsync(ex);
            }
        }
        /// <summary>
        /// Same flow as the sortie handler, using the transport entity, its manager and the
        /// transport QR page.
        /// </summary>
        private async void Suivant_Clicked_Transport(object sender, EventArgs e)
        {
            try
            {
                switch (Methode)
                {
                    case MethodeTransfert.Internet:
                        var test = await _transportManager.InsertOrUpdate(_transportEntity);
                        var test2 = await _transportManager.Push();
                        if (test && test2)
                        {
                            await UserDialogs.Instance.AlertAsync("Votre demande de transport a été synchronisé avec success");
                            await this.Navigation.PopToRootAsync();
                        }
                        else
                        {
                            await UserDialogs.Instance.AlertAsync("Une erreur est survenue");
                            return;
                        }
                        break;
                    case MethodeTransfert.Nfc:
                        await UserDialogs.Instance.AlertAsync("Fonctionnalité bientôt disponible");
                        break;
                    case MethodeTransfert.QrCode:
                        await this.Navigation.PushAsync(new Transport.Qr_Transport(_transportEntity));
                        break;

                }
            }
            catch (Exception ex)
            {
                await AppContainer.Container.Resolve<IAppCenterEventHandlerService>().PostExceptionAsync(ex);
            }
        }
    }
}

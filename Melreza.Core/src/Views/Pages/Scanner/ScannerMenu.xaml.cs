/*
 * Shows the scanned animal records as a stack of buttons and lets the user scan more, open one
 * record, or turn the whole list into a quarantine lot. The constructor keeps the caller's list
 * and draws the buttons. A scan opens a QR reader popup, and when the reader reports IsDone its
 * records are merged by Id into the same list and the buttons are redrawn. Each button carries its
 * record's Id, so a click can look the record up again.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Autofac;
using Melreza.Core.BU.Interface;
using Melreza.Core.Common.Scheme;
using Melreza.Core.Localisation;
using Melreza.Core.Models;
using Melreza.Core.Views.Control;
using Melreza.Core.Views.CustomControls;
using QrLecteur = Melreza.Core.Views.Control.QrLecteur;
using Melreza.Core.Views.Pages.Melreza;
using Melreza.Core.Views.Pages.Melreza.Details;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using SyneRex.CoreShared.Common.Enum;
using Rg.Plugins.Popup.Extensions;

namespace Melreza.Core.Views.Pages.Scanner
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ScannerMenu : ContentPage
    {
        /// <summary>
        /// Holds the very list passed to the constructor, so records added here also appear in the
        /// caller's list and in any lot built from it.
        /// </summary>
        private List<MelrezaEntity> _melrezaList;

        public ScannerMenu(List<MelrezaEntity> melrezaList)
        {
            _melrezaList = melrezaList;

            InitializeComponent();
            // Must come after InitializeComponent, which creates Container.
            FillOutTheStack();

            ButtonScanner.Text = AppResources.LabelScanAnother;
            ButtonCreateLot.Text = AppResources.LabelAjouterQuarantineLot;
            ButtonDemandeTransport.Text = AppResources.MenuDemandeTransport;
            ButtonAchat.Text = AppResources.MenuAchat;
            
            bovins.Text = AppResources.LabelBeaucoupBovins;
        }

        private void QrLecteur_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            try
            {
                var s = (QrLecteur)sender;
                if (s.IsDone)
                {
                    // Unsubscribing once the reader is done stops later property changes from
                    // merging and redrawing again; every scan subscribes a new reader.
                    s.PropertyChanged -= QrLecteur_PropertyChanged;
                    AddOrReplaceMelreza(s.MelrezaList);
                    FillOutTheStack();
                }
            }
            catch (Exception)
            {
            }
        }

        private void AddOrReplaceMelreza(List<MelrezaEntity> melrezaList)
        {
            foreach (var melreza in melrezaList)
            {
                // Matching is by Id only, and existing entries are kept: a list holding A and B,
                // merged with scanned A and C, becomes A, B, C with the original A.
                var b = _melrezaList.FirstOrDefault(an => an.Id == melreza.Id);
                if (b == null)
                {
                    _melrezaList.Add(melreza);
                }
            }
        }

        private void FillOutTheStack()
        {
            // Clearing first lets each redraw rebuild the stack without duplicate buttons.
            Container.Children.Clear();
            foreach (var b in _melrezaList)
            {
                string nom = "";
                // The name is shown only when it differs from the Id's last four characters, so Id
                // "XX001234" with name "1234" shows just the date and age.
                if (b.Nom != b.Id.Substring(b.Id.Length - 4))
                {
                    nom = b.Nom;
                }
                var ctl = new ContentButtonPage(b.Id, nom + " " + b.DateNaissance.ToString("dd-MMM-yyyy") + " " + b.GetAge(), null, b.Id, null, Enumerator.NotificationStatus.warning, b.GetImageSexe(), null);
                ctl.Clicked += MelrezaButton_Clicked;
                Container.Children.Add(ctl);
            }
        }

        private async void MelrezaButton_Clicked(object sender, EventArgs e)
        {
            try
            {
                Acr.UserDialogs.UserDialogs.Instance.ShowLoading();

                // ObjectIdString is the record Id given to the button when the stack was drawn.
                var melreza = _melrezaList.FirstOrDefault(b => b.Id == ((ContentButtonPage)sender).ObjectIdString);
                if (melreza != null)
                {
                    // The record's status is cleared before its detail page opens.
                    melreza.Status = null;
                    await Navigation.PushAsync(new FicheMelreza(melreza), true);
                }
            }
            catch (Exception ex)
            {
                await SyneRex.CoreShared.DependencyInjection.AppContainer.Container.Resolve<SyneRex.CoreShared.Logger.IAppCenterEventHandlerService>().PostExceptionAsync(ex);
            }
            finally
            {
                Acr.UserDialogs.UserDialogs.Instance.HideLoading();
            }
        }

        private async void Scanner_Clicked(object sender, EventArgs e)
        {
            if (await App.CheckCameraPermissions())
            {
                var qrLecteur = new QrLecteur(true);
                qrLecteur.PropertyChanged += QrLecteur_PropertyChanged;

                // The popup is pushed on the main thread without awaiting it; the merge happens
                // later through the PropertyChanged handler.
                Device.BeginInvokeOnMainThread(() => { Navigation.PushPopupAsync(qrLecteur, true); });
            }
            
        }
        
        private async void CreateLot_Clicked(object sender, EventArgs e)
        {
            // With an empty list the button does nothing.
            if (_melrezaList.Any())
            {
                // Blocks on the current user lookup to read the operator number stamped on the
                // lot.
                var numero_Operateur = Task.Run(async () => await SyneRex.CoreShared.DependencyInjection.AppContainer.Container.Resolve<SyneRex.CoreShared.Managers.IUserManager>().GetUser("CurrentUser")).Result.Numero_Operateur;
                var lot = new LotEntity { IsQuarantine = true, Id = Guid.NewGuid(), Nom = "Quarantaine " + DateTime.Now.ToString("MM-dd HH:mm"), Numero_Operateur = numero_Operateur, MelrezaList = _melrezaList };

                if (await SyneRex.CoreShared.DependencyInjection.AppContainer.Container.Resolve<ILotManager>()
                    .InsertQuarantineLot(lot))
                {
                    await Acr.UserDialogs.UserDialogs.Instance.AlertAsync(lot.Nom + " " + AppResources.AlertAdded);
                }

                // The lot view opens whether or not the insert reported success; only the
                // confirmation alert depends on it.
                await Navigation.PushAsync(new LotView(lot), true);
            }
        }

        private async void DemandeTransport_Clicked(object sender, EventArgs e)
        {
            // Placeholder message in three languages, one per line.
            await Acr.UserDialogs.UserDialogs.Instance.AlertAsync("Bientôt disponible\rBinnenkort beschikbaar\rdemnächst zur Verfügung stehen");
        }

        private async void Achat_Clicked(object sender, EventArgs e)
        {
            await Acr.UserDialogs.UserDialogs.Instance.AlertAsync("Bientôt disponible\rBinnenkort beschikbaar\rdemnächst zur Verfügung stehen");
        }

    }
}

/*
 * Shows one incoming sortie for review and lets the user accept or reject it. The constructor
 * fills the labels with seller, price, state and dates, adds one row per comma-separated entry,
 * and appends the seller's stored favourite name when there is one. Accept and Reject set the
 * state, save it through the sortie manager and call Push. Accepting then offers to open a
 * transport request; declining that offer, or rejecting, trims the navigation stack back to its
 * root and opens the entry tabs.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using Acr.UserDialogs;
using SyneRex.CoreShared.Common.Enum;
using Autofac;
using SyneRex.CoreShared.DependencyInjection;
using Melreza.Core.Common.Constant;
using Melreza.Core.Models;
using Melreza.Core.Views;
using Melreza.Core.BU.Interface;
using Melreza.Core.Common.Scheme;
using Melreza.Core.Views.CustomControls;
using Melreza.Core.Views.Pages.Entree;
using Melreza.Core.Views.Pages.Transport;
using Plugin.SimpleAudioPlayer;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using SwipeGestureRecognizer = Xamarin.Forms.SwipeGestureRecognizer;

namespace Melreza.Core.Views.Pages.Operation

{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class EntreeSortieDetails : ContentPage
    {
        private SortieEntity          _sortieEntity;
        private ISortieManager        _sortieManager;
        private List<string>          _sortieMelrezaList;
        private int                   _nombreDeMelrezaSelectected;
        private bool                  _fromMe;
        public EntreeSortieDetails()
        {
            InitializeComponent();
        }
        public EntreeSortieDetails(SortieEntity sortie, bool fromMe)
        {
            try
            {
                InitializeComponent();
                NavigationPage.SetTitleIcon(this, "vendre_blanc.png");
                Title = "Reception";
                _sortieEntity = sortie;
                _fromMe = fromMe;
                Vendeur.Text = _sortieEntity.NumeroOperateurVendeur;
                // The async favourite lookup runs on a thread-pool thread, and reading Result
                // blocks the constructor until it ends; an exception from it is caught below,
                // leaving the page partly filled.
                var favori = Task.Run<FavoriEntity>(async () => await GetFavoriVendeur()).Result;
                if (favori != null && !string.IsNullOrWhiteSpace(favori.Nom))
                {
                    Vendeur.Text += " " + favori.Nom;
                }
                Prix.Text              =  _sortieEntity.Prix + "€";
                State.Text             =  _sortieEntity.State.ToString();
                // MelrezaList is a comma-separated string; an empty string still yields one empty
                // entry, so one blank row is drawn.
                _sortieMelrezaList       =  _sortieEntity.MelrezaList.Split(',').ToList();
                _sortieManager         =  AppContainer.Container.Resolve<ISortieManager>();
                // When the sortie is the user's own, both decision buttons are hidden, so only the
                // read-only details remain.
                if (_fromMe)
                {
                    Accepter.IsVisible = false;
                    Refuser.IsVisible  = false;
                }
                DateDeDeclaration.Text    = _sortieEntity.DateDeDeclaration.ToString("dd-MMMM-yyyy");
                DatePrevueDeChargement.Text = _sortieEntity.DatePrevueDeChargement.ToString("dd-MMMM-yyyy");
                // A teal divider is added before each entry's label, so three entries give six
                // children in the stack.
                foreach (var melreza in _sortieMelrezaList.ToList())
                {
                    var boL = new DetailLabel
                              {
                                  Text                  = melreza
                              };
                    MelrezaListStackL.Children.Add(new BoxView{HeightRequest = 1, Opacity = 0.5, Color = Color.FromHex("008080")});
                    MelrezaListStackL.Children.Add(boL);
                }
            }
            catch (Exception e)
            {
                // Any failure while filling the page is caught here, so the page still opens with
                // the fields set before the error.
                var m = e.Message;
                System.Diagnostics.Debugger.Break();
            }
        }

        private async void Accepter_Clicked(object sender, EventArgs e)
        {
            // Accepting also sets TransmitState to NotTransmitedYet before the save and the Push
            // call.
            _sortieEntity.State                    = Enumerator.State.Accepted;
            _sortieEntity.TransmitState            = Enumerator.TransmitState.NotTransmitedYet;
            await _sortieManager.InsertOrUpdate(_sortieEntity);
            await _sortieManager.Push();
            // The count comes from splitting MelrezaList on commas: "a,b,c" gives 3.
            var texte = $"Félicitations pour l'acquisition de {_sortieEntity.MelrezaList.Split(',').Count()} melreza(s) à {_sortieEntity.NumeroOperateurAcheteur}" +
                         $"\nVoulez-vous générer une demande de transport? ";
            var respond = await UserDialogs.Instance.ConfirmAsync(texte, null, "Oui", "Non");
            if (respond)
            {
                await Navigation.PushAsync(new DemandeDeTransport(_sortieEntity));
                return;
            }
            else
            {
                await UserDialogs.Instance.AlertAsync("Vous pouvez toujours le faire plus tard via le menu demande de transport");
            }
            // Runs only after a "no" answer; a pushed transport page is kept on the stack.
            PopNGo();
        }

        private void SortieDetails_Appearing(object sender, EventArgs e)
        {}

        /// <summary>
        /// The stack is copied to a list before pages are removed, so the loop never walks a
        /// collection it changes. Index 0 is dropped from the copy, which keeps the root page. For
        /// a stack [root, list, details], list and details are removed and the tab page is pushed
        /// on top of root. The push is not awaited.
        /// </summary>
        private void PopNGo()
        {
            var stack = Navigation.NavigationStack.ToList();
            stack.RemoveAt(0);
            foreach (var page in stack)
            {
                Navigation.RemovePage(page);
            }
            Navigation.PushAsync(new TabbedPageOperationEntree());
        }

        /// <summary>
        /// Rejection sets only the state, then saves, pushes and returns to the tab page without
        /// asking anything.
        /// </summary>
        private async void Refuser_Clicked(object sender, EventArgs e)
        {
            _sortieEntity.State = Enumerator.State.Rejected;
            await _sortieManager.InsertOrUpdate(_sortieEntity);
            await _sortieManager.Push();
            PopNGo();
        }

        /// <summary>
        /// Looks up the favourite stored under the seller's operator number; a null result leaves
        /// the seller label as the bare number.
        /// </summary>
        private async Task<FavoriEntity> GetFavoriVendeur()
        {
            return await AppContainer.Container.Resolve<IFavoriManager>().GetOne(_sortieEntity.NumeroOperateurVendeur);
        }
    }

}

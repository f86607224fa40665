/*
 * Shows one saved favourite and lets the user rename it, change its user type, save it, delete it
 * or refresh it from the server. The constructor resolves the favourite manager from the container
 * and loads the entity. InitVisual then builds every label and container from the in-memory
 * _favori. Renames and type changes only touch _favori and the labels until Valider_Click stores
 * it. Saving and deleting both end in PopNGo, which leaves the page and then pushes.
 * Actualiser_Click replaces _favori with a server match and redraws the page.
 */
using SyneRex.CoreShared.Common.Constant;
using SyneRex.CoreShared.DependencyInjection;
using UserType = SyneRex.CoreShared.Common.Enum.Enumerator.UserType;
using TransmitState = SyneRex.CoreShared.Common.Enum.Enumerator.TransmitState;
using Autofac;
using Melreza.Core.Models;
using System;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using ZXing.Net.Mobile.Forms;
using Melreza.Core.BU.Interface;
using System.Collections.Generic;
using Melreza.Core.Localisation;
using Acr.UserDialogs;
using Plugin.SimpleAudioPlayer;
using Melreza.Core.Common.Scheme;
using Melreza.Core.Common;
using Melreza.Core.Views.CustomControls;
using Plugin.Connectivity;

namespace Melreza.Core.Views.Pages.Favori {
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class FavoriDetails : ContentPage {

        /// <summary>
        /// The entity being edited. The rename and type handlers change it in place, and
        /// Actualiser_Click can replace it with a different instance.
        /// </summary>
        FavoriEntity _favori;
        IFavoriManager _favoriManager;

        public FavoriDetails(Guid favoriId) {
            InitializeComponent();

            NavigationPage.SetTitleIcon(this, "favori_blanc.png");

            _favoriManager = AppContainer.Container.Resolve<IFavoriManager>();
            // Blocks the constructor on .Result until the lookup finishes. InitVisual reads
            // _favori at once, so the lookup must return an entity.
            _favori = Task.Run(() => _favoriManager.Get(favoriId)).Result;

            InitVisual();
        }

        void InitVisual()
        {
            // Clearing first lets InitVisual run again after a refresh without duplicating rows.
            this.TroupeauContainer.Children.Clear();
            this.FacilityContainer.Children.Clear();
            this.LicPlateContainer.Children.Clear();

            this.Valider.Text = AppResources.GenericSave;
            this.Annuler.Text = AppResources.GenericDelete;
            this.Actualiser.Text = AppResources.GenericUpdate;

            this.LabelNumeroOperateur.Text = AppResources.LabelNumeroOperateur;
            
            this.Title = _favori.Nom;
            this.Nom.Text = _favori.Nom;
            this.TypeUser.Text = Constant.UserType(_favori.UserType.ToString());
            this.NumeroOperateur.Text = _favori.NumeroOperateur;

            // The inactive label is only ever made visible here.
            if (!_favori.IsActive)
            {
                LabelIsActive.Text = AppResources.LabelNonActive;
                this.LabelIsActive.IsVisible = true;
            }

            // Each title is the count followed by a label, so two establishments give "2 " plus
            // LabelAbattoir.
            this.FacilityContainerTitle.Text = _favori.EtablissementList.Count.ToString() + " " + AppResources.LabelAbattoir;
            this.TroupeauContainerTitle.Text = _favori.TroupeauList.Count.ToString() + " " + AppResources.LabelTroupeau;
            this.LicPlateContainerTitle.Text = _favori.VehiculesList.Count.ToString() + " " + AppResources.LabelVehicule;

            // Empty lists hide their containers. The licence plate container's visibility is set
            // only in the transporter branch below.
            this.TroupeauContainer.IsVisible = _favori.TroupeauList.Any();
            this.FacilityContainer.IsVisible = _favori.EtablissementList.Any();

            foreach(var troupeau in _favori.TroupeauList)
            {
                this.TroupeauContainer.Children.Add(new DetailLabel() { Text = troupeau.Id, TextColor = Color.Black });
                this.TroupeauContainer.Children.Add(new DetailLabel() { Text = troupeau.Address, TextColor = Color.DarkGray });
                
                // The animal count row is skipped when the count is zero or negative.
                if(troupeau.AnimalCount > 0)
                    this.TroupeauContainer.Children.Add(new DetailLabel() { Text = troupeau.AnimalCount + " " + AppResources.LabelNombreAnimaux, TextColor = Color.Black });

                // Comparing with Last() puts separators only between entries, so three herds get
                // two orange lines.
                if (troupeau != _favori.TroupeauList.Last())
                {
                    this.TroupeauContainer.Children.Add(new BoxView() { HeightRequest = 1, Color = Constant.ColorMelrezaOrange });
                }
            }

            foreach (var et in _favori.EtablissementList)
            {
                this.FacilityContainer.Children.Add(new DetailLabel() { Text = et.Id, TextColor = Color.Black, VerticalTextAlignment = TextAlignment.Center });
                this.FacilityContainer.Children.Add(new DetailLabel() { Text = et.Address, TextColor = Color.DarkGray, VerticalTextAlignment = TextAlignment.Center });
                this.FacilityContainer.Children.Add(new DetailLabel() { Text = et.Nom, TextColor = Color.Black, VerticalTextAlignment = TextAlignment.Center });
            }

            // HasFlag makes the vehicle section apply whenever the Transporteur flag is among the
            // combined user type flags.
            if (_favori.UserType.HasFlag(UserType.Transporteur))
            {
                this.LicPlateContainer.IsVisible = _favori.VehiculesList.Any();
                foreach (var vehicule in _favori.VehiculesList)
                {
                    this.LicPlateContainer.Children.Add(new DetailLabel() { Text = vehicule.LicencePlate, TextColor = Color.Black });
                    this.LicPlateContainer.Children.Add(new DetailLabel() { Text = AppResources.LabelDernierNettoyage, TextColor = Color.Gray });
                    this.LicPlateContainer.Children.Add(new DetailLabel() { Text = vehicule.ComprehensiveDateDernierNettoyage(), TextColor = Color.Black });
                    if (vehicule != _favori.VehiculesList.Last())
                    {
                        this.LicPlateContainer.Children.Add(new BoxView() { HeightRequest = 1, Color = Constant.ColorMelrezaOrange});
                    }
                }
            }
        }

        /// <summary>
        /// The prompt is prefilled with the current name. A cancelled or blank answer changes
        /// nothing, and an accepted name is kept only in memory until Valider_Click.
        /// </summary>
        async void Nom_Click(object sender, EventArgs args) {
            var promptConfig = new PromptConfig() {
                Text = _favori.Nom,
                Placeholder = _favori.Nom,
                CancelText = AppResources.GenericCancel
            };

            var promptResult = await UserDialogs.Instance.PromptAsync(promptConfig);
            if (promptResult.Ok && !string.IsNullOrWhiteSpace(promptResult.Text))
            {
                _favori.Nom = promptResult.Text;
                this.Nom.Text = promptResult.Text;
            }
        }

        async void TypeUser_Click(object sender, EventArgs args) {
            // The sheet offers the localized user type names. The chosen text is mapped back to
            // its dictionary key and parsed into the enum.
            var action = await UserDialogs.Instance.ActionSheetAsync("", AppResources.GenericCancel, null, null, Constant.LocalizedUserType().Values.ToArray());
            if(action != AppResources.GenericCancel)
            {
                string Key = Constant.LocalizedUserType().FirstOrDefault(x => x.Value == action).Key;
                UserType eType;
                // If no key matches the chosen text, or the key does not parse, both the label and
                // the entity stay as they were.
                if (Enum.TryParse(Key, out eType))
                {
                    this.TypeUser.Text = action;
                    _favori.UserType = eType;
                }
            }
        }

        async void Delete_Click(object sender, EventArgs args)
        {
            // Deletion is awaited before the page is left and the manager pushes.
            await _favoriManager.Delete(_favori);
            await PopNGo();
        }

        async void Valider_Click(object sender, EventArgs args) {

            // Stored with TransmitState.Waiting before the page closes and the push runs.
            await _favoriManager.InsertOrUpdate(_favori, TransmitState.Waiting);
            await PopNGo();
        }

        /// <summary>
        /// The page is popped first, so the push runs after navigation back has finished.
        /// </summary>
        async Task PopNGo() {
            await Navigation.PopAsync();
            await _favoriManager.Push(); // Juste pour la forme et pour ne pas attendre un prochain push pour que ça soit récupéré sur le serveur
        }


        async void Actualiser_Click(object sender, EventArgs args)
        {
            // Without a connection only an alert is shown, and the favourite is left untouched.
            if (!CrossConnectivity.Current.IsConnected)
                await DisplayAlert(AppResources.GenericError, AppResources.AlertNoInternet, AppResources.GenericCancel);
            else
            {
                // Any exception from the search, save or push is ignored. The finally block hides
                // the loading indicator in every case.
                try
                {
                    this.IsLoading.IsVisible = true;

                    bool bFound = false;
                    List<UserType> listUserType = _favori.GetListUserTypes();
                    FavoriEntity foundFavori = new FavoriEntity();

                    // Tries each user type from GetListUserTypes in order and stops searching once
                    // one returns a non-null result. The same type is passed for both type
                    // arguments.
                    foreach (var eUserType in listUserType)
                    {
                        if (!bFound)
                        {
                            foundFavori = await _favoriManager.SearchForOne(_favori.NumeroOperateur, eUserType, eUserType);
                            bFound = foundFavori != null;
                        }
                    }
                       
                    // With no match, the current entity is kept, marked inactive, and still saved
                    // and pushed.
                    if (!bFound)
                    {
                        await DisplayAlert(AppResources.GenericError, _favori.NumeroOperateur + " " + AppResources.LabelNonActive.ToLower(), AppResources.GenericCancel);
                        foundFavori = _favori;
                        foundFavori.IsActive = false;
                    }
                    else
                    {
                        // Copies the local identity fields onto the server result so it is stored
                        // under the existing favourite's Id and owner.
                        foundFavori.User_Numero_Operateur = _favori.User_Numero_Operateur;
                        foundFavori.Id = _favori.Id;
                        foundFavori.IsActive = true;
                    }
                    // This save passes no transmit state, unlike Valider_Click.
                    await _favoriManager.InsertOrUpdate(foundFavori);
                    _favori = foundFavori;
                    await _favoriManager.Push();
                    // Redraws from the replaced entity. The containers are cleared first, so the
                    // rows are rebuilt rather than appended.
                    InitVisual();
                }
                catch (Exception)
                {
                }
                finally
                {
                    // Runs after success or a swallowed exception, so the indicator never stays
                    // visible.
                    this.IsLoading.IsVisible = false;
                }
            }
        }
    }
}

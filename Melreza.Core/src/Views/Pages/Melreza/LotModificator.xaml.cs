/*
 * Lets the current operator build a new lot or edit an existing one: a named group of animals from
 * the operator's own herds. The constructor picks the mode. Init fills a pick list with the
 * operator's animals, and for an existing lot the page also loads the lot's members and shows each
 * one as a removable button. Animals move from the pick list into _lot.MelrezaList through an
 * action sheet, a numeric search, a picker popup or a QR scan, and each added animal gets a button
 * from BuildButton. Tapping a button moves the animal back and queues it in
 * _melrezaListToDeleteFromLot. Saving needs at least one animal, detaches the queued animals,
 * stores the lot, closes the page and then pushes the changes. Deleting detaches every animal and
 * marks the lot deleted.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using Acr.UserDialogs;
using SyneRex.CoreShared.Common.Enum;
using SyneRex.CoreShared.DependencyInjection;
using SyneRex.CoreShared.Logger;
using SyneRex.CoreShared.Managers;
using SyneRex.CoreShared.Models;
using Autofac;
using Melreza.Core.BU;
using Melreza.Core.BU.Interface;
using Melreza.Core.Common.Scheme;
using Melreza.Core.Localisation;
using Melreza.Core.Models;
using Melreza.Core.Views.Control;
using Melreza.Core.Views.CustomControls;
using QrLecteur = Melreza.Core.Views.Control.QrLecteur;
using Melreza.Core.Views.Pages;
using Microsoft.AppCenter.Analytics;
using Rg.Plugins.Popup.Extensions;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using static SyneRex.CoreShared.Common.Enum.Enumerator;

namespace Melreza.Core.Views.Pages.Melreza
{
    /// <inheritdoc />
    /// <summary>
    /// LotModificator is used when we create or modify an existing lot
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class LotModificator : ContentPage
    {
        /// <summary>
        /// Name shown on the name button and used as the prompt placeholder. For a new lot it is
        /// "LOT - " plus the end of the lot's Guid, and for an existing lot it is the stored name.
        /// A non-blank rename replaces it, and saving falls back to it when _lot.Nom is empty.
        /// </summary>
        private string _nomDuLotParDefaut;
        private LotEntity _lot;
        private ILotManager _lotManager;
        private IMelrezaManager _melrezaManager;
        /// <summary>
        /// Animals from the current user's herds that are not in this lot; used as the pick list
        /// and search source, and kept disjoint from _lot.MelrezaList by moving entries between the
        /// two.
        /// </summary>
        private List<MelrezaEntity> _melrezaList;
        private List<MelrezaEntity> _melrezaListOriginel;
        /// <summary>
        /// Animals taken out of the lot during this visit. On save their lot is reset to
        /// Guid.Empty, and on delete every current member is added before the list goes to
        /// DeleteLot.
        /// </summary>
        private List<MelrezaEntity> _melrezaListToDeleteFromLot;
        private DefaultButton _button;
        private bool _isNewLot;
        private UserEntity _user;

        /// <summary>
        /// Represents if a change was made in this page and if the parent page (bovinlist.) needs to be reloaded with the changes from this page.
        /// </summary>
        public bool ParentNeedsToReload { get; set; }

        /// <inheritdoc />
        /// <summary>
        /// Constructeur utilisé lors de la création d'un nouveau lot
        /// </summary>
        public LotModificator()
        {
            // InitializeComponent must run first because InitVisual and Init style the Enregistrer
            // and Supprimer controls it creates. Init does not touch _lot, so the lot can be built
            // afterwards.
            InitializeComponent();
            InitVisual();
            Init(true);
            // A lot that has not been stored yet has nothing to delete, so the delete button is
            // hidden.
            Supprimer.IsVisible = false;
            NavigationPage.SetTitleIconImageSource(this, "melreza_blanc.png");
            // Blocks the constructor on .Result to read the operator number synchronously, so the
            // new lot belongs to the current user.
            var NumeroOperateur = Task.Run(async () => await AppContainer.Container.Resolve<IUserManager>().GetUser("CurrentUser")).Result.Numero_Operateur;
            _lot = new LotEntity { Id = Guid.NewGuid(), Nom = "", Numero_Operateur = NumeroOperateur };
            _lot.MelrezaList = new List<MelrezaEntity>();
            // A Guid string in its default form is 36 characters long, so Substring(24) keeps the
            // last 12 hex digits: an id ending in -1a2b3c4d5e6f gives "LOT - 1a2b3c4d5e6f".
            _nomDuLotParDefaut = "LOT - " + _lot.Id.ToString().Substring(24);
            // Nom stays "" so that Enregistrer_Clicked stores this default name unless the user
            // renames the lot.
            NomDuLot.Text = _nomDuLotParDefaut;
        }

        protected override async void OnDisappearing()
        {

        }

        /// <inheritdoc />
        /// <summary>
        /// Constructeur utilisé lors de la modification d'un lot déjà existant
        /// </summary>
        public LotModificator(LotEntity lot)
        {
            // Constructor for an existing lot: it keeps the delete button and loads the lot's
            // current members.
            NavigationPage.SetTitleIconImageSource(this, "melreza_blanc.png");
            InitializeComponent();
            InitVisual();
            Init(false);
            _lot = lot;
            _lot.MelrezaList = new List<MelrezaEntity>();
            // Blocks until the manager returns every animal stored with this lot's Id, and that
            // list becomes the lot's membership.
            _lot.MelrezaList = Task.Run(async () => await _melrezaManager.GetAllFromLotNumber(_lot.Id)).Result;
            _lot.MelrezaList = _lot.MelrezaList;
            // Builds one removable button per current member, so the page starts out showing the
            // stored lot.
            foreach (var b in lot.MelrezaList)
            {
                BuildButton(b);
            }
            _nomDuLotParDefaut = lot.Nom;
            // Appends the lot name with += to whatever text the name control already has from
            // XAML.
            NomDuLot.Text += lot.Nom;
        }

        private void InitVisual()
        {
            Supprimer.Text = AppResources.GenericDelete;
            Enregistrer.Text = AppResources.GenericSave;
        }

        private void Init(bool newlot)
        {
            // Blocks until the current user is resolved. _user.Numero_Operateur filters herds
            // below, and _user.Username is sent with analytics.
            _user = Task.Run(() => AppContainer.Container.Resolve<IUserManager>().GetUser("CurrentUser")).Result;
            _lotManager = AppContainer.Container.Resolve<ILotManager>();
            _melrezaManager = AppContainer.Container.Resolve<IMelrezaManager>();

            // A dynamic resource, unlike a fixed colour, lets the save button follow the page
            // background colour if the theme resource changes.
            Enregistrer.SetDynamicResource(BackgroundColorProperty, "PageBackgroundColor");
            Enregistrer.SetDynamicResource(Button.BorderColorProperty, "PageBackgroundColor");
            Supprimer.BackgroundColor = Theme.Red;
            Supprimer.BorderColor = Theme.Red;

            _isNewLot = newlot;

            //Get just actual user troupeau from all troupeau
            _melrezaList = new List<MelrezaEntity>();
            // Keeps only the herds whose NumeroOperateur equals the user's and appends each herd's
            // animals. The list is re-sorted by Id after every herd, so it ends up ordered by Id
            // whatever order the herds come in.
            foreach (var troupeau in Task.Run(() => AppContainer.Container.Resolve<ITroupeauManager>().GetAll()).Result.Where(t => t.NumeroOperateur == _user.Numero_Operateur).ToList())
            {
                //Get a list of melreza from a troupeau
                _melrezaList.AddRange(Task.Run(async () => await _melrezaManager.GetAllByTroupeau(troupeau.Id)).Result);
                //Order melreza by id
                _melrezaList = _melrezaList.OrderBy(bov => bov.Id).ToList();
            }
            _melrezaListToDeleteFromLot = new List<MelrezaEntity>();
        }

        /// <summary>
        /// Runs when an animal button is tapped. The button's ObjectIdString is used as the animal
        /// Id to fetch that animal again from the manager before asking for confirmation.
        /// </summary>
        private async void Delete_Clicked(object sender, EventArgs e) {
            string boucle = ((ContentButtonPage)sender).ObjectIdString;
            var ancientMelreza = await _melrezaManager.Get(boucle);

            if (await UserDialogs.Instance.ConfirmAsync(AppResources.GenericDelete + " " + boucle + "?", null, AppResources.BoutonOk, AppResources.GenericCancel))
            {
                // Confirmed: the button is removed from the layout, the fetched animal is queued
                // for detachment on save, and the lot entry is matched by Id, not by instance.
                _containerMelreza.Children.Remove( (ContentButtonPage)sender );
                _melrezaListToDeleteFromLot.Add(ancientMelreza);
                // If no member has that Id, FirstOrDefault gives null and Remove leaves the list
                // unchanged.
                _lot.MelrezaList.Remove(_lot.MelrezaList.FirstOrDefault( bo => bo.Id == ancientMelreza.Id));
                // Returning the animal to the pick list lets it be chosen again in the same
                // session.
                _melrezaList.Add(ancientMelreza);
            }
        }

        private async void AddMelreza_Clicked(object sender, EventArgs e)
        {
            UserDialogs.Instance.ShowLoading();
            // The action sheet lists pick-list Ids ordered by birth date, earliest first.
            var bovinsNotSelected = _melrezaList.OrderBy(D => D.DateNaissance).Select(melreza => melreza.Id).ToArray();
            // ActionSheetAsync returns the chosen Id, or the cancel label when the user backs out.
            var melrezaBoucleSelectionne = await UserDialogs.Instance.ActionSheetAsync(AppResources.LabelBeaucoupBovins, AppResources.GenericCancel, null, null, bovinsNotSelected);
            UserDialogs.Instance.HideLoading();

            if (melrezaBoucleSelectionne != AppResources.GenericCancel)
            {
				// The chosen Id is looked up in the pick list, and its Lot field is set in memory
				// to this lot before it moves into the lot.
				var melrezaPourLeLot = _melrezaList.FirstOrDefault(b => b.Id == melrezaBoucleSelectionne);
                melrezaPourLeLot.Lot = _lot.Id;

                _lot.MelrezaList.Add(melrezaPourLeLot);
                _melrezaList.Remove(melrezaPourLeLot);

                BuildButton(melrezaPourLeLot);
            }
        }

        private void BuildButton(MelrezaEntity melreza)
        {
            var nom = "";
            // The name is shown only when it differs from the last four characters of the Id. For
            // example, Id "FR1234567890" with Nom "7890" shows just birth date and age. Ids
            // shorter than four characters make Substring throw.
            if (melreza.Nom != melreza.Id.Substring(melreza.Id.Length - 4))
            {
                nom = melreza.Nom;
            }

            var customButtonPage = new ContentButtonPage(
                melreza.Id, nom + " " + melreza.GetShortBirthAndAge(), null, melreza.Id, null,
                NotificationStatus.Neutral, melreza.GetImageSexe()
            );
            // Every animal button uses Delete_Clicked, so a tap always offers removal.
            customButtonPage.Clicked += Delete_Clicked;
            _containerMelreza.Children.Add(customButtonPage);
        }

        private async void NomDuLot_Clicked(object sender, EventArgs e)
        {
			// The prompt is prefilled with the current name when it is non-blank, and otherwise
			// starts empty with the default name as placeholder.
			string tmpNom = null;
            //Si le LOT est nouveau le placeholder sera la date du lot
            //Si le LOT est ancien le placeholder sera le nom du lot
            if (!string.IsNullOrWhiteSpace(_lot.Nom))
            {
                tmpNom = _lot.Nom;
            }
			PromptConfig p = new PromptConfig()
			{
                Text = tmpNom,
                Placeholder = _nomDuLotParDefaut,
                InputType = InputType.Name,
                OkText = AppResources.BoutonOk,
                CancelText = AppResources.GenericCancel
            };
            var input = await UserDialogs.Instance.PromptAsync(p);
            // Cancel changes nothing. OK with text makes that text the name, the button label and
            // the new default. OK with blank text puts the default name back.
            if (input.Ok)
            {
                if (!string.IsNullOrWhiteSpace(input.Text))
                {
                    _nomDuLotParDefaut = input.Text;
                    ((Button)sender).Text = input.Text;
                    _lot.Nom = input.Text;
                }
                //si le champ est vide avec un ok, rien ne doit changer.
                else if(string.IsNullOrWhiteSpace(input.Text))
                {
                    ((Button)sender).Text = _nomDuLotParDefaut;
                    _lot.Nom = _nomDuLotParDefaut;
                }
            }
        }

        /// <summary>
        /// Restyles a button in light grey with black border and text.
        /// </summary>
        private void GreyItOUt(Button button)
        {
            button.BackgroundColor = Color.LightGray;
            button.BorderColor = Color.Black;
            button.TextColor = Color.Black;
        }

        /// <summary>
        /// Turns a button's text and border red and leaves its background as it is.
        /// </summary>
        private void RedItOut(Button button)
        {
            button.TextColor = Color.Red;
            button.BorderColor = Color.Red;
        }

        /// <summary>
        /// Saves the lot, but only after Check confirms it holds at least one animal.
        /// </summary>
        private async void Enregistrer_Clicked(object sender, EventArgs e)
        {
            try
            {
                if (await Check())
                {
                    UserDialogs.Instance.ShowLoading();

                    if (_lot.Nom == "" || _lot.Nom == null)
                        _lot.Nom = _nomDuLotParDefaut;
                    // Removed animals are detached with Guid.Empty first, then the lot itself is
                    // inserted or updated with its current member list.
                    if (_melrezaListToDeleteFromLot.Count > 0)
                        await _melrezaManager.UpdateLot(_melrezaListToDeleteFromLot, Guid.Empty);
					await _lotManager.InsertOrUpdate(_lot);

                    Analytics.TrackEvent("LotCreatedOrUpdatedEvent", new Dictionary<string, string>
                    {
                        {"USER", _user.Username},
                        {"NUMBER_OF_MELREZA", _lot.MelrezaList.Count.ToString()}
                    });

                    UserDialogs.Instance.HideLoading();
                    // The flag is set before popping, so the calling page sees it once navigation
                    // returns to it.
                    ParentNeedsToReload = true;
                    await Navigation.PopAsync();

                    // Push runs after the page has left the stack, and any failure is still
                    // reported by the catch below.
                    await _lotManager.Push();
                }
            }
            catch (Exception ex)
            {
                await AppContainer.Container.Resolve<IAppCenterEventHandlerService>().PostExceptionAsync(ex);
            }
            finally
            {
                // HideLoading in finally also covers the exception path and the case where Check
                // returned false.
                UserDialogs.Instance.HideLoading();
            }
        }

        private async void RechercherBtn_Clicked(object sender, EventArgs e)
        {
            try
            {
                // Numeric prompt: input of four or more characters runs the search, and shorter
                // input shows the more-digits alert below.
                PromptResult input = await UserDialogs.Instance.PromptAsync("", null, AppResources.BoutonRechercher, AppResources.GenericCancel, AppResources.LabelBoucle4CharMin, InputType.Number);

                if (input.Ok && input.Text.Length > 3)
                {
                    //Get the list of melreza by passing a list already found and a keyContains to find them
                    var listTemporaire = _melrezaList.FindAll(b => b.Id.Contains(input.Text));
                    var melrezaExistantDansLeLot = _lot.MelrezaList.FirstOrDefault(b => b.Id.Contains(input.Text));

                    // Several matches open the multi-pick popup, one match is added at once, and
                    // no match in the pick list falls through to the checks on the lot.
                    if (listTemporaire.Count >= 1)
                    {
                        if (listTemporaire.Count > 1)
                        {
                            UserDialogs.Instance.ShowLoading();
                            // The popup is built off the UI thread, but PushPopupAsync is sent to
                            // the main thread because navigation must run there.
                            await Task.Run(() =>
                            {
                                BoucleList LookUpNumeroDeBoucle = new BoucleList(listTemporaire.Select(b => b.Id).ToList(), false);
                                LookUpNumeroDeBoucle.PropertyChanged += LookUpNumeroDeBoucle_PropertyChanged;

                                Device.BeginInvokeOnMainThread(() =>
                                {
                                    Navigation.PushPopupAsync(LookUpNumeroDeBoucle);
                                });
                            });
                        }
                        else if (listTemporaire.Count == 1)
                        {
                            AddOrReplaceMelreza(listTemporaire[0].Id);
                        }
                    }
                    else if (melrezaExistantDansLeLot != null)
                    {
                        UserDialogs.Instance.Alert(melrezaExistantDansLeLot.Id + " " + AppResources.AlertEstDejaPresentDansVotreLot, null, null);
                    }
                    else
                    {
                        UserDialogs.Instance.Alert(AppResources.AlertNoAnimalTrouve, null, null);
                    }
                }
                if (input.Text.Length <= 3 && input.Ok)
                {
                    UserDialogs.Instance.Alert(AppResources.LabelMoreChiffres, null, null);
                }
            }
            catch (Exception ex)
            {
                await AppContainer.Container.Resolve<IAppCenterEventHandlerService>().PostExceptionAsync(ex);
            }
            finally
            {
                UserDialogs.Instance.HideLoading();
            }

        }

        //Clicked depuis le bouton boucle qui ouvre le popup boucle
        public async void LookUpNumeroDeBoucle_Clicked(object sender, EventArgs ar)
        {
            try
            {
                using (UserDialogs.Instance.Loading(AppResources.AlertPleaseWait, () => { }, AppResources.GenericCancel, true, MaskType.Black))
                {
                    await Task.Run(() =>
                    {
                        // The popup lists every Id left in the pick list.
                        BoucleList LookUpNumeroDeBoucle = new BoucleList(_melrezaList.Select(b => b.Id).ToList(), false);
                        LookUpNumeroDeBoucle.PropertyChanged += LookUpNumeroDeBoucle_PropertyChanged;

                        Device.BeginInvokeOnMainThread(() =>
                        {
                            Navigation.PushPopupAsync(LookUpNumeroDeBoucle);
                        });
                    });
                }
                UserDialogs.Instance.HideLoading();
            }
            catch (Exception ex)
            {
                await AppContainer.Container.Resolve<IAppCenterEventHandlerService>().PostExceptionAsync(ex);
            }
            finally
            {
                UserDialogs.Instance.HideLoading();
            }
        }
        //changed depuis le bouton boucle qui ouvre le popup boucle
        private void LookUpNumeroDeBoucle_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            try
            {
                var look = (BoucleList)sender;

                // The handler runs on every property change but acts only once IsDone is set. It
                // then unsubscribes so the selection is applied once.
                if (look.IsDone)
                {
                    look.PropertyChanged -= LookUpNumeroDeBoucle_PropertyChanged;
                    foreach (var boucle in look.SelectedBoucleList)
                    {
                        AddOrReplaceMelreza(boucle);
                    }
                }
            }
            catch(Exception ex)
            {
                // Not awaited because this handler is synchronous, so a failing report is not
                // observed here.
                AppContainer.Container.Resolve<IAppCenterEventHandlerService>().PostExceptionAsync(ex);
            }
        }

		private async void Scanner_Clicked(object sender, EventArgs e)
		{
            // The scanner opens only after camera permission is granted.
            if (await App.CheckCameraPermissions())
			{
				using (UserDialogs.Instance.Loading(AppResources.AlertPleaseWait, () => { }, AppResources.GenericCancel, true, MaskType.Black))
				{
					QrLecteur l = new QrLecteur(false);
					l.PropertyChanged += Scanner_PropertyChanged;
					// Scanner_PropertyChanged watches the scanner popup and handles its result.
					await Navigation.PushPopupAsync(l);
				}
				UserDialogs.Instance.HideLoading();
			}
		}

		private async void Scanner_PropertyChanged(object sender, PropertyChangedEventArgs e)
		{
            try
            {
                var l = (QrLecteur)sender;
                var result = l.Result;
                // Acts on the first non-null Result and then unsubscribes, so one scan adds at
                // most one animal.
                if (result != null)
                {
                    l.PropertyChanged -= Scanner_PropertyChanged;

                    string code = Convert.ToString(result);
                    // The scanned text is treated as an animal Id, just like a typed or picked
                    // number.
                    AddOrReplaceMelreza(code);
                }
            }
            catch (Exception ex)
            {
                await AppContainer.Container.Resolve<IAppCenterEventHandlerService>().PostExceptionAsync(ex);
            }
		}

		/// <summary>
		/// Common path for search, picker and scanner. The Id must match a pick-list animal
		/// exactly, and only then can it be added.
		/// </summary>
		private async void AddOrReplaceMelreza(string numeroDeBoucle)
        {
            try
            {
                var melreza = _melrezaList.FirstOrDefault(b => b.Id == numeroDeBoucle);
                // An animal already tied to a different, non-empty lot needs confirmation first.
                // The dialog names that other lot, and cancelling leaves everything as it was.
                if (melreza != null && melreza.Lot != Guid.Empty && melreza.Lot != _lot.Id)
                {
                    var lotMessage = AppResources.AlertMelrezaAlreadyInAnotherLot;
                    var lot = await AppContainer.Container.Resolve<ILotManager>().Get(melreza.Lot);
                    var title = lotMessage + " " + lot.Nom + ". " + AppResources.GenericConfirmContinue;
                    if (!await UserDialogs.Instance.ConfirmAsync(title, null, AppResources.BoutonOk, AppResources.GenericCancel))
                        return;
                }
                // Whether the id is already in the current lot.
                var bool_lot = _lot.MelrezaList.FirstOrDefault(b => b.Id == numeroDeBoucle) != null;
                // If the user found something not yet in the lot.
                if (melreza != null && !bool_lot)
                {
                    // Moves the animal from the pick list into the lot and shows its button.
                    // Unlike AddMelreza_Clicked, this path does not change melreza.Lot.
                    _lot.MelrezaList.Add(melreza);
                    _melrezaList.Remove(_melrezaList.FirstOrDefault(b => b.Id == numeroDeBoucle));
                    BuildButton(melreza);
                }
                // If the id is already in the lot.
                else if (bool_lot)
                {
                    // An Id already in the lot gives this alert even when it is not in the pick
                    // list.
                    UserDialogs.Instance.Alert(numeroDeBoucle + " " + AppResources.AlertEstDejaPresentDansVotreLot, null, null);
                }
                else
                {
                    UserDialogs.Instance.Alert(AppResources.AlertNoAnimalTrouve, null, null);
                }
            }
            catch (Exception ex)
            {
                await AppContainer.Container.Resolve<IAppCenterEventHandlerService>().PostExceptionAsync(ex);
            }
        }

        /// <summary>
        /// Deletes the whole lot after a yes/no action sheet, and any answer other than yes does
        /// nothing.
        /// </summary>
        public async void Supprimer_Clicked(object sender, EventArgs e)
        {
            try
            {
                var confirmDelete = await DisplayActionSheet(AppResources.LabelSupprimerLeLot, null, null, AppResources.BoutonYes, AppResources.BoutonNo);
                if (confirmDelete == AppResources.BoutonYes)
                {
                    //Update de toute les bete du lot pour les mettres en lot non instancier
                    _melrezaListToDeleteFromLot.AddRange(_lot.MelrezaList);
                    if (_melrezaListToDeleteFromLot.Count > 0)
                        await _melrezaManager.DeleteLot(_melrezaListToDeleteFromLot);

                    //Supprimer le lot
                    await _lotManager.InsertOrUpdate(_lot, TransmitState.Delete);

                    // The reported count includes animals removed earlier in the visit, because
                    // they are already in the list.
                    Analytics.TrackEvent("LotDeletedEvent", new Dictionary<string, string>
                    {
                        {"USER", _user.Username},
                        {"NUMBER_OF_MELREZA", _melrezaListToDeleteFromLot.Count.ToString()}
                    });

                    //PopNav
                    ParentNeedsToReload = true;
                    await Navigation.PopAsync();

                    //Sync
                    await _lotManager.Push();
                }
            }
            catch (Exception ex)
            {
                await AppContainer.Container.Resolve<IAppCenterEventHandlerService>().PostExceptionAsync(ex);
            }
        }

        private void PopNGo()
        {
            // The stack is copied so pages can be removed while looping over the copy.
            var list = Navigation.NavigationStack.ToList();
            // Keeps the root page and removes every other page, then opens a fresh MelrezaList on
            // top.
            list.RemoveAt(0);
            foreach (var page in list)
            {
                Navigation.RemovePage(page);
            }

            // Pushed without await, so the method returns before the new page finishes appearing.
            Navigation.PushAsync(new MelrezaList());
        }

        private async Task<bool> Check()
        {
            // Guard for saving: an empty lot shows an error and returns false, so
            // Enregistrer_Clicked stores nothing.
            if (_lot.MelrezaList.Count == 0)
            {
                await DisplayAlert(AppResources.GenericError, AppResources.AlertImpossibleDeCréerModifierUnLotSansMelreza, AppResources.BoutonOk);
                return false;
            }
            return true;
        }
    }
    
}

/*
 * Builds an exit or food-chain notification for animals of one herd and lets the user pick the
 * date, the buyer and the animals before moving on to the next screen. The constructor loads the
 * current user and the whole herd, then creates the notification for the chosen type, with its
 * parties and source facility already set. Animals enter the notification through search, scan or
 * list pickers, which all go through CreateMelrezaButtonOrNot and AddOrRemoveMelreza, so the
 * on-screen buttons, the counter and the notification's AnimalList change together.
 * Suivant_Clicked runs the checks and opens the ICA, complementary-info or summary page with the
 * same notification object.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using SyneRex.CoreShared;
using SyneRex.CoreShared.Common.Constant;
using SyneRex.CoreShared.Common.Enum;
using SyneRex.CoreShared.DependencyInjection;
using SyneRex.CoreShared.Managers;
using SyneRex.CoreShared.Models;
using Autofac;
using Acr.UserDialogs;
using Melreza.Core.BU.Interface;
using Melreza.Core.Common.Scheme;
using Melreza.Core.Localisation;
using Melreza.Core.Models;
using Melreza.Core.Models.Notification;
using Melreza.Core.Models.Notification.SubEntity;
using Melreza.Core.Models.Notification.Validation;
using Melreza.Core.Service.Validation.Interface;
using Melreza.Core.Views.CustomControls;
using Melreza.Core.Views.Pages.Sortie.EcranSupplementaire;
using Melreza.Core.Views.Pages.UserFinder;
using Rg.Plugins.Popup.Extensions;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Plugin.Connectivity;
using SyneRex.CoreShared.Logger;
using Melreza.Core.Views.Control;
using System.ComponentModel;
using Rg.Plugins.Popup.Pages;
using static SyneRex.CoreShared.Common.Enum.Enumerator;

namespace Melreza.Core.Views.Pages.Sortie
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Sortie
    {
        /// <summary>
        /// The current user; its operator number fills the CMN and RSP fields and is stamped on the
        /// chosen buyer.
        /// </summary>
        private readonly UserEntity _me;
        /// <summary>
        /// Every animal of the herd, loaded once in the constructor; search, scan and the tag list
        /// look only here, and its first element supplies the herd number.
        /// </summary>
        private readonly List<MelrezaEntity> _melrezaList;
        /// <summary>
        /// Created in InitMovementNotification as a MovementNotification or a
        /// FoodChainNotification, depending on _typeDeSortie, and filled in step by step by the
        /// handlers below.
        /// </summary>
        private SanitraceNotification _notification;
        /// <summary>
        /// Kept equal to the size of _notification.AnimalList by AddOrRemoveMelreza and shown on
        /// the Suivant button.
        /// </summary>
        private int _nombreDeMelrezaSelectected;
        /// <summary>
        /// User types offered in the buyer picker; stays empty for MovementND, where the buyer is
        /// fixed.
        /// </summary>
        private readonly List<UserType> _userTypeDestinataireList;
        private readonly NotificationType _typeDeSortie;
        private readonly IMelrezaManager _melrezaManager;
        private readonly IFavoriManager _favoriManager;
        private readonly IMovementNotificationManager _movementNotificationManager;
        private readonly IFoodChainNotificationManager _foodChainNotificationManager;
        /// <summary>
        /// Written by ICASwitch_Toggled.
        /// </summary>
        private bool _declaringICA;
        private readonly IFoodChainNotificationValidatorService _foodChainNotificationValidatorService;
        private readonly IMovementNotificationValidatorService _movementNotificationValidatorService;
        private readonly IValidatorManager _validatorManager;

        /// <summary>
        /// melrezaList holds the animals to preselect, while numeroTroupeau loads the full herd
        /// into _melrezaList.
        /// </summary>
        public Sortie(List<MelrezaEntity> melrezaList, string numeroTroupeau, NotificationType sortieType)
        {            
            try
            {
                                

                InitializeComponent();

                NavigationPage.SetTitleIcon(this, "sortie_blanc.png");

                Title = Constant.ComprehensiveSortieType(sortieType);

                _typeDeSortie = sortieType;

                InitVisual();

                _userTypeDestinataireList = new List<UserType>();

                // The user and the herd are loaded synchronously by blocking on
                // Task.Run(...).Result, so the fields are set before InitMovementNotification
                // reads them.
                _me = Task.Run(() => AppContainer.Container.Resolve<IUserManager>().GetUser("CurrentUser")).Result;

                _melrezaManager = AppContainer.Container.Resolve<IMelrezaManager>();

                _favoriManager = AppContainer.Container.Resolve<IFavoriManager>();

                _movementNotificationManager = AppContainer.Container.Resolve<IMovementNotificationManager>();

                _foodChainNotificationManager = AppContainer.Container.Resolve<IFoodChainNotificationManager>();

                _foodChainNotificationValidatorService = AppContainer.Container.Resolve<IFoodChainNotificationValidatorService>();

                _movementNotificationValidatorService = AppContainer.Container.Resolve<IMovementNotificationValidatorService>();

                _validatorManager = AppContainer.Container.Resolve<IValidatorManager>();

                _melrezaList = Task.Run(() => _melrezaManager.GetAllByTroupeau(numeroTroupeau)).Result;             

                // Must run after _me and _melrezaList are set, since it reads both, and before
                // Init, because adding animals writes into _notification.AnimalList.
                InitMovementNotification();

                // With no preselected animals the animal area stays hidden until a date is chosen
                // in DateDeSortieBtn_Clicked.
                if (melrezaList.Any())
                {
                    FindMelrezaContainer.IsVisible = true;

                    Init(melrezaList);
                }
            }
            catch (Exception ex)
            {
                // The exception is reported without awaiting the post and then rethrown, so the
                // page is not created.
                AppContainer.Container.Resolve<IAppCenterEventHandlerService>().PostExceptionAsync(ex);
                throw;
            }
        }     

        protected override void OnAppearing()
        {
            base.OnAppearing();
        }

        /// <summary>
        /// Sets the button and label texts; for the two food-chain types the date button also names
        /// the ICA date, because DateDeSortieBtn_Clicked writes one date to both RCV_DTE and
        /// OCR_DTE.
        /// </summary>
        private void InitVisual()
        {
            DateDeSortieBtn.Text = AppResources.LabelDateDeSortie;
            if (_typeDeSortie == NotificationType.FoodChainNA || _typeDeSortie == NotificationType.FoodChainNC)
            {
                DateDeSortieBtn.Text += " / " + AppResources.LabelDateDICA.ToLower();
            }
            
            ICASwitchLabel.Text = AppResources.LabelDeclarerUnICA;
            AcheteurBtn.Text = AppResources.LabelAcheteur;
            LabelNoMelrezaToshow.Text = AppResources.LabelVeuillezChoisirDesBovins;
            Suivant.Text = AppResources.GenericSuivant;
        }

        /// <summary>
        /// Each case sets the notification's codes, the recipient types for the buyer picker, and
        /// the RSP party and SRC facility. The switch has no default, so any other type leaves
        /// _notification null.
        /// </summary>
        private void InitMovementNotification()
        {
            switch (_typeDeSortie)
            {
                case NotificationType.MovementNC:
                    _userTypeDestinataireList.Add(UserType.Producer);
                    _userTypeDestinataireList.Add(UserType.Aggrementee);
                    _userTypeDestinataireList.Add(UserType.Collecteur);
                    _userTypeDestinataireList.Add(UserType.Carcasier);

                    _notification = new MovementNotification
                    {
                        NOTP_CDE = "MMDPR",
                        NOKD_CDE = "DPR",
                        ANTP_CDE = "BOV",
                        ANSB_CDE = "BOV",
                        ANCO_CDE = "ALIVE",
                        CMN = _me.Numero_Operateur,
                        NotificationType = NotificationType.MovementNC
                    };

                    AddOrReplaceParty("RSP", _me.Numero_Operateur);
                    // The SRC facility is taken from the first animal of the herd, so the herd
                    // list must not be empty. If it is, the exception is reported by the
                    // constructor's catch and passed on to the caller.
                    AddOrReplaceFacilty("SRC", _melrezaList[0].NumeroDeTroupeau);
                    break;
                // For MovementND the buyer, the DLR party and the DST facility all get the same
                // fixed operator number, and the buyer button is hidden so the user cannot change
                // them.
                case NotificationType.MovementND:
                    _notification = new MovementNotification
                    {
                        NOTP_CDE = "MMDPD",
                        NOKD_CDE = "DPR",
                        ANTP_CDE = "BOV",
                        ANSB_CDE = "BOV",
                        ANCO_CDE = "DEAD",
                        CMN = _me.Numero_Operateur,
                        NotificationType = NotificationType.MovementND,
                        Preneur = new FavoriEntity { NumeroOperateur = "BE03313736" } //on fixe un preneur par défaut
                    };

                    AddOrReplaceParty("RSP", _me.Numero_Operateur);
                    AddOrReplaceParty("DLR", "BE03313736");

                    AddOrReplaceFacilty("SRC", _melrezaList[0].NumeroDeTroupeau);
                    AddOrReplaceFacilty("DST", "BE03313736");

                    AcheteurBtn.IsVisible = false;
                    break;
                // FoodChainNA offers only slaughterhouses as recipients; FoodChainNC offers
                // collectors and approved operators.
                case NotificationType.FoodChainNA:
                    _userTypeDestinataireList.Add(UserType.Abattoir);

                    _notification = new FoodChainNotification
                    {
                        ANTP_CDE = "BOV",
                        ANSB_CDE = "BOV",
                        CMN = _me.Numero_Operateur,
                        NotificationType = NotificationType.FoodChainNA
                    };

                    AddOrReplaceParty("RSP", _me.Numero_Operateur);

                    AddOrReplaceFacilty("SRC", _melrezaList[0].NumeroDeTroupeau);
                    break;
                case NotificationType.FoodChainNC:
                    _userTypeDestinataireList.Add(UserType.Collecteur);
                    _userTypeDestinataireList.Add(UserType.Aggrementee);

                    _notification = new FoodChainNotification
                    {
                        ANTP_CDE = "BOV",
                        ANSB_CDE = "BOV",
                        CMN = _me.Numero_Operateur,
                        NotificationType = NotificationType.FoodChainNC
                    };

                    AddOrReplaceParty("RSP", _me.Numero_Operateur);

                    AddOrReplaceFacilty("SRC", _melrezaList[0].NumeroDeTroupeau);
                    break;
            }
        }

        /// <summary>
        /// Animals whose Sortie is not Guid.Empty are skipped. firstLoad is true, so the existing
        /// buttons are not folded while the preselection loads.
        /// </summary>
        private void Init(List<MelrezaEntity> melrezaList)
        {
            foreach (var melreza in melrezaList)
            {
                if (melreza.Sortie != Guid.Empty)
                    continue;
                CreateMelrezaButtonOrNot(melreza, true, true);
            }
        }

        /// <summary>
        /// Resolves a tag picked from a list back to its herd entity before building its button.
        /// </summary>
        private void CreateMelrezaButtonOrNot(string boucle)
        {
            var melreza = _melrezaList.FirstOrDefault(b => b.Id == boucle);
            CreateMelrezaButtonOrNot(melreza);
        }

        /// <summary>
        /// A second selection of an animal already on screen calls FoldUnfoldIt on its button and
        /// does not add it again, so an animal enters AnimalList at most once through this path.
        /// </summary>
        private void CreateMelrezaButtonOrNot(MelrezaEntity melreza, bool IsStillInMyHerd = true, bool firstLoad = false)
        {
            // Outside the first load, FoldUnfoldIt is called on every FoldableButton already shown
            // before the new one is handled.
            if (!firstLoad)
            {
                foreach (var foldableButton in from View s in MelrezaListStackL.Children where s is FoldableButton select s)
                {
                    ((FoldableButton)foldableButton).FoldUnfoldIt();
                }
            }

            // Buttons are matched to animals through ClassId equal to the animal Id; the delete
            // handler and ValidatorCheck rely on the same ClassId.
            var existingButton = MelrezaListStackL.Children.FirstOrDefault(b => b.ClassId == melreza.Id) as FoldableButton;
            if (existingButton == null)
            {
                var foldableButton = new FoldableButton(melreza, true);
                // IsStillInMyHerd adds the birth, sex and breed row, plus a BVD/IBR row when a
                // status text exists. Both status labels turn red when IsBlocked() is true and
                // green otherwise.
                if (IsStillInMyHerd)
                {
                    foldableButton.Add(new StackLayout
                    {
                        Orientation = StackOrientation.Horizontal,
                        HorizontalOptions = LayoutOptions.FillAndExpand,

                        Children =
                        {
                            new DetailLabel
                            {
                                Text = melreza.GetShortBirthAndAge() + " - " + melreza.SexeSymbol(),
                                HorizontalOptions = LayoutOptions.FillAndExpand
                            },

                            new DetailLabel
                            {
                                Text = melreza.ComprehensiveTypeRacial(),
                                TextColor = Color.DarkGray,
                                HorizontalOptions = LayoutOptions.FillAndExpand
                            }
                        }

                    });

                    if (melreza.Status != null && !string.IsNullOrWhiteSpace(melreza.Status.Status))
                    {
                        foldableButton.Add(new StackLayout
                        {
                            Orientation = StackOrientation.Horizontal,
                            HorizontalOptions = LayoutOptions.FillAndExpand,

                            Children =
                            {
                                new DetailLabel
                                {
                                    Text = AppResources.LabelStatusBVD + "-" + melreza.Status.BVD,
                                    TextColor = melreza.IsBlocked() ? Theme.Red : Theme.Green,
                                    HorizontalOptions = LayoutOptions.FillAndExpand
                                },
                                new DetailLabel
                                {
                                    Text = AppResources.LabelStatusIBR + "-" + melreza.Status.IBR,
                                    TextColor = melreza.IsBlocked() ? Theme.Red : Theme.Green,
                                    HorizontalOptions = LayoutOptions.FillAndExpand
                                }

                            }

                        });
                    }
                }


                foldableButton.SupprimerAddEventHandler(Supprimer_Clicked);

                MelrezaListStackL.Children.Add(foldableButton);

                // Only a newly created button adds the animal; the existing-button branch leaves
                // the selection unchanged.
                AddOrRemoveMelreza(melreza);
            }
            else
            {
                existingButton.FoldUnfoldIt();
            }

            // The scroll target is looked up again after the add, so it also finds a button
            // created just above; the scroll is not awaited.
            var vieaueDuMelreza = MelrezaListStackL.Children.FirstOrDefault(b => b.ClassId == melreza.Id);

            DaScroll.ScrollToAsync(vieaueDuMelreza.X, vieaueDuMelreza.Y, true);
        }

        private async void Supprimer_Clicked(object sender, EventArgs e)
        {
            try
            {
                // The delete icon carries the animal Id in its ClassId. AddOrRemoveMelreza finds it
                // already listed and removes it.
                AddOrRemoveMelreza(_melrezaList.FirstOrDefault(bov => bov.Id == ((Image)sender).ClassId));
            }
            catch (Exception ex3)
            {
                await AppContainer.Container.Resolve<IAppCenterEventHandlerService>().PostExceptionAsync(ex3);
            }
        }

        /// <summary>
        /// The picker page is built on a background task while the loading dialog is shown, and the
        /// push is sent back to the main thread.
        /// </summary>
        private async void AcheteurBtn_Clicked(object sender, EventArgs e)
        {
            using (UserDialogs.Instance.Loading(AppResources.AlertPleaseWait, () => { }, AppResources.GenericCancel, true, MaskType.Clear))
            {
                await Task.Run(() =>
                {                    
                    var pickAcheteur = new PickAWay(_userTypeDestinataireList, false);

                    pickAcheteur.PropertyChanged += PickAcheteur_PropertyChanged;

                    Device.BeginInvokeOnMainThread(() =>
                    {
                        Navigation.PushAsync(pickAcheteur);
                    });

                });
            }
        }

        /// <summary>
        /// Runs on every property change of the picker and does nothing until TheChosenOne is set.
        /// It then detaches, so later changes on that picker are ignored.
        /// </summary>
        private async void PickAcheteur_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            try
            {
                var pick = (PickAWay)sender;

                var acheteur = pick.TheChosenOne;

                if (acheteur != null)
                {
                    pick.PropertyChanged -= PickAcheteur_PropertyChanged;

                    // Choosing a buyer again replaces the DLR party's code instead of adding a
                    // second DLR party.
                    AddOrReplaceParty("DLR", acheteur.NumeroOperateur);

                    AcheteurBtn.Text = acheteur.Nom + " " + acheteur.NumeroOperateur;
                    GrayItOut(AcheteurBtn);

                    // The chosen favourite becomes the notification's Preneur and is tagged with
                    // the current user's operator number.
                    _notification.Preneur = acheteur;
                    _notification.Preneur.User_Numero_Operateur = _me.Numero_Operateur;
                }
            }
            catch (Exception ex3)
            {
                await AppContainer.Container.Resolve<IAppCenterEventHandlerService>().PostExceptionAsync(ex3);
            }
        }

        /// <summary>
        /// The one picked date becomes both the reception and occurrence date, and every later
        /// check that depends on the date reads OCR_DTE.
        /// </summary>
        private async void DateDeSortieBtn_Clicked(object sender, EventArgs e)
        {
            var result = await UserDialogs.Instance.DatePromptAsync(new DatePromptConfig()
            {
                Title = "",
                iOSPickerStyle = iOSPickerStyle.Wheels
            });

            if (result.Ok)
            {
                var theDate = result.SelectedDate.Date;

                _notification.RCV_DTE = theDate;
                _notification.OCR_DTE = theDate;

                    // The ICA switch is offered only for food-chain notifications whose date is 1
                    // to 7 days ahead; see IsFoodChainNotificationAndInTimeToFillUpICA.
                    ICASwitchStack.IsVisible = IsFoodChainNotificationAndInTimeToFillUpICA();

                ((Button)sender).Text = theDate.ToString("dd-MMMM-yyyy");

                GrayItOut(sender);

                FindMelrezaContainer.IsVisible = true;

                // The hint to choose animals appears only while none are selected.
                // AddOrRemoveMelreza hides it on the first addition.
                if (_nombreDeMelrezaSelectected == 0)
                {
                    NoMelrezaToShowStack.IsVisible = true;
                }
            }
        }

        /// <summary>
        /// Stores the switch state in _declaringICA; Suivant_Clicked reads ICASwitch.IsToggled
        /// itself.
        /// </summary>
        private async void ICASwitch_Toggled(object sender, ToggledEventArgs e)
        {
            try
            {
                _declaringICA = ((Switch)sender).IsToggled;
            }
            catch (Exception ex3)
            {
                await AppContainer.Container.Resolve<IAppCenterEventHandlerService>().PostExceptionAsync(ex3);
            }
        }

        /// <summary>
        /// Marks an animal button named by the validator as invalid: red text and border,
        /// transparent background.
        /// </summary>
        private void RedItOut(DefaultButton button)
        {
            button.TextColor = Theme.Red;
            button.BorderColor = Theme.Red;
            button.BackgroundColor = Color.Transparent;
        }

        private void GreenItOut(DefaultButton button)
        {
            button.TextColor = Theme.Green;
            button.BorderColor = Theme.Green;
        }

        /// <summary>
        /// Shows a filled-in choice in gray. A sender that is not a Button throws on the cast, and
        /// the exception is reported, not rethrown.
        /// </summary>
        private void GrayItOut(object sender)
        {
            try
            {
                var b = (Button)sender;
                b.BackgroundColor = Color.LightGray;
                b.TextColor = Color.Black;
                b.BorderColor = Color.Black;                
            }
            catch (Exception ex3)
            {
                AppContainer.Container.Resolve<IAppCenterEventHandlerService>().PostExceptionAsync(ex3);
            }
        }

        /// <summary>
        /// The loading dialog is hidden in the finally block, so the early returns below and any
        /// reported exception still remove it.
        /// </summary>
        private async void Suivant_Clicked(object sender, EventArgs e)
        {            
            try
            {

                UserDialogs.Instance.ShowLoading();

                // For FoodChainNC without an ICA declaration, an occurrence date later than the
                // notification's CreationDate is rejected before any other check.
                if (_typeDeSortie == NotificationType.FoodChainNC && ICASwitch.IsToggled == false)
                {
                    if (_notification.OCR_DTE > _notification.CreationDate)
                    {
                        await UserDialogs.Instance.AlertAsync(AppResources.AlertDateIcaInTheFutur);
                        return;
                    }
                }

                // The non-short-circuit & awaits both checks even when the first fails, so the
                // user sees both the validation alert and the birth-date alert at once.
                var valid = await ValidatorCheck() & await DateSelectedIsAfterMelrezaNaissance();

                if (valid)
                {
                    // The herd record is fetched through the first animal of _melrezaList, which
                    // InitMovementNotification also requires to exist.
                    var troupeau = await AppContainer.Container.Resolve<ITroupeauManager>().GetOne(_melrezaList[0].NumeroDeTroupeau);

                    // ANM_CNT is set from the final AnimalList just before leaving, so removals
                    // made on this page are counted.
                    _notification.ANM_CNT = _notification.AnimalList.Count();

                    // Priority of the next page: the ICA form when the date is in the ICA window
                    // and the switch is on, then the complementary-info screen if the user asked
                    // for it, else the summary.
                    if (IsFoodChainNotificationAndInTimeToFillUpICA() && ICASwitch.IsToggled)
                    {
                        await Navigation.PushAsync(new ICAInfo((FoodChainNotification)_notification, troupeau, _typeDeSortie));
                    }
                    else
                    {
                        if (await IVeChosenToShowThisScreen())
                        {
                            await Navigation.PushAsync(new SortieInfoComplementaire(troupeau, _notification, _typeDeSortie));
                        }
                        else
                        {
                            await Navigation.PushAsync(new Summary(_notification, true));
                        }                        
                    }
                }
            }
            catch (Exception ex3)
            {
                await AppContainer.Container.Resolve<IAppCenterEventHandlerService>().PostExceptionAsync(ex3);
            }
            finally
            {
                UserDialogs.Instance.HideLoading();
            }
        }

        /// <summary>
        /// Reloads the "CurrentUser" record on each call instead of reading _me, and returns its
        /// WantsComplementaryScreen flag.
        /// </summary>
        private async Task<bool> IVeChosenToShowThisScreen()
        {
            var response = await AppContainer.Container.Resolve<IUserManager>().GetUser("CurrentUser");
            return response.WantsComplementaryScreen;
        }

        /// <summary>
        /// Returns true only when the validator manager accepts the notification. On failure it
        /// shows the message and outlines in red each child of Container whose ClassId matches a
        /// returned Id. Exceptions are reported and count as invalid.
        /// </summary>
        private async Task<bool> ValidatorCheck()
        {
            try
            {
                var validationResult = await _validatorManager.ValidateAsync(_notification);

                if (validationResult.IsValid)
                {
                    return true;
                }

                var message = validationResult.Message;

                await UserDialogs.Instance.AlertAsync(message, AppResources.GenericError, AppResources.BoutonOk);

                if (validationResult.IdList.Any())
                {
                    foreach (var id in validationResult.IdList)
                    {
                        var viewMelreza = Container.Children.FirstOrDefault(b => b.ClassId == id);
                        RedItOut((DefaultButton)viewMelreza);
                    }
                }
                return false;
            }
            catch (Exception ex2)
            {
                await AppContainer.Container.Resolve<IAppCenterEventHandlerService>().PostExceptionAsync(ex2);
                return false;
            }
        }

        /// <summary>
        /// Compares the date parsed back from the date button's text with each selected animal's
        /// birth date, reloaded through _melrezaManager. Every animal born after that date is
        /// listed as "Id : day/month/year", separated by " , ", in a single alert. A parse or
        /// lookup exception is reported and returns false.
        /// </summary>
        private async Task<bool> DateSelectedIsAfterMelrezaNaissance()
        {
            try
            {
                var dateSortieSelect = DateTime.Parse(DateDeSortieBtn.Text);

                var error = 0;

                var firstLine = true;

                var boucleMelrezaInError = "";

                foreach (var animal in _notification.AnimalList)
                {
                    var melreza = await _melrezaManager.GetOne(animal.REF_NBR);

                    if (dateSortieSelect.Date < melreza.DateNaissance.Date)
                    {
                        if (firstLine)
                        {
                            firstLine = false;
                        }
                        else
                        {
                            boucleMelrezaInError += " , ";
                        }

                        boucleMelrezaInError += melreza.Id + " : " + melreza.DateNaissance.Day + "/" + melreza.DateNaissance.Month + "/" + melreza.DateNaissance.Year;

                        error++;
                    }
                }

                if (error >= 1)
                {
                    await UserDialogs.Instance.AlertAsync(AppResources.AlertHerdNotBorn + "\n\n" + boucleMelrezaInError);

                    return false;
                }

                return true;
            }
            catch (Exception ex3)
            {
                await AppContainer.Container.Resolve<IAppCenterEventHandlerService>().PostExceptionAsync(ex3);
                return false;
            }

        }

        /// <summary>
        /// Day difference between the occurrence date and today, dates only. Example: an occurrence
        /// seven days from today gives 7 and true, eight days gives false, and today itself gives 0
        /// and false. A movement notification always gives false.
        /// </summary>
        private bool IsFoodChainNotificationAndInTimeToFillUpICA()
        {
            var numberOfDayBeforeIca = (_notification.OCR_DTE.Date - DateTime.Now.Date).Days;
            return _notification is FoodChainNotification && (numberOfDayBeforeIca <= 7 && numberOfDayBeforeIca > 0);
        }

        /// <summary>
        /// Toggles an animal in AnimalList, keyed by REF_NBR, and keeps the counter and the Suivant
        /// label in step. Example: with two animals chosen, adding a third sets the label to the
        /// GenericSuivant text followed by 3, and removing one sets it back to 2.
        /// </summary>
        private async void AddOrRemoveMelreza(MelrezaEntity melreza)
        {
            var animal = _notification.AnimalList.Where(an => an.REF_NBR == melreza.Id)
                                                  .FirstOrDefault();
            if (animal == null)
            {
                _nombreDeMelrezaSelectected += 1;

                Suivant.Text = AppResources.GenericSuivant + " " + _nombreDeMelrezaSelectected.ToString();

                // The passport version is stored as text and the animal is linked to the
                // notification through its Id.
                _notification.AnimalList.Add(new Animal
                {
                    REF_NBR = melreza.Id,
                    PPT_VRS_NBR = melreza.NumeroVersionPasseport.ToString(),
                    NotificationId = _notification.Id
                });

                // The "choose animals" hint shrinks to scale 0 over 500 ms before it is hidden;
                // the method is async void, so callers do not wait for this animation.
                if (NoMelrezaToShowStack.IsVisible)
                {
                    await NoMelrezaToShowStack.ScaleTo(0, 500, Easing.CubicIn);
                    NoMelrezaToShowStack.IsVisible = false;
                }
            }
            else
            {
                _nombreDeMelrezaSelectected -= 1;

                Suivant.Text = AppResources.GenericSuivant + " " + _nombreDeMelrezaSelectected.ToString();

                _notification.AnimalList.Remove(animal);
            }
        }

        /// <summary>
        /// Updates the first party with this code in place, or appends one, so repeated calls such
        /// as a second buyer choice do not add duplicates.
        /// </summary>
        private void AddOrReplaceParty(string partyType, string numeroOperateur)
        {
            var partie = _notification.PartyList.Find(pt => pt.NPTP_CDE == partyType);

            if (partie == null)
            {
                _notification.PartyList.Add(new Party
                {
                    NPTP_CDE = partyType,
                    CDE = numeroOperateur
                });
            }
            else
            {
                partie.CDE = numeroOperateur;
            }
        }

        /// <summary>
        /// Keeps the full value in SNUN_CDE and, for values containing "-", drops the last five
        /// characters for CDE. Example: "1234567-0001" gives CDE "1234567". A value without "-" is
        /// used unchanged for both.
        /// </summary>
        private void AddOrReplaceFacilty(string facilityType, string result)
        {
            var ziResult = result;

            if (result.Contains("-"))
            {
                ziResult = result.Substring(0, result.Length - 5);
            }

            // Like AddOrReplaceParty, the first facility with this code is updated in place so
            // repeated calls do not add duplicates.
            var facility = _notification.FacilityList.Find(fc => fc.NFTP_CDE == facilityType);

            if (facility == null)
            {
                _notification.FacilityList.Add(new Facility
                {
                    NFTP_CDE = facilityType,
                    CDE = ziResult,
                    SNUN_CDE = result 
                });
            }
            else
            {
                facility.CDE = ziResult;
                facility.SNUN_CDE = result;
            }
        }

        /// <summary>
        /// Opens a popup listing every tag of the herd; selections come back through
        /// LookUpNumeroDeBoucle_PropertyChanged. An empty herd opens nothing.
        /// </summary>
        private async void LookUpNumeroDeBoucle_Clicked(object sender, EventArgs e)
        {
            try
            {
                if (_melrezaList.Any())
                {
                    UserDialogs.Instance.ShowLoading();

                    await Task.Run(() =>
                    {
                        var LookUpNumeroDeBoucle = new BoucleList(_melrezaList.Select(b => b.Id).ToList(), false);

                        LookUpNumeroDeBoucle.PropertyChanged += LookUpNumeroDeBoucle_PropertyChanged;

                        Device.BeginInvokeOnMainThread(() =>
                        {
                            Navigation.PushPopupAsync(LookUpNumeroDeBoucle);
                        });
                    });
                }
            }
            catch (Exception ex3)
            {
                await AppContainer.Container.Resolve<IAppCenterEventHandlerService>().PostExceptionAsync(ex3);
            }
            finally
            {
                UserDialogs.Instance.HideLoading();
            }
        }

        /// <summary>
        /// Searches the herd for tags containing the typed digits, at least four of them. With one
        /// or more matches the first one is checked for immobility; a single match is added
        /// directly, and several open the tag list.
        /// </summary>
        private async void RechercherBtn_Clicked(object sender, EventArgs e)
        {
            try
            {                                
                var input = await UserDialogs.Instance.PromptAsync("", null, AppResources.BoutonRechercher, AppResources.GenericCancel, AppResources.LabelBoucle4CharMin, InputType.Number);

                if (input.Ok && input.Text.Length > 3)
                {
                    // The match is a substring test, so a short input can hit several tags; the
                    // immobility check and the single-match path both use the first hit.
                    var listTemporaire = _melrezaList.FindAll(b => b.Id.Contains(input.Text));

                    if (listTemporaire.Count >= 1)
                    {
                        var melreza = listTemporaire[0];

                        if(await melreza_immobilized(melreza))
                        {
                            return;
                        }
                        else if (listTemporaire.Count > 1)
                        {
                            UserDialogs.Instance.ShowLoading();

                            await Task.Run(() =>
                            {
                                var LookUpNumeroDeBoucle = new BoucleList(listTemporaire.Select(b => b.Id).ToList(), false);
                                LookUpNumeroDeBoucle.PropertyChanged += LookUpNumeroDeBoucle_PropertyChanged;

                                Device.BeginInvokeOnMainThread(() =>
                                {
                                    Navigation.PushPopupAsync(LookUpNumeroDeBoucle);
                                });

                                UserDialogs.Instance.HideLoading();
                            });
                        }
                        else if (listTemporaire.Count == 1)
                        {
                            CreateMelrezaButtonOrNot(melreza);
                        }
                    }
                    else
                    {
                        // With no match in the loaded herd, the manager is asked whether the tag
                        // belonged to the source herd on the occurrence date, using the SRC
                        // facility's full SNUN_CDE and OCR_DTE.
                        MelrezaEntity melreza = null;
                        using (UserDialogs.Instance.Loading(null, () => { }, AppResources.GenericCancel, true, MaskType.Clear))
                        {
                            await Task.Run(async () =>
                            {
                                melreza = await _melrezaManager.WasItPartOfThisHerdAtThisTime(input.Text, _notification.FacilityList.FirstOrDefault(facility => facility.NFTP_CDE == "SRC").SNUN_CDE, _notification.OCR_DTE);

                                if (melreza != null)
                                {
                                    // A found animal is stored as not owned, with its freshly
                                    // downloaded status, before its button is created on the main
                                    // thread.
                                    melreza.Owned = false;
                                    melreza.Status = await AppContainer.Container.Resolve<IStatusManager>().Download<MelrezaEntity>(melreza.Id);
                                    await _melrezaManager.InsertOrUpdate(melreza);

                                    Device.BeginInvokeOnMainThread(() => CreateMelrezaButtonOrNot(melreza));
                                }
                            });
                        }

                        // The alert shows the typed tag and the occurrence date as dd-MM-yyyy.
                        if(melreza == null)
                        {                            
                            UserDialogs.Instance.Alert(input.Text + " " + AppResources.AlertAbsentDuTroupeauALaDate + " " + _notification.OCR_DTE.Date.ToString("dd-MM-yyyy"), null, AppResources.BoutonOk);
                        }

                    }
                }

                // Inputs of three characters or fewer skip the search and get this alert instead.
                if(input.Text.Length <= 3 && input.Ok)
                {
                    UserDialogs.Instance.Alert(AppResources.LabelMoreChiffres, null, null);
                }
            }
            catch (TaskCanceledException taskExec)
            {
                // A cancelled task ends the search with no alert; the finally block still hides
                // the loading dialog.
                return;

            }
            catch (Exception ex3)
            {
                await AppContainer.Container.Resolve<IAppCenterEventHandlerService>().PostExceptionAsync(ex3);
            }
            finally
            {
                UserDialogs.Instance.HideLoading();
            }
        }

        private void LookUpNumeroDeBoucle_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            try
            {
                var lookUp = (BoucleList)sender;

                // Animals are added only once the list reports it is done, and then the handler
                // detaches. CreateMelrezaButtonOrNot skips tags already shown.
                if (lookUp.IsDone)
                {
                    lookUp.PropertyChanged -= LookUpNumeroDeBoucle_PropertyChanged;
                    foreach (var boucle in lookUp.SelectedBoucleList)
                    {
                        CreateMelrezaButtonOrNot(boucle);
                    }
                }
            }
            catch (Exception ex3)
            {
                AppContainer.Container.Resolve<IAppCenterEventHandlerService>().PostExceptionAsync(ex3);
            }
        }

        /// <summary>
        /// The scanner page opens only when camera permission is granted; the scanned value comes
        /// back through Lecteur_PropertyChanged.
        /// </summary>
        private async void ScannerBtn_Clicked(object sender, EventArgs e)
        {            
            if (await App.CheckCameraPermissions())
            {
                var pageLecteur = new Control.QrLecteur(false);
                pageLecteur.PropertyChanged += Lecteur_PropertyChanged;
                await Navigation.PushAsync(pageLecteur);
            }
        }

        /// <summary>
        /// Returns true, after showing an alert, only for MovementNC and FoodChainNC when the
        /// device is online and the status service reports the animal immobilised on the occurrence
        /// date. Offline, or for the other two types, the animal is let through.
        /// </summary>
        private async Task<bool> melreza_immobilized(MelrezaEntity melreza)
        {

            if (_typeDeSortie != NotificationType.FoodChainNA && _typeDeSortie != NotificationType.MovementND)
            {
                if (CrossConnectivity.Current.IsConnected)
                {
                    // The date is sent as year-month-day without zero padding, e.g. the ninth of
                    // March becomes "<year>-3-9".
                    var datetimeString = _notification.OCR_DTE.Year.ToString() + "-" + _notification.OCR_DTE.Month.ToString() + "-" + _notification.OCR_DTE.Day.ToString();

                    if (await AppContainer.Container.Resolve<IStatusManager>().DownloadOneImmobilityStatus(melreza.Id, melreza.NumeroDeTroupeau, datetimeString))
                    {
                        await UserDialogs.Instance.AlertAsync(AppResources.AlertMelrezaImmobilise);
                        return true;

                    }
                    return false;
                } 
                return false;
            }
            return false;
        }

        /// <summary>
        /// Waits for a non-null Result and then detaches, so one scan adds at most one animal. The
        /// first herd animal whose Id contains the scanned text is checked for immobility before
        /// its button is created.
        /// </summary>
        private async void Lecteur_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            try
            {
                var QRscan = (Control.QrLecteur)sender;

                var resultat = QRscan.Result;

                if (resultat != null)
                {
                    QRscan.PropertyChanged -= Lecteur_PropertyChanged;

                    var result = Convert.ToString(resultat);

                    var melreza = _melrezaList.FirstOrDefault(b => b.Id.Contains(result));

                    if (melreza != null)
                    {
                        if (await melreza_immobilized(melreza))
                        {
                            return;
                        }
                        else
                        {
                            CreateMelrezaButtonOrNot(melreza);
                        }
                    }
                    else
                    {
                        // A scan that matches no animal of the loaded herd only shows an alert;
                        // unlike the manual search, it does not query earlier herd membership.
                        UserDialogs.Instance.Alert(AppResources.AlertNoAnimalTrouve, null, null);
                    }

                }
            }
            catch (Exception ex3)
            {
                await AppContainer.Container.Resolve<IAppCenterEventHandlerService>().PostExceptionAsync(ex3);
            }
        }
        
    }
}

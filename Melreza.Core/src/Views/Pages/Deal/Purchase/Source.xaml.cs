/*
 * Builds a purchase deal in which the current user is the buyer, and lets the user fill it in
 * before passing it to Summary. The parameterized constructor loads the user, the managers and the
 * vehicles, then InitDeal creates _notification. After that, the pickers for seller, transporter,
 * date, plate, production unit and document type each write one part of that deal. Animals come in
 * through local search, the BoucleList popup, the camera, typed entry or the bluetooth scanner.
 * Each one ends in the synchronous CreateMelrezaButtonOrNot, which shows it and records it through
 * AddOrRemoveMelreza. The camera, typed and bluetooth paths refuse to start until a seller is set.
 */
using Acr.UserDialogs;
using SyneRex.CoreShared.Common.Enum;
using SyneRex.CoreShared.DependencyInjection;
using SyneRex.CoreShared.Logger;
using SyneRex.CoreShared.Managers;
using SyneRex.CoreShared.Models;
using Autofac;
using Melreza.Core.BU.Interface;
using Melreza.Core.Common.Scheme;
using Melreza.Core.Localisation;
using Melreza.Core.Models;
using Melreza.Core.Models.Deal;
using Melreza.Core.Service;
using Melreza.Core.Service.Interface;
using Melreza.Core.Views.Control;
using Melreza.Core.Views.CustomControls;
using QrLecteur = Melreza.Core.Views.Control.QrLecteur;
using Melreza.Core.Views.Pages.Birth.Control;
using Melreza.Core.Views.Pages.Consult;
using Melreza.Core.Views.Pages.UserFinder;
using Newtonsoft.Json;
using Rg.Plugins.Popup.Extensions;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using static SyneRex.CoreShared.Common.Enum.Enumerator;

namespace Melreza.Core.Views.Pages.Deal.Purchase
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Source : ContentPage
    {
        /// <summary>
        /// Current user, loaded in the parameterized constructor before InitDeal, which reads
        /// Numero_Operateur from it, as do several handlers.
        /// </summary>
        private UserEntity _me;
        /// <summary>
        /// Animals known to the page: the preloaded list plus each animal added by the synchronous
        /// CreateMelrezaButtonOrNot. RechercherBtn_Clicked searches it locally, and
        /// Supprimer_Clicked finds an entity in it by Id.
        /// </summary>
        private List<MelrezaEntity> _melrezaList;
        /// <summary>
        /// The deal under construction. InitDeal creates it, each picker writes into it, and
        /// Suivant_Clicked hands it to Summary.
        /// </summary>
        private DealEntity _notification;
        /// <summary>
        /// Number of animals currently in the deal. AddOrRemoveMelreza changes it by one on each
        /// add or remove, and it is shown on the Suivant button. When it is zero, the date pickers
        /// show NoMelrezaToShowStack.
        /// </summary>
        private int _nombreDeMelrezaSelectected;
        /// <summary>
        /// User types offered when picking the seller, filled once by EnFonctionDuChargementSource.
        /// </summary>
        private List<UserType> _userTypeDestinataireList;
        private IMelrezaManager _melrezaManager;
        private IFavoriManager _favoriManager;
        private IVehiculeManager _vehiculeManager;
        /// <summary>
        /// Vehicles loaded once at construction. Camion_Clicked offers their plates.
        /// </summary>
        private List<VehiculeEntity> _myTruckList;
        /// <summary>
        /// Set to true after ScannerBluetooth_Clicked pushes its popup. While it is true, later
        /// clicks push no further popup.
        /// </summary>
        private bool _isScanning;
        private IMystifySoftKeyboardService _keyboardMystifier;

        /// <summary>
        /// Sets the icon, title and default button labels only. Managers, _me and _notification
        /// stay unset, so the null-conditional leaves DateDeAchat text null. Exceptions are posted
        /// without being awaited.
        /// </summary>
        public Source()
        {
            try
            {
                InitializeComponent();
                Icon = "vente40.png";
                NavigationPage.SetTitleIcon(this, "vente40.png");
                Title = AppResources.LabelNewDeclaration + " " + AppResources.LabelAchat;
                DateDeAchat.Text = _notification?.SaleDate.ToString("dddd dd-MMMM-yyyy HH:mm");

                InitVisual();
                _userTypeDestinataireList = new List<UserType>();

            }
            catch (Exception ex)
            {
                AppContainer.Container.Resolve<IAppCenterEventHandlerService>().PostExceptionAsync(ex);
            }
        }

        /// <summary>
        /// Order matters here. The destination list must exist before EnFonctionDuChargementSource
        /// fills it, and _me must be loaded before InitDeal reads it. _notification must exist
        /// before its date is shown and before Init adds animals to it.
        /// </summary>
        public Source(List<MelrezaEntity> melrezaList = null)
        {

            try
            {
                InitializeComponent();

                Icon = "vente40.png";
                NavigationPage.SetTitleIcon(this, "vente40.png");
                Title = AppResources.LabelNewDeclaration + " " + AppResources.LabelAchat;

                InitVisual();

                _userTypeDestinataireList = new List<UserType>();

                // The lookup runs on the thread pool, and .Result makes the constructor wait until
                // the current user is returned.
                _me = Task.Run(() =>
                    {
                        return AppContainer.Container.Resolve<IUserManager>().GetUser("CurrentUser");
                    }).Result;


                _melrezaManager = AppContainer.Container.Resolve<IMelrezaManager>();
                _favoriManager = AppContainer.Container.Resolve<IFavoriManager>();
                _vehiculeManager = AppContainer.Container.Resolve<IVehiculeManager>();

                // Same blocking pattern. The truck list is a snapshot taken once, for
                // Camion_Clicked.
                _myTruckList = Task.Run(() =>
                {
                    return _vehiculeManager.GetAllFromUser("currentUser");
                }).Result;

                InitDeal();
                EnFonctionDuChargementSource();

                // InitDeal does not set SaleDate, so this shows the DealEntity default until a
                // date picker replaces it. ThereIsNoError rejects that default value.
                DateDeAchat.Text = _notification.SaleDate.ToString("dddd dd-MMMM-yyyy HH:mm");


                // With a preloaded list, the manual search area is hidden and the animals are
                // added straight away. Without one, an empty list is created so that later Add and
                // FindAll calls have a list to work on.
                _melrezaList = melrezaList;

                if (_melrezaList != null && _melrezaList.Any())
                {
                    FindMelrezaContainer.IsVisible = false;
                    Init(_melrezaList);
                }
                else
                {
                    _melrezaList = new List<MelrezaEntity>();
                }

            }
            catch (Exception ex)
            {
            }

        }

        /// <summary>
        /// Adds the five user types a seller may have. It is called once from the constructor, and
        /// calling it again would add duplicates.
        /// </summary>
        private void EnFonctionDuChargementSource()
        {
            _userTypeDestinataireList.Add(UserType.Captif);
            _userTypeDestinataireList.Add(UserType.Commercant);
            _userTypeDestinataireList.Add(UserType.Collecteur);
            _userTypeDestinataireList.Add(UserType.GroupementTechniqueAgricole);
            _userTypeDestinataireList.Add(UserType.PetitCommercant);
        }

        protected override async void OnAppearing()
        {
            base.OnAppearing();
        }

        /// <summary>
        /// Sets the placeholder texts that TypeDocument_Clicked and ProductionUnit_Clicked replace
        /// once a choice is made.
        /// </summary>
        private void InitVisual()
        {
            this.TypeDocument.Text = AppResources.LabelDealTypeDocument;
            this.ProductionUnit.Text = AppResources.LabelDealUnitProduction;
        }

        /// <summary>
        /// Builds the deal with the current user as buyer and author, in state ToSign with no push
        /// notification sent yet. Only the user's own troupeaux, matched on NumeroOperateur, go
        /// into the buyer's TroupeauList. BuyerFacilityId takes the first of them, or null when the
        /// user has none.
        /// </summary>
        private void InitDeal()
        {
            var myFacility = Task.Run(() =>
            {
                return AppContainer.Container.Resolve<ITroupeauManager>().GetAll();
            }).Result.Where(t => t.NumeroOperateur == _me.Numero_Operateur).ToList();


            _notification = new DealEntity
            {
                DealState = DealState.ToSign,
                PushNotificationState = PushNotificationState.NotSent,
                BuyerId = _me.Numero_Operateur,
                Party_buyer = _me.Numero_Operateur,
                Buyer = new FavoriEntity
                {
                    NumeroOperateur = _me.Numero_Operateur,
                    UserType = _me.UserType,
                    Nom = _me.Name,
                    TroupeauList = myFacility,
                    User_Numero_Operateur = _me.Numero_Operateur
                },
                BuyerFacilityId = myFacility.FirstOrDefault()?.Id,
                AuthorId = _me.Numero_Operateur
            };
        }

        /// <summary>
        /// Iterates over a copy, because when the constructor passes its list here, melrezaList and
        /// _melrezaList are the same object. The synchronous CreateMelrezaButtonOrNot appends to
        /// _melrezaList, which would break enumeration of the original. Animals whose TransportId
        /// is not Guid.Empty are skipped; AddOrRemoveMelreza sets TransportId when it adds an
        /// animal.
        /// </summary>
        private void Init(List<MelrezaEntity> melrezaList)
        {
            foreach (var melreza in melrezaList.ToList())
            {
                if (melreza.TransportId == Guid.Empty)
                {
                    CreateMelrezaButtonOrNot(melreza);
                }
            }
        }

        /// <summary>
        /// Checks run in this order: download, seller set, animal in the seller's troupeaux,
        /// transportable. Only when all pass is the animal shown, the list scrolled to the end and
        /// true returned. Each failure shows its own alert or toast and returns false, and so does
        /// any exception. Example: seller troupeau ids {"A","B"} and an animal whose
        /// NumeroDeTroupeau is "C" give isFound 0 and the not-in-seller-troupeau alert.
        /// </summary>
        private async Task<bool> CreateMelrezaButtonOrNot(string boucle, string troupeau)
        {
            try
            {
                MelrezaEntity melreza = await _melrezaManager.DownloadOne(boucle, troupeau);


                // Seller must already be set, otherwise the animal cannot be matched to a herd.
                if (_notification.Seller == null)
                {
                    await UserDialogs.Instance.AlertAsync(AppResources.LabelPickVendeur);
                    return false;
                }
                // When the download returns null, the comparison is against null. The melreza !=
                // null test below then lets a missing animal reach the does-not-exist toast rather
                // than the troupeau alert.
                var isFound = _notification.Seller.TroupeauList.Where(t => t.Id == melreza?.NumeroDeTroupeau).Count();
                if (melreza != null && isFound == 0)
                {
                    await UserDialogs.Instance.AlertAsync(AppResources.LabelDealPurchaseMelrezaNotInTroupeauSeller);
                    return false;
                }

                if (melreza != null)
                {
                    if (await _melrezaManager.IsItTransportable(melreza))
                    {
                        CreateMelrezaButtonOrNot(melreza);
                        await DaScroll.ScrollToAsync(MelrezaListStackL, ScrollToPosition.End, true);
                        return true;
                    }
                    else
                    {
                        // A non-blank BlockingStatus means the animal exists but is blocked, so
                        // the reason from WhyIsItNotTransportable is toasted, with ?? "" keeping
                        // the text non-null. Otherwise a non-transportable animal gets the same
                        // message as a missing one.
                        if (!string.IsNullOrWhiteSpace(melreza.Status.BlockingStatus))
                        {
                            UserDialogs.Instance.Toast(_melrezaManager.WhyIsItNotTransportable(melreza) ?? "");
                            return false;
                        }
                        else
                        {
                            await UserDialogs.Instance.AlertAsync(AppResources.AlertMelrezaDoesNotExist.Replace("{0}", boucle));
                            return false;
                        }
                    }
                }
                else
                {
                    UserDialogs.Instance.Toast(AppResources.AlertMelrezaDoesNotExist.Replace("{0}", boucle));
                    return false;
                }
            }
            catch (Exception ex)
            {
                return false;
            }
        }

        /// <summary>
        /// An animal is added only when no child of MelrezaListStackL has a ClassId equal to its
        /// Id; otherwise the call does nothing. Every caller in this file relies on the default
        /// partyAtMyHouse, so the detail rows are always built.
        /// </summary>
        private void CreateMelrezaButtonOrNot(MelrezaEntity melreza, bool partyAtMyHouse = true)
        {
            if (MelrezaListStackL.Children.FirstOrDefault(b => b.ClassId == melreza.Id) == null)
            {
                var foldableButton = new FoldableButton(melreza, true);


                if (partyAtMyHouse)
                {


                    var stackInside = new StackLayout
                    {
                        Orientation = StackOrientation.Horizontal,
                        HorizontalOptions = LayoutOptions.FillAndExpand,
                    };

                    var stackInside2 = new StackLayout
                    {
                        Orientation = StackOrientation.Horizontal,
                        HorizontalOptions = LayoutOptions.FillAndExpand,
                    };

                    // The first detail row holds birth/age with the sex symbol, then the racial
                    // type in dark gray.
                    stackInside.Children.Add(new DetailLabel
                    {
                        Text = melreza.GetShortBirthAndAge() + " - " + melreza.SexeSymbol(),
                        HorizontalOptions = LayoutOptions.FillAndExpand,
                    });


                    stackInside.Children.Add(new DetailLabel
                    {
                        Text = melreza.ComprehensiveTypeRacial(),
                        TextColor = Color.DarkGray,
                        HorizontalOptions = LayoutOptions.FillAndExpand,
                    });

                    foldableButton.Add(stackInside);

                    // The status row appears only when a Status object with a non-blank Status
                    // text exists. Both BVD and IBR turn red when IsBlocked returns true, and
                    // BlueGreen otherwise.
                    if (melreza.Status != null && !string.IsNullOrWhiteSpace(melreza.Status.Status))
                    {
                        stackInside2.Children.Add(new DetailLabel
                        {
                            Text = AppResources.LabelStatusBVD + "-" + melreza.Status.BVD,
                            TextColor = melreza.Status.IsBlocked() ? Theme.Red : Theme.BlueGreen,
                            HorizontalOptions = LayoutOptions.FillAndExpand,
                        });

                        stackInside2.Children.Add(new DetailLabel
                        {
                            Text = AppResources.LabelStatusIBR + "-" + melreza.Status.IBR,
                            TextColor = melreza.Status.IsBlocked() ? Theme.Red : Theme.BlueGreen,
                            HorizontalOptions = LayoutOptions.FillAndExpand,
                        });

                        foldableButton.Add(stackInside2);
                    }
                }

                // The tag carries the animal Id so that PriceTag_Touched can find the matching
                // DealMelrezaEntity.
                var pricetag = new PriceTag() { MelrezaId = melreza.Id };
                pricetag.Touched += PriceTag_Touched;
                foldableButton.Add(pricetag);

                // Supprimer_Clicked receives an Image whose ClassId it uses as the animal Id.
                foldableButton.SupprimerAddEventHandler(Supprimer_Clicked);
                MelrezaListStackL.Children.Add(foldableButton);

                // The animal goes into _melrezaList as well as into the deal through
                // AddOrRemoveMelreza. The local search in RechercherBtn_Clicked reads _melrezaList, so
                // an animal added here can be found there afterwards.
                _melrezaList.Add(melreza);
                AddOrRemoveMelreza(melreza);
            }
        }

        /// <summary>
        /// Prompts for a decimal with "0.00€" as placeholder. double.TryParse uses the current
        /// culture. On cancel or unparseable text, neither the tag nor the deal changes. Example:
        /// entering 12.5 sets 12.5 on both the visible tag and the deal entry for that animal.
        /// </summary>
        private async void PriceTag_Touched(object sender, EventArgs e)
        {
            try
            {
                PriceTag priceTag = (PriceTag)sender;

                PromptResult input = await UserDialogs.Instance.PromptAsync(null, null, AppResources.BoutonOk, AppResources.GenericCancel, "0.00€", InputType.DecimalNumber);

                if (input.Ok && double.TryParse(input.Text, out double price))
                {
                    priceTag.Price = price;
                    // The lookup uses the tag's MelrezaId, which was set when the entry was added in
                    // AddOrRemoveMelreza.
                    _notification.DealMelrezaList.FirstOrDefault(b => b.MelrezaId == priceTag.MelrezaId).Price = price;
                }

            }
            catch (Exception ex)
            {
                await AppContainer.Container.Resolve<IAppCenterEventHandlerService>().PostExceptionAsync(ex);
            }
        }

        /// <summary>
        /// Looks the animal up in _melrezaList by the tapped image's ClassId and passes it to
        /// AddOrRemoveMelreza. Because that method toggles, an animal already in the deal is
        /// removed, and one that is not in it would be added.
        /// </summary>
        private async void Supprimer_Clicked(object sender, EventArgs e)
        {
            try
            {
                AddOrRemoveMelreza(_melrezaList.FirstOrDefault(bov => bov.Id == (sender as Image).ClassId));
            }
            catch (Exception ex)
            {
                await AppContainer.Container.Resolve<IAppCenterEventHandlerService>().PostExceptionAsync(ex);
            }
        }

        /// <summary>
        /// Opens the seller picker with the seller user types. The Task.Run body only schedules the
        /// push on the main thread, so the loading mask is closed before the page appears.
        /// Exceptions end the handler silently, and the finally block hides any loading left open.
        /// </summary>
        private async void Origine_Clicked(object sender, EventArgs e)
        {
            try
            {
                using (UserDialogs.Instance.Loading(null, null, null, true, MaskType.Gradient))
                {
                    await Task.Run(() =>
                    {
                        var pickDestination = new PickAWay(_userTypeDestinataireList, false);
                        pickDestination.PropertyChanged += PickSeller_PropertyChanged;
                        Device.BeginInvokeOnMainThread(() =>
                        {
                            Navigation.PushAsync(pickDestination);
                        });
                    });
                }

            }
            catch (Exception ex)
            {
                return;
            }
            finally
            {
                UserDialogs.Instance.HideLoading();
            }

        }

        /// <summary>
        /// This fires on every property change of the picker, and it acts only once TheChosenOne is
        /// set. It then unsubscribes, so later changes on that picker are ignored. A party with
        /// neither troupeaux nor etablissements is refused, and so is the current user picking
        /// themselves.
        /// </summary>
        private async void PickSeller_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {

            try
            {
                var usertype = (PickAWay)sender;
                var theChosenOne = usertype.TheChosenOne;

                if ( theChosenOne != null)
                {
                    usertype.PropertyChanged -= PickSeller_PropertyChanged;

                    FavoriEntity favori = theChosenOne;
                    if (favori.TroupeauList.Any() || favori.EtablissementList.Any())
                    {

                        if (favori.NumeroOperateur == _me.Numero_Operateur)
                        {
                            await UserDialogs.Instance.AlertAsync(AppResources.LabelDealPurchaseCannotChooseYourself);
                            return;
                        }
                        else
                        {
                            await SetPartyOrigine(favori);
                        }

                    }
                    else
                    {
                        await UserDialogs.Instance.AlertAsync(AppResources.AlertNoFacility);

                    }
                }

            }
            catch (Exception ex)
            {
                await AppContainer.Container.Resolve<IAppCenterEventHandlerService>().PostExceptionAsync(ex);
            }

        }

        /// <summary>
        /// The seller is set only when IsPartyValid yields a facility; on cancel or no facility,
        /// the previous seller and button stay as they were. The chosen FavoriEntity itself
        /// receives the current user's number in User_Numero_Operateur.
        /// </summary>
        private async Task SetPartyOrigine(FavoriEntity theChosenOne)
        {
            var validFacility = await IsPartyValid(theChosenOne);
            if (!string.IsNullOrWhiteSpace(validFacility))
            {
                GrayItOut(Origine);

                _notification.SellerId = theChosenOne.NumeroOperateur;
                _notification.Party_seller = theChosenOne.NumeroOperateur;
                _notification.Seller = theChosenOne;
                _notification.Seller.User_Numero_Operateur = _me.Numero_Operateur;
                _notification.SellerFacilityId = validFacility;

                Origine.Text = theChosenOne.Nom + " " + theChosenOne.NumeroOperateur;
            }


        }

        /// <summary>
        /// Sets the transporter with no facility check, unlike the seller.
        /// </summary>
        private async Task SetPartyTransport(FavoriEntity theChosenOne)
        {

            GrayItOut(Transporter);

            _notification.TransporterId = theChosenOne.NumeroOperateur;

            _notification.Transporter = theChosenOne;
            _notification.Transporter.User_Numero_Operateur = _me.Numero_Operateur;

            Transporter.Text = theChosenOne.Nom + " " + theChosenOne.NumeroOperateur;

        }

        /// <summary>
        /// Merges troupeau ids with etablissement ids, dropping any etablissement id contained in a
        /// troupeau id; Union also removes exact duplicates. Example: troupeau "T100" with
        /// etablissements "100" and "200" gives "100" removed and all = ["200","T100"], so an
        /// action sheet is shown. A single id is returned directly. No ids, a blank choice or a
        /// cancel return null.
        /// </summary>
        private async Task<string> IsPartyValid(FavoriEntity theChosenOne)
        {

            var allTroupeau = theChosenOne.TroupeauList.Select(et => et.Id).ToList();
            var allEtablissement = theChosenOne.EtablissementList.Select(p => p.Id).ToList();
            allEtablissement.RemoveAll(f => allTroupeau.FirstOrDefault(b => b.Contains(f)) != null);
            var all = allTroupeau.Union(allEtablissement).OrderBy(n => n).ToArray();

            if (all.Count() == 1)
            {
                // Maps the chosen id back to a troupeau id that contains it. An etablissement id
                // with no such troupeau is returned as it is.
                return theChosenOne.TroupeauList.FirstOrDefault(t => t.Id.Contains(all[0]))?.Id ?? all[0];
            }
            else if (all.Count() > 1)
            {
                var result =
                              await UserDialogs.Instance.ActionSheetAsync(
                                AppResources.LabelPleasePickDestinationFacility,
                                AppResources.GenericCancel, null, null, all.ToArray());

                var theChosenFacility = result;
                // The action sheet returns the cancel text when the user cancels, and then no
                // facility is chosen.
                if (string.IsNullOrWhiteSpace(theChosenFacility) || theChosenFacility == AppResources.GenericCancel)
                    return null;
                return theChosenOne.TroupeauList.FirstOrDefault(t => t.Id.Contains(theChosenFacility))?.Id ?? theChosenFacility;
            }

            return null;

        }

        /// <summary>
        /// Runs the date prompt and then the time prompt. Cancelling either one leaves SaleDate
        /// unchanged. The picked day at midnight plus a picked time of 14:30 gives that day at
        /// 14:30. Unlike DateDeAchat_Clicked, there is no maximum date.
        /// </summary>
        private async void DateDeChargement_Clicked(object sender, EventArgs e)
        {
            DatePromptResult resultatDate =
                        await UserDialogs.Instance.DatePromptAsync(new DatePromptConfig
                        { Title = "", iOSPickerStyle = iOSPickerStyle.Wheels });

            if (resultatDate.Ok)
            {
                TimePromptResult resultatTemps =
                       await UserDialogs.Instance.TimePromptAsync("");

                if (resultatTemps.Ok)
                {
                    DateTime dateTemporaire = resultatDate.SelectedDate.Date + resultatTemps.SelectedTime;

                    _notification.SaleDate = dateTemporaire;

                    ((Button)sender).Text = dateTemporaire.ToString("dddd dd-MMMM-yyyy HH:mm");

                    GrayItOut(sender);

                    if (_nombreDeMelrezaSelectected == 0)
                    {
                        NoMelrezaToShowStack.IsVisible = true;
                    }
                }
            }
        }

        /// <summary>
        /// Marks a button as filled in. A sender that is not a Button throws InvalidCastException,
        /// which is caught and posted.
        /// </summary>
        private void GrayItOut(object sender)
        {
            try
            {
                var convButton = (Button)sender;
                convButton.BackgroundColor = Color.LightGray;
                convButton.TextColor = Color.Gray;
                convButton.BorderColor = Color.Gray;
            }
            catch (Exception ex)
            {
                AppContainer.Container.Resolve<IAppCenterEventHandlerService>().PostExceptionAsync(ex);
            }
        }

        /// <summary>
        /// Validates, copies the animal count into AnimalCount, and pushes Summary as a purchase.
        /// The finally block hides the loading mask whether or not validation passed.
        /// </summary>
        private async void Suivant_Clicked(object sender, EventArgs e)
        {
            try
            {
                UserDialogs.Instance.ShowLoading(null);

                if (ThereIsNoError())
                {
                    _notification.AnimalCount = _notification.AnimalList.Count();

                    await Navigation.PushAsync(new Summary(_notification, true,DealType.Achat));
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

        /// <summary>
        /// Checks animals, then seller, then date. Only the first failing check is alerted, without
        /// waiting for the dialog, and false is returned. new DateTime() is DateTime.MinValue, the
        /// value of a date never picked.
        /// </summary>
        private bool ThereIsNoError()
        {
            if (!_notification.AnimalList.Any())
            {
                UserDialogs.Instance.AlertAsync(AppResources.AlertPickAtLeastOneAnimal);
                return false;
            }

            if (_notification.Seller == null)
            {
                UserDialogs.Instance.AlertAsync(AppResources.LabelPickVendeur);
                return false;
            }

            if (_notification.SaleDate == new DateTime())
            {
                UserDialogs.Instance.AlertAsync(AppResources.AlertPickDateOfTransport);
                return false;
            }

            return true;
        }

        /// <summary>
        /// Toggles an animal by Id presence in AnimalList. Adding marks it loaded, ties its
        /// TransportId to the deal Id and raises the counter, so with three animals the button
        /// reads GenericSuivant followed by 3. Removing lowers the counter. Exceptions are
        /// swallowed.
        /// </summary>
        private void AddOrRemoveMelreza(MelrezaEntity melreza)
        {
            try
            {
                if (_notification.AnimalList.Where(bov => bov.Id == melreza.Id).FirstOrDefault() == null)
                {
                    melreza.IsLoaded = true;
                    melreza.TransportId = _notification.Id;
                    _nombreDeMelrezaSelectected += 1;
                    Suivant.Text = AppResources.GenericSuivant + " " + _nombreDeMelrezaSelectected;
                    _notification.AnimalList.Add(melreza);
                    // Each animal in AnimalList has one DealMelrezaEntity keyed by MelrezaId, with
                    // Mrk_nbr set to the ear tag. notificationAlreadyExist searches Mrk_nbr, and
                    // the price is stored on this entry.
                    _notification.DealMelrezaList.Add(new DealMelrezaEntity { DealId = _notification.Id, MelrezaId = melreza.Id, Mrk_nbr = melreza.Id });

                    // The empty-state panel shrinks over 500 ms on a background task. Its
                    // visibility is switched off on the main thread only after the animation
                    // completes.
                    if (NoMelrezaToShowStack.IsVisible)
                        Task.Run(async () =>
                        {
                            await NoMelrezaToShowStack.ScaleTo(0, 500, Easing.CubicIn);
                            Device.BeginInvokeOnMainThread(() =>
                            {
                                NoMelrezaToShowStack.IsVisible = false;
                            });
                        });
                }
                else
                {
                    _nombreDeMelrezaSelectected -= 1;
                    Suivant.Text = AppResources.GenericSuivant + " " + _nombreDeMelrezaSelectected;
                    _notification.AnimalList.Remove(melreza);
                    // The DealMelrezaList entry is removed together with its animal, which keeps the
                    // two lists paired by MelrezaId.
                    _notification.DealMelrezaList.Remove(_notification.DealMelrezaList.Where(an => an.MelrezaId == melreza.Id).FirstOrDefault());

                }
            }
            catch (Exception ex)
            {
            }
        }

        private void AddOrReplaceParty(string partyType, string numeroOperateur)
        {
            throw new Exception("Sorry this methode has been deprecated");
        }

        private void AddOrReplaceFacilty(string facilityType, string result)
        {
            throw new Exception("Sorry this methode has been deprecated");
        }

        /// <summary>
        /// With no known animals, nothing happens. Otherwise a BoucleList popup lists their Ids,
        /// and LookUpNumeroDeBoucle_PropertyChanged handles the selection. The push is only
        /// scheduled, so the finally block hides the loading mask early.
        /// </summary>
        private async void LookUpNumeroDeBoucle_Clicked(object sender, EventArgs e)
        {
            try
            {
                if (_melrezaList.Any())
                {
                    UserDialogs.Instance.ShowLoading(null);
                    await Task.Run(() =>
                        {
                            var melrezaListStringified = _melrezaList.Select(b => b.Id).ToList();
                            var LookUpNumeroDeBoucle = new BoucleList(melrezaListStringified, false);
                            LookUpNumeroDeBoucle.PropertyChanged += LookUpNumeroDeBoucle_PropertyChanged;

                            Device.BeginInvokeOnMainThread(() =>
                            {
                                Navigation.PushPopupAsync(LookUpNumeroDeBoucle);
                            });
                        });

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

        /// <summary>
        /// Only deals whose Date is now or later are searched, so past-dated deals never block an
        /// animal. The match is by substring and stops at the first hit. Example: boucle "1234"
        /// matches a Mrk_nbr of "X001234".
        /// </summary>
        private async Task<bool> notificationAlreadyExist(string boucle)
        {
            var mesNotifications = await AppContainer.Container.Resolve<IDealManager>().GetAllWithChildren();

            foreach (var notif in mesNotifications.Where(d => d.Date >= DateTime.Now).ToList())
            {
                var alreadyExist = notif.DealMelrezaList.FindAll(d => d.Mrk_nbr.Contains(boucle));

                if (alreadyExist.Count() >= 1)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Input of four or more characters is searched first as a substring within _memrezaList.
        /// With no local match, the manager checks membership of the buyer's first etablissement at
        /// PurchaseDate. Several local matches open the BoucleList popup, and one match is added
        /// directly.
        /// </summary>
        private async void RechercherBtn_Clicked(object sender, EventArgs e)
        {

            PromptResult input;
            try
            {
                input =
                 await UserDialogs.Instance.PromptAsync(
                 "", null,
                 AppResources.BoutonRechercher,
                 AppResources.GenericCancel,
                 AppResources.LabelBoucle4CharMin,
                 InputType.Number);

                if (input.Ok && input.Text.Length > 3)
                {
                    var listTemporaire = _melrezaList.FindAll(b => b.Id.Contains(input.Text));

                    if (listTemporaire.Count >= 1)
                    {

                        var melreza = listTemporaire[0];

                        // Only the first local match is checked against existing deals, even when
                        // several match and the popup is then shown.
                        if (await notificationAlreadyExist(melreza.Id))
                        {
                            await UserDialogs.Instance.AlertAsync(AppResources.AlertDealNotifAlreadyExist + " : " + melreza.Id);
                            return;
                        }


                        if (listTemporaire.Count > 1)
                        {
                            UserDialogs.Instance.ShowLoading(null);
                            await Task.Run(() =>
                                {
                                    var melrezaListStringified = listTemporaire.Select(b => b.Id).ToList();
                                    var LookUpNumeroDeBoucle = new BoucleList(melrezaListStringified, false);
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
                        UserDialogs.Instance.ShowLoading(null);
                        var melreza = await _melrezaManager.WasItPartOfThisHerdAtThisTime(input.Text,
                            _notification.Buyer.EtablissementList.FirstOrDefault()?.Id,
                            _notification.PurchaseDate);
                        UserDialogs.Instance.HideLoading();

                        if (melreza != null)
                        {
                            CreateMelrezaButtonOrNot(melreza);
                        }
                        else
                        {
                            UserDialogs.Instance.Alert(input.Text + " " + AppResources.AlertAbsentDuTroupeauALaDate + " " + _notification.PurchaseDate.Date.ToString("dd-MM-yyyy"), null, AppResources.BoutonOk);
                        }
                    }
                };

                // A confirmed entry of three characters or fewer skips the search above and gets
                // this hint instead.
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

        /// <summary>
        /// Acts once the popup reports IsDone, then unsubscribes. Each selected boucle goes through
        /// the download-and-check overload with a null troupeau, so the seller check happens there,
        /// once per boucle. Each call starts without waiting for the previous one to finish.
        /// </summary>
        private void LookUpNumeroDeBoucle_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            try
            {
                var lookedUpBoucles = (BoucleList)sender;
                if (lookedUpBoucles.IsDone)
                {
                    lookedUpBoucles.PropertyChanged -= LookUpNumeroDeBoucle_PropertyChanged;
                    foreach (var numeroBoucle in lookedUpBoucles.SelectedBoucleList)
                    {
                        CreateMelrezaButtonOrNot(numeroBoucle, null);
                    }
                }
            }
            catch (Exception ex)
            {
                AppContainer.Container.Resolve<IAppCenterEventHandlerService>().PostExceptionAsync(ex);
            }
        }

        /// <summary>
        /// The seller must be set first, because the async CreateMelrezaButtonOrNot matches each
        /// scanned animal against the seller's troupeaux. The reader opens only when camera
        /// permission is granted.
        /// </summary>
        private async void ScannerCamera_Clicked(object sender, EventArgs e)
        {

            if (_notification.Seller == null)
            {
                await UserDialogs.Instance.AlertAsync(AppResources.LabelPickVendeur);
                return;
            }

            if (await App.CheckCameraPermissions())
            {
                var lecteur = new QrLecteur(false);
                lecteur.PropertyChanged += Lecteur_PropertyChanged;
                await Navigation.PushPopupAsync(lecteur);
            }
        }

        /// <summary>
        /// Ignores changes until Result is non-null. It then unsubscribes inside the loading scope,
        /// so only the first scan result is processed. The scanned troupeau number is passed along
        /// to narrow the download. The outer finally hides the loading mask on every exit,
        /// including the early return for a duplicate deal.
        /// </summary>
        private async void Lecteur_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            try
            {
                try
                {
                    var lecteur = (QrLecteur)sender;
                    var resultat = lecteur.Result;

                    if (resultat != null)
                    {
                        using (UserDialogs.Instance.Loading(
                                AppResources.AlertPleaseWait,
                                () => { }, AppResources.GenericCancel, true, MaskType.Clear))
                        {
                            lecteur.PropertyChanged -= Lecteur_PropertyChanged;

                            var numeroBoucle = Convert.ToString(resultat);
                            var numeroTroupeau = lecteur.NumeroDeTroupeau ?? null;

                            if (await notificationAlreadyExist(numeroBoucle))
                            {
                                await UserDialogs.Instance.AlertAsync(AppResources.AlertDealNotifAlreadyExist + " : " + numeroBoucle);
                                return;
                            }


                            await CreateMelrezaButtonOrNot(numeroBoucle, numeroTroupeau);

                        }

                    }
                }
                catch (Exception ex)
                {
                    await AppContainer.Container.Resolve<IAppCenterEventHandlerService>().PostExceptionAsync(ex);
                }
            }
            finally
            {
                UserDialogs.Instance.HideLoading();
            }
        }

        /// <summary>
        /// The popup's Disappearing handler calls waitHandle.Set on every path: blank entry,
        /// duplicate, or after the add completes. WaitOne runs on a thread-pool thread, so the UI
        /// thread stays free while this handler waits. HideLoading therefore runs only after the
        /// popup's work is done.
        /// </summary>
        private async void WriteDownBoucle_Clicked(object sender, EventArgs e)
        {
            try
            {
                if (_notification.Seller == null)
                {
                    await UserDialogs.Instance.AlertAsync(AppResources.LabelPickVendeur);
                    return;
                }

                var waitHandle = new EventWaitHandle(false, EventResetMode.AutoReset);

                var popup = new BoucleAnimalPopup("");

                popup.Disappearing += async (psender, pe) =>
                {
                    var caller = (BoucleAnimalPopup)psender;

                    if (!string.IsNullOrWhiteSpace(caller.Boucle))
                    {
                        if (await notificationAlreadyExist(caller.Boucle))
                        {
                            await UserDialogs.Instance.AlertAsync(AppResources.AlertDealNotifAlreadyExist + " : " + caller.Boucle);
                            waitHandle.Set();
                            return;
                        }

                        using (UserDialogs.Instance.Loading(
                        null,
                        () => { },
                        AppResources.GenericCancel,
                        true,
                        MaskType.Clear))
                        {
                            await CreateMelrezaButtonOrNot(caller.Boucle, null);
                            waitHandle.Set();
                        }

                    }
                    else
                    {
                        waitHandle.Set();
                    }
                };

                Device.BeginInvokeOnMainThread(() =>
                {
                    Navigation.PushPopupAsync(popup);
                });

                await Task.Run(() => { return waitHandle.WaitOne(); });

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


        /// <summary>
        /// Only stores the plate on the deal.
        /// </summary>
        private async void UpdateOrCreatePlaque(string numero, object sender)
        {
            _notification.LicensePlate = numero;
        }

        /// <summary>
        /// The add-plate entry sits at index 0, ahead of the known plates. Picking a known plate
        /// stores it. Picking the add entry prompts for a plate, stores it on the deal and saves a
        /// new VehiculeEntity through the manager. Cancel or a blank answer changes nothing.
        /// </summary>
        private async void Camion_Clicked(object sender, EventArgs e)
        {
            var camionList = _myTruckList.Select(veh => veh.LicencePlate).ToList();
            camionList.Insert(0, AppResources.LabelAddLic);

            var result =
                 await UserDialogs.Instance.ActionSheetAsync(
                 AppResources.LabelNumeroDePlaque,
                 AppResources.GenericCancel, null, null, camionList.ToArray());

            if (!string.IsNullOrWhiteSpace(result) && result != AppResources.GenericCancel && result != AppResources.LabelAddLic)
            {
                UpdateOrCreatePlaque(result, sender);
                GrayItOut(sender);
            }

            if (result == AppResources.LabelAddLic)
            {

                var input = await UserDialogs.Instance.PromptAsync(new PromptConfig { Text = "", Title = AppResources.LabelAddLic, OkText = "Ok", CancelText = AppResources.GenericCancel });

                if (input.Ok && !string.IsNullOrWhiteSpace(input.Text))
                {
                    UpdateOrCreatePlaque(input.Text, sender);
                    await _vehiculeManager.InsertOrUpdate(new VehiculeEntity { LicencePlate = input.Text });
                    GrayItOut(sender);
                }
            }


        }

        /// <summary>
        /// The seller must be set first. A new popup is created and subscribed on each click, but
        /// it is pushed only while _isScanning is false.
        /// </summary>
        private async void ScannerBluetooth_Clicked(object sender, EventArgs e)
        {

            if (_notification.Seller == null)
            {
                await UserDialogs.Instance.AlertAsync(AppResources.LabelPickVendeur);
                return;
            }
            var popup = new BluetoothScanningPopup(false);

            popup.HasScannedSomething += BluetoothScanningPopup_HasScannedSomething;

            if (!_isScanning)
            {
                await Navigation.PushPopupAsync(popup);
                _isScanning = true;
            }
        }

        /// <summary>
        /// Handles one scan at a time. NewInputEntered is cleared before the download so that the
        /// next scan can be told apart, and the same duplicate-deal check as the other entry paths
        /// runs first. The loading mask is hidden after the add and again in finally.
        /// </summary>
        private async void BluetoothScanningPopup_HasScannedSomething(object sender, EventArgs e)
        {
            try
            {
                var bluetoothPopup = ((BluetoothScanningPopup)sender);

                if (bluetoothPopup.NewInputEntered && !string.IsNullOrWhiteSpace(bluetoothPopup.Boucle))
                {
                    if (await notificationAlreadyExist(bluetoothPopup.Boucle))
                    {
                        await UserDialogs.Instance.AlertAsync(AppResources.AlertDealNotifAlreadyExist + " : " + bluetoothPopup.Boucle);
                        return;
                    }

                    using (UserDialogs.Instance.Loading(
                        AppResources.AlertPleaseWait, () => { }, AppResources.GenericCancel, true))
                    {
                        bluetoothPopup.NewInputEntered = false;
                        await CreateMelrezaButtonOrNot(bluetoothPopup.Boucle, bluetoothPopup.Troupeau);
                    }
                    UserDialogs.Instance.HideLoading();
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

        private async void BluetoothScanningPopup_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            try
            {
                var bluetoothPopup = ((BluetoothScanningPopup)sender);

                if (bluetoothPopup.NewInputEntered)
                {
                    bluetoothPopup.PropertyChanged -= BluetoothScanningPopup_PropertyChanged;
                    await CreateMelrezaButtonOrNot(bluetoothPopup.Boucle, bluetoothPopup.Troupeau);
                    bluetoothPopup.NewInputEntered = false;
                    bluetoothPopup.PropertyChanged += BluetoothScanningPopup_PropertyChanged;
                }
            }
            catch (Exception ex)
            {
                await AppContainer.Container.Resolve<IAppCenterEventHandlerService>().PostExceptionAsync(ex);
            }
        }

        /// <summary>
        /// Offers the current user's production units with non-empty Ids. When there are none, an
        /// alert is shown but the empty action sheet still opens. A chosen Id is stored in
        /// UniteProduction and shown on the button.
        /// </summary>
        private async void ProductionUnit_Clicked(object sender, EventArgs e)
        {
            List<string> choice = new List<string>();


            foreach (ProductionUnitEntity prodUnit in await AppContainer.Container.Resolve<IProductionUnitManager>().GetProductionUnit(_me.Numero_Operateur))
            { 
                if (prodUnit.Id != null && prodUnit.Id != "")
                {
                   choice.Add(prodUnit.Id);
                }
            }

            if (choice.Count() == 0)
            {
                await UserDialogs.Instance.AlertAsync(AppResources.LabelDealUnitProductionNotSync);
            }

            var result =
                  await UserDialogs.Instance.ActionSheetAsync("",
                  AppResources.GenericCancel, null, null, choice.ToArray());

            if (!string.IsNullOrWhiteSpace(result) && result != AppResources.GenericCancel)
            {
                this.ProductionUnit.Text = result ?? "";
                _notification.UniteProduction = result ?? "";
                GrayItOut(this.ProductionUnit);
            }
        }

        /// <summary>
        /// Paper sets isElec to false. The only other choice, electronic, sets it to true, and
        /// cancel changes nothing.
        /// </summary>
        private async void TypeDocument_Clicked(object sender, EventArgs e)
        {
            List<string> choice = new List<string>();

            choice.Add(AppResources.LabelPaper);
            choice.Add(AppResources.LabelElectronique);

            var result =
                  await UserDialogs.Instance.ActionSheetAsync("",
                  AppResources.GenericCancel, null, null, choice.ToArray());

            if (!string.IsNullOrWhiteSpace(result) && result != AppResources.GenericCancel)
            {
                if (result == AppResources.LabelPaper)
                {
                    _notification.isElec = false;
                }
                else
                {
                    _notification.isElec = true;
                }
                
                this.TypeDocument.Text = result ?? "";
                GrayItOut(this.TypeDocument);
            }
        }

        private async void Prix_Clicked(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Same date-then-time flow as DateDeChargement_Clicked, but MaximumDate stops future days
        /// from being picked. Both buttons write SaleDate, so whichever is picked last wins.
        /// </summary>
        private async void DateDeAchat_Clicked(object sender, EventArgs e)
        {
            DatePromptResult resultatDate =
                        await UserDialogs.Instance.DatePromptAsync(new DatePromptConfig
                        { Title = "", iOSPickerStyle = iOSPickerStyle.Wheels, MaximumDate = DateTime.Now });

            if (resultatDate.Ok)
            {
                TimePromptResult resultatTemps =
                       await UserDialogs.Instance.TimePromptAsync("");

                if (resultatTemps.Ok)
                {
                    DateTime dateTemporaire = resultatDate.SelectedDate.Date + resultatTemps.SelectedTime;

                    _notification.SaleDate = dateTemporaire;

                    ((Button)sender).Text = dateTemporaire.ToString("dddd dd-MMMM-yyyy HH:mm");

                    GrayItOut(sender);

                    if (_nombreDeMelrezaSelectected == 0)
                    {
                        NoMelrezaToShowStack.IsVisible = true;
                    }
                }
            }
        }

        /// <summary>
        /// Opens the picker restricted to Transporteur. Its second argument is true when the
        /// current user's UserType has the Transporteur flag. The choice arrives through
        /// WhenIMadeMyChoice rather than PropertyChanged.
        /// </summary>
        private async void Transporter_Clicked(object sender, EventArgs e)
        {
            try
            {
                using (UserDialogs.Instance.Loading(null, null, null, true, MaskType.Gradient))
                {
                    await Task.Run(() =>
                    {
                        var pickDestination = new PickAWay(new List<UserType> { UserType.Transporteur }, _me.UserType.HasFlag(UserType.Transporteur));
                        pickDestination.WhenIMadeMyChoice += PickTransporter_PropertyChanged;
                        Device.BeginInvokeOnMainThread(() =>
                        {
                            Navigation.PushAsync(pickDestination);
                        });
                    });
                }

            }
            catch (Exception ex)
            {
                return;
            }
            finally
            {
                UserDialogs.Instance.HideLoading();
            }

        }

        /// <summary>
        /// Stays subscribed, so every later choice on the same picker replaces the transporter.
        /// Each choice also switches transporter notification on.
        /// </summary>
        private async void PickTransporter_PropertyChanged(object sender, EventArgs e)
        {

            try
            {
                var usertype = (PickAWay)sender;
                var theChosenOne = usertype.TheChosenOne;

                if (theChosenOne != null)
                {
                    FavoriEntity favori = theChosenOne;


                    await SetPartyTransport(favori);

                    _notification.ShouldNotifyTransporter = true;

                }

            }
            catch (Exception ex)
            {
                await AppContainer.Container.Resolve<IAppCenterEventHandlerService>().PostExceptionAsync(ex);
            }

        }

        /// <summary>
        /// The ClassId holds the current bell state. "nobell" switches notification on; any other
        /// value, including "bell", switches it off. Each switch also swaps the icon.
        /// </summary>
        private void NotifyTransporter_Checked(object sender, EventArgs e)
        {
            if (NotifyTransporter.ClassId == "nobell")
            {
                NotifyTransporter.Source = "bellred.png";
                NotifyTransporter.ClassId = "bell";
                _notification.ShouldNotifyTransporter = true;
            }
            else
            {
                NotifyTransporter.Source = "nobellred.png";
                NotifyTransporter.ClassId = "nobell";
                _notification.ShouldNotifyTransporter = false;
            }
        }
    }
}

/*
 * Builds a sale deal on a ContentPage. The constructor resolves the current user, that user's
 * herds and trucks from the Autofac container, and fills a DealEntity with the user as seller.
 * Animals reach the deal in several ways: the list passed to the constructor, a typed tag searched
 * in _availableMelreza, a camera QR reader, a Bluetooth scanner popup, a tag-entry popup or a
 * tag-list popup. Each path that accepts an animal ends in the MelrezaEntity overload of
 * CreateMelrezaButtonOrNot. That overload adds a FoldableButton to MelrezaListStackL and calls
 * AddOrRemoveMelreza, which keeps AnimalList, DealMelrezaList and the counter in step. Buyer,
 * transporter, plate, price and dates come from dialogs and pages and are written straight into
 * _notification, and Suivant_Clicked checks the deal with ThereIsNoError before pushing the
 * Summary page with it.
 */
using Acr.UserDialogs;
using SyneRex.CoreShared.Common;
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
using Melreza.Core.Service.Interface;
using Melreza.Core.Views.CustomControls;
using Melreza.Core.Views.Pages.Birth.Control;
using Melreza.Core.Views.Pages.Consult;
using Melreza.Core.Views.Pages.UserFinder;
using Plugin.Badge.Abstractions;
using Plugin.SimpleAudioPlayer;
using Rg.Plugins.Popup.Extensions;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using static SyneRex.CoreShared.Common.Enum.Enumerator;

namespace Melreza.Core.Views.Pages.Deal.Sale
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Source : ContentPage
    {
        /// <summary>
        /// Current user, read once in the constructor. Its Numero_Operateur becomes seller, author
        /// and Party_seller, filters the herd list, and is compared with the chosen buyer to refuse
        /// a sale to oneself.
        /// </summary>
        private SyneRex.CoreShared.Models.UserEntity _me;
        /// <summary>
        /// Animals handed to the constructor, or an empty list. LookUpNumeroDeBoucle_Clicked offers
        /// their ids, and Init adds them to the deal.
        /// </summary>
        private List<MelrezaEntity> _melrezaList;
        /// <summary>
        /// The deal being built. Every picker on the page writes into this one object, and
        /// Suivant_Clicked hands it to the Summary page.
        /// </summary>
        private DealEntity _notification;
        /// <summary>
        /// Number of animals currently in AnimalList, raised and lowered only by AddOrRemoveMelreza
        /// and shown on the Suivant button. When it is zero, the date pickers show
        /// NoMelrezaToShowStack.
        /// </summary>
        private int _nombreDeMelrezaSelectected;
        /// <summary>
        /// User types offered when picking the buyer in PickAWay; EnFonctionDuChargementSource
        /// fills it once from the constructor.
        /// </summary>
        private List<UserType> _userTypeDestinataireList;
        private IMelrezaManager _melrezaManager;
        private IFavoriManager _favoriManager;
        private IVehiculeManager _vehiculeManager;
        /// <summary>
        /// Trucks loaded once in the constructor; Camion_Clicked lists their LicencePlate values. A
        /// plate added later through Camion_Clicked is saved but not appended here.
        /// </summary>
        private List<VehiculeEntity> _myTruckList;
        /// <summary>
        /// True while a Bluetooth scanning popup is open; cleared by that popup's Disappearing
        /// handler.
        /// </summary>
        private bool _isScanning;
        /// <summary>
        /// Herd id, taken from the constructor or, when that is null, from the user's first herd in
        /// OnAppearing. Once set, OnAppearing no longer looks it up.
        /// </summary>
        private string _troupeau;
        private IMystifySoftKeyboardService _keyboardMystifier;
        /// <summary>
        /// Animals of herd _troupeau, reloaded on each OnAppearing. RechercherBtn_Clicked searches
        /// them by partial tag before falling back to the manager.
        /// </summary>
        private List<MelrezaEntity> _availableMelreza;

        /// <summary>
        /// Sets the page up as the other constructor does with no animals and no herd.
        /// </summary>
        public Source() : this(null, null)
        {
        }
        /// <summary>
        /// The order of steps matters: _me must be read before InitDeal, which builds
        /// _notification, and _notification must exist before DateDeVente.Text reads SaleDate. With
        /// a non-empty melrezaList, the search controls are hidden and the animals are added
        /// through Init. Any exception is posted to IAppCenterEventHandlerService, and the page
        /// stays as far as it got.
        /// </summary>
        public Source(List<MelrezaEntity> melrezaList = null, string numeroTroupeau = null)
        {
            try
            {
                InitializeComponent();
                _troupeau = numeroTroupeau;
                Icon = "vente40.png";
                NavigationPage.SetTitleIcon(this, "vente40.png");

                Title = AppResources.LabelNewDeclaration + " " + AppResources.LabelVente;
                InitVisual();

                _userTypeDestinataireList = new List<UserType>();
                // Task.Run(...).Result blocks the constructor until the user is read. This is how
                // the synchronous constructor gets a value from the manager before InitDeal needs
                // it.
                _me = Task.Run(() => { return AppContainer.Container.Resolve<IUserManager>().GetUser("CurrentUser"); })
                   .Result;
                _melrezaManager = AppContainer.Container.Resolve<IMelrezaManager>();
                _favoriManager = AppContainer.Container.Resolve<IFavoriManager>();
                _vehiculeManager = AppContainer.Container.Resolve<IVehiculeManager>();
                // Same blocking pattern for the truck list, which is keyed by the string
                // "currentUser".
                _myTruckList = Task.Run(() => { return this._vehiculeManager.GetAllFromUser("currentUser"); }).Result;

                InitDeal();
                EnFonctionDuChargementSource();
                // Shows the deal's SaleDate as it stands after InitDeal, in the same long format
                // that the date pickers write.
                DateDeVente.Text = _notification.SaleDate.ToString("dddd dd-MMMM-yyyy HH:mm");

                _melrezaList = melrezaList;

                if (_melrezaList != null && _melrezaList.Any())
                {
                    // Only the given animals go into the deal, so the controls for finding more
                    // animals are hidden.
                    FindMelrezaContainer.IsVisible = false;//on en ajoute pas.
                    // Init runs after _melrezaList is assigned, because it walks that list.
                    Init();
                }
                else
                {
                    // An empty list, not null, so LookUpNumeroDeBoucle_Clicked can call Any() and
                    // simply do nothing.
                    _melrezaList = new List<MelrezaEntity>();
                }
            }
            catch (Exception ex)
            {
                // The post is not awaited here, because a constructor cannot await.
                AppContainer.Container.Resolve<IAppCenterEventHandlerService>().PostExceptionAsync(ex);
            }
        }

        /// <summary>
        /// Appends the five buyer types in a fixed order. It is called once; a second call would
        /// add each type again.
        /// </summary>
        private void EnFonctionDuChargementSource()
        {
            _userTypeDestinataireList.Add(UserType.Pacage);
            _userTypeDestinataireList.Add(UserType.CentreRassemblement);
            _userTypeDestinataireList.Add(UserType.Boucherie);
            _userTypeDestinataireList.Add(UserType.AgentCommercial);
            _userTypeDestinataireList.Add(UserType.Collecteur);
        }

        /// <summary>
        /// Runs every time the page is shown, including on return from pushed pages. When no herd
        /// was given, it takes the first herd in GetAll whose NumeroOperateur equals the user's. It
        /// then reloads _availableMelreza for that herd, or uses an empty list when the user has no
        /// herd, so the typed search can only go through WasItPartOfThisHerdAtThisTime.
        /// </summary>
        protected override async void OnAppearing()
        {
            if (_troupeau == null)
            {
                var mesTroupeau = Task.Run(() => { return AppContainer.Container.Resolve<ITroupeauManager>().GetAll(); })
                    .Result
                    .Where(t => t.NumeroOperateur == _me.Numero_Operateur)
                    .ToList()
                    ;
                // With several herds, only the first one in GetAll order is used. The
                // null-conditional gives null when the user has none.
                _troupeau = mesTroupeau.FirstOrDefault()?.Id;
            }

            // Awaited before base.OnAppearing, so the base call runs only after the animals are
            // loaded.
            this._availableMelreza = _troupeau == null
                ? new List<MelrezaEntity>()
                : await this._melrezaManager.GetAllByTroupeau(_troupeau);

            base.OnAppearing();
        }

        void InitVisual()
        {
        }

        /// <summary>
        /// Builds the deal in the Sale state with no push notification and the current user as
        /// seller, author and Party_seller. The Seller FavoriEntity carries all of the user's
        /// herds. SellerFacilityId is the Facility of the first herd, or null when there is none;
        /// in that case the first animal accepted by the string overload of
        /// CreateMelrezaButtonOrNot supplies it.
        /// </summary>
        private void InitDeal()
        {
            // Same blocking Task.Run(...).Result read and the same operator filter as in
            // OnAppearing.
            var mesTroupeau = (Task.Run(() =>
            {
                return AppContainer.Container.Resolve<ITroupeauManager>().GetAll();
            }).Result)
                .Where(t => t.NumeroOperateur == _me.Numero_Operateur)
                .ToList();

            _notification = new DealEntity()
            {
                DealState = DealState.Sale,
                PushNotificationState = PushNotificationState.NoNotification,
                SellerId = _me.Numero_Operateur,
                Seller = new FavoriEntity()
                {
                    NumeroOperateur = _me.Numero_Operateur,
                    UserType = _me.UserType,
                    Nom = _me.Name,
                    TroupeauList = mesTroupeau,
                    User_Numero_Operateur = _me.Numero_Operateur
                },
                SellerFacilityId = mesTroupeau.FirstOrDefault()?.Facility,
                Party_seller = _me.Numero_Operateur,
                AuthorId = _me.Numero_Operateur
            };
        }

        /// <summary>
        /// Adds each given animal whose TransportId and Sortie are both Guid.Empty, and silently
        /// skips the others. Adding sets Sortie to the deal's Id through AddOrRemoveMelreza.
        /// </summary>
        private void Init()
        {
            foreach (var melreza in _melrezaList)
            {
                if (melreza.TransportId == Guid.Empty && melreza.Sortie == Guid.Empty)
                {
                    // The Task-returning overload is not the one called here: this call takes a
                    // MelrezaEntity and runs synchronously.
                    CreateMelrezaButtonOrNot(melreza);
                }
            }
        }

        /// <summary>
        /// Resolves a tag and checks it against the deal before adding it. The first accepted
        /// animal fixes SellerFacilityId (if still empty) and Snun_cde, and every later animal must
        /// match both. Example: the first animal has facility F1 and herd H1, so both are stored; a
        /// second animal with facility F2 gets an alert and false. Returns true only when the
        /// animal was added.
        /// </summary>
        private async Task<Boolean> CreateMelrezaButtonOrNot(string boucle, string troupeau)
        {
            try
            {
                var melreza = await this._melrezaManager.Get(boucle);

                if (melreza == null)
                {
                    // An unknown tag shows a short toast with the tag in place of {0} and falls
                    // through to return false.
                    UserDialogs.Instance.Toast(AppResources.AlertAnimalNotValid.Replace("{0}", boucle));
                }
                else if (await _melrezaManager.IsItTransportable(melreza))
                {
                    // When neither InitDeal nor an earlier animal supplied a facility, this
                    // animal's facility becomes the deal's seller facility.
                    if (string.IsNullOrEmpty(_notification.SellerFacilityId))
                    {
                        _notification.SellerFacilityId = melreza.NumeroEtablissement;
                    }

                    // An animal without an establishment is refused even if it was the one that
                    // just set SellerFacilityId to null.
                    if (melreza.NumeroEtablissement == null)
                    {
                        await UserDialogs.Instance.AlertAsync($"Pas d'établissement trouvé pour le melreza {boucle}"
                           .Replace("{0}", boucle));
                        return false;
                    }

                    // Every animal in one deal must come from the same seller facility.
                    if (_notification.SellerFacilityId != melreza.NumeroEtablissement)
                    {
                        await UserDialogs.Instance.AlertAsync("melreza {0} n'appartient pas au même établissement"
                          .Replace("{0}", boucle));
                        return false;
                    }
                    // Snun_cde holds the herd of the first accepted animal; later animals must
                    // carry the same NumeroDeTroupeau.
                    if (_notification.Snun_cde != null)
                    {
                        if (melreza.NumeroDeTroupeau != _notification.Snun_cde)
                        {
                            await UserDialogs.Instance.AlertAsync("Les bovins doivent faire partie du même troupeaux : {0}"
                            .Replace("{0}", boucle));
                            return false;
                        }
                    }
                    else
                    {
                        _notification.Snun_cde = melreza.NumeroDeTroupeau;
                    }

                    //On garde le même troupeau
                    CreateMelrezaButtonOrNot(melreza);
                    // Scrolls to the end so the button just added to MelrezaListStackL is visible.
                    await DaScroll.ScrollToAsync(MelrezaListStackL, ScrollToPosition.End, true);
                    return true;
                }
                else if (!string.IsNullOrWhiteSpace(melreza.Status.BlockingStatus))
                {
                    // For blocked animals, the manager's reason is shown in a toast, with an empty
                    // string when it returns null.
                    UserDialogs.Instance.Toast(this._melrezaManager.WhyIsItNotTransportable(melreza)??"");
                }
                else
                {
                    // An animal that exists but is neither transportable nor blocked gets the
                    // AlertMelrezaDoesNotExist alert.
                    await UserDialogs.Instance.AlertAsync(AppResources.AlertMelrezaDoesNotExist.Replace("{0}", boucle));
                }

                return false;
            }
            catch (Exception ex)
            {
                // Any exception makes the method report false without a message or a log entry.
                return false;
            }
        }


        /// <summary>
        /// Adds the animal's button only when no child of MelrezaListStackL has a ClassId equal to
        /// melreza.Id, so calling it twice for the same animal does nothing the second time. With
        /// partyAtMyHouse true, the default used by every call shown, it adds a detail row with
        /// age, sex symbol and breed type. A status row is added only when Status and Status.Status
        /// are set. Every button gets a PriceTag and a delete handler, and the animal is then
        /// passed to AddOrRemoveMelreza, which takes the add path for an animal not yet in
        /// AnimalList.
        /// </summary>
        private void CreateMelrezaButtonOrNot(MelrezaEntity melreza, Boolean partyAtMyHouse = true)
        {
            if (!MelrezaListStackL.Children.Any(b => b.ClassId == melreza.Id))
            {
                var foldableButton1 = new FoldableButton(melreza, showDelete: true);

                if (partyAtMyHouse)
                {
                    var detailStack = new StackLayout()
                    {
                        Orientation = StackOrientation.Horizontal,
                        HorizontalOptions = LayoutOptions.FillAndExpand,
                    };
                    detailStack.Children.Add(new DetailLabel()
                    {
                        Text = $"{melreza.GetShortBirthAndAge()} - {melreza.SexeSymbol()}",
                        HorizontalOptions = LayoutOptions.FillAndExpand
                    });
                    detailStack.Children.Add(new DetailLabel()
                    {
                        Text = $"{melreza.ComprehensiveTypeRacial()}",
                        TextColor = Color.DarkGray,
                        HorizontalOptions = LayoutOptions.FillAndExpand,
                    });
                    foldableButton1.Add(detailStack);
                    // Both status labels take the same colour: red when Status.IsBlocked() is
                    // true, blue-green otherwise.
                    if (melreza.Status != null)
                    {
                        if (!string.IsNullOrWhiteSpace(melreza.Status.Status))
                        {
                            var statusStack = new StackLayout()
                            {
                                Orientation = StackOrientation.Horizontal,
                                HorizontalOptions = LayoutOptions.FillAndExpand,
                            };
                            statusStack.Children.Add(new DetailLabel()
                            {
                                Text = $"{AppResources.LabelStatusBVD}-{melreza.Status.BVD}",
                                TextColor = melreza.Status.IsBlocked() ? Theme.Red : Theme.BlueGreen,
                                HorizontalOptions = LayoutOptions.FillAndExpand
                            });
                            statusStack.Children.Add(new DetailLabel()
                            {
                                Text = $"{AppResources.LabelStatusIBR}-{melreza.Status.IBR}",
                                TextColor = melreza.Status.IsBlocked() ? Theme.Red : Theme.BlueGreen,
                                HorizontalOptions = LayoutOptions.FillAndExpand
                            });
                            foldableButton1.Add(statusStack);
                        }
                    }
                }

                // The PriceTag carries the animal Id so PriceTag_Touched can find the matching
                // DealMelrezaEntity.
                var priceTag = new Views.Control.PriceTag()
                {
                    MelrezaId = melreza.Id,
                };
                priceTag.Touched += PriceTag_Touched;
                foldableButton1.Add(priceTag);

                // The delete handler finds the animal by the sender's ClassId and toggles it out
                // through AddOrRemoveMelreza.
                foldableButton1.SupprimerAddEventHandler(Supprimer_Clicked);
                MelrezaListStackL.Children.Add(foldableButton1);
                // The deal lists are changed only after the button is in the layout.
                AddOrRemoveMelreza(melreza);
            }
        }

        /// <summary>
        /// Asks for a price for one animal and stores it on the tag and on the DealMelrezaEntity
        /// whose MelrezaId matches. Double.TryParse here uses the device culture, unlike
        /// Prix_Clicked, so the accepted decimal separator depends on the device. Cancelled or
        /// unparseable input changes nothing.
        /// </summary>
        private async void PriceTag_Touched(object sender, EventArgs e)
        {
            try
            {
                var priceTag = (Views.Control.PriceTag)sender;
                var prompt = await UserDialogs.Instance.PromptAsync(null,
                                                                    null,
                                                                    AppResources.BoutonOk,
                                                                    AppResources.GenericCancel,
                                                                    "0.00€",
                                                                    InputType.DecimalNumber);
                if (prompt.Ok && Double.TryParse(prompt.Text, out var resultat))
                {
                    priceTag.Price = resultat;
                    _notification.DealMelrezaList.FirstOrDefault(b => b.MelrezaId == priceTag.MelrezaId).Price = resultat;
                }
            }
            catch (Exception ex)
            {
                await AppContainer.Container.Resolve<IAppCenterEventHandlerService>().PostExceptionAsync(ex);
            }
        }

        /// <summary>
        /// The sender is the delete Image, whose ClassId holds the animal Id. The animal found in
        /// AnimalList is then passed to AddOrRemoveMelreza, which removes it because it is already
        /// in the list.
        /// </summary>
        private async void Supprimer_Clicked(object sender, EventArgs e)
        {
            try
            {
                var melreza = _notification.AnimalList
                      .FirstOrDefault(bov => bov.Id == ((Image)sender).ClassId);
                AddOrRemoveMelreza(melreza);
            }
            catch (Exception ex)
            {
                await AppContainer.Container.Resolve<IAppCenterEventHandlerService>().PostExceptionAsync(ex);
            }
        }

        /// <summary>
        /// Builds the buyer PickAWay page on a worker thread with the buyer types and pushes it on
        /// the main thread. The result arrives later through PickDestination_PropertyChanged. The
        /// loading mask is closed by the using block and again in finally; an exception returns
        /// quietly.
        /// </summary>
        private async void Destination_Clicked(object sender, EventArgs e)
        {
            try
            {
                using (UserDialogs.Instance.Loading(maskType: MaskType.Clear))
                {
                    await Task.Run(() =>
                    {
                        PickAWay pickDestination = new PickAWay(this._userTypeDestinataireList, false);
                        pickDestination.PropertyChanged += PickDestination_PropertyChanged;
                        Device.BeginInvokeOnMainThread(() =>
                        {
                            Navigation.PushAsync(pickDestination, true);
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
        /// PickAWay raises PropertyChanged for any property, so nothing happens until TheChosenOne
        /// is set. The handler is then detached so later changes on the same page are ignored. The
        /// chosen party must have at least one herd or establishment and must not be the current
        /// user.
        /// </summary>
        private async void PickDestination_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            try
            {
                PickAWay pickDestination = (PickAWay)sender;
                FavoriEntity theChosenOne = pickDestination.TheChosenOne;
                if (theChosenOne != null)
                {
                    pickDestination.PropertyChanged -= PickDestination_PropertyChanged;

                    if (theChosenOne.TroupeauList.Any() || theChosenOne.EtablissementList.Any())
                    {
                        if (theChosenOne.NumeroOperateur == _me.Numero_Operateur)
                        {
                            await UserDialogs.Instance.AlertAsync(AppResources.LabelDealPurchaseCannotChooseYourself);
                            return;
                        }
                        await SetPartyDestination(theChosenOne);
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
        /// Sets the buyer only when IsPartyValid returns a non-blank facility id. After a cancel or
        /// an empty choice, the deal and the Destination button stay unchanged.
        /// User_Numero_Operateur is set on the chosen FavoriEntity object itself, to the current
        /// user's number.
        /// </summary>
        private async Task SetPartyDestination(FavoriEntity theChosenOne)
        {
            var facilityId = await IsPartyValid(theChosenOne);
            if (!string.IsNullOrWhiteSpace(facilityId))
            {
                GrayItOut(Destination);
                _notification.BuyerId = theChosenOne.NumeroOperateur;
                _notification.Party_buyer = theChosenOne.NumeroOperateur;
                _notification.Buyer = theChosenOne;
                _notification.Buyer.User_Numero_Operateur = _me.Numero_Operateur;
                _notification.BuyerFacilityId = facilityId;
                Destination.Text = theChosenOne.Nom + " " + theChosenOne.NumeroOperateur;
            }
        }

        /// <summary>
        /// Sets the transporter with no facility check and greys the Transporter button.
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
        /// Offers one destination id per facility. An establishment id is dropped when a herd id
        /// contains it, then herds and establishments are merged (Union also drops duplicates) and
        /// sorted. Example: herds ["FR12"] and establishments ["12"] become ["FR12"], the single
        /// entry, which is returned without asking. With two or more ids, an action sheet asks for
        /// one, and Cancel or an empty answer gives null. With none, the result is null.
        /// </summary>
        private async Task<string> IsPartyValid(FavoriEntity theChosenOne)
        {
            var allTroupeau = theChosenOne.TroupeauList.Select(et => et.Id).ToList();
            var allEtablissement = theChosenOne.EtablissementList.Select(p => p.Id).ToList();
            allEtablissement.RemoveAll(f => allTroupeau.FirstOrDefault(b => b.Contains(f)) != null);
            string[] all = allTroupeau.Union(allEtablissement)
                .OrderBy(n => n)
                .ToArray();

            if (all.Count() == 1)
            {
                // Prefers the herd id containing the entry. When no herd id contains it, the
                // establishment id itself is returned.
                return theChosenOne.TroupeauList.FirstOrDefault(t => t.Id.Contains(all[0]))?.Id ?? all[0];
            }

            if (all.Count() > 1)
            {
                var theChosenFacility = await UserDialogs.Instance.ActionSheetAsync(
                           AppResources.LabelPleasePickDestinationFacility,
                            AppResources.GenericCancel,
                            null,
                            null,
                            all);
                if (string.IsNullOrEmpty(theChosenFacility) || theChosenFacility == AppResources.GenericCancel)
                {
                    return null;
                }
                return theChosenOne.TroupeauList.FirstOrDefault(t => t.Id.Contains(theChosenFacility))?.Id ?? theChosenFacility;
            }
            return null;
        }

        /// <summary>
        /// Asks for a date, then a time, with no date limits. The sale date is the selected date's
        /// midnight plus the TimeSpan. Example: a selected day with 14:30 chosen gives that day at
        /// 14:30. Cancelling either prompt leaves SaleDate unchanged.
        /// </summary>
        private async void DateDeChargement_Clicked(object sender, EventArgs e)
        {
            var resultatDate = await UserDialogs.Instance.DatePromptAsync(new DatePromptConfig()
            {
                Title = "",
                iOSPickerStyle = iOSPickerStyle.Inline
            });

            if (resultatDate.Ok)
            {
                var resultatHeure = await UserDialogs.Instance.TimePromptAsync("");
                if (resultatHeure.Ok)
                {
                    DateTime test = resultatDate.SelectedDate.Date + resultatHeure.SelectedTime;

                    _notification.SaleDate = test;
                    ((Button)sender).Text = test.ToString("dddd dd-MMMM-yyyy HH:mm");
                    GrayItOut(sender);
                    // With no animal picked yet, the empty-list panel is shown. AddOrRemoveMelreza
                    // shrinks and hides it when the first animal is added.
                    if (_nombreDeMelrezaSelectected == 0)
                    {
                        NoMelrezaToShowStack.IsVisible = true;
                    }
                }
            }
        }

        /// <summary>
        /// Marks a picker button as done. A sender that is not a Button throws
        /// InvalidCastException, which is posted without being awaited.
        /// </summary>
        private void GrayItOut(object sender)
        {
            try
            {
                var button = (Button)sender;
                button.BackgroundColor = Color.LightGray;
                button.TextColor = Color.Black;
                button.BorderColor = Color.Black;
            }
            catch (Exception ex)
            {
                AppContainer.Container.Resolve<IAppCenterEventHandlerService>().PostExceptionAsync(ex);
            }
        }

        /// <summary>
        /// The loading overlay is shown before validation. ThereIsNoError does not await its
        /// alerts, so the finally block hides the overlay while an alert may still be open.
        /// AnimalCount is written just before navigation, so it matches AnimalList at that moment.
        /// </summary>
        private async void Suivant_Clicked(object sender, EventArgs e)
        {
            try
            {
                UserDialogs.Instance.ShowLoading(null);
                if (ThereIsNoError())
                {
                    _notification.AnimalCount = _notification.AnimalList.Count();
                    await Navigation.PushAsync(new Pages.Deal.Summary(_notification, true, DealType.Sale), true);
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
        /// Checks, in this order, that there is at least one animal, a buyer and a sale date, and
        /// stops at the first failure. The alert is started but not awaited, so the method returns
        /// false at once.
        /// </summary>
        private Boolean ThereIsNoError()
        {
            if (!_notification.AnimalList.Any())
            {
                UserDialogs.Instance.AlertAsync(AppResources.AlertPickAtLeastOneAnimal);
                return false;
            }

            if (_notification.Buyer == null)
            {
                UserDialogs.Instance.AlertAsync(AppResources.LabelPleasePickDestinationFacility);
                return false;
            }

            // default(DateTime) is the only value treated as "no date"; any other date passes.
            if (_notification.SaleDate == default(DateTime))
            {
                UserDialogs.Instance.AlertAsync(AppResources.AlertPickDateOfTransport);
                return false;
            }

            return true;
        }

        /// <summary>
        /// Toggles the animal in the deal, keyed on Id. On the add path it marks the animal as
        /// loaded and links it to the deal. For example, a counter of 2 becomes 3 and the button
        /// reads GenericSuivant followed by " 3". The remove path uses List.Remove, which matches
        /// the same object, as Supprimer_Clicked supplies from AnimalList. Every exception is
        /// swallowed.
        /// </summary>
        private void AddOrRemoveMelreza(MelrezaEntity melreza)
        {
            try
            {
                if (_notification.AnimalList.Where(an => an.Id == melreza.Id)
                    .FirstOrDefault() == null)
                {
                    melreza.IsLoaded = true;
                    // Setting Sortie to the deal Id is what Init tests: animals whose Sortie is
                    // not Guid.Empty are skipped there.
                    melreza.Sortie = _notification.Id;
                    _nombreDeMelrezaSelectected++;
                    Suivant.Text = AppResources.GenericSuivant + " " + _nombreDeMelrezaSelectected.ToString();

                    _notification.AnimalList.Add(melreza);

                    // Each animal gets a matching DealMelrezaEntity. PriceTag_Touched later finds it
                    // by MelrezaId to store a per-animal price.
                    _notification.DealMelrezaList.Add(new DealMelrezaEntity()
                    {
                        DealId = _notification.Id,
                        MelrezaId = melreza.Id,
                        Mrk_nbr = melreza.Id
                    });

                    if (NoMelrezaToShowStack.IsVisible)
                    {
                        // The scale-down animation runs off the UI thread, and IsVisible is
                        // changed on the main thread only after the 500 ms animation completes.
                        Task.Run(async () =>
                        {
                            await NoMelrezaToShowStack.ScaleTo(0, 500, Easing.CubicIn);
                            Device.BeginInvokeOnMainThread(() =>
                            {
                                NoMelrezaToShowStack.IsVisible = false;
                            });
                        });
                    }
                }
                else
                {
                    // The remove path reverses the add: counter, label, AnimalList and the
                    // DealMelrezaEntity with the same MelrezaId.
                    _nombreDeMelrezaSelectected--;
                    // Decrementing happens before the list removal, so the label changes even when
                    // the animal is not found in AnimalList by reference.
                    Suivant.Text = AppResources.GenericSuivant + " " + _nombreDeMelrezaSelectected.ToString();
                    _notification.AnimalList.Remove(melreza);
                    // Removes the DealMelrezaEntity created on the add path for the same animal,
                    // along with its price.
                    _notification.DealMelrezaList.Remove(
                        _notification.DealMelrezaList.Where(d => d.MelrezaId == melreza.Id).FirstOrDefault()
                        );
                }
            }
            catch (Exception ex)
            {
            }
        }

        private void AddOrReplaceParty(String partyType, String Numero_Operateur)
        {
            throw new Exception("Sorry this methode has been deprecated");
        }

        private void AddOrReplaceFacilty(String facilityType, String result)
        {
            throw new Exception("Sorry this methode has been deprecated");
        }

        /// <summary>
        /// Offers the ids from _melrezaList, the constructor's list, in a BoucleList popup and does
        /// nothing when that list is empty. The chosen tags come back through
        /// LookUpNumeroDeBoucle_PropertyChanged.
        /// </summary>
        private async void LookUpNumeroDeBoucle_Clicked(object sender, EventArgs e)
        {
            try
            {
                //Permet de suggéré les numero de boucle
                if (_melrezaList.Any())
                {
                    UserDialogs.Instance.ShowLoading(null);
                    await Task.Run(() =>
                    {
                        var LookUpNumeroDeBoucle = new CustomControls.BoucleList(_melrezaList.Select(b => b.Id).ToList(), false);
                        LookUpNumeroDeBoucle.PropertyChanged += LookUpNumeroDeBoucle_PropertyChanged;
                        Device.BeginInvokeOnMainThread(async () =>
                        {
                            await Navigation.PushPopupAsync(LookUpNumeroDeBoucle);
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
        /// Loads every deal with its children, keeps those whose Date is now or later, and reports
        /// true when any DealMelrezaEntity's Mrk_nbr contains the tag. The match is a substring
        /// test, so the tag "1234" also matches an Mrk_nbr of "FR0012345678". Deals dated in the
        /// past are ignored.
        /// </summary>
        private async Task<Boolean> notificationAlreadyExist(string boucle)
        {
            List<DealEntity> allDeal = (await AppContainer.Container.Resolve<IDealManager>().GetAllWithChildren())
                .Where(d => d.Date >= DateTime.Now).ToList();

            foreach (DealEntity item in allDeal)
            {
                List<DealMelrezaEntity> melrezaPresent = item.DealMelrezaList.FindAll(d => d.Mrk_nbr.Contains(boucle));

                if (melrezaPresent.Count() >= 1)
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// A typed search needs more than three characters; for example, "12" only gets the
        /// LabelMoreChiffres alert. The input is matched as a substring of the ids in
        /// _availableMelreza. Only the first match is checked against current deals, before any
        /// choice among several matches. Two or more matches open a BoucleList popup, and exactly
        /// one match is added directly. With no match, the manager is asked whether the tag was in
        /// the seller facility's herd at the deal's PurchaseDate.
        /// </summary>
        private async void RechercherBtn_Clicked(object sender, EventArgs e)
        {
            try
            {
                var input = await UserDialogs.Instance.PromptAsync("",
                                                            null,
                                                            AppResources.BoutonRechercher,
                                                            AppResources.GenericCancel,
                                                            AppResources.LabelBoucle4CharMin,
                                                            InputType.Number);

                if (input.Ok)
                {
                    if (input.Text.Length > 3)
                    {
                        var listTemporaire = _availableMelreza.FindAll(b => b.Id.Contains(input.Text));
                        if (listTemporaire.Count >= 1)
                        {
                            var melreza = listTemporaire[0];

                            //Pas d'autre notification avec le même numéro.
                            if (await notificationAlreadyExist(melreza.Id))
                            {
                                await UserDialogs.Instance.AlertAsync(AppResources.AlertDealNotifAlreadyExist + " : " + melreza.Id);
                                return;
                            }

                            // Several matches go to the same BoucleList popup used by
                            // LookUpNumeroDeBoucle_Clicked, which leads to the string overload of
                            // CreateMelrezaButtonOrNot.
                            if (listTemporaire.Count > 1)
                            {
                                UserDialogs.Instance.ShowLoading(null);
                                await Task.Run(() =>
                                {
                                    var LookUpNumeroDeBoucle = new CustomControls.BoucleList(
                                        listTemporaire.Select(b => b.Id).ToList(), false);
                                    LookUpNumeroDeBoucle.PropertyChanged += LookUpNumeroDeBoucle_PropertyChanged;
                                    Device.BeginInvokeOnMainThread(async () =>
                                    {
                                        await Navigation.PushPopupAsync(LookUpNumeroDeBoucle);
                                    });
                                    // HideLoading is called from the worker thread before the
                                    // popup is pushed on the main thread.
                                    UserDialogs.Instance.HideLoading();
                                });
                                return;
                            }
                            else if (listTemporaire.Count == 1)
                            {
                                // A single local match goes straight to the MelrezaEntity
                                // overload, without the facility and herd checks of the string
                                // overload.
                                CreateMelrezaButtonOrNot(melreza);
                            }
                        }
                        else
                        {
                            UserDialogs.Instance.ShowLoading(null);
                            MelrezaEntity tempMelreza = await this._melrezaManager.WasItPartOfThisHerdAtThisTime(
                                input.Text, this._notification.SellerFacilityId, this._notification.PurchaseDate);
                            UserDialogs.Instance.HideLoading();
                            if (tempMelreza != null)
                            {
                                CreateMelrezaButtonOrNot(tempMelreza);
                                return;
                            }
                            else
                            {
                                UserDialogs.Instance.Alert(
                                    input.Text + " "
                                    + AppResources.AlertAbsentDuTroupeauALaDate + " "
                                    + this._notification.PurchaseDate.Date.ToString("dd-MM-yyyy"), null,
                                    AppResources.BoutonOk);
                            }
                        }
                    }
                    // This only catches input of three characters or fewer, because longer input
                    // was handled above.
                    if (input.Text.Length <= 3 && input.Ok)
                    {
                        UserDialogs.Instance.Alert(AppResources.LabelMoreChiffres, null, null);
                    }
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
        /// Acts once the popup reports IsDone, and detaches first so the selection is handled once.
        /// Each selected tag goes through the string overload with a null herd. These calls are not
        /// awaited, so the lookups for several tags may overlap.
        /// </summary>
        private void LookUpNumeroDeBoucle_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            try
            {
                var LookUpNumeroDeBoucle = (CustomControls.BoucleList)sender;
                if (LookUpNumeroDeBoucle.IsDone)
                {
                    LookUpNumeroDeBoucle.PropertyChanged -= LookUpNumeroDeBoucle_PropertyChanged;
                    foreach (var melrezaBoucle in LookUpNumeroDeBoucle.SelectedBoucleList)
                    {
                        CreateMelrezaButtonOrNot(melrezaBoucle, null);
                    }
                }
            }
            catch (Exception ex)
            {
                AppContainer.Container.Resolve<IAppCenterEventHandlerService>().PostExceptionAsync(ex);
            }
        }

        /// <summary>
        /// Opens the QR reader popup only when camera permission is granted; the scan result is
        /// handled in Lecteur_PropertyChanged.
        /// </summary>
        private async void ScannerCamera_Clicked(object sender, EventArgs e)
        {
            if (await App.CheckCameraPermissions())
            {
                var lecteur = new Views.Control.QrLecteur(false);
                lecteur.PropertyChanged += Lecteur_PropertyChanged;
                await Navigation.PushPopupAsync(lecteur);
            }
        }

        /// <summary>
        /// Acts on the first change that leaves Result set, and detaches at once so one scan is
        /// handled once. The scanned value is checked against current deals before going through
        /// the string overload with the reader's herd number. The loading dialog's cancel action
        /// does nothing.
        /// </summary>
        private async void Lecteur_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            try
            {
                var lecteur = (Views.Control.QrLecteur)sender;
                var resulte = lecteur.Result;
                if (resulte != null)
                {
                    using (UserDialogs.Instance.Loading(AppResources.AlertPleaseWait,
                                                       () =>
                                                       {
                                                           //Rien à faire
                                                           return;
                                                       },
                                                       AppResources.GenericCancel,
                                                       true, MaskType.Gradient))

                    {
                        lecteur.PropertyChanged -= Lecteur_PropertyChanged;
                        String resultat = Convert.ToString(resulte);
                        String numeroTroupeau = (lecteur.NumeroDeTroupeau != null) ? lecteur.NumeroDeTroupeau : null;

                        if (await notificationAlreadyExist(resultat))
                        {
                            await UserDialogs.Instance.AlertAsync(AppResources.AlertDealNotifAlreadyExist + " : " + resultat);
                            return;
                        }

                        await CreateMelrezaButtonOrNot(resultat, numeroTroupeau);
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

        /// <summary>
        /// Keeps the click handler awaiting until the tag-entry popup closes. The popup's
        /// Disappearing handler processes a non-blank tag and then sets the AutoReset handle, or
        /// sets it directly for a blank tag. The worker thread's WaitOne then returns, and only
        /// after that does the finally block hide the loading overlay.
        /// </summary>
        private async void WriteDownBoucle_Clicked(object sender, EventArgs e)
        {
            var waitHandle = new EventWaitHandle(false, EventResetMode.AutoReset);
            try
            {
                var popup = new BoucleAnimalPopup("");
                popup.Disappearing += async (psender, pe) =>
                {
                    var p = (BoucleAnimalPopup)psender;
                    if (!String.IsNullOrWhiteSpace(p.Boucle))
                    {
                        using (UserDialogs.Instance.Loading(null,
                                                            () =>
                                                            {
                                                                return;
                                                            },
                                                            AppResources.GenericCancel,
                                                            true, MaskType.Gradient))
                        {
                            await CreateMelrezaButtonOrNot(p.Boucle, null);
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
                // WaitOne runs inside Task.Run so the UI thread stays free while the popup is
                // open.
                await Task.Run(() => waitHandle.WaitOne());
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
        /// Stores the plate on the deal and does nothing else.
        /// </summary>
        private async void UpdateOrCreatePlaque(string numero, object sender)
        {
            _notification.LicensePlate = numero;
        }

        /// <summary>
        /// Shows the user's plates with LabelAddLic inserted as the first entry. Picking a plate
        /// stores it and greys the button. Picking LabelAddLic asks for a new plate, stores it on
        /// the deal, then saves a new VehiculeEntity through _vehiculeManager. Cancel changes
        /// nothing.
        /// </summary>
        private async void Camion_Clicked(object sender, EventArgs e)
        {
            var listeCamion1 = _myTruckList.Select(veh => veh.LicencePlate).ToList();
            listeCamion1.Insert(0, AppResources.LabelAddLic);
            String resultat = await UserDialogs.Instance.ActionSheetAsync(AppResources.LabelNumeroDePlaque,
                                  AppResources.GenericCancel,
                                  null,
                                  null,
                                  listeCamion1.ToArray());
            if (!String.IsNullOrWhiteSpace(resultat)
                && resultat != AppResources.GenericCancel && resultat != AppResources.LabelAddLic)
            {
                UpdateOrCreatePlaque(resultat, sender);
                GrayItOut(sender);
            }
            if (resultat == AppResources.LabelAddLic)
            {
                var input = await UserDialogs.Instance.PromptAsync(new PromptConfig()
                {
                    Text = "",
                    Title = AppResources.LabelAddLic,
                    OkText = "Ok",
                    CancelText = AppResources.GenericCancel
                });
                if (input.Ok && !String.IsNullOrWhiteSpace(input.Text))
                {
                    UpdateOrCreatePlaque(input.Text, sender);
                    // The plate is set on the deal before the vehicle is saved. _myTruckList is
                    // not refreshed, so the new plate is not listed again on this page.
                    await _vehiculeManager.InsertOrUpdate(new VehiculeEntity() { LicencePlate = input.Text });
                    GrayItOut(sender);
                }
            }
        }

        /// <summary>
        /// A new popup is built and subscribed on every tap, but it is pushed only when no scanning
        /// popup is open.
        /// </summary>
        private async void ScannerBluetooth_Clicked(object sender, EventArgs e)
        {
            var autoPopup = new BluetoothScanningPopup(false);
            autoPopup.HasScannedSomething += BluetoothScanningPopup_HasScannedSomething;
            autoPopup.Disappearing += (s, a) => _isScanning = false;
            // Only one Bluetooth popup is open at a time, because _isScanning is set after the
            // push and cleared when the popup closes. The handler is still attached to each new
            // popup instance.
            if (!_isScanning)
            {
                await Navigation.PushPopupAsync(autoPopup);
                _isScanning = true;
            }
        }

        /// <summary>
        /// Acts only on a fresh, non-blank tag, then checks it against current deals.
        /// NewInputEntered is reset before processing, so the next scan on the same popup counts as
        /// new. The popup's Troupeau is passed along with the tag.
        /// </summary>
        private async void BluetoothScanningPopup_HasScannedSomething(object sender, EventArgs e)
        {
            try
            {
                var bluetoothScanningPopup = (BluetoothScanningPopup)sender;
                if (bluetoothScanningPopup.NewInputEntered && !String.IsNullOrWhiteSpace(bluetoothScanningPopup.Boucle))
                {
                    if (await notificationAlreadyExist(bluetoothScanningPopup.Boucle))
                    {
                        await UserDialogs.Instance.AlertAsync(AppResources.AlertDealNotifAlreadyExist + " : " + bluetoothScanningPopup.Boucle);
                        return;
                    }

                    using (UserDialogs.Instance.Loading(AppResources.AlertPleaseWait,
                                                  () =>
                                                  {
                                                      //Rien à faire
                                                  },
                                                  AppResources.GenericCancel,
                                                  true))
                    {
                        bluetoothScanningPopup.NewInputEntered = false;
                        await CreateMelrezaButtonOrNot(bluetoothScanningPopup.Boucle, bluetoothScanningPopup.Troupeau);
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

        private async void BluetoothScanningPopup_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            try
            {
                var bluetoothScanningPopup = (BluetoothScanningPopup)sender;
                if (bluetoothScanningPopup.NewInputEntered)
                {
                    // Detaching while processing keeps the reset of NewInputEntered from raising
                    // this handler again; it is re-attached afterwards for the next scan.
                    bluetoothScanningPopup.PropertyChanged -= BluetoothScanningPopup_PropertyChanged;
                    await CreateMelrezaButtonOrNot(bluetoothScanningPopup.Boucle, bluetoothScanningPopup.Troupeau);
                    bluetoothScanningPopup.NewInputEntered = false;
                    bluetoothScanningPopup.PropertyChanged += BluetoothScanningPopup_PropertyChanged;
                }
            }
            catch (Exception ex)
            {
                await AppContainer.Container.Resolve<IAppCenterEventHandlerService>().PostExceptionAsync(ex);
            }
        }

        /// <summary>
        /// Sets the deal's overall price. Commas become dots and parsing uses the invariant
        /// culture, so "12,50" becomes "12.50", which parses to 12.5 and shows "12.5 €". Cancelled
        /// or unparseable input changes nothing.
        /// </summary>
        private async void Prix_Clicked(object sender, EventArgs e)
        {
            var resultat = await UserDialogs.Instance.PromptAsync("",
                                                       "",
                                                       AppResources.BoutonOk,
                                                       AppResources.GenericCancel,
                                                       AppResources.LabelPriceInEuro,
                                                       InputType.DecimalNumber);

            if (resultat.Ok && double.TryParse(resultat.Text.Replace(',', '.'),
                                               NumberStyles.Any,
                                               CultureInfo.InvariantCulture,
                                               out var mark))
            {
                _notification.Price = mark;
                this.Prix.Text = $"{mark} €";
                GrayItOut(Prix);
            }
        }

        /// <summary>
        /// The date must fall between now and 30 days from now, but the time prompt has no limit.
        /// The value stored is the selected day's midnight plus the chosen time. As with the other
        /// date picker, an empty animal list shows NoMelrezaToShowStack.
        /// </summary>
        private async void DateDeVente_Clicked(object sender, EventArgs e)
        {
            var resultatDate = await UserDialogs.Instance.DatePromptAsync(new DatePromptConfig()
            {
                Title = "",
                iOSPickerStyle = iOSPickerStyle.Inline,
                MinimumDate = DateTime.Now,
                MaximumDate = DateTime.Now.AddDays(30),
            });

            if (resultatDate.Ok)
            {
                var resultatHeure = await UserDialogs.Instance.TimePromptAsync("");
                if (resultatHeure.Ok)
                {
                    DateTime test = resultatDate.SelectedDate.Date + resultatHeure.SelectedTime;

                    _notification.SaleDate = test;
                    ((Button)sender).Text = test.ToString("dddd dd-MMMM-yyyy HH:mm");
                    GrayItOut(sender);
                    if (_nombreDeMelrezaSelectected == 0)
                    {
                        NoMelrezaToShowStack.IsVisible = true;
                    }
                }
            }
        }

        /// <summary>
        /// Opens PickAWay limited to transporters. The second argument is true when the current
        /// user's UserType has the Transporteur flag. The choice arrives through WhenIMadeMyChoice
        /// rather than PropertyChanged.
        /// </summary>
        private async void Transporter_Clicked(object sender, EventArgs e)
        {
            try
            {
                using (UserDialogs.Instance.Loading(maskType: MaskType.Clear))
                {
                    await Task.Run(() =>
                    {
                        PickAWay pickDestination = new PickAWay(new List<UserType>() { UserType.Transporteur},_me.UserType.HasFlag(UserType.Transporteur));
                        pickDestination.WhenIMadeMyChoice += PickTransporter_PropertyChanged;
                        Device.BeginInvokeOnMainThread(() =>
                        {
                            Navigation.PushAsync(pickDestination, true);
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
        /// Choosing a transporter turns transporter notification on, whatever the bell image
        /// currently shows.
        /// </summary>
        private async void PickTransporter_PropertyChanged(object sender, EventArgs e)
        {
            try
            {
                PickAWay pickDestination = (PickAWay)sender;
                FavoriEntity theChosenOne = pickDestination.TheChosenOne;
                if (theChosenOne != null)
                {
                    await this.SetPartyTransport(theChosenOne);
                    this._notification.ShouldNotifyTransporter = true;
                }
            }
            catch (Exception ex)
            {
                await AppContainer.Container.Resolve<IAppCenterEventHandlerService>().PostExceptionAsync(ex);
            }
        }

        /// <summary>
        /// The bell image's ClassId holds its state. "nobell" switches notification on; any other
        /// value is treated as on and switches it off, setting both the picture and
        /// ShouldNotifyTransporter.
        /// </summary>
        void NotifyTransporter_Checked(object sender, System.EventArgs e)
        {
            if (this.NotifyTransporter.ClassId == "nobell")
            {

                this.NotifyTransporter.Source = "bellred.png";
                this.NotifyTransporter.ClassId = "bell";
                this._notification.ShouldNotifyTransporter = true;
            }
            else
            {
                this.NotifyTransporter.Source = "nobellred.png";
                this.NotifyTransporter.ClassId = "nobell";
                this._notification.ShouldNotifyTransporter = false;
            }

        }
    }
}

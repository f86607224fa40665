/*
 * Shows the cattle of one herd as a page of up to 15 buttons, and lets the user page through them,
 * sort them, search by tag number or scan a QR code to open an animal's detail page. The
 * constructor loads the herd list once through IMelrezaManager, and every later view is drawn from
 * the in-memory _melrezaList. Paging is a sliding window held in _firstIndexShown and
 * _lastIndexShown: the arrow handlers move it, ShowList slices the list, CreateMelrezaButton
 * builds the buttons and UpdateArrows sets the arrows from the new window. Sorting reorders
 * _melrezaList and returns to the first page through F5, and most handlers catch exceptions and
 * post them to the IAppCenterEventHandlerService.
 */
using Acr.UserDialogs;
using SyneRex.CoreShared.DependencyInjection;
using SyneRex.CoreShared.Logger;
using Autofac;
using Melreza.Core.BU.Interface;
using Melreza.Core.Localisation;
using Melreza.Core.Models;
using Melreza.Core.Views.Control;
using Melreza.Core.Views.CustomControls;
using QrLecteur = Melreza.Core.Views.Control.QrLecteur;
using Melreza.Core.Views.Pages.Melreza.Control;
using Melreza.Core.Views.Pages.Melreza.Details;
using Microsoft.AppCenter.Analytics;
using Rg.Plugins.Popup.Extensions;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Melreza.Core.Views.Pages.Melreza
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class TabbedMelrezaContentPage : ContentPage
    {
        #region Properties

        /// <summary>
        /// Every animal of the herd, in the order of the last sort; paging, search, scanning and
        /// the herd info popup all read from it.
        /// </summary>
        private List<MelrezaEntity> _melrezaList;
        /// <summary>
        /// The slice of _melrezaList currently drawn as buttons, rebuilt by ShowList on each page
        /// change.
        /// </summary>
        private List<MelrezaEntity> _melrezaListToShow;

        private IMelrezaManager _melrezaManager;
        private string _numeroDeTroupeau;

        /// <summary>
        /// Direction flags for the three sort headers; each starts false, so the first tap on a
        /// header sorts descending and later taps alternate.
        /// </summary>
        private bool _sortByAgeIsDesc;
        private bool _sortByBoucleIsDesc;
        private bool _sortByVelageIsDesc;

        //Paging System
        private int _firstIndexShown;
        /// <summary>
        /// Inclusive bounds of the visible window, always 14 apart so it spans 15 positions;
        /// ResetPagingSystem sets them to 0 and 14 and both arrow handlers shift them by the same
        /// amount.
        /// </summary>
        private int _lastIndexShown;
        private List<ContentButtonPage> _buttonListPrev;
        private List<ContentButtonPage> _buttonListShown;
        private List<ContentButtonPage> _buttonListNewt;
        #endregion Properties

        #region Constructors
        public TabbedMelrezaContentPage(string Numero_Troupeau)
        {
            InitializeComponent();

            InitVisual();

            _numeroDeTroupeau = Numero_Troupeau;

            _melrezaManager = AppContainer.Container.Resolve<IMelrezaManager>();

            // Blocks the constructor until the herd list is loaded, so the count label and the
            // first page below can be built from it.
            _melrezaList = Task.Run(async () =>
            {
                return await _melrezaManager.GetAllByTroupeau(_numeroDeTroupeau);
            }).Result;
            // The plural label is used only above one animal, so a count of 0 or 1 takes the
            // singular label.
            MelrezaNumber.Text = $"{_melrezaList.Count} {(_melrezaList.Count > 1 ? AppResources.LabelBeaucoupBovins : AppResources.LabelMelreza)}";
            ResetPagingSystem();
            // After the reset _firstIndexShown is 0, so this shifts the window by Math.Min(0, 15)
            // = 0 and simply shows the first window.
            ButtonPrevious_Clicked(null, null);
        }
        #endregion Constructors

        #region UI Methods

        /// <summary>
        /// Initializes the visual.Affiche les label en fonction de la langue.
        /// </summary>
        private void InitVisual()
        {
            //Label info
            MessageNoMovement.Text = AppResources.AlertLoading;
            TriAge.Text = AppResources.LabelAge;
            TriBoucle.Text = AppResources.LabelTriBoucle;
            TriLastVelage.Text = AppResources.LabelTriVelage;
        }

        /// <summary>
        /// Resets the paging system.Reinitialisation de la première page affichée
        /// </summary>
        private void ResetPagingSystem()
        {
            //Init list
            _melrezaListToShow = new List<MelrezaEntity>();
            _firstIndexShown = 0;
            // 14 rather than 15 because the bound is inclusive: positions 0 to 14 are 15 animals.
            _lastIndexShown = 14;
            //Init list content post
            _buttonListPrev = new List<ContentButtonPage>();
            _buttonListShown = new List<ContentButtonPage>();
            _buttonListNewt = new List<ContentButtonPage>();
        }

        /// <summary>
        /// Creates the melreza button.Permet d'ajouter a l'UI tous les bouton représentant les bovins
        /// </summary>
        /// <returns>The melreza button.</returns>
        private async Task CreateMelrezaButton()
        {
            try
            {
                // The buttons are built off the UI thread, and every change to Container goes back
                // through BeginInvokeOnMainThread.
                await Task.Run(async () =>
                {
                    var buttonList = new List<ContentButtonPage>();
                    // On ajoute en UI thread les bouton.
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        //on change UI
                        Container.IsVisible = false;
                        MelrezaAreLoading.IsVisible = true;
                    });

                    foreach (MelrezaEntity currentMelreza in _melrezaListToShow)
                    {
                        string name = "";

                        // The name is shown only when it differs from the last four characters of
                        // the Id; for Id FR1234567890 and Nom 7890 the label starts with an empty
                        // name. An Id shorter than four characters makes Substring throw, which
                        // lands in the catch below.
                        if (currentMelreza.Nom != currentMelreza.Id.Substring(currentMelreza.Id.Length - 4))
                        {
                            name = currentMelreza.Nom;
                        }

                        ContentButtonPage contentPage = new ContentButtonPage(
                                currentMelreza.Id, name + " " + currentMelreza.DateNaissance.ToString("dd-MMM-yyyy") + " " + currentMelreza.GetAge(),
                                null, currentMelreza.Id, null,
                                SyneRex.CoreShared.Common.Enum.Enumerator.NotificationStatus.None, currentMelreza.GetImageSexe(), null
                            );

                        // Every button shares one handler, which reads the animal id back from the
                        // sender.
                        contentPage.Clicked += MelrezaButton_Clicked;

                        buttonList.Add(contentPage);
                    }
                    // The buttons are added in one batch on the main thread, then the list
                    // replaces the loading indicator.
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        foreach (ContentButtonPage button in buttonList)
                            Container.Children.Add(button);
                        //on change UI
                        Container.IsVisible = true;
                        MelrezaAreLoading.IsVisible = false;
                    });
                });

                // Re-enables the arrows that the paging handlers disabled, according to the new
                // window.
                UpdateArrows();
            }
            catch (Exception ex)
            {
                await AppContainer.Container.Resolve<IAppCenterEventHandlerService>().PostExceptionAsync(ex);
            }
        }

        private async void MelrezaButton_Clicked(object sender, EventArgs e)
        {
            try
            {
                // The loading dialog covers building the detail page and is hidden in finally
                // whether or not navigation succeeds.
                UserDialogs.Instance.ShowLoading();
                string idMelreza = ((ContentButtonPage)sender).ObjectIdString;
                await Navigation.PushAsync(new FicheMelreza(idMelreza));
            }
            catch (Exception)
            {
            }
            finally
            {
                UserDialogs.Instance.HideLoading();
            }
        }

        /// <summary>
        /// Moves the window back by up to 15 and never below 0: with _firstIndexShown at 5 the
        /// shift is 5, giving 0 to 14. Both arrows stay disabled until UpdateArrows runs after the
        /// new buttons are built.
        /// </summary>
        private async void ButtonPrevious_Clicked(object sender, EventArgs e)
        {
            try
            {
                ButtonNext.IsEnabled = false;
                ButtonPrevious.IsEnabled = false;
                //On determine le nombre a faire défiler en arriere
                int toShow = Math.Min(_firstIndexShown, 15);

                _firstIndexShown = _firstIndexShown - toShow;
                _lastIndexShown = _lastIndexShown - toShow;
                ShowList();
            }
            catch (Exception ex)
            {
                await AppContainer.Container.Resolve<IAppCenterEventHandlerService>().PostExceptionAsync(ex);
            }
        }

        /// <summary>
        /// Moves the window forward by the number of animals after _lastIndexShown, capped at 15,
        /// so the last window ends exactly on the last animal. With 20 animals and the window at 0
        /// to 14, the shift is min(20 - 1 - 14, 15) = 5, giving 5 to 19, which overlaps the
        /// previous page by ten.
        /// </summary>
        private async void ButtonNext_Clicked(object sender, EventArgs e)
        {
            try
            {
                ButtonNext.IsEnabled = false;
                ButtonPrevious.IsEnabled = false;
                //On determine le nombre a faire défiler en avant
                int toShow = Math.Min(_melrezaList.Count - 1 - _lastIndexShown, 15);

                _firstIndexShown = _firstIndexShown + toShow;
                _lastIndexShown = _lastIndexShown + toShow;
                ShowList();
            }
            catch (Exception ex)
            {
                await AppContainer.Container.Resolve<IAppCenterEventHandlerService>().PostExceptionAsync(ex);
            }
        }

        private async void ShowList()
        {
            try
            {
                // An empty herd returns here before any buttons are built, so UpdateArrows is not
                // reached and the arrows keep the disabled state the paging handlers set.
                if (_melrezaList.Count is 0)
                    return;

                // Clears the old buttons, then takes 15 animals starting at _firstIndexShown, or
                // the whole list when it holds fewer than 15. Because paging keeps _lastIndexShown
                // within the list, the range stays in bounds; with 10 animals the window 0 to 14
                // yields GetRange(0, 10).
                Container.Children.Clear();

                //On prend la liste des bovins a afficher
                _melrezaListToShow = _melrezaList.GetRange(_firstIndexShown, _melrezaList.Count < 15 ? _melrezaList.Count : 15);

                await CreateMelrezaButton();
            }
            catch (Exception ex)
            {
                await AppContainer.Container.Resolve<IAppCenterEventHandlerService>().PostExceptionAsync(ex);
            }
        }

        private void UpdateArrows()
        {
            //On met les fleches
            if (_firstIndexShown == 0)
            {
                ButtonPrevious.IsEnabled = false;
                ButtonPrevious.Image = "uparrowdisabled.png";
            }
            else
            {
                ButtonPrevious.IsEnabled = true;
                ButtonPrevious.Image = "uparrow.png";
            }

            // Next is disabled once the window's last index reaches the last animal; with fewer
            // than 15 animals, _lastIndexShown at 14 already reaches Count - 1, so there is only
            // one page.
            if (_lastIndexShown >= _melrezaList.Count - 1)
            {
                ButtonNext.IsEnabled = false;
                ButtonNext.Image = "downarrowdisabled.png";
            }
            else
            {
                ButtonNext.IsEnabled = true;
                ButtonNext.Image = "downarrow.png";
            }
        }

        private async void RechercherBtn_Clicked(object sender, EventArgs e)
        {
            try
            {
                // Numeric prompt for a tag number; the match below is a substring search on Id, so
                // any four or more consecutive digits from anywhere in the number will match.
                var input = await UserDialogs.Instance.PromptAsync("", null, "Rechercher", AppResources.GenericCancel, "numero de boucle (4 chiffres min)", InputType.Number);

                if (input.Ok && input.Text.Length > 3)
                {
                    List<MelrezaEntity> listTemp = _melrezaList.FindAll(b => b.Id.Contains(input.Text));

                    switch (listTemp.Count)
                    {
                        // Several matches open a BoucleList popup that lists their ids; the popup
                        // is built on a worker thread but pushed on the main thread, and the
                        // selection is handled by PopupBoucle_PropertyChanged.
                        case var number when number > 1:
                            UserDialogs.Instance.ShowLoading();
                            await Task.Run(() =>
                            {
                                BoucleList LookUpNumeroDeBoucle = new BoucleList(listTemp.Select(b => b.Id).ToList(), true);

                                LookUpNumeroDeBoucle.PropertyChanged += PopupBoucle_PropertyChanged;

                                Device.BeginInvokeOnMainThread(() =>
                                {
                                    Navigation.PushPopupAsync(LookUpNumeroDeBoucle);
                                });
                            });
                            break;

                        // A single match goes straight to its detail page.
                        case 1:
                            await Navigation.PushAsync(new FicheMelreza(listTemp[0].Id));
                            break;

                        default:
                            UserDialogs.Instance.Alert(AppResources.AlertNoAnimalTrouve);
                            break;
                    }
                }

                // Input that is confirmed but has three characters or fewer gets an error instead
                // of a search.
                if (input.Text.Length <= 3 && input.Ok)
                {
                    UserDialogs.Instance.Alert("Veuillez écrire plus de chiffres", "Erreur", AppResources.BoutonOk);
                }
            }
            catch (Exception ex)
            {
                await AppContainer.Container.Resolve<IAppCenterEventHandlerService>().PostExceptionAsync(ex);
            }
            finally
            {
                // Hides the loading dialog shown in the multiple-match case.
                UserDialogs.Instance.HideLoading();
            }
        }

        private async void PopupBoucle_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            try
            {
                BoucleList boucleList = (BoucleList)sender;

                // PropertyChanged fires for every property of the popup, so navigation waits until
                // SelectedBoucle is set; unsubscribing first keeps later changes on the same popup
                // from opening a second detail page.
                if (boucleList.SelectedBoucle != null)
                {
                    boucleList.PropertyChanged -= PopupBoucle_PropertyChanged;
                    await Navigation.PushAsync(new FicheMelreza(boucleList.SelectedBoucle));
                }
            }
            catch (Exception ex)
            {
                AppContainer.Container.Resolve<IAppCenterEventHandlerService>().PostExceptionAsync(ex);
            }
        }

        /// <summary>
        /// Trier par age.Tri la liste des bovins par ordre d'age
        /// </summary>
        /// <param name="sender">Sender.</param>
        /// <param name="e">Event.</param>
        private async void TrierParAge_Clicked(object sender, EventArgs e)
        {
            // The tap handlers of all three headers are detached for the whole sort and animation
            // and attached again at the end, so a tap during that time has no handler to run; the
            // other two headers' indicators are hidden.
            DeactivateEventHandler();
            TriBoucle.Disapear();
            TriLastVelage.Disapear();
            // Sorts by birth date; the descending branch puts the latest birth dates, that is the
            // youngest animals, first.
            if (_sortByAgeIsDesc)
            {
                _melrezaList = _melrezaList.OrderBy(b => b.DateNaissance).ToList();
                F5();
                await TriAge.AppearAsc();
            }
            else
            {
                _melrezaList = _melrezaList.OrderByDescending(b => b.DateNaissance).ToList();
                F5();
                await TriAge.AppearDesc();
            }
            // Flips the direction so the next tap on this header reverses the order.
            _sortByAgeIsDesc = !_sortByAgeIsDesc;
            ActivateEventHandler();
        }

        /// <summary>
        /// Trier par num de boucle.Tri la liste des bovins par ordre de numéro de boucle
        /// </summary>
        /// <param name="sender">Sender.</param>
        /// <param name="e">Event.</param>
        private async void TrierParNumBoucle_Clicked(object sender, EventArgs e)
        {
            DeactivateEventHandler();
            TriAge.Disapear();
            TriLastVelage.Disapear();
            if (_sortByBoucleIsDesc)
            {
                // Sorts on the whole Id string, so tag numbers compare as text and not as numbers.
                _melrezaList = _melrezaList.OrderBy(b => b.Id).ToList();
                await F5();
                await TriBoucle.AppearAsc();
            }
            else
            {
                _melrezaList = _melrezaList.OrderByDescending(b => b.Id).ToList();
                await F5();
                await TriBoucle.AppearDesc();
            }
            _sortByBoucleIsDesc = !_sortByBoucleIsDesc;
            ActivateEventHandler();
        }

        /// <summary>
        /// Tries the par dernier velage.Tri la liste des bovins en fonction de la date du dernier velage
        /// </summary>
        /// <param name="sender">Sender.</param>
        /// <param name="e">Event.</param>
        private async void TrierParDernierVelage_Clicked(object sender, EventArgs e)
        {
            DeactivateEventHandler();
            TriAge.Disapear();
            TriBoucle.Disapear();
            if (_sortByVelageIsDesc)
            {
                // Sorts on the date of the last calving, in the same ascending or descending way
                // as the age sort.
                _melrezaList = _melrezaList.OrderBy(b => b.DerniereDateDeVelage).ToList();
                await F5();
                await TriLastVelage.AppearAsc();
            }
            else
            {
                _melrezaList = _melrezaList.OrderByDescending(b => b.DerniereDateDeVelage).ToList();
                await F5();
                await TriLastVelage.AppearDesc();
            }
            _sortByVelageIsDesc = !_sortByVelageIsDesc;
            ActivateEventHandler();
        }

        //selection apres tri
        private void DeactivateEventHandler()
        {
            TriAge.Tapped -= TrierParAge_Clicked;
            TriBoucle.Tapped -= TrierParNumBoucle_Clicked;
            TriLastVelage.Tapped -= TrierParDernierVelage_Clicked;
        }

        /// <summary>
        /// Each call adds one subscription per header, so it has to be paired with a preceding
        /// DeactivateEventHandler to avoid running a sort twice per tap.
        /// </summary>
        private void ActivateEventHandler()
        {
            TriAge.Tapped += TrierParAge_Clicked;
            TriBoucle.Tapped += TrierParNumBoucle_Clicked;
            TriLastVelage.Tapped += TrierParDernierVelage_Clicked;
        }

        /// <summary>
        /// Resets paging to the first window and shows it from the newly sorted list; the reset
        /// runs on a worker thread while ShowList is started on the main thread. The returned task
        /// ends once the display is queued, not when the buttons are built.
        /// </summary>
        private async Task F5()
        {
            await Task.Run(() =>
            {
                ResetPagingSystem();
                Device.BeginInvokeOnMainThread(() =>
                {
                    ButtonPrevious_Clicked(null, null);
                });
            });
        }

        #region Localisation and Identification

        /// <summary>
        /// Scanner the button scanne le qrcode du melreza et l'identifie
        /// </summary>
        /// <param name="sender">Sender.</param>
        /// <param name="e">Event.</param>
        private async void ScannerBtn_Clicked(object sender, EventArgs e)
        {
            // Opens the scanner popup only when camera permission is granted; otherwise the tap
            // does nothing.
            if (await App.CheckCameraPermissions())
            {
                QrLecteur pageScannerQR = new QrLecteur(false);
                pageScannerQR.PropertyChanged += Lecteur_PropertyChanged;
                await Navigation.PushPopupAsync(pageScannerQR);
            }
        }

        private async void Lecteur_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            try
            {
                QrLecteur qr = (QrLecteur)sender;
                var param = qr.Result;

                // Result stays null until a code is read; the handler detaches on the first result
                // so that one scan opens one page.
                if (param != null)
                {
                    qr.PropertyChanged -= Lecteur_PropertyChanged;
                    string resultat = Convert.ToString(param);

                    // The first animal whose Id contains the scanned text is opened, so when
                    // several Ids contain it, only the first in the current sort order is used.
                    var melreza = _melrezaList.FirstOrDefault(b => b.Id.Contains(resultat));
                    if (melreza != null)
                        await Navigation.PushAsync(new FicheMelreza(melreza.Id));
                    else
                        UserDialogs.Instance.Alert(AppResources.AlertNoAnimalTrouve);
                }
            }
            catch (Exception ex)
            {
                await AppContainer.Container.Resolve<IAppCenterEventHandlerService>().PostExceptionAsync(ex);
            }
        }

        private async void LabelInfoTap_Tapped(object sender, EventArgs e)
        {
            try
            {
                // The using block keeps the loading dialog up during the herd fetch and the popup
                // push, and dismisses it on exit, including on an exception.
                using (UserDialogs.Instance.Loading(AppResources.AlertPleaseWait, () => { }, AppResources.GenericCancel))
                {
                    var troupeau = await AppContainer.Container.Resolve<ITroupeauManager>().GetOneWithChildren(_numeroDeTroupeau);
                    // Hands the popup the list already loaded on this page, in its current sort
                    // order, in place of the one on the fetched herd.
                    troupeau.MelrezaList = _melrezaList;
                    await Navigation.PushPopupAsync(new TroupeauInfo { Troupeau = troupeau });
                    // Records the use with a sortable local timestamp in the "s" format.
                    Analytics.TrackEvent("UserUsesTroupeauInfoFiche", new Dictionary<string, string> { { "WHEN", DateTime.Now.ToString("s") } });
                }
            }
            catch (Exception ex)
            {
                await AppContainer.Container.Resolve<IAppCenterEventHandlerService>().PostExceptionAsync(ex);
            }
        }

        #endregion Localisation

        #endregion UI Methods
    }
}

/*
 * Shows one herd's animals in a list that can be sorted, searched by number or scanned by QR code,
 * with each match opening that animal's detail page. The constructor loads the herd once into
 * _cattleList, and every sort, search, scan and herd-info handler then works on that in-memory
 * copy rather than asking the manager again. Each sort handler unhooks all sort taps, reorders the
 * list, awaits the button's arrow animation and then hooks the taps again. Scan and search results
 * come back through PropertyChanged events on popups, and each of those handlers unsubscribes
 * itself once it acts. Exceptions in the scan, search and popup handlers are passed to the
 * AppCenter exception service.
 */
using Melreza.Core.BU.Interface;
using Melreza.Core.Common.Scheme;
using Melreza.Core.Localisation;
using Melreza.Core.Models;
using Melreza.Core.Views.CustomControls;
using QrLecteur = Melreza.Core.Views.Control.QrLecteur;
using Melreza.Core.Views.Pages.Melreza.Details;
using Melreza.Core.Views.Pages.Melreza.Control;
using Acr.UserDialogs;
using SyneRex.CoreShared.Logger;
using Autofac;
using Microsoft.AppCenter.Analytics;
using Rg.Plugins.Popup.Extensions;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Melreza.Core.Views.Control;
using SyneRex.CoreShared.DependencyInjection;
using System.Threading.Tasks;

namespace Melreza.Core.Views.Pages.Melreza
{
    /// <summary>
    /// Page de liste des animaux avec le filtrage et un accès aux informations principales
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class TabbedCattleContentPage_v2 : ContentPage
    {
        /// <summary>
        /// Cached herd contents shared by every handler on the page; it is filled only in the
        /// constructor, so changes made elsewhere do not show until the page is rebuilt.
        /// </summary>
        private List<MelrezaEntity> _cattleList;
        private IMelrezaManager _cattleManager;
        private string _numeroDeTroupeau;
        /// <summary>
        /// Each of these four flags is true when the last sort on its key was descending, so the
        /// next tap on that key sorts ascending. All start false, so the first tap on any key sorts
        /// descending, and each key keeps its own direction.
        /// </summary>
        private bool _sortedByAgeDesc;
        private bool _sortedByEarMarkDesc;
        private bool _sortedByCalvingDesc;
        private bool _sortedBySexe;

        public TabbedCattleContentPage_v2(string herd_number)
        {
            InitializeComponent();
            this._numeroDeTroupeau = herd_number;

            _cattleManager = AppContainer.Container.Resolve<IMelrezaManager>();            

            //On charge la liste une première fois pour limiter les actions de chargement vers le manager à init
            _cattleList = Task.Run(async () => await _cattleManager.GetAllByTroupeau(herd_number)).Result;

            // The first display is ascending by Id, yet _sortedByEarMarkDesc is false, so the
            // first ear-mark tap gives descending order rather than repeating this one.
            CattleList.ItemsSource = _cattleList.OrderBy(x => x.Id);
            // The label shows the herd size followed by a localised word, for example 42 animals
            // gives "42 " plus AppResources.LabelBeaucoupBovins.
            CattleInfoButton.Text = _cattleList.Count().ToString() + " " + AppResources.LabelBeaucoupBovins;
            CattleInfoButton.HasBorder = false;
        }

        /// <summary>
        /// Trie le troupeau par âge
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private async void SortByAge(object sender, EventArgs e)
        {
            // Unhooking every sort tap before the await means a second tap during the arrow
            // animation cannot start another sort at the same time.
            DeactivateSortButton();
            if (_sortedByAgeDesc)
            {
                CattleList.ItemsSource = _cattleList.OrderBy(x => x.DateNaissance).ToList();
                await SortAgebutton.AppearAsc();

            }
            else
            {
                CattleList.ItemsSource = _cattleList.OrderByDescending(x => x.DateNaissance).ToList();
                await SortAgebutton.AppearDesc();
            }
            // The flag is flipped only after the animation, so the next tap reverses whichever
            // direction was just shown.
            _sortedByAgeDesc = !_sortedByAgeDesc;
            // Taps are hooked again only once the animation has finished, which pairs with the
            // unhooking at the start.
            ActivateSortButton();
        }

        /// <summary>
        /// Trie le troupeau par numéro de boucle
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private async void sortByEarMark(object sender, EventArgs e)
        {
            DeactivateSortButton();
            if (_sortedByEarMarkDesc)
            {
                CattleList.ItemsSource = _cattleList.OrderBy(x => x.Id).ToList();
                await SortEarMarkButton.AppearAsc();
            }
            else
            {
                CattleList.ItemsSource = _cattleList.OrderByDescending(x => x.Id).ToList();
                await SortEarMarkButton.AppearDesc();
            }
            _sortedByEarMarkDesc = !_sortedByEarMarkDesc;
            ActivateSortButton();
        }

        /// <summary>
        /// Trie la liste des animaux par date de dernier vêlage
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private async void sortByCalving(object sender, EventArgs e)
        {
            DeactivateSortButton();
            if (_sortedByCalvingDesc)
            {
                CattleList.ItemsSource = _cattleList.OrderBy(x => x.DerniereDateDeVelage).ToList();
                await SortLastCalvingButton.AppearAsc();
            }
            else
            {
                CattleList.ItemsSource = _cattleList.OrderByDescending(x => x.DerniereDateDeVelage).ToList();
                await SortLastCalvingButton.AppearDesc();
            }
            _sortedByCalvingDesc = !_sortedByCalvingDesc;
            ActivateSortButton();
        }

        /// <summary>
        /// Trie le troupeau par sexe
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private async void SortBySexe(object sender, EventArgs e)
        {
            DeactivateSortButton();
            if (_sortedBySexe)
            {
                // Sorting on Sexe uses that property's default ordering, so the result depends on
                // its type and values.
                CattleList.ItemsSource = _cattleList.OrderBy(x => x.Sexe).ToList();
                await SortBySexeButton.AppearAsc();
            }
            else
            {
                CattleList.ItemsSource = _cattleList.OrderByDescending(x => x.Sexe).ToList();
                await SortBySexeButton.AppearDesc();
            }
            _sortedBySexe = !_sortedBySexe;
            ActivateSortButton();
        }

        /// <summary>
        /// Bloque les boutons de tri
        /// </summary>
        private void DeactivateSortButton()
        {
            // Each -= here is matched by a += in ActivateSortButton, so every sort handler must
            // call both methods, in that order, to keep one subscription per button.
            SortAgebutton.Tapped -= SortByAge;
            SortAgebutton.Disapear();

            SortEarMarkButton.Tapped -= sortByEarMark;
            SortEarMarkButton.Disapear();

            SortLastCalvingButton.Tapped -= sortByCalving;
            SortLastCalvingButton.Disapear();

            // Unlike the other three buttons, this one is unhooked without a Disapear call.
            SortBySexeButton.Tapped -= SortBySexe;
        }

        /// <summary>
        /// Active les boutons de tri
        /// </summary>
        private void ActivateSortButton()
        {
            SortAgebutton.Tapped += SortByAge;
            SortEarMarkButton.Tapped += sortByEarMark;
            SortLastCalvingButton.Tapped += sortByCalving;
            SortBySexeButton.Tapped += SortBySexe;
        }

        /// <summary>
        /// Lance l'appareil photo
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private async void scannerBtn_Clicked(object sender, EventArgs e)
        {
            // The reader popup opens only when camera permission is granted; otherwise the tap has
            // no effect.
            if (await App.CheckCameraPermissions()) {
                var lecteur = new QrLecteur(false);
                // The scan result arrives through PropertyChanged, so it is handled in
                // Lecteur_PropertyChanged and not after the push returns.
                lecteur.PropertyChanged += Lecteur_PropertyChanged;
                await Navigation.PushPopupAsync(lecteur);
            }
        }

        /// <summary>
        /// Ouvre la fiche du melreza scanné ou affiche une alerte si le melreza n'a pas été trouvé
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private async void Lecteur_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            try
            {
                QrLecteur _lecteur = (QrLecteur)sender;
                var _result = _lecteur.Result;

                // PropertyChanged can fire for other properties before a scan succeeds, so nothing
                // happens until Result is set.
                if (_result != null)
                {
                    // Unsubscribing before navigating means later property changes on the same
                    // reader cannot open a second detail page.
                    _lecteur.PropertyChanged -= Lecteur_PropertyChanged;
                    string resultat = Convert.ToString(_result);

                    // The match is a substring test, so scanned text found anywhere inside an Id
                    // counts, and when several Ids contain it the first one in _cattleList order
                    // wins.
                    MelrezaEntity cattle = _cattleList.FirstOrDefault(b => b.Id.Contains(resultat));

                    if (cattle != null)
                    {
                        await Navigation.PushAsync(new FicheMelreza(cattle.Id));
                    }
                    else
                    {
                        UserDialogs.Instance.Alert(AppResources.AlertNoAnimalTrouve);
                    }
                }
            }
            catch (Exception ex)
            {
                await AppContainer.Container.Resolve<IAppCenterEventHandlerService>().PostExceptionAsync(ex);
            }
        }

        /// <summary>
        /// Affiche les infos du troupeau en cours
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private async void LabelInfoTap_Tapped(object sender, EventArgs e)
        {
            using (UserDialogs.Instance.Loading(AppResources.AlertPleaseWait, () => { }, AppResources.GenericCancel, true))
            {
                // The herd is fetched again for its details, but its animal list is replaced with
                // the cached one so the popup agrees with this page.
                var troupeau =  await AppContainer.Container.Resolve<ITroupeauManager>().GetOneWithChildren(_numeroDeTroupeau);
                troupeau.MelrezaList = _cattleList;

                TroupeauInfo Ptroupeau = new TroupeauInfo()
                {
                    Troupeau = troupeau,
                };


                // The push is not awaited, so the loading dialog closes at the end of the using
                // block while the popup is still opening.
                Navigation.PushPopupAsync(Ptroupeau);

                // The event records when the herd-info popup was opened, using the sortable "s"
                // pattern, which has no time zone.
                Microsoft.AppCenter.Analytics.Analytics.TrackEvent("UserUsesTroupeauInfoFiche", new Dictionary<string, string>
                {
                    { "WHEN", DateTime.Now.ToString("s") }
                });
            }
        }

        /// <summary>
        /// Affiche le PopUp de recherche
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private async void RechercherBtn_Clicked(object sender, EventArgs e)
        {
            try
            {
                var input = await UserDialogs.Instance.PromptAsync("", null, AppResources.BoutonRechercher, AppResources.GenericCancel, AppResources.Label4NumberMin, InputType.Number);
                // At least four digits are needed, matching the Label4NumberMin placeholder, so
                // short inputs cannot match most of the herd.
                if (input.Ok && input.Text.Length > 3)
                {
                    //Create a tempory list with all Melreza with Corresponding number
                    List<MelrezaEntity> listTemp = _cattleList.FindAll(b => b.Id.Contains(input.Text));
                    // Several matches let the user pick an ear tag from a list; exactly one opens
                    // its page directly; none shows an alert.
                    if (listTemp.Count > 1)
                    {
                        UserDialogs.Instance.ShowLoading(null);
                        // The popup is built on a worker thread but pushed through
                        // BeginInvokeOnMainThread, because navigation must happen on the UI
                        // thread. The await ends once the push is queued, so the finally block can
                        // hide the loading dialog before the popup shows.
                        await Task.Run(() =>
                        {
                            BoucleList LookUpNumeroDeBoucle = new BoucleList(listTemp.Select(b => b.Id).ToList(), true);
                            LookUpNumeroDeBoucle.PropertyChanged += PopupBoucle_PropertyChanged;
                            Device.BeginInvokeOnMainThread(() =>
                            {
                                Navigation.PushPopupAsync(LookUpNumeroDeBoucle);
                            });
                        });
                    }
                    else if (listTemp.Count == 1)
                    {
                        await Navigation.PushAsync(new FicheMelreza(listTemp[0].Id));
                    }
                    else
                    {
                        UserDialogs.Instance.Alert(AppResources.AlertNoAnimalTrouve);
                    }
                }
                // Checked separately from the branch above, so an accepted input of three
                // characters or fewer gets the "more digits" alert.
                if (input.Text.Length <= 3 && input.Ok)
                {
                    UserDialogs.Instance.Alert(AppResources.LabelMoreChiffres, AppResources.GenericError, AppResources.BoutonOk);
                }
            }
            catch(Exception ex)
            {
                await AppContainer.Container.Resolve<IAppCenterEventHandlerService>().PostExceptionAsync(ex);
            }
            finally
            {
                // HideLoading runs on every path, including those where ShowLoading was never
                // called.
                UserDialogs.Instance.HideLoading();
            }
        }

        /// <summary>
        /// Ouvre la fiche du melreza choisi dans la popup
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private async void PopupBoucle_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            try
            {
                BoucleList _popupBoucle = (BoucleList)sender;
                if (_popupBoucle.SelectedBoucle != null)
                {
                    //On desactive bloc du popup, car déjà après la navigation pageStack.pop() n'est pas bon.
                    _popupBoucle.PropertyChanged -= PopupBoucle_PropertyChanged;
                    // SelectedBoucle holds the chosen ear-tag Id, which FicheMelreza takes
                    // directly.
                    await Navigation.PushAsync(new FicheMelreza(_popupBoucle.SelectedBoucle));
                }
            }
            catch(Exception ex)
            {
                AppContainer.Container.Resolve<IAppCenterEventHandlerService>().PostExceptionAsync(ex);
            }
        }

        /// <summary>
        /// Redirige vers la fiche melreza
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private async void bovineDetailBtn_Clicked(object sender, EventArgs e)
        {
            try
            {
                UserDialogs.Instance.ShowLoading(null);
                // Each row's Frame carries the animal Id in ClassId, so the tapped row alone
                // decides which detail page opens.
                var cattleFrame = sender as Frame;
                string melrezaNumber = cattleFrame.ClassId;
                await Navigation.PushAsync(new FicheMelreza(melrezaNumber));
            }
            catch (Exception) { return; }
            finally {
                UserDialogs.Instance.HideLoading();
            }
        }
    }
}

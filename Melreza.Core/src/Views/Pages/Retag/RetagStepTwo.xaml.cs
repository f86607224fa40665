/*
 * Builds the list of tag numbers for the second retag step and hands it to the confirmation page.
 * Init must run after Retag is set, because it reads the retag's herd number; it blocks on manager
 * calls to fill MelrezaList with that herd's animals and _retagAlreadyExistingList with retags
 * whose TransmitState isn't None. Picks from the BoucleList popup go through checkingBoucleToAdd,
 * which runs a server check when connected or a local check when offline, then a duplicate check.
 * Picks from RetagBouclePopup are added as returned. Every add or delete is followed by
 * checking_boucleList and refreshColorList, and NextClick copies the rows into Retag.Boucle.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Melreza.Core.Common.Scheme;
using Melreza.Core.Localisation;
using Melreza.Core.Models;
using Melreza.Core.Service.Xml;
using Melreza.Core.Views.CustomControls;
using Melreza.Core.Views.Pages.Retag.Control;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using System.Linq;
using System.Threading.Tasks;
using SyneRex.CoreShared.DependencyInjection;
using Autofac;
using SyneRex.CoreShared.Api;
using SyneRex.CoreShared.Common.Enum;
using SyneRex.CoreShared.Managers;
using SyneRex.CoreShared.Models;
using Melreza.Core.BU;
using Melreza.Core.BU.Interface;
using Plugin.Connectivity;
using Rg.Plugins.Popup.Extensions;
using Acr.UserDialogs;

namespace Melreza.Core.Views.Pages.Retag
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class RetagStepTwo : ContentPage
    {
        /// <summary>
        /// Rows shown in BoucleContainer; each holds a space-free tag number and its own
        /// TypeBoucle.
        /// </summary>
        public ObservableCollection<RetagBoucleListItem> BoucleList { get; set; }
        /// <summary>
        /// Non-null animal Ids of the retag's herd, ordered by Id, offered by the BoucleList popup.
        /// </summary>
        private List<string> _MelrezaListRetag = new List<string>();
        /// <summary>
        /// Picks from the current BoucleList popup that passed checkingBoucleToAdd; cleared each
        /// time AddClick opens the popup.
        /// </summary>
        public List<string> _MelrezaListRetagSelected = new List<string>();

        /// <summary>
        /// Switches the default tag type, the meaning of the row switch and the yellow highlight
        /// rule.
        /// </summary>
        public bool TwoBoucle;
        /// <summary>
        /// InitializeComponent comes first because Init writes to the named controls, and Retag is
        /// assigned before Init because Init reads Retag.NumeroTroupeau.
        /// </summary>
        public RetagStepTwo(bool twoBoucle, RetagEntity RetagData)
        {
            InitializeComponent();
            Icon = "cartboucle.png";
            TwoBoucle = twoBoucle;
            Retag = RetagData;
            BoucleList = new ObservableCollection<RetagBoucleListItem>();
            BoucleContainer.ItemsSource = BoucleList;
            Init(twoBoucle);
        }

        /// <summary>
        /// Retag being built; NextClick fills its Boucle list.
        /// </summary>
        private RetagEntity Retag;
        private UserEntity _user;
        /// <summary>
        /// Used both to reject tags that already appear in a stored retag and as input to
        /// RetagBouclePopup.
        /// </summary>
        private List<RetagEntity> _retagAlreadyExistingList;
        private List<MelrezaEntity> MelrezaList = new List<MelrezaEntity>();
        /// <summary>
        /// Alternation flag for refreshColorList; false means the next row gets the lighter shade.
        /// </summary>
        private bool listColorTri = false;

        private void Init(bool twoBoucle)
        {
            RetagAddBoucle.Text = AppResources.RetagLabelBoucleSelection;
            RetagAddBoucleBySearch.Text = AppResources.RetagLabelBoucleSelectionBySearch;
            // In two-tag mode both button captions get a " - 2 ..." suffix.
            if (twoBoucle)
            {
                RetagAddBoucle.Text += " - 2 " + AppResources.LabelTriBoucle + "s";
                RetagAddBoucleBySearch.Text += " - 2 " + AppResources.LabelTriBoucle + "s";
            }

            TitleLabel.Text = AppResources.RetagLabeltitle;
            
            TabLabelNumBoucle.Text = AppResources.LabelNumeroDeBoucle;
            TabLabelChoice.Text = AppResources.RetagLabelChoice;
            RetagNext.Text = AppResources.GenericSuivant;
            TabLabelDelete.Text = AppResources.GenericDelete;

            RetagAddBoucle.BorderColor = Theme.Green;
            RetagAddBoucle.TextColor = Theme.Green;
            RetagNext.BackgroundColor = Theme.Green;
            RetagNext.TextColor = Color.White;
            // Next stays hidden until checking_boucleList sees at least one row.
            RetagNext.IsVisible = false;

            // Blocks until the manager returns, then keeps only retags whose TransmitState isn't
            // None.
            _retagAlreadyExistingList = Task.Run(async () => await AppContainer.Container.Resolve<IRetagManager>().GetAll()).Result.Where(rtg => rtg.TransmitState != Enumerator.TransmitState.None).ToList();

            // The user's Numero_Operateur decides which herds are searched below.
            _user = Task.Run(async () => await AppContainer.Container.Resolve<IUserManager>().GetUser("CurrentUser")).Result;
            ITroupeauManager troupeauManager = AppContainer.Container.Resolve<ITroupeauManager>();
            // Herds are filtered to the current user's operator number and only the herd of this
            // retag loads MelrezaList; if none matches, MelrezaList stays empty.
            foreach (var troupeau in Task.Run(() => troupeauManager.GetAll()).Result.Where(troupeau =>
                troupeau.NumeroOperateur == _user.Numero_Operateur).ToList())
            {
                if (troupeau.Id == Retag.NumeroTroupeau)
                    MelrezaList = Task.Run(async () => await AppContainer.Container.Resolve<IMelrezaManager>().GetAllByTroupeau(troupeau.Id)).Result.OrderBy(n => n.Id).ToList();
            }
            // An empty list means the herd's animals aren't available locally, so the user is told
            // to wait for the sync; the page still opens.
            if (MelrezaList.Count == 0)
            {
                UserDialogs.Instance.Alert(AppResources.LabelRetagWaitTheSyncPlz);
            }
            foreach (var earring in MelrezaList)
            {
                // Null Ids are skipped so the picker gets only real numbers.
                if(earring.Id!=null)
                    _MelrezaListRetag.Add(earring.Id);
            }
        }

        private async void AddClick(object sender, EventArgs evt)
        {
            // Clearing here makes the Disappearing handler work only on this popup's picks.
            _MelrezaListRetagSelected.Clear();
            var popup = new BoucleList(_MelrezaListRetag, false);
            // The popup's results are read when it disappears; adding, duplicate checks, Next
            // visibility and recoloring all happen in this handler.
            popup.Disappearing += (senders, e) =>
            {
                foreach (var item in (senders as BoucleList).SelectedBoucleList)
                {
                    // Each pick is validated one by one; a rejected pick has already shown its own
                    // alert and is dropped.
                    if(checkingBoucleToAdd(item))
                        _MelrezaListRetagSelected.Add(item);
                }

                // Collects the existing row numbers that match a pick in this batch, comparing
                // with spaces removed on the pick side.
                List<string> BoucleListContent = new List<string>();
                foreach (var boucle in BoucleList)
                {
                    if (_MelrezaListRetagSelected.Select(s => s.Replace(" ", "")).Contains(boucle.NumeroBoucle))
                    {
                        BoucleListContent.Add(boucle.NumeroBoucle);
                    }
                }
                foreach (var item in _MelrezaListRetagSelected)
                {
                    // A pick whose stripped number is already a row raises an alert instead of a
                    // second row.
                    if (!BoucleListContent.Contains(item.Replace(" ", "")))
                    {
                        var ListCount = BoucleList.Count();
                        RetagBoucleListItem boucle = new RetagBoucleListItem();
                        // Spaces are removed from the stored number, and the duplicate test
                        // above compares the stripped value.
                        boucle.NumeroBoucle = item.Replace(" ", "");
                        // New rows get the default type of the mode: one classic plus one
                        // electronic tag in two-tag mode, one classic tag otherwise.
                        if (TwoBoucle)
                            boucle.TypeBoucle = new TypeBoucle
                            {
                                Label = AppResources.RetagLabelTypeBoucle1Classic1Elec,
                                Code = "BOUCLE_RETAG_MELREZA_ELEC_CERISE"
                            };
                        else
                            boucle.TypeBoucle = new TypeBoucle
                            {
                                Label = AppResources.RetagLabelTypeBoucleClassic,
                                Code = "BOUCLE_RETAG_MELREZA_CERISE"
                            };
                        // Shade and Even come from the row count before the add, e.g. the third
                        // row sees ListCount 2 and gets MainBgColor with Even true;
                        // refreshColorList below then sets the final colour.
                        boucle.ItemBackgroundColor = ListCount % 2 == 0 ? Theme.MainBgColor : Theme.LightGray;
                        boucle.TwoBoucle = TwoBoucle;
                        boucle.Even = ListCount % 2 == 0;
                        BoucleList.Add(boucle);
                    }
                    else
                    {
                        UserDialogs.Instance.Alert(AppResources.RetagLabelMessageEarringAlreadyInList + " N° " + item);
                    }
                }

                checking_boucleList();

                refreshColorList();
            };
            // The loading indicator covers only the push of the popup; exceptions from the push
            // are swallowed and the finally block always hides it.
            UserDialogs.Instance.ShowLoading();
            try
            {
                await Navigation.PushPopupAsync(popup);
            }
            catch (Exception e)
            {
            }
            finally
            {
                UserDialogs.Instance.HideLoading();
            }
        }

        private async void AddClickBySearch(object sender, EventArgs evt)
        {
            await RetagPopup(true);
        }

        private async void NextClick(object sender, EventArgs evt)
        {
            // Every row is converted to RetagBoucle, so the retag takes the current numbers and
            // types, including switch changes.
            Retag.Boucle = BoucleList.Select<RetagBoucleListItem, RetagBoucle>(t => t).ToList();
            try
            {
                UserDialogs.Instance.ShowLoading();
                await Task.Run(() =>
                {
                    // The push is queued to the main thread and not awaited, so HideLoading can
                    // run before the confirmation page is on screen.
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        Navigation.PushAsync(new RetagStepThreeConfirmation(Retag));
                    });
                });
            }
            catch (Exception e)
            {

            }
            finally
            {
                UserDialogs.Instance.HideLoading();
            }
        }

        public async Task RetagPopup( bool Search = false)
        {
            // The popup receives the mode, the search flag, the retag type and both lookup lists.
            var popup = new RetagBouclePopup( TwoBoucle, Search, Retag.type_retag, _retagAlreadyExistingList, MelrezaList);
            popup.Disappearing += (sender, e) =>
            {
                List<string> BoucleListContent = new List<string>();
                foreach (var boucle in BoucleList)
                {
                    // Same duplicate detection as in AddClick, but on the popup's own selection
                    // list; these picks don't pass through checkingBoucleToAdd.
                    if (popup._MelrezaListRetagSelected.Select(s => s.Replace(" ", "")).Contains(boucle.NumeroBoucle))
                    {
                        BoucleListContent.Add(boucle.NumeroBoucle);
                    }
                }
                foreach (var item in popup._MelrezaListRetagSelected)
                {
                    if (!BoucleListContent.Contains(item.Replace(" ", "")))
                    {
                        var ListCount = BoucleList.Count();
                        RetagBoucleListItem boucle = new RetagBoucleListItem();
                        boucle.NumeroBoucle = item.Replace(" ", "");
                        // The type is cloned so rows don't share one TypeBoucle;
                        // BoucleSwitch_Toggled changes Code and Label in place and would otherwise
                        // alter every row added from the same choice.
                        boucle.TypeBoucle = popup.Bouclechoice.Clone();
                        boucle.ItemBackgroundColor = ListCount % 2 == 0 ? Theme.MainBgColor : Theme.LightGray;
                        boucle.TwoBoucle = TwoBoucle;
                        boucle.Even = ListCount % 2 == 0;
                        BoucleList.Add(boucle);
                    }
                    else
                    {
                        UserDialogs.Instance.Alert(AppResources.RetagLabelMessageEarringAlreadyInList + " N° " + item);
                    }
                }

                // When the user asks to continue, the popup is reopened in the mode it was closed
                // in. The call isn't awaited, so the Next button and colours below are updated
                // while the new popup opens.
                if (popup.Continue)
                {
                    if (popup.BoucleSearch)
                        RetagPopup(true);
                    else
                        RetagPopup();
                }

                checking_boucleList();

                refreshColorList();
            };
            try
            {
                UserDialogs.Instance.ShowLoading();

                await Navigation.PushPopupAsync(popup);
            }
            catch (Exception e)
            {

            }
            finally
            {
                UserDialogs.Instance.HideLoading();
            }
        }

        private void deleteBoucle(object sender, EventArgs e)
        {
            RetagBoucleListItem boucleDelete = null;

            // The delete button's ClassId is matched against row numbers; if several rows match,
            // the last one is removed.
            foreach (RetagBoucleListItem boucle in BoucleList)
            {
                if (boucle.NumeroBoucle == (sender as Button).ClassId)
                {
                    boucleDelete = boucle;
                }
            }
            // With no match boucleDelete stays null and the list is left as it was.
            BoucleList.Remove(boucleDelete);
            checking_boucleList();
            refreshColorList();
        }

        private void refreshColorList()
        {
            // Resetting the flag makes the first row always take the lighter shade.
            listColorTri = false;

            foreach (RetagBoucleListItem boucle in BoucleList)
            {
                if (listColorTri == true)
                {
                    // Yellow marks rows whose type differs from the mode's default: two classic
                    // tags in two-tag mode, an electronic tag in one-tag mode. Example in two-tag
                    // mode with ELEC, CERISE, ELEC rows: MainBgColor, Yellow, MainBgColor.
                    if (TwoBoucle && boucle.TypeBoucle.Code == "BOUCLE_RETAG_MELREZA_CERISE")
                        boucle.ItemBackgroundColor = Color.Yellow;
                    else if (TwoBoucle && boucle.TypeBoucle.Code == "BOUCLE_RETAG_MELREZA_ELEC_CERISE")
                        boucle.ItemBackgroundColor = Theme.LightGray;
                    else if (boucle.TypeBoucle.Code == "BOUCLE_RETAG_MELREZA_ELEC_CERISE")
                        boucle.ItemBackgroundColor = Color.Yellow;
                    else
                        boucle.ItemBackgroundColor = Theme.LightGray;
                    listColorTri = false;
                }
                else
                {
                    if (TwoBoucle && boucle.TypeBoucle.Code == "BOUCLE_RETAG_MELREZA_CERISE")
                        boucle.ItemBackgroundColor = Color.LightYellow;
                    else if (TwoBoucle && boucle.TypeBoucle.Code == "BOUCLE_RETAG_MELREZA_ELEC_CERISE")
                        boucle.ItemBackgroundColor = Theme.MainBgColor;
                    else if (boucle.TypeBoucle.Code == "BOUCLE_RETAG_MELREZA_ELEC_CERISE")
                        boucle.ItemBackgroundColor = Color.LightYellow;
                    else
                        boucle.ItemBackgroundColor = Theme.MainBgColor;
                    listColorTri = true;
                }
            }
        }

        private void checking_boucleList()
        {
            // Next is shown only while at least one row exists.
            if (BoucleList.Count >= 1)
            {
                RetagNext.IsVisible = true;
            }
            else
            {
                RetagNext.IsVisible = false;
            }
        }

        private void BoucleSwitch_Toggled(object sender, ToggledEventArgs e)
        {
            // The switch's ClassId carries the tag number of its row.
            var boucle = (sender as Switch).ClassId;
            var ToggleState = e.Value;

            foreach (RetagBoucleListItem boucleItem in BoucleList)
            {
                if (boucleItem.NumeroBoucle == boucle)
                {
                    if (TwoBoucle)
                    {
                        // In two-tag mode "on" means two classic tags and "off" means one classic
                        // plus one electronic tag.
                        if (ToggleState)
                        {
                            boucleItem.TypeBoucle.Code = "BOUCLE_RETAG_MELREZA_CERISE";
                            boucleItem.TypeBoucle.Label = AppResources.RetagLabelTypeBoucle2Classic;
                        }
                        else
                        {
                            boucleItem.TypeBoucle.Code = "BOUCLE_RETAG_MELREZA_ELEC_CERISE";
                            boucleItem.TypeBoucle.Label = AppResources.RetagLabelTypeBoucle1Classic1Elec;
                        }
                    }
                    else
                    {
                        // In one-tag mode "on" means an electronic tag and "off" a classic tag.
                        if (ToggleState)
                        {
                            boucleItem.TypeBoucle.Code = "BOUCLE_RETAG_MELREZA_ELEC_CERISE";
                            boucleItem.TypeBoucle.Label = AppResources.RetagLabelTypeBoucleElec;
                        }
                        else
                        {
                            boucleItem.TypeBoucle.Code = "BOUCLE_RETAG_MELREZA_CERISE";
                            boucleItem.TypeBoucle.Label = AppResources.RetagLabelTypeBoucleClassic;
                        }
                    }
                }
            }
            // Recolored because the highlight depends on TypeBoucle.Code.
            refreshColorList();
        }

        private bool checkingBoucleToAdd(string numeroBoucle)
        {
            // Empty or null input is rejected before any network or local check.
            if (numeroBoucle == "" || numeroBoucle == null)
            {
                UserDialogs.Instance.Alert(AppResources.RetagAlertBoucleMissing);
                return false;
            }
            else if (CrossConnectivity.Current.IsConnected)
            {
                // Blocks the caller until the server answers; any failure or server refusal
                // returns false after the alert shown inside CheckLastRetagCommand.
                if (!Task.Run(async () => await CheckLastRetagCommand(numeroBoucle)).Result)
                {
                    return false;
                }
            }
            else
            {
                if (!checkLastRetagOffline(numeroBoucle))
                {
                    return false;
                }
            }

            // A tag already listed in a stored retag is refused; the number is compared as given,
            // before spaces are removed.
            foreach (RetagEntity retagAlreadyExisting in _retagAlreadyExistingList)
            {
                foreach (RetagBoucle boucle in retagAlreadyExisting.Boucle)
                {
                    if (boucle.NumeroBoucle == numeroBoucle)
                    {
                        UserDialogs.Instance.Alert(AppResources.RetagLabelMessageEarringAlreadyReadyToSend + " N° " + numeroBoucle);
                        return false;
                    }
                }
            }
            return true;
        }

        private async Task<bool> CheckLastRetagCommand(string boucle)
        {
            // POST of the tag number in the path with an XML content type; the reply is parsed as
            // a CeriseResponseEntity.
            string response = await ApiClient.Connect("CheckLastretagCommand/" + boucle, null, Enumerator.Method.POST, null, "application/xml");
            var CeriseResponseEntity = XmlParser<CeriseResponseEntity<string>>.XmlToObject(response, "CeriseResponseEntity");

            if (response == null)
            {
                UserDialogs.Instance.Alert(AppResources.LabelConnectionError);
                return false;
            }
            else if (!CeriseResponseEntity.Success)
            {
                // Known error codes map to localized messages for a recent single-tag retag, a
                // recent two-tag retag and the 14-day limit; any other code shows the server's
                // message. All of them return false.
                if (CeriseResponseEntity.ErrorCode ==  "LASTRETAG1BOUCLE")
                {
                    UserDialogs.Instance.Alert(AppResources.AlertRetagCheckLastRetagOnlineSimpleBoucle + " N° " + boucle);
                }
                else if(CeriseResponseEntity.ErrorCode == "LASTRETAG2BOUCLE")
                {
                    UserDialogs.Instance.Alert(AppResources.AlertRetagCheckLastRetagOnlineTwoBoucle + " N° " + boucle);
                }
                else if (CeriseResponseEntity.ErrorCode == "LASTRETAG14DAY")
                {
                    UserDialogs.Instance.Alert(AppResources.RetagselectBouclefourteenDay + " N° " + boucle);
                }
                else
                {
                    UserDialogs.Instance.Alert(CeriseResponseEntity.Message);
                }
                return false;
            }
            return true;
        }

        private bool checkLastRetagOffline(string numeroBoucle, bool manualEntry = false)
        {
            // Offline check looks up the tag among the herd's animals loaded in Init; the tag
            // number must match MelrezaEntity.Id exactly, with spaces kept as given.
            var boucleExistant = MelrezaList.Where(b => b.Id == numeroBoucle).FirstOrDefault();

            // A double retag already in progress blocks only retags of type "2".
            if (boucleExistant.IsDoubleRetagInProgress == true && Retag.type_retag == "2")
            {
                UserDialogs.Instance.Alert(AppResources.AlertRetagDoubleBoucleLostalreadyDo + " N° " + numeroBoucle);
                return false;
            }
            else if (boucleExistant.LastRetag > (DateTime.Now.Date.AddDays(-14)))
            {
                UserDialogs.Instance.Alert(AppResources.RetagselectBouclefourteenDay + " N° " + numeroBoucle);
                return false;
            }

            return true;
        }
    }
}

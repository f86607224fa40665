/*
 * Lets the user pick an ear-tag number and a tag type for a retag order, either from a list popup
 * or by typing part of a number, then validates the pick before closing. Validation checks that a
 * number and a type are chosen. Online it asks the API about the tag's last retag; offline it
 * checks the cached entity. It then rejects a number and type code already queued in an existing
 * retag. On success it fills the public fields NumeroBoucle, Bouclechoice, AddingContent and, for
 * the Continue button, Continue, and CloseThisShit animates the frame away and pops every popup.
 */
using Melreza.Core.Localisation;
using Melreza.Core.Models;
using Melreza.Core.Service.Xml;
using Melreza.Core.Views.CustomControls;
using Rg.Plugins.Popup.Extensions;
using Rg.Plugins.Popup.Pages;
using Acr.UserDialogs;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using System.Collections.ObjectModel;
using Plugin.Connectivity;
using SyneRex.CoreShared;
using SyneRex.CoreShared.Api;

namespace Melreza.Core.Views.Pages.Retag.Control
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class RetagBouclePopup : PopupPage
    {
        /// <summary>
        /// Set to true only when a validation started from the Continue button succeeds; no path in
        /// this class sets it back to false.
        /// </summary>
        public bool Continue;
        /// <summary>
        /// True after the latest validation succeeded; every failed check and the close button set
        /// it back to false.
        /// </summary>
        public bool AddingContent;
        public bool BoucleSearch;
        public bool IsTwoBoucle;
        public string NumeroBoucle;
        public string typeRetag;
        public TypeBoucle Bouclechoice;
        private List<RetagEntity> _retagAlreadyExistingList;
        private List<MelrezaEntity> _MelrezaList;
        /// <summary>
        /// Non-null Ids copied from _MelrezaList by Init and handed to the BoucleList picker.
        /// </summary>
        readonly List<string> _MelrezaListRetag = new List<string>();
        /// <summary>
        /// Collects every number accepted by search validation or by the list picker's Disappearing
        /// handler, so several picks in one session accumulate.
        /// </summary>
        public List<string> _MelrezaListRetagSelected = new List<string>();

        public ObservableCollection<TypeBoucle> TypeBoucles { get; set; }

        /// <summary>
        /// Binding context for the type picker; both variants carry the same two codes in the same
        /// order, and only the labels change to describe one tag or a pair.
        /// </summary>
        private class PickerTypeBoucleModel
        {
            public ObservableCollection<TypeBoucle> TypeBoucles { get; set; }

            public PickerTypeBoucleModel(bool twoBoucle)
            {
                if (twoBoucle)
                {
                    TypeBoucles = new ObservableCollection<TypeBoucle>
                    {
                        new TypeBoucle
                        {
                            Label = AppResources.RetagLabelTypeBoucle2Classic,
                            Code = "BOUCLE_RETAG_MELREZA_CERISE"
                        },
                        new TypeBoucle
                        {
                            Label = AppResources.RetagLabelTypeBoucle1Classic1Elec,
                            Code = "BOUCLE_RETAG_MELREZA_ELEC_CERISE"
                        }
                    };
                }
                else
                {
                    TypeBoucles = new ObservableCollection<TypeBoucle>
                    {
                        new TypeBoucle
                        {
                            Label = AppResources.RetagLabelTypeBoucleClassic,
                            Code = "BOUCLE_RETAG_MELREZA_CERISE"
                        },
                        new TypeBoucle
                        {
                            Label = AppResources.RetagLabelTypeBoucleElec,
                            Code = "BOUCLE_RETAG_MELREZA_ELEC_CERISE"
                        }
                    };
                }
            }
        }

        /// <summary>
        /// Raised by SelectedTypeBoucle; it is a separate event from the PropertyChanged that the
        /// page inherits from BindableObject.
        /// </summary>
        public event PropertyChangedEventHandler PropertyyChanged;

        /// <summary>
        /// The two lists are stored by reference: _MelrezaList feeds lookups and offline checks,
        /// and retagAlreadyExistingList is scanned for duplicates.
        /// </summary>
        public RetagBouclePopup(bool twoBoucle, bool search, string typeretag, List<RetagEntity> retagAlreadyExistingList, List<MelrezaEntity> MelrezaList)
        {
            InitializeComponent();
            BoucleSearch = search;
            IsTwoBoucle = twoBoucle;
            typeRetag = typeretag;
            _retagAlreadyExistingList = retagAlreadyExistingList;
            _MelrezaList = MelrezaList;
            // Any exception from Init is caught and dropped, and the finally block hides the
            // loading indicator either way.
            try
            {
                UserDialogs.Instance.ShowLoading();
                Init(twoBoucle);
            }
            catch (Exception e)
            {
            }
            finally
            {
                UserDialogs.Instance.HideLoading();
            }
        }

        private void Init(bool twoBoucle)
        {  
            foreach (var boucle in _MelrezaList)
            {
                if (boucle.Id != null)
                {
                    _MelrezaListRetag.Add(boucle.Id);
                }
            }
            // Init replaces the page's BindingContext with the picker model, so bindings declared
            // against this page resolve against that model instead.
            BindingContext = new PickerTypeBoucleModel(twoBoucle);
            ContinueButton.Text = AppResources.BoutonAjouter;
            BoucleOptionPicker.Text = AppResources.RetagLabelBoucleOption;
            BoucleNumberPickerSearch.Placeholder = AppResources.LabelBoucle4CharMinRetag;
            PickerNumberBoucle.Title = AppResources.RetagLabelBoucleOptionPlaceholder;
            // Index 1 is the second entry (the electronic code) and index 0 the first (classic),
            // assuming the picker's items come from the bound TypeBoucles.
            if (twoBoucle)
            {
                PickerNumberBoucle.SelectedIndex = 1;
            }
            else
            {
                PickerNumberBoucle.SelectedIndex = 0;
            }
            CancelButton.Text = AppResources.BoutonRetour;
            SaveButton.Text = AppResources.BoutonPoursuivreCommande;
            // Search mode shows the text entry and the action buttons. List mode hides them and
            // leaves only the lookup button, whose popup drives validation through its
            // Disappearing handler.
            if (BoucleSearch)
            {
                boucletitle.Text = AppResources.RetagLabelBoucleSelectionBySearch;
                BoucleNumberPicker.IsVisible = false;
                LookUpNumeroDeBoucle.IsVisible = false;
                BoucleNumberPickerSearch.IsVisible = true;
                ButtonStack.IsVisible = true;
                CancelButton.IsVisible = true;
                SaveButton.IsVisible = true;
                BoucleNumberPicker.IsVisible = true;
                ContinueButton.IsVisible = true;
            }
            else
            {
                boucletitle.Text = AppResources.RetagLabelBoucleSelection;
                BoucleNumberPicker.IsVisible = true;
                LookUpNumeroDeBoucle.IsVisible = true;
                BoucleNumberPickerSearch.IsVisible = false;
                ButtonStack.IsVisible = false;
                CancelButton.IsVisible = false;
                SaveButton.IsVisible = false;
                BoucleNumberPicker.IsVisible = false;
                ContinueButton.IsVisible = false;
            }
        }

        public TypeBoucle SelectedTypeBoucle
        {
            get
            {
                return selectedTypeBoucle;
            }
            set
            {
                selectedTypeBoucle = value;
                PropertyyChanged(this, new PropertyChangedEventArgs("SelectedTypeBoucle"));
            }
        }
        private TypeBoucle selectedTypeBoucle;

        private async void CloseThisShit()
        {
            TaskCompletionSource<bool> taskSource = new TaskCompletionSource<bool>();
            double heigt = FrameContainer.Height;
            // Shrinks the frame from its current height to 60 over 250 ms in 16 ms steps; the
            // finished callback waits a further 300 ms before releasing the awaiting code.
            FrameContainer.Animate("HideAnimation", d => { FrameContainer.HeightRequest = d; }, heigt, 60, 16, 250, null, async (d, b) =>
            {
                await Task.Delay(300);
                taskSource.TrySetResult(true);
            });
            // Awaiting the completion source keeps the pop from starting until the animation and
            // the extra delay are done.
            await taskSource.Task;
            // PopAllPopupAsync removes every popup on the stack, not just this one.
            await Navigation.PopAllPopupAsync();
        }

        /// <summary>
        /// Checks run in order: number present, type selected, last-retag check (online or
        /// offline), then duplicates. The first failure shows its alert, clears AddingContent and
        /// returns false, and the popup stays open.
        /// </summary>
        private bool getFormData(string numeroBoucle = "", bool again = false)
        {
            if (numeroBoucle == "" || numeroBoucle == null)
            {
                AddingContent = false;
                UserDialogs.Instance.Alert(AppResources.RetagAlertBoucleMissing);
                return (false);
            }
            if (PickerNumberBoucle.SelectedIndex == -1 || PickerNumberBoucle.SelectedItem == null)
            {
                AddingContent = false;
                UserDialogs.Instance.Alert(AppResources.RetagAlertOptionMissing);
                return (false);
            }
            // Task.Run(...).Result blocks the calling thread until the API answer arrives.
            if (CrossConnectivity.Current.IsConnected)
            {
                if (!Task.Run(async () => await CheckLastRetagCommand(numeroBoucle)).Result)
                {
                    AddingContent = false;
                    return (false);
                }
            }
            else if (!checkLastRetagOffline(numeroBoucle))
            {
                AddingContent = false;
                return (false);
            }
            foreach (RetagEntity retag in _retagAlreadyExistingList)
            {
                foreach(RetagBoucle boucle in retag.Boucle)
                {
                    // The duplicate test reads BoucleNumberPicker.Text rather than numeroBoucle,
                    // so callers must put the number in that field first, as the lookup handler
                    // does. A match needs both the same number and the same type code.
                    if (boucle.NumeroBoucle == BoucleNumberPicker.Text && boucle.TypeBoucle.Code == (PickerNumberBoucle.SelectedItem as TypeBoucle).Code)
                    {
                        AddingContent = false;
                        UserDialogs.Instance.Alert(AppResources.RetagLabelMessageEarringAlreadyReadyToSend + " N° " + numeroBoucle);
                        return (false);
                    }
                }
            }
            // again is true only from the Continue button, and NumeroBoucle also comes from the
            // text field.
            if (again)
            {
                Continue = true;
            }
            AddingContent = true;
            NumeroBoucle = BoucleNumberPicker.Text;
            Bouclechoice = PickerNumberBoucle.SelectedItem as TypeBoucle;
            return (true);
        }

        private async Task<bool> CheckLastRetagCommand(string boucle)
        {
            // The tag number is appended to the endpoint path, and the XML reply is parsed into a
            // CeriseResponseEntity.
            string res = await ApiClient.Connect("CheckLastretagCommand/" + boucle);
            CeriseResponseEntity<string> ceriseEntity = XmlParser<CeriseResponseEntity<string>>.XmlToObject(res, "CeriseResponseEntity");
            if (res == null)
            {
                UserDialogs.Instance.Alert(SyneRex.CoreShared.Localisation.AppResources.LabelConnectionError);
                return (false);
            }
            // LASTRETAG2BOUCLE and LASTRETAG14DAY get localized alerts with the number; any other
            // error code shows the server's own message.
            if (!ceriseEntity.Success)
            {
                if (ceriseEntity.ErrorCode == "LASTRETAG2BOUCLE")
                {
                    UserDialogs.Instance.Alert(AppResources.AlertRetagCheckLastRetagOnlineTwoBoucle + " N° " + boucle);
                }
                else if (ceriseEntity.ErrorCode == "LASTRETAG14DAY")
                {
                    UserDialogs.Instance.Alert(AppResources.RetagselectBouclefourteenDay + " N° " + boucle);
                }
                else
                {
                    UserDialogs.Instance.Alert(ceriseEntity.Message);
                }                
                return (false);
            }
            return (true);
        }

        /// <summary>
        /// Returns false when the tag cannot be retagged now; each rejection shows an alert first.
        /// </summary>
        private bool checkLastRetagOffline(string numeroBoucle, bool manualEntry = false)
        {
            MelrezaEntity boucle;
            // In manual entry the lookup key is the search box text, which getSearchFormData has
            // already replaced with a full Id.
            if (manualEntry)
            {
                boucle = _MelrezaList.Where(b => b.Id == BoucleNumberPickerSearch.Text).FirstOrDefault();
            }
            else
            {
                boucle = _MelrezaList.Where(b => b.Id == numeroBoucle).FirstOrDefault();
            }
            // A double retag already in progress blocks only retag type "2".
            if (boucle.IsDoubleRetagInProgress == true && typeRetag == "2")
            {
                UserDialogs.Instance.Alert(AppResources.AlertRetagDoubleBoucleLostalreadyDo + " N° " + numeroBoucle);
                return (false);
            }
            // The cutoff is midnight 14 days before today. If today is day 20, a LastRetag on day
            // 6 at 10:00 is after day 6 at 00:00 and is rejected, while exactly day 6 at 00:00
            // passes because the test is strictly greater.
            if (boucle.LastRetag != null && boucle.LastRetag > DateTime.Now.Date.AddDays(-14))
            {
                UserDialogs.Instance.Alert(AppResources.RetagselectBouclefourteenDay + " N° " + numeroBoucle);
                return (false);
            }
            return (true);
        }

        /// <summary>
        /// Search-mode counterpart of getFormData. It first expands the typed fragment to a full Id
        /// from _MelrezaList, then runs the same last-retag and duplicate checks on that Id.
        /// </summary>
        private bool getSearchFormData(bool again = false)
        {
            if (BoucleNumberPickerSearch.Text == null || BoucleNumberPickerSearch.Text == "")
            {
                AddingContent = false;
                UserDialogs.Instance.Alert(AppResources.RetagAlertBoucleMissing);
                return (false);
            }
            if (PickerNumberBoucle.SelectedItem == null)
            {
                AddingContent = false;
                UserDialogs.Instance.Alert(AppResources.RetagAlertOptionMissing);
                return (false);
            }
            // Counts matches; only zero matches is rejected, and several matches are accepted.
            int i = 0;
            // The box text is overwritten on each match, so later Ids are tested against the
            // replaced text. Typing "12" with Ids "A12" then "B12" turns the text into "A12", and
            // "B12" no longer contains "A12", so "A12" is kept.
            foreach (MelrezaEntity boucle in _MelrezaList)
            {
                if (boucle.Id != null && boucle.Id.Contains(BoucleNumberPickerSearch.Text))
                {
                    BoucleNumberPickerSearch.Text = boucle.Id;
                    i++;
                }
            }
            if (i == 0)
            {
                AddingContent = false;
                UserDialogs.Instance.Alert(AppResources.RetagLabelMessageEarringNotFound);
                return (false);
            }
            // Same online/offline split as getFormData, applied to the expanded Id.
            if (CrossConnectivity.Current.IsConnected)
            {
                if (!Task.Run(() => CheckLastRetagCommand(BoucleNumberPickerSearch.Text)).Result)
                {
                    AddingContent = false;
                    return (false);
                }
            }
            else if (!checkLastRetagOffline(BoucleNumberPickerSearch.Text, true))
            {
                AddingContent = false;
                return (false);
            }
            // Same duplicate scan as getFormData, except this alert does not append the number.
            foreach (RetagEntity retag in _retagAlreadyExistingList)
            {
                foreach (RetagBoucle boucle in retag.Boucle)
                {
                    if (boucle.NumeroBoucle == BoucleNumberPickerSearch.Text && boucle.TypeBoucle.Code == (PickerNumberBoucle.SelectedItem as TypeBoucle).Code)
                    {
                        AddingContent = false;
                        UserDialogs.Instance.Alert(AppResources.RetagLabelMessageEarringAlreadyReadyToSend);
                        return (false);
                    }
                }
            }
            if (again)
            {
                Continue = true;
            }
            AddingContent = true;
            NumeroBoucle = BoucleNumberPickerSearch.Text;
            // Only this search path and the lookup handler record accepted numbers; getFormData
            // does not.
            _MelrezaListRetagSelected.Add(BoucleNumberPickerSearch.Text);
            Bouclechoice = PickerNumberBoucle.SelectedItem as TypeBoucle;
            return (true);
        }

        /// <summary>
        /// Passes again = true so a successful pick also sets Continue; the popup closes only when
        /// validation succeeds.
        /// </summary>
        private void ContinueButton_Tapped(object sender, EventArgs e)
        {
            if (BoucleSearch)
            {
                if (getSearchFormData(true))
                {
                    CloseThisShit();
                    return;
                }
            }
            else if (getFormData("", true)){
                CloseThisShit();
                return;
            }
        }

        /// <summary>
        /// Clears AddingContent before closing, so a cancelled popup reports no selection.
        /// </summary>
        private void CloseButton_Tapped(object sender, EventArgs e)
        {
            AddingContent = false;
            CloseThisShit();
        }

        /// <summary>
        /// Only warns when there are no tags to choose from; it does nothing else.
        /// </summary>
        private void MelrezaList_Clicked(object sender, EventArgs e)
        {
            if (_MelrezaList.Count == 0)
            {
                UserDialogs.Instance.Alert(AppResources.LabelRetagMessageEmptyBoucleList);
            }
        }

        /// <summary>
        /// Same as ContinueButton_Tapped but with again = false, so Continue is left unchanged.
        /// </summary>
        private void OkButton_Clicked(object sender, EventArgs e)
        {
            if (BoucleSearch)
            {
                if (getSearchFormData(false))
                {
                    CloseThisShit();
                    return;
                }
            }
            else if (getFormData("", false))
            {
                CloseThisShit();
                return;
            }
        }

        /// <summary>
        /// Opens the BoucleList picker over the Id list; the selection is processed only later,
        /// when that picker disappears.
        /// </summary>
        public async void LookUpNumeroDeBoucle_Clicked(object sender, EventArgs ar)
        {
            BoucleList melrezaList = new BoucleList(_MelrezaListRetag, false);
            melrezaList.Disappearing += (senders, e) =>
            {
                foreach (string melreza in (senders as BoucleList).SelectedBoucleList)
                {
                    // Writing the number into the text field before validating is needed because
                    // getFormData reads that field for its duplicate test and for NumeroBoucle.
                    BoucleNumberPicker.Text = melreza;
                    if (getFormData(melreza))
                    {
                        // Each selected number is validated on its own; rejected ones only show
                        // their alert. NumeroBoucle and Bouclechoice end up holding the last
                        // accepted number.
                        _MelrezaListRetagSelected.Add(melreza);
                    }
                }
            };
            try
            {
                UserDialogs.Instance.ShowLoading();
                await Navigation.PushPopupAsync(melrezaList);
            }
            catch (Exception e)
            {
            }
            finally
            {
                UserDialogs.Instance.HideLoading();
            }
        }
    }
}

/*
 * Records how a calf's father is known (insemination, natural service under the Saillie switch, or
 * unknown) through three switches. The choice is written into ComplementaryDataList[0] of the last
 * AnimalNotification in the list given to the page. On opening, a second calf of a multiple birth
 * copies the first calf's father and locks the switches. Otherwise the manager is asked for an
 * insemination matching the animal and its birth date, and a match is preselected. Turning a
 * switch on clears the others, may open a popup for a tag or name, and checks the entry through
 * IMelrezaManager before recording it or resetting the form. Suivant requires one switch on, marks
 * the entry valid and moves on with the same list.
 */
using SyneRex.CoreShared.DependencyInjection;
using SyneRex.CoreShared.Logger;
using Autofac;
using Melreza.Core.BU.Interface;
using Melreza.Core.Common.Scheme;
using Melreza.Core.Models;
using Melreza.Core.Models.Notification;
using Melreza.Core.Views.Pages.Birth.Control;
using Rg.Plugins.Popup.Extensions;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Acr.UserDialogs;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using SyneRex.CoreShared.Common.Enum;

namespace Melreza.Core.Views.Pages.Birth
{
    /// <summary>
    /// FatherInformation.
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class FatherInformation : ContentPage
    {
        /// <summary>
        /// Resolved from the container in the constructor and used by Init and both lookup
        /// handlers.
        /// </summary>
        private readonly IMelrezaManager _melrezaManager;
        /// <summary>
        /// Set by PromptForBoucleSearch to the found father Id, or to null when no male matched.
        /// </summary>
        public string Pere;

        /// <summary>
        /// Initializes a new instance of the <see cref="FatherInformation"/> class.
        /// </summary>
        public FatherInformation(List<AnimalNotification> naissancesList)
        {

            _melrezaManager = AppContainer.Container.Resolve<IMelrezaManager>();

            InitializeComponent();

            InitVisual();

            Suivant.SetDynamicResource(BackgroundColorProperty, "PageBackgroundColor");
            Suivant.SetDynamicResource(Button.BorderColorProperty, "PageBackgroundColor");

            // Must be assigned before ResetFatherForm and Init, because both read the last entry
            // of this list.
            this._naissanceList = naissancesList;

            ResetFatherForm();

            // Init is async void, so the constructor returns before the insemination lookup ends;
            // the loading dialog covers that wait.
            Init();

        }

        #region [DataBound]

        /// <summary>
        /// Birth entries being edited: the last one receives the father data, and in the twin case
        /// index 0 is the first calf and index 1 the second.
        /// </summary>
        private List<AnimalNotification> _naissanceList { get; set; }

        #endregion

        #region [Private Method]

        /// <summary>
        /// Fills the switch labels and buttons from localized resources.
        /// </summary>
        private void InitVisual()
        {
            InseminationLB.Text = Localisation.AppResources.LabelInsemination;
            SaillieLB.Text = Localisation.AppResources.LabelSaillie;
            PereInconnuLB.Text = Localisation.AppResources.LabelPereInconnu;
            NumeroDuPere.Text = Localisation.AppResources.BoutonNumeroDuPere;
            Suivant.Text = Localisation.AppResources.GenericSuivant;
        }

        /// <summary>
        /// Preselects the father origin before the user acts, either by copying it from the first
        /// calf or from an insemination found by the manager.
        /// </summary>
        private async void Init()
        {
            if (Is2emeVeau())
            {
                // The second calf takes the first calf's origin, number and name.
                var firstComplementaryData = _naissanceList[0].ComplementaryDataList[0];
                _naissanceList[1].ComplementaryDataList[0].OriginePere = firstComplementaryData.OriginePere;
                _naissanceList[1].ComplementaryDataList[0].NumeroPere = firstComplementaryData.NumeroPere;
                _naissanceList[1].ComplementaryDataList[0].NomPere = firstComplementaryData.NomPere;

                // Handlers are detached and not reattached, and the switches are disabled, so
                // setting them below opens no popup and the copied father cannot be changed.
                PereInconnu.Toggled -= PereInconnu_Toggled;
                Saillie.Toggled -= Saillie_Toggled;
                Insemination.Toggled -= Insemination_Toggled;
                PereInconnu.IsEnabled = false;
                Saillie.IsEnabled = false;
                Insemination.IsEnabled = false;

                if (firstComplementaryData.OriginePere == Enumerator.MelrezaOriginPere.Insemination)
                {
                    Insemination.IsToggled = true;
                    PereInconnu.IsToggled = false;
                    Result.Text = Localisation.AppResources.LabelInsemination + " " + Localisation.AppResources.LabelDe +
                        " " + firstComplementaryData.NomPere + " " + firstComplementaryData.NumeroPere;
                }
                else if (firstComplementaryData.OriginePere == Enumerator.MelrezaOriginPere.Saillie)
                {
                    Saillie.IsToggled = true;
                    PereInconnu.IsToggled = false;
                    Result.Text = Localisation.AppResources.LabelSaillie + " " + Localisation.AppResources.LabelDe +
                        " " + firstComplementaryData.NomPere + " " + firstComplementaryData.NumeroPere;
                }
                else if (firstComplementaryData.OriginePere == Enumerator.MelrezaOriginPere.PereInconnu)
                {
                    PereInconnu.IsToggled = true;
                    Result.Text = Localisation.AppResources.LabelPereInconnu;
                }
            }
            else
            {

                // Disposing the loading dialog hides it, so it stays up until the using block
                // ends, early return included. Its cancel action only hides it and does not stop
                // the lookup.
                using (UserDialogs.Instance.Loading(Localisation.AppResources.AlertPleaseWait,
                    () => { UserDialogs.Instance.Loading().Hide(); }, Localisation.AppResources.GenericCancel))
                {
                    // The lookup uses the first animal of the first entry, while results go to the
                    // last entry; with a single entry these are the same.
                    var animal = this._naissanceList[0].AnimalList[0];
                    //Check Insemination
                    var listMelrezaIADate = await this._melrezaManager.CheckForIa(animal.ANML_REF_NBR_MHR, animal.BTH_DTE);


                    // Only the first returned insemination is used. A null or empty result falls
                    // through to the unknown-father check.
                    if (listMelrezaIADate?.Any() == true)
                    {
                        // Detaching keeps this programmatic switch-on from opening the tag popup.
                        // Turning PereInconnu off is harmless, because its handler acts only when
                        // switched on.
                        Insemination.Toggled -= Insemination_Toggled;
                        Insemination.IsToggled = true;
                        PereInconnu.IsToggled = false;
                        this._naissanceList.Last().ComplementaryDataList[0].NumeroPere = listMelrezaIADate[0].Id ?? "";
                        this._naissanceList.Last().ComplementaryDataList[0].OriginePere = Enumerator.MelrezaOriginPere.Insemination;
                        this._naissanceList.Last().ComplementaryDataList[0].NomPere = listMelrezaIADate[0].Nom;
                        Result.Text = Localisation.AppResources.LabelInsemination + " " + Localisation.AppResources.LabelDe +
                            " " + listMelrezaIADate[0].Nom + " " + listMelrezaIADate[0].Id;
                        Insemination.Toggled += Insemination_Toggled;
                        return;
                    }

                    // With no insemination found, the page preselects unknown father when
                    // InscriptionHB is false, and records it (a twin copies it). The handler is
                    // detached during the change and the result text stays empty.
                    if (!this._naissanceList.Last().ComplementaryDataList[0].InscriptionHB)
                    {
                        PereInconnu.Toggled -= PereInconnu_Toggled;
                        PereInconnu.IsToggled = true;
                        this._naissanceList.Last().ComplementaryDataList[0].OriginePere = Enumerator.MelrezaOriginPere.PereInconnu;
                        PereInconnu.Toggled += PereInconnu_Toggled;
                    }
                }
            }
        }

        /// <summary>
        /// True only when there are exactly two entries and the first entry's first animal has
        /// MLT_BTH_FLG set. A single flagged entry gives false and is routed to BirthDeclaration by
        /// Suivant_Clicked.
        /// </summary>
        private bool Is2emeVeau()
        {
            return _naissanceList.Count == 2 && _naissanceList[0].AnimalList[0].MLT_BTH_FLG;
        }

        /// <summary>
        /// Acts only on switching on, so other code can turn this switch off without side effects.
        /// Exceptions are swallowed.
        /// </summary>
        private void PereInconnu_Toggled(object sender, ToggledEventArgs e)
        {
            try
            {
                if (this.PereInconnu.IsToggled)
                {
                    // The other switches are turned off with their handlers detached, so their
                    // ResetFatherForm does not clear this switch and the stored origin.
                    this.Saillie.Toggled -= Saillie_Toggled;
                    this.Insemination.Toggled -= Insemination_Toggled;
                    this.Saillie.IsToggled = false;
                    this.Insemination.IsToggled = false;
                    this.Saillie.Toggled += Saillie_Toggled;
                    this.Insemination.Toggled += Insemination_Toggled;
                    this.Result.Text = Localisation.AppResources.LabelPereInconnu;
                    this._naissanceList.Last().ComplementaryDataList[0].OriginePere = Enumerator.MelrezaOriginPere.PereInconnu;
                    // The number becomes null here, while ResetFatherForm uses an empty string;
                    // the father name is left as it was.
                    this._naissanceList.Last().ComplementaryDataList[0].NumeroPere = null;
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// When switched on, asks for a tag, checks that the animal was a male of the herd, and
        /// records natural service; every other outcome resets the form.
        /// </summary>
        private async void Saillie_Toggled(object sender, ToggledEventArgs e)
        {
            try
            {
                if (this.Saillie.IsToggled)
                {
                    this.PereInconnu.IsToggled = false;
                    // Insemination is turned off with its handler detached, because that handler's
                    // off path calls ResetFatherForm and would clear this switch.
                    this.Insemination.Toggled -= Insemination_Toggled;
                    this.Insemination.IsToggled = false;
                    this.Insemination.Toggled += Insemination_Toggled;

                    // No name field is shown for natural service. A null result means the popup
                    // was cancelled.
                    MelrezaEntity melreza = await this.PopBoucleOrNameInput(false);

                    if (melreza != null)
                    {
                        UserDialogs.Instance.ShowLoading();
                        // The male is checked against the herd of the last entry's last facility,
                        // at the date nine months before the last animal's birth date. A null
                        // return or a sex other than MAL shows the alert and resets.
                        melreza = await this._melrezaManager.WasItPartOfThisHerdAtThisTime(melreza.Id, this._naissanceList.Last().FacilityList.Last().SNUN_CDE,
                            this._naissanceList.Last().AnimalList.Last().BTH_DTE.AddMonths(-9));
                        UserDialogs.Instance.HideLoading();

                        if (melreza != null && melreza.Sexe == "MAL")
                        {
                            this.Result.Text = Localisation.AppResources.LabelSaillie + " " + Localisation.AppResources.LabelDe +
                                               " " + melreza.Nom + " " + melreza.Id;
                            this._naissanceList.Last().ComplementaryDataList[0].NumeroPere = melreza.Id ?? "";
                            this._naissanceList.Last().ComplementaryDataList[0].OriginePere = Enumerator.MelrezaOriginPere.Saillie;
                            // The stored name is emptied rather than taken from the popup.
                            this._naissanceList.Last().ComplementaryDataList[0].NomPere = string.Empty;
                            return;
                        }
                        else
                        {
                            await UserDialogs.Instance.AlertAsync(Localisation.AppResources.AlertSixMonthKudde);
                        }
                    }
                }

                // Reached when the switch was turned off, the popup was cancelled or the check
                // failed: every switch goes off and the father fields are cleared.
                this.ResetFatherForm();
            }
            catch (Exception)
            {
                this.ResetFatherForm();
            }
            finally
            {
                // Runs on every exit, including the successful return, so the loading indicator
                // never stays up.
                UserDialogs.Instance.HideLoading();
            }
        }

        /// <summary>
        /// Clears the result text and sets father number and name to empty strings, then turns
        /// every switch off; OriginePere is not touched. A switch that was on raises Toggled here,
        /// and the Saillie and Insemination handlers answer an off state by resetting again.
        /// </summary>
        private void ResetFatherForm()
        {
            this.Result.Text = "";
            this._naissanceList.Last().ComplementaryDataList[0].NumeroPere = string.Empty;
            this._naissanceList.Last().ComplementaryDataList[0].NomPere = string.Empty;
            this.PereInconnu.IsToggled = false;
            this.Insemination.IsToggled = false;
            this.Saillie.IsToggled = false;
        }

        /// <summary>
        /// Shows the reusable tag popup and returns, once it closes, an entity holding the entered
        /// tag and name, or null if it was cancelled.
        /// </summary>
        private async Task<MelrezaEntity> PopBoucleOrNameInput(bool showInputNom)
        {
            MelrezaEntity melreza = null;
            // Signalled from the popup's Disappearing handler; auto-reset lets one waiter through
            // per Set.
            EventWaitHandle waitHandle = new EventWaitHandle(false, EventResetMode.AutoReset);

            var boucleAnimalPopup = new BoucleAnimalPopup(showInputNom);       //Pop une view Reutilisable 
            boucleAnimalPopup.Disappearing += (sendb, f) =>
            {
                var boucle = (sendb as BoucleAnimalPopup);

                if (boucle.HasBeenCanceled)
                {
                    melreza = null;
                }
                else
                {
                    // Only Id and Nom are filled and Sexe stays unset, so callers must look the
                    // animal up before testing for MAL.
                    melreza = new MelrezaEntity
                    {
                        Id = boucle.Boucle,
                        Nom = boucle.Nom
                    };
                }

                waitHandle.Set();
            };

            await this.Navigation.PushPopupAsync(boucleAnimalPopup);

            // Waiting on a thread-pool thread keeps the UI thread free, so the popup can run and
            // raise Disappearing. melreza is assigned before Set, so it is ready when the wait
            // returns.
            await Task.Run(() => { return waitHandle.WaitOne(); });

            return melreza;
        }

        /// <summary>
        /// When switched on, asks for a tag and name and searches the males through GetAlphaMale.
        /// It lets the user pick among several hits and records insemination only for a male; every
        /// other outcome resets.
        /// </summary>
        private async void Insemination_Toggled(object sender, ToggledEventArgs e)
        {
            try
            {
                if (this.Insemination.IsToggled)
                {
                    this.PereInconnu.IsToggled = false;
                    this.Saillie.IsToggled = false;

                    MelrezaEntity b = await this.PopBoucleOrNameInput(true);

                    if (b != null)
                    {
                        var melrezaResult = await this._melrezaManager.GetAlphaMale(b);

                        // Duplicate Ids are dropped, keeping the first. For example, hits with Ids
                        // A, A and B become A and B, which leads to the choice sheet.
                        var melrezaResultList = melrezaResult.GroupBy(item => item.Id).Select(x => x.First()).ToList();

                        if (melrezaResultList != null && melrezaResultList.Any())
                        {
                            // A single hit is taken without asking.
                            if (melrezaResultList.Count == 1)
                            {
                                b = melrezaResultList[0];
                            }
                            else
                            {
                                UserDialogs.Instance.HideLoading();
                                var result = await UserDialogs.Instance.ActionSheetAsync("", Localisation.AppResources.GenericCancel, null,
                                    default(CancellationToken), melrezaResultList.Select(item => item.Id + " " + item.Nom).ToArray());

                                if (result != Localisation.AppResources.GenericCancel)
                                {
                                    // Items are shown as "Id Nom", so the text before the first
                                    // space is taken as the Id. For example, choosing "X12 Max"
                                    // gives "X12", which is matched back to the list.
                                    var id = result.Split(' ')[0];
                                    b = melrezaResultList.FirstOrDefault(item => item.Id == id) ?? null;
                                }
                                else
                                {
                                    b = null;
                                }
                            }

                            // The chosen animal must have Sexe "MAL"; any other value, or no
                            // match, falls through to the reset.
                            if (b != null && b.Sexe == "MAL")
                            {
                                UserDialogs.Instance.HideLoading();
                                this.Result.Text = Localisation.AppResources.LabelInsemination + " " + Localisation.AppResources.LabelDe +
                                                   " " + b.Nom + " " + b.Id;
                                this._naissanceList.Last().ComplementaryDataList[0].NumeroPere = b.Id ?? "";
                                this._naissanceList.Last().ComplementaryDataList[0].OriginePere = Enumerator.MelrezaOriginPere.Insemination;
                                this._naissanceList.Last().ComplementaryDataList[0].NomPere = b.Nom;
                                return;
                            }
                        }
                    }
                }

                // Reached when the switch went off, the popup was cancelled, nothing was found or
                // the animal was not male.
                UserDialogs.Instance.HideLoading();
                this.ResetFatherForm();
            }
            catch (Exception)
            {
                this.ResetFatherForm();
            }
            finally
            {
                UserDialogs.Instance.HideLoading();
            }
        }

        /// <summary>
        /// Prompts for at least four digits of a tag and looks up a male of the herd ending with
        /// them. On success it stores the origin and number and updates the given label; it returns
        /// true only then.
        /// </summary>
        private async Task<bool> PromptForBoucleSearch(Label label)
        {
            var res = await UserDialogs.Instance.PromptAsync(Localisation.AppResources.LabelBoucle4CharMin, null, Localisation.AppResources.BoutonRechercher, Localisation.AppResources.GenericCancel,
                       "1234", InputType.Number);

            // Needs confirmation and four or more characters. For example, "123" confirmed shows
            // the minimum-length error, while a cancel returns false with no message.
            if (res.Text.Length >= 4 && res.Ok)
            {
                Pere = await this.GetNumeroDuPere(res.Text);

                if (Pere == null)
                {
                    await this.DisplayAlert(Localisation.AppResources.GenericError, Localisation.AppResources.AlertPasDePereTrouve, Localisation.AppResources.BoutonOk);
                    return false;
                }
                else
                {
                    await this.DisplayAlert(Localisation.AppResources.AlertPereTrouve, Pere, Localisation.AppResources.BoutonOk);
                    // The label's ClassId picks the origin: equal to LabelSaillie means natural
                    // service, anything else means insemination. The label text is ClassId,
                    // LabelDe and the number joined with no spaces.
                    if (label.ClassId == Localisation.AppResources.LabelSaillie)
                        this._naissanceList.Last().ComplementaryDataList[0].OriginePere = Enumerator.MelrezaOriginPere.Saillie;
                    else
                        this._naissanceList.Last().ComplementaryDataList[0].OriginePere = Enumerator.MelrezaOriginPere.Insemination;

                    this._naissanceList.Last().ComplementaryDataList[0].NumeroPere = Pere;
                    label.Text = label.ClassId + Localisation.AppResources.LabelDe + Pere;
                    return true;
                }
            }
            else if (res.Ok && res.Text.Length < 4)
            {
                await this.DisplayAlert(Localisation.AppResources.GenericError, Localisation.AppResources.LabelBoucle4CharMin, Localisation.AppResources.BoutonOk);
                return false;
            }

            return false;
        }

        /// <summary>
        /// Returns the Id of the single male in the herd whose Id ends with the given digits, or
        /// null.
        /// </summary>
        private async Task<string> GetNumeroDuPere(string numeroBoucle)
        {
            try
            {
                var bm = AppContainer.Container.Resolve<IMelrezaManager>();
                // Uses the first facility of the last entry, while Saillie_Toggled uses the last
                // one. SingleOrDefault throws when two males match; for example, Ids ending 01234
                // and 11234 both end with "1234", and the catch turns that into null.
                var melreza = (await bm.GetAllByTroupeau(_naissanceList.Last().FacilityList[0].SNUN_CDE))
                    .SingleOrDefault(nb => nb.Id.EndsWith(numeroBoucle) && nb.Sexe == "MAL");

                if (melreza != null)
                {
                    return melreza.Id;
                }

                return null;
            }
            catch (Exception ex)
            {
                // The exception is posted without awaiting, and the caller sees null just as for
                // no match.
                AppContainer.Container.Resolve<IAppCenterEventHandlerService>().PostExceptionAsync(ex);
                return null;
            }
        }

        /// <summary>
        /// Refuses to continue until one origin switch is on, then marks the last entry valid and
        /// pushes the next birth page with the same list. Exceptions are swallowed.
        /// </summary>
        private async void Suivant_Clicked(object sender, EventArgs e)
        {
            try
            {
                if (!Insemination.IsToggled && !Saillie.IsToggled && !PereInconnu.IsToggled)
                {
                    await UserDialogs.Instance.AlertAsync(Localisation.AppResources.AlertPleaseSelectOneFatherOrigin);
                    return;
                }

                _naissanceList.Last().IsValid = true;

                // A multiple-birth flag on a list with one entry leads to BirthDeclaration. The
                // two other branches push Summary with the same arguments.
                if (_naissanceList.Last().AnimalList[0].MLT_BTH_FLG && _naissanceList.Count == 1)
                {
                    await Navigation.PushAsync(new Birth.BirthDeclaration(_naissanceList));
                }
                else if (Is2emeVeau())
                {
                    await Navigation.PushAsync(new Birth.Summary(_naissanceList, true));
                }
                else
                {
                   await Navigation.PushAsync(new Birth.Summary(_naissanceList, true));
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Gives the button a light gray background with black border and text.
        /// </summary>
        private void GreyItOUt(Button button)
        {
            button.BackgroundColor = Color.LightGray;
            button.BorderColor = Color.Black;
            button.TextColor = Color.Black;
        }

        #endregion
    }
}

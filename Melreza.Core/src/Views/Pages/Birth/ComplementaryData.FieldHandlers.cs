/*
 * Handles the taps on a data-entry page's buttons. Each handler opens an action sheet or a text
 * prompt, writes the picked or typed value onto the button, recolours it, and stores an id or the
 * raw text on the shared _complementaryDataEntity. Action-sheet entries are shown in German or
 * French according to _isLanguageDe. LocalizedTextToKey turns the chosen text back into a
 * static-data id, so both helpers must read the same list. Defect buttons swap between an add
 * handler and a remove handler while their labels move between DefaultList and
 * DefaultSelectedList. Suivant_Clicked checks the required fields when the herd signs AWE or AWE+,
 * packs the defect ids, attaches the entity to the last birth and opens the next page.
 */
using Acr.UserDialogs;
using SyneRex.CoreShared.Common.Enum;
using SyneRex.CoreShared.DependencyInjection;
using SyneRex.CoreShared.Logger;
using SyneRex.CoreShared.Models;
using Autofac;
using Melreza.Core.Common.Scheme;
using Melreza.Core.Localisation;
using Melreza.Core.Models;
using Melreza.Core.Models.Notification;
using Melreza.Core.Views.CustomControls;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using static Melreza.Core.App;
using static Melreza.Core.Models.Notification.AnimalNotification;

namespace Melreza.Core.Views.Pages.Birth
{
    public partial class ComplementaryData : ContentPage
    {
        async void AgeDisparition_Clicked(object sender, EventArgs e)
        {
            // The sheet is built from the same list that LocalizedTextToKey searches later, so any
            // entry shown here maps back to an id.
            string[] typeNaissance = GetLocalizedTextList(_complementaryStaticData.AgeDisparitionList);

            // DisplayActionSheet returns the cancel text when the sheet is cancelled, so the check
            // below leaves the button and the stored value as they were.
            string response = await DisplayActionSheet(AppResources.LabelAgeDeLaDisparition, AppResources.GenericCancel, null, typeNaissance);

            if (!string.IsNullOrWhiteSpace(response) && response != AppResources.GenericCancel)
            {
                AgeDisparition.Text = response;
                GreyItOUt(AgeDisparition);
                // The id is stored instead of the shown text, so the saved value is the same
                // whichever language was on screen.
                _complementaryDataEntity.AgeDisparition = LocalizedTextToKey(_complementaryStaticData.AgeDisparitionList, response);
            }
        }

        async void CauseDisparition_Clicked(object sender, EventArgs e)
        {
            // Same pattern as the age handler, but it reads the mortality list and fills
            // CauseDisparition.
            string[] typeNaissance = GetLocalizedTextList(_complementaryStaticData.MortaliteList);

            string response = await DisplayActionSheet(AppResources.LabelCauseDeLaDisparition, AppResources.GenericCancel, null, typeNaissance);

            if (!string.IsNullOrWhiteSpace(response) && response != AppResources.GenericCancel)
            {
                CauseDisparition.Text = response;
                GreyItOUt(CauseDisparition);
                _complementaryDataEntity.CauseDisparition = LocalizedTextToKey(_complementaryStaticData.MortaliteList, response);
            }
        }

        async void NomDuVeau_Clicked(object sender, EventArgs e)
        {
            // InputType.Name only affects the keyboard; the typed text is stored as entered.
            PromptResult name = await UserDialogs.Instance.PromptAsync(AppResources.LabelChangerLeNomDuVeau, okText: AppResources.BoutonOk, cancelText: AppResources.GenericCancel, inputType: InputType.Name);

            if (!string.IsNullOrWhiteSpace(name.Text) && name.Ok)
            {
                NomDuVeau.Text = AppResources.LabelNom + ": " + name.Text;
                GreyItOUt(NomDuVeau);
                _complementaryDataEntity.Nom = name.Text;
            }
            else
            {
                // Unlike the action-sheet handlers, a cancel or a blank entry here overwrites an
                // earlier typed name with _nomDuVeauLabelParDefaut. The button's colour is left
                // unchanged.
                _complementaryDataEntity.Nom = _nomDuVeauLabelParDefaut;
                NomDuVeau.Text = AppResources.LabelNom + ": " + _nomDuVeauLabelParDefaut;
            }
        }

        async void NombreDeVelage_Clicked(object sender, EventArgs e)
        {
            var button = (Button)sender;
            // Prefix
            PromptResult result = await UserDialogs.Instance.PromptAsync(AppResources.LabelNombreDeVelage, okText: AppResources.BoutonOk, cancelText: AppResources.GenericCancel, placeholder: button.Text.Split(' ')[0], inputType: InputType.Number);

            // A cancelled prompt changes nothing, so an earlier count survives.
            if (result.Ok)
            {
                // The typed text is stored, not the parsed number. "2" stores "2" and "007" stores
                // "007", while "0", "-1" or "abc" fall to the reset below.
                if (int.TryParse(result.Text, out var r) && r > 0)
                {
                    NombreDeVelage.Text = result.Text + " " + AppResources.LabelEmeVelage;
                    GreyItOUt(NombreDeVelage);
                    _complementaryDataEntity.NombreDeVelage = result.Text;
                }
                else
                {
                    NombreDeVelage.Text = AppResources.LabelNombreDeVelage;
                    NormalItOUt(NombreDeVelage);
                    // A rejected entry restores _nombreDeVelageSelonCERISE rather than clearing
                    // the field.
                    _complementaryDataEntity.NombreDeVelage = _nombreDeVelageSelonCERISE;
                }
            }
        }

        async void Poids_Clicked(object sender, EventArgs e)
        {
            var button = (Button)sender;

            // The placeholder is the button's current text, for example "42 Kg" after an earlier
            // entry.
            PromptResult result = await UserDialogs.Instance.PromptAsync(AppResources.LabelEntrezLePoids, okText: AppResources.BoutonOk, cancelText: AppResources.GenericCancel, placeholder: button.Text, inputType: InputType.Number);

            // When any check fails, the label goes back to its default and the stored weight is
            // cleared. The Length check expects PromptResult.Text to be non-null.
            if (result.Text.Length > 0 && int.TryParse(result.Text, out var poids) && result.Ok && poids > 0)
            {
                // Typing "42" shows "42 Kg" and stores the string "42"; the unit is only part of
                // the label.
                Poids.Text = result.Text + " Kg";
                GreyItOUt(Poids);
                _complementaryDataEntity.Poids = result.Text;
            }
            else
            {
                Poids.Text = AppResources.LabelPoids;
                NormalItOUt(Poids);
                _complementaryDataEntity.Poids = null;
            }
        }

        async void TypePoids_Clicked(object sender, EventArgs e)
        {
            // Same pick-and-store pattern as the other action-sheet fields, using TypePoidsList.
            string[] typeNaissance = GetLocalizedTextList(_complementaryStaticData.TypePoidsList);

            string response = await DisplayActionSheet(AppResources.LabelTypeDePoids, AppResources.GenericCancel, null, typeNaissance);

            if (!string.IsNullOrWhiteSpace(response) && response != AppResources.GenericCancel)
            {
                TypePoids.Text = response;
                GreyItOUt(TypePoids);
                _complementaryDataEntity.TypePoids = LocalizedTextToKey(_complementaryStaticData.TypePoidsList, response);
            }
        }

        async void PerimThoracique_Clicked(object sender, EventArgs e)
        {
            var button = (Button)sender;

            // As with the weight, the placeholder is the current button text, for example "80 Cm".
            PromptResult result = await UserDialogs.Instance.PromptAsync(AppResources.LabelEntrezPerimThoracique, okText: AppResources.BoutonOk, cancelText: AppResources.GenericCancel, placeholder: button.Text, inputType: InputType.Number);
            // This works the same way as the weight prompt: text that doesn't pass the checks is
            // not stored, and the value is cleared when the label is reset.
            if (result.Text.Length > 0 && int.TryParse(result.Text, out var perim) && result.Ok && perim > 0)
            {
                // Typing "80" shows "80 Cm" and stores the string "80".
                PerimThoracique.Text = result.Text + " Cm";
                GreyItOUt(PerimThoracique);
                _complementaryDataEntity.PerimThoracique = result.Text;
            }
            else
            {
                PerimThoracique.Text = AppResources.LabelPerimThoracique;
                NormalItOUt(PerimThoracique);
                _complementaryDataEntity.PerimThoracique = null;
            }
        }

        async void Defauts_Clicked(object sender, EventArgs e)
        {
            var title = AppResources.LabelDefauts;

            // DefaultList already holds display strings, so it is offered as is. Because a chosen
            // label is removed from it below, each defect can be picked only once.
            string response = await DisplayActionSheet(title, AppResources.GenericCancel, null, DefaultList.ToArray());

            if (!string.IsNullOrWhiteSpace(response) && response != AppResources.GenericCancel)
            {
                // The tapped add button itself becomes the entry for the chosen defect.
                Button lastButtonClicked = (Button)sender;
                lastButtonClicked.Text = response;
                GreyItOUt(lastButtonClicked);

                //Change name, color and event.
                lastButtonClicked.Clicked -= Defauts_Clicked;
                // After this swap, a later tap on the same button asks to remove the defect
                // instead of adding another.
                lastButtonClicked.Clicked += RemoveDefault_Clicked;

                // A fresh add button is appended so that more defects can be added.
                var defautButton = new DefaultButton { Text = AppResources.BoutonAjouterUnDefaut };
                defautButton.Clicked += Defauts_Clicked;

                DefaultSelectedList.Add(response);
                // The label moves from the offered list to the selected list. Suivant_Clicked
                // reads the selected list to build the stored ids.
                DefaultList.Remove(response);

                // The new button is added on the main thread because it changes the visible
                // layout.
                Device.BeginInvokeOnMainThread(() => BiotequeStackPNL.Children.Add(defautButton));

                // Scrolls to the end so the new add button comes into view.
                await DaScroll.ScrollToAsync(Container, ScrollToPosition.End, true);
            }
        }

        async void RemoveDefault_Clicked(object sender, EventArgs e)
        {
            try
            {
                // Nothing changes unless the user confirms.
                if (await UserDialogs.Instance.ConfirmAsync(AppResources.BoutonSupprimerCeDefaut))
                {
                    var defaultButton = (Button)sender;

                    // The button's text is the defect label that Defauts_Clicked wrote on it.
                    var currentDefault = defaultButton.Text;

                    // Only the first matching label is removed. Since each label can be picked
                    // once, that is the entry this button added.
                    DefaultSelectedList.Remove(DefaultSelectedList.FirstOrDefault(d => d == currentDefault));
                    // The label returns to the end of DefaultList, so it can be picked again,
                    // although the sheet's order changes.
                    DefaultList.Add(currentDefault);

                    BiotequeStackPNL.Children.Remove((Button)sender);
                }
            }
            catch (Exception ex)
            {
                // Errors are posted to the service taken from the container instead of escaping
                // the async void handler.
                var appCenterEventHandlerService = AppContainer.Container.Resolve<IAppCenterEventHandlerService>();
                await appCenterEventHandlerService.PostExceptionAsync(ex);
            }
        }

        async void Origine_Clicked(object sender, EventArgs e)
        {
            // The origin sheet follows the same localisation and id lookup as the other colostrum
            // fields.
            string[] typeNaissance = GetLocalizedTextList(_complementaryStaticData.ColostrumOrigin);

            string response = await DisplayActionSheet(AppResources.LabelColostrumOrigin, AppResources.GenericCancel, null, typeNaissance);

            if (!string.IsNullOrWhiteSpace(response) && response != AppResources.GenericCancel)
            {
                // The switch matches the French text of the chosen entry in either language; an
                // unknown choice falls to the default branch and shows as picked. Conservation
                // only applies to colostrum from the mother or from another mother in the herd. Every origin clears the stored
                // conservation, so a value from an earlier origin can't survive a change of
                // origin.
                var originFr = _complementaryStaticData.ColostrumOrigin.FirstOrDefault(d => d.TextFr == response || d.TextDe == response)?.TextFr ?? response;
                switch (originFr)
                {
                    case "Mère":
                        Origine.Text = AppResources.LabelColostrumOriginFieldMother;
                        Conservation.IsEnabled = true;
                        _complementaryDataEntity.ColostrumConservation = null;
                        Conservation.Text = AppResources.LabelConservation;
                        break;
                    case "Autre mère du troupeau":
                        Origine.Text = AppResources.LabelColostrumOriginFieldOtherMother;
                        Conservation.IsEnabled = true;
                        _complementaryDataEntity.ColostrumConservation = null;
                        Conservation.Text = AppResources.LabelConservation;
                        break;
                    case "Commercial":
                        Origine.Text = AppResources.LabelColostrumOriginFieldCommercial;
                        Conservation.IsEnabled = false;
                        _complementaryDataEntity.ColostrumConservation = null;
                        Conservation.Text = AppResources.LabelConservation;
                        break;
                    case "Autre troupeau":
                        Origine.Text = AppResources.LabelColostrumOriginFieldOtherHerd;
                        Conservation.IsEnabled = false;
                        _complementaryDataEntity.ColostrumConservation = null;
                        Conservation.Text = AppResources.LabelConservation;
                        break;
                    // Like the other branches, this one resets the conservation button text.
                    default:
                        Origine.Text = response;
                        Conservation.IsEnabled = false;
                        _complementaryDataEntity.ColostrumConservation = null;
                        Conservation.Text = AppResources.LabelConservation;
                        break;
                }
                GreyItOUt(Origine);
                // The id comes from the picked text itself, so the stored origin is correct even
                // when the default branch shows the raw text.
                _complementaryDataEntity.ColostrumOrigine = LocalizedTextToKey(_complementaryStaticData.ColostrumOrigin, response);
            }
        }

        async void TauxIgG_Clicked(object sender, EventArgs e)
        {
            // The IgG sheet uses the same lists for display and for the id lookup.
            string[] typeNaissance = GetLocalizedTextList(_complementaryStaticData.ColostrumTauxIgg);

            string response = await DisplayActionSheet(AppResources.LabelColostrumTauxIgg, AppResources.GenericCancel, null, typeNaissance);

            if (!string.IsNullOrWhiteSpace(response) && response != AppResources.GenericCancel)
            {
                // A case applies only when the picked text equals its literal exactly, trailing
                // spaces included. Any other text, such as a German entry that differs, is shown
                // as picked by the default branch.
                switch (response)
                {
                    case "< 50 mg d'IgG / litre de colostrum = qualité médiocre":
                        TauxIgG.Text = AppResources.LabelColostrumFieldIggMediocre;
                        break;
                    case "50-100 mg d'IgG / litre de colostrum = qualité moyenne à bonne ":
                        TauxIgG.Text = AppResources.LabelColostrumFieldIggMoyenneBonne;
                        break;
                    case "> 100 MG d'IgG / litre de colostrum = très bonne qualité ":
                        TauxIgG.Text = AppResources.LabelColostrumFieldIggTresBonne;
                        break;
                    default:
                        TauxIgG.Text = response;
                        break;

                }

                GreyItOUt(TauxIgG);
                // The stored id does not depend on which switch branch set the label.
                _complementaryDataEntity.ColostrumTauxIgG = LocalizedTextToKey(_complementaryStaticData.ColostrumTauxIgg, response);
            }
        }

        async void Conservation_Clicked(object sender, EventArgs e)
        {
            // Conservation is only enabled by Origine_Clicked for the two mother origins, so this
            // sheet normally opens only after one of those is picked.
            string[] typeNaissance = GetLocalizedTextList(_complementaryStaticData.ColostrumConservation);

            string response = await DisplayActionSheet(AppResources.LabelColostrumConservation, AppResources.GenericCancel, null, typeNaissance);

            if (!string.IsNullOrWhiteSpace(response) && response != AppResources.GenericCancel)
            {
                // The cases compare with French literals. Any text that matches none of them is
                // shown as picked.
                switch (response)
                {
                    case "Frais":
                        Conservation.Text = AppResources.LabelColostrumFieldConservationFrais;
                        break;
                    case "Congelé":
                        Conservation.Text = AppResources.LabelColostrumFieldConservationCongele;
                        break;
                    case "Autre":
                        Conservation.Text = AppResources.LabelColostrumFieldConservationOther;
                        break;
                    default:
                        Conservation.Text = response;
                        break;
                }
                GreyItOUt(Conservation);
                // The id overwrites the null that Origine_Clicked stored when the origin was last
                // changed.
                _complementaryDataEntity.ColostrumConservation = LocalizedTextToKey(_complementaryStaticData.ColostrumConservation, response);
            }
        }

        async void Delai_Clicked(object sender, EventArgs e)
        {
            // Delay choices follow the same pick, relabel and store pattern.
            string[] typeNaissance = GetLocalizedTextList(_complementaryStaticData.ColostrumDelay);

            string response = await DisplayActionSheet(AppResources.LabelColostrumDelail, AppResources.GenericCancel, null, typeNaissance);

            if (!string.IsNullOrWhiteSpace(response) && response != AppResources.GenericCancel)
            {
                // "Je ne sais pas" is a real choice with its own label, not a cancel; it is stored
                // like any other entry.
                switch (response)
                {
                    case "< 2 heures":
                        Delai.Text = AppResources.LabelColostrumDelaiFieldTwoHour;
                        break;
                    case "Entre 2 et 8 heures":
                        Delai.Text = AppResources.LabelColostrumDelaiFieldbetweenHour;
                        break;
                    case "Je ne sais pas":
                        Delai.Text = AppResources.LabelColostrumDelaiFieldDontKnow;
                        break;
                    default:
                        Delai.Text = response;
                        break;
                }
                GreyItOUt(Delai);
                // The id is looked up from the picked text, as for the other colostrum fields.
                _complementaryDataEntity.ColostrumDelai = LocalizedTextToKey(_complementaryStaticData.ColostrumDelay, response);
            }
        }

        async void Quantite_Clicked(object sender, EventArgs e)
        {
            // Quantity choices follow the same pattern as the delay sheet.
            string[] typeNaissance = GetLocalizedTextList(_complementaryStaticData.ColostrumQuantite);

            string response = await DisplayActionSheet(AppResources.LabelColostrumQuantite, AppResources.GenericCancel, null, typeNaissance);

            if (!string.IsNullOrWhiteSpace(response) && response != AppResources.GenericCancel)
            {
                // Only exact matches with these French literals pick a resource label. Anything
                // else is displayed as picked.
                switch (response)
                {
                    case "< 1,5 litre":
                        Quantite.Text = AppResources.LabelColostrumQuantiteFieldLessLitre;
                        break;
                    case ">= 1,5 litre":
                        Quantite.Text = AppResources.LabelColostrumQuantiteFieldMoreLitre;
                        break;
                    case "Je ne sais pas":
                        Quantite.Text = AppResources.LabelColostrumQuantiteFieldDontKnow;
                        break;
                    default:
                        Quantite.Text = response;
                        break;
                }
                GreyItOUt(Quantite);
                // The stored id does not depend on the shown label.
                _complementaryDataEntity.ColostrumQuantite = LocalizedTextToKey(_complementaryStaticData.ColostrumQuantite, response);
            }
        }

        async void Commentaire_Clicked(object sender, EventArgs e)
        {
            var button = (Button)sender ;

            // The placeholder is the current button text, so after a reset it shows the
            // LabelColostrumCommentaire prompt text.
            PromptResult result = await UserDialogs.Instance.PromptAsync(AppResources.LabelColostrumCommentaire, okText: AppResources.BoutonOk, cancelText: AppResources.GenericCancel, placeholder: button.Text, inputType: InputType.Default);

            if (!string.IsNullOrWhiteSpace(result.Text) && result.Ok)
            {
                // The full comment becomes the button text, so a long entry shows on the button
                // itself.
                Commentaire.Text = result.Text;
                GreyItOUt(Commentaire);
                _complementaryDataEntity.ColostrumCommentaire = result.Text;
            }
            else
            {
                Commentaire.Text = AppResources.LabelColostrumCommentaire;
                NormalItOUt(Commentaire);
                // When the prompt is cancelled or left blank, the stored comment is cleared.
                _complementaryDataEntity.ColostrumCommentaire = null;
            }
        }

        /// <summary>
        /// Save entity waiting confirmation
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        async void Suivant_Clicked(object sender, EventArgs e)
        {
            // All checks and the navigation run inside the try, so an error is posted instead of
            // escaping the async void handler.
            try
            {
                // Check if assoc is AWE or AWE+
                if (_troupeau.SignataireAWE || _troupeau.SignataireAWEPlus)
                {
                    // csr identification method
                    if (_naissanceList.Last().TypeNaissance == Enumerator.TypeNaissance.CSR)
                    {
                        // Control necccessary fields for AWE and AWE+
                        if (ControlAWE() == false)
                            return;
                    }
                    else
                    {
                        // Control necccessary fields AWEHB
                        if (ControlAWEHB() == false)
                            return;
                    }
                }

                // _herdbook is nullable. GetValueOrDefault stores false when no herdbook answer
                // was chosen, which can only happen when the herd is not AWE or AWE+.
                _complementaryDataEntity.InscriptionHB = _herdbook.GetValueOrDefault();

                // Save selected default list as string value and write it in _complementaryDataEntity
                if (DefaultSelectedList.Any())
                {
                    // The chosen defect labels are matched against both the French and German
                    // texts, so the stored ids stay correct whatever the display language. For
                    // example, picking two defects whose ids are 3 and 7 stores "3|7", in list
                    // order. If nothing is picked, Defaut is cleared.
                    _complementaryDataEntity.Defaut = string.Join("|",
                    _complementaryStaticData.DefautList.Where(l => DefaultSelectedList.Contains(l.TextFr) || DefaultSelectedList.Contains(l.TextDe))
                    .Select(d => d.Id));
                }
                else
                {
                    // Clearing Defaut means that removing every defect after an earlier visit also
                    // removes the previously stored ids.
                    _complementaryDataEntity.Defaut = null;
                }

                // The entity is added only when the last birth has no complementary data yet.
                // Coming back to this page and pressing again does not add a second entry.
                if (!_naissanceList.Last().ComplementaryDataList.Any())
                {
                    _naissanceList.Last().ComplementaryDataList.Add(_complementaryDataEntity);
                }
                // The whole birth list is passed on, so the next page sees the entity attached
                // above.
                await Navigation.PushAsync(new FatherInformation(_naissanceList));
            }
            catch (Exception ex)
            {
                var appCenterEventHandlerService = AppContainer.Container.Resolve<IAppCenterEventHandlerService>();
                await appCenterEventHandlerService.PostExceptionAsync(ex);
            }
        }

        /// <summary>
        /// Grey marks a field that holds a value.
        /// </summary>
        void GreyItOUt(Button b)
        {
            b.TextColor = Color.Black;
            b.BorderColor = Color.Black;
            b.BackgroundColor = Color.LightGray;
        }

        /// <summary>
        /// Restores the look of an empty field after its value is rejected or cleared.
        /// </summary>
        void NormalItOUt(Button b)
        {
            b.TextColor = Color.Black;
            b.BorderColor = Color.Black;
            b.BackgroundColor = Color.White;
        }

        /// <summary>
        /// Red marks a required field that is missing. Only ControlAWE uses it here.
        /// </summary>
        void RedItOUt(Button b)
        {
            b.BackgroundColor = Color.White;
            b.BorderColor = Theme.Red;
            b.TextColor = Theme.Red;
        }

        bool ControlAWE()
        {
            // Every check runs before returning, so all missing fields turn red together instead
            // of only the first.
            var good = true;

            // Control name of calf
            if (string.IsNullOrWhiteSpace(_complementaryDataEntity.Nom))
            {
                good = false;
                RedItOUt(NomDuVeau);
            }

            if (_herdbook == null)
            {
                good = false;
                RedHBOut();
            }

            if (!good)
            {
                // The alert and the scroll are started without awaiting, so the method returns its
                // result at once while they run.
                UserDialogs.Instance.AlertAsync(AppResources.PleaseCheckRedFields, null, AppResources.BoutonOk);
                DaScroll.ScrollToAsync(Container, ScrollToPosition.Start, true);
            }

            return good;
        }

        bool ControlAWEHB()
        {
            // Only the herdbook answer is required on this path; the name is not checked.
            var good = true;

            if (_herdbook == null)
            {
                good = false;
                RedHBOut();
            }

            if (!good)
            {
                UserDialogs.Instance.AlertAsync(AppResources.PleaseCheckRedFields, null, AppResources.BoutonOk);
                DaScroll.ScrollToAsync(Container, ScrollToPosition.Start, true);
            }

            return good;
        }

        void RedHBOut()
        {
            // RedHBOut colours both frames and the label. BasicSelectUnselectCheck later tests
            // ExtFrame.OutlineColor to detect this state.
            ExtFrame.OutlineColor = Theme.Red;
            ExtFrame.BackgroundColor = Theme.Red;
            IntFrame.OutlineColor = Theme.Red;
            InscriptionHBLB.TextColor = Theme.Red;
        }

        void NormalHBOut()
        {
            // Black is the colour BasicSelectUnselectCheck compares against, so these values must
            // match for the reset check to work.
            ExtFrame.OutlineColor = Color.Black;
            ExtFrame.BackgroundColor = Color.Black;
            IntFrame.OutlineColor = Color.Black;
            InscriptionHBLB.TextColor = Color.Black;
        }

        string LocalizedTextToKey<TEntity>(List<TEntity> list, string response)
            where TEntity : IStaticDataEntity, IHasPrimaryKey<string>
        {
            // Both the French and the German text are compared, so the lookup works whichever
            // language built the sheet. If two entries share a text, the first one's id is
            // returned.
            return list.FirstOrDefault(d => d.TextFr == response || d.TextDe == response).Id;
        }

        string[] GetLocalizedTextList<Tentity>(List<Tentity> list)
            where Tentity : IStaticDataEntity
        {
            // The array keeps the list's order, so the sheet shows the entries in static-data
            // order.
            return list.Select(d => _isLanguageDe ? d.TextDe : d.TextFr).ToArray();
        }

        void SelectUnselectNo_Tapped(object sender, EventArgs e)
        {
            // The red herdbook outline is cleared as soon as an answer is given.
            BasicSelectUnselectCheck();

            _herdbook = false;

            // The Yes indicator grows to 1.5 and then shrinks to 0 to hide it, while the No
            // indicator grows and then settles at full size 1.
            Task.Run(async () => { await RadioSelectedYes.ScaleTo(1.5, 250); await RadioSelectedYes.ScaleTo(0, 150); });
            Task.Run(async () => { await RadioSelectedNo.ScaleTo(1.5, 150); await RadioSelectedNo.ScaleTo(1, 250); });
        }

        void BasicSelectUnselectCheck()
        {
            // Running animations are stopped first, so a quick second tap doesn't leave two scale
            // animations on the same indicator.
            CancelAnimation();

            // ExtFrame's outline is used as the marker of the red state that RedHBOut sets.
            if (ExtFrame.OutlineColor != Color.Black)
            {
                NormalHBOut();
            }
        }

        void CancelAnimation()
        {
            RadioSelectedNo.CancelAnimations();
            RadioSelectedYes.CancelAnimations();
        }

        void SelectUnselectYes_Tapped(object sender, EventArgs e)
        {
            // Mirrors the No handler. The stored answer becomes true and the indicators swap
            // roles.
            BasicSelectUnselectCheck();
            _herdbook = true;

            Task.Run(async () => { await RadioSelectedNo.ScaleTo(1.5, 250); await RadioSelectedNo.ScaleTo(0, 150); });
            Task.Run(async () => { await RadioSelectedYes.ScaleTo(1.5, 150); await RadioSelectedYes.ScaleTo(1, 250); });
        }

    }
}

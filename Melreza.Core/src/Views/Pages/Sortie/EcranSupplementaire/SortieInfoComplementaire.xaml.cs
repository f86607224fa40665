/*
 * Collects extra data for each animal of an exit notification and then passes the notification on
 * to a Summary page. The constructor loads the static choice lists and writes the signatory string
 * into the notification. It also lays out the signatory logos, then starts a background task that
 * builds one foldable section and one ComplementaryDataEntity per animal. Each section's buttons
 * open a numeric prompt or an action sheet. The handler writes the answer into the entity whose
 * NumeroBoucle equals the button's ClassId, relabels the button, and colours the section blue or
 * green according to AreCompletedFromSortie. Suivant attaches the entities to the notification
 * before navigating.
 */
using Acr.UserDialogs;
using SyneRex.CoreShared.Common.Enum;
using SyneRex.CoreShared.DependencyInjection;
using SyneRex.CoreShared.Logger;
using SyneRex.CoreShared.Models;
using Autofac;
using Melreza.Core.BU.Interface;
using Melreza.Core.Common.Scheme;
using Melreza.Core.Localisation;
using Melreza.Core.Models;
using Melreza.Core.Models.ComplementaryStaticData;
using Melreza.Core.Models.Notification;
using Melreza.Core.Views.CustomControls;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using NotificationType = SyneRex.CoreShared.Common.Enum.Enumerator.NotificationType;

namespace Melreza.Core.Views.Pages.Sortie.EcranSupplementaire
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SortieInfoComplementaire : ContentPage
    {
        private SanitraceNotification _notification;
        private NotificationType _sortieType;
        /// <summary>
        /// One entity per entry of the notification's AnimalList, in that order, keyed by
        /// NumeroBoucle = REF_NBR; every click handler looks its target up here.
        /// </summary>
        private List<ComplementaryDataEntity> _complementaryDataEntityList;
        /// <summary>
        /// Filled in the same order as _complementaryDataEntityList; sections are found again by
        /// comparing their Title with an animal's REF_NBR.
        /// </summary>
        private List<FoldableButton> _foldableButtonList;
        private List<MelrezaEntity> _melrezaList;
        /// <summary>
        /// Holds the FR/DE choice lists for the action sheets; the handlers read it only after the
        /// user clicks, so it must be loaded before the page is shown.
        /// </summary>
        private ComplementaryStaticDataEntity _staticData;
        private IComplementaryDataManager _complementaryDataManager;
        private IMovementNotificationManager _movementNotificationManager;
        private IFoodChainNotificationManager _foodChainNotificationManager;
        /// <summary>
        /// Chooses which text (TextDe or TextFr) GetLocalizedTextList shows; set once in the
        /// constructor.
        /// </summary>
        private bool _isLanguageDe;        

        public SortieInfoComplementaire(TroupeauEntity troupeau, SanitraceNotification notification, NotificationType sortieType)
        {
            InitializeComponent();

            Suivant.Text = AppResources.GenericSuivant;

            Title = AppResources.MenuDonneesComplementaires;
            _notification = notification;
            _sortieType = sortieType;
            _complementaryDataEntityList = new List<ComplementaryDataEntity>();
            _foldableButtonList = new List<FoldableButton>();

            _movementNotificationManager = AppContainer.Container.Resolve<IMovementNotificationManager>();
            _foodChainNotificationManager = AppContainer.Container.Resolve<IFoodChainNotificationManager>();
            // Blocks until the static data is loaded, so _staticData is never null when a button
            // handler runs.
            _staticData = Task.Run(() => AppContainer.Container.Resolve<IComplementaryStaticDataManager>().GetFromUserLanguageCode()).Result;
            _complementaryDataManager = AppContainer.Container.Resolve<IComplementaryDataManager>();
            // Keeps only the herd's animals whose Id appears as a REF_NBR in the notification, so
            // _melrezaList holds at most one entry per animal being reported.
            _melrezaList = Task.Run(() => AppContainer.Container.Resolve<IMelrezaManager>().GetAllByTroupeau(troupeau.Id)).Result
                .Where(bov => notification.AnimalList.Select(id => id.REF_NBR).Contains(bov.Id))
                .ToList();

            // Must run before the page is pushed on, because it writes _notification.Signataire,
            // which travels with the notification to Summary.
            GenerateSignataireList(troupeau);
            DrawASBLImage(troupeau);
            DefineLanguage();

            // Not awaited: the constructor returns before any section exists, and the sections
            // appear once CreateButtons posts them to the main thread.
            Task.Run(() => CreateButtons());
        }

        private void DefineLanguage()
        {
            // Only German gives true; every other language, including French, falls back to the
            // French texts.
            string language = AppResources.Culture.TwoLetterISOLanguageName.ToUpper();

            _isLanguageDe = language == "DE";
        }

        private void GenerateSignataireList(TroupeauEntity troupeau)
        {
            List<string> signataireList = new List<string>();

            // VELVALIN is added only when AWE is not a signatory, so the list always has at least
            // one entry: a herd with no flags set gives "VELVALIN", and a herd with only SPIGVA
            // gives "VELVALIN|SPIGVA".
            if (troupeau.SignataireAWE)
            {
                signataireList.Add("AWE");
            }
            else
            {
                signataireList.Add("VELVALIN");
            }
            if (troupeau.SignataireSPIGVA)
            {
                signataireList.Add("SPIGVA");
            }
            if (troupeau.SignataireFWA)
            {
                signataireList.Add("FWA");
            }

            // Pipe-joined, in AWE-or-VELVALIN, SPIGVA, FWA order; for example, an AWE and FWA herd
            // gives "AWE|FWA".
            _notification.Signataire = string.Join("|", signataireList);
        }

        private void DrawASBLImage(TroupeauEntity troupeau)
        {
            List<Image> imageList = SetImageList(troupeau);

            // One star-sized column per logo gives equal widths: three logos take a third of the
            // grid each.
            for (var i = 0; i < imageList.Count; i++)
            {
                GridImage.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
            }

            // Each logo goes in row 0 at its own column index, following the order SetImageList
            // returns.
            for (var i = 0; i < imageList.Count; i++)
            {
                GridImage.Children.Add(imageList[i], i, 0);
            }
        }

        private List<Image> SetImageList(TroupeauEntity troupeau)
        {
            // The VELVALIN logo always takes column 0; the others follow in AWE, FWA, SPIGVA
            // order, which differs from the signatory string order.
            List<Image> imageList = new List<Image> { logoVelvalin };
            logoVelvalin.IsVisible = true;

            // Logos for signatories that are absent are neither added nor touched here, so they
            // keep the visibility set in XAML. Example: an AWE and SPIGVA herd gives Velvalin,
            // Awe, Spigva in columns 0, 1 and 2.
            if (troupeau.SignataireAWE)
            {
                imageList.Add(logoAwe);
                logoAwe.IsVisible = troupeau.SignataireAWE;
            }
            if (troupeau.SignataireFWA)
            {
                imageList.Add(logoFwa);
                logoFwa.IsVisible = troupeau.SignataireFWA;
            }
            if (troupeau.SignataireSPIGVA)
            {
                imageList.Add(logoSpigva);
                logoSpigva.IsVisible = troupeau.SignataireSPIGVA;
            }
            return imageList;
        }

        private async Task CreateButtons()
        {
            // Each animal gets fresh buttons from ConfigureButton, so no button is shared between
            // sections and each ClassId can point to one animal.
            foreach (var melreza in _notification.AnimalList)
            {
                var buttonList = await ConfigureButton();
                var foldableButton = new FoldableButton(melreza.ToMelreza(), false);
                // The handlers later read the button's ClassId and match it against NumeroBoucle,
                // which is set to the same REF_NBR just below.
                foldableButton.Add(buttonList, melreza.REF_NBR);

                _foldableButtonList.Add(foldableButton);

                ComplementaryDataEntity aweInfo = new ComplementaryDataEntity
                {
                    NumeroBoucle = melreza.REF_NBR,
                    TypeDeNotification = _sortieType,
                };
                // Watches every property change of this animal's entity so the section can turn
                // green as soon as all required values are present.
                aweInfo.PropertyChanged += AweInfo_PropertyChanged;
                _complementaryDataEntityList.Add(aweInfo);
            }

            // CreateButtons runs through Task.Run, so adding the sections to the visible Container
            // is moved onto the UI thread.
            Device.BeginInvokeOnMainThread(() =>
            {
                foreach (var fb in _foldableButtonList)
                {
                    Container.Children.Add(fb);
                }
            });
        }

        private void AweInfo_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            ComplementaryDataEntity aweInfo = (ComplementaryDataEntity)sender;

            // Once the entity is complete, the handler unsubscribes, so later edits no longer
            // trigger this check. CheckIfComplete still recolours the section after each entry.
            if (aweInfo.AreCompletedFromSortie())
            {
                aweInfo.PropertyChanged -= AweInfo_PropertyChanged;

                _foldableButtonList.FirstOrDefault(fb => fb.Title == aweInfo.NumeroBoucle)?.UpdateBorderColor(Theme.Green);
            }
        }

        /// <summary>
        /// Despite being async it awaits nothing and returns a new list on every call.
        /// </summary>
        private async Task<List<View>> ConfigureButton()
        {
            var buttonList = new List<View>();

            // The weight, weight-type and weight-category buttons come first for every exit type.
            DefaultButton poidsButton = new DefaultButton
            {
                Text = AppResources.LabelPoids
            };
            poidsButton.Clicked += Poid_Clicked;
            buttonList.Add(poidsButton);

            DefaultButton typePoidsButton = new DefaultButton
            {
                Text = AppResources.LabelTypeDePoids
            };
            typePoidsButton.Clicked += TypePoids_Clicked;
            buttonList.Add(typePoidsButton);

            DefaultButton categoriePoidsButton = new DefaultButton
            {
                Text = AppResources.LabelCategorieDePoids
            };
            categoriePoidsButton.Clicked += CategoriePoids_Clicked;
            buttonList.Add(categoriePoidsButton);

            // ExportDeBovinsDEsiSynchro and ExportDeBovinsE49Synchro add sale reason and price,
            // MortalityOlympusSynchro adds a death cause, and
            // SlaughterhouseExportDeBovinsI14Synchro adds slaughter reason and price.
            // IntroductionDeBovinsII62Synchro, MovementIN05Synchro and any other type keep just
            // the three weight buttons.
            switch (_sortieType)
            {
                case NotificationType.ExportDeBovinsDEsiSynchro:
                    DefaultButton motifVente = new DefaultButton() { Text = AppResources.LabelMotifDeLaVente };
                    motifVente.Clicked += MotifVente_Clicked;
                    buttonList.Add(motifVente);

                    DefaultButton prixVente2 = new DefaultButton() { Text = AppResources.LabelPrixDeLaVente };
                    prixVente2.Clicked += PrixVente_Clicked;
                    buttonList.Add(prixVente2);
                    break;
                case NotificationType.MortalityOlympusSynchro:
                    DefaultButton causeDisparrition = new DefaultButton() { Text = AppResources.LabelCauseDeLaDisparition };
                    causeDisparrition.Clicked += CauseDisparition_Clicked;
                    buttonList.Add(causeDisparrition);
                    break;
                case NotificationType.SlaughterhouseExportDeBovinsI14Synchro:
                    DefaultButton motifAbattage = new DefaultButton() { Text = AppResources.LabelMotifDeLAbattage };
                    motifAbattage.Clicked += MotifAbattage_Clicked;
                    buttonList.Add(motifAbattage);

                    DefaultButton prixVente3 = new DefaultButton() { Text = AppResources.LabelPrixDeLaVente };
                    prixVente3.Clicked += PrixVente_Clicked;
                    buttonList.Add(prixVente3);
                    break;
                case NotificationType.ExportDeBovinsE49Synchro:
                    DefaultButton motifVente2 = new DefaultButton() { Text = AppResources.LabelMotifDeLaVente };
                    motifVente2.Clicked += MotifVente_Clicked;
                    buttonList.Add(motifVente2);

                    DefaultButton prixVente4 = new DefaultButton() { Text = AppResources.LabelPrixDeLaVente };
                    prixVente4.Clicked += PrixVente_Clicked;
                    buttonList.Add(prixVente4);
                    break;
                case NotificationType.IntroductionDeBovinsII62Synchro:
                    break;
                case NotificationType.MovementIN05Synchro:
                    break;
            }
            return buttonList;
        }

        private async void PrixVente_Clicked(object sender, EventArgs e)
        {
            string contextId = ((DefaultButton)sender).ClassId;

            // Decimal-number prompt with an empty default, using the localized OK and Cancel
            // labels.
            PromptResult result = await UserDialogs.Instance.PromptAsync("", AppResources.LabelPrix,
                AppResources.BoutonOk,
                AppResources.GenericCancel,
                "",
                InputType.DecimalNumber);

            // Accepts only a confirmed prompt whose text parses as a double with the current
            // culture; empty or non-numeric input leaves the entity and the button unchanged.
            if (result.Ok && result.Text != AppResources.GenericCancel && double.TryParse(result.Text, out double prix))
            {
                _complementaryDataEntityList.FirstOrDefault(aw => aw.NumeroBoucle == contextId).Prix = prix;
                // The button shows what was typed, so "12.5" becomes "12.5€ " followed by the
                // localized HTVA label, while Prix stores the parsed number.
                UpdateButton(sender, result.Text + "€ " + AppResources.LabelHTVA);
                CheckIfComplete(contextId);
            }
        }
        private async void MotifVente_Clicked(object sender, EventArgs e)
        {
            try
            {
                string contextId = ((DefaultButton)sender).ClassId;

                // The sheet lists the sale reasons in the UI language; the chosen text is turned
                // back into its Id below.
                string[] respStr = GetLocalizedTextList<MotifVente>(_staticData.MotifVenteList);

                var response = await UserDialogs.Instance.ActionSheetAsync(AppResources.LabelMotifDeLaVente,
                    AppResources.GenericCancel,
                    null,
                    null,
                    respStr);

                // A dismissed sheet or a Cancel choice is ignored; here a whitespace-only response
                // is also rejected, while the other sheets check only for null or empty.
                if (!string.IsNullOrWhiteSpace(response) && response != AppResources.GenericCancel)
                {
                    _complementaryDataEntityList.FirstOrDefault(aw => aw.NumeroBoucle == contextId).MotifVente = LocalizedTextToKey<MotifVente>(_staticData.MotifVenteList, response);
                    CheckIfComplete(contextId);
                    UpdateButton(sender, response);
                }
            }
            catch (Exception)
            {
            }
        }
        private async void MotifAbattage_Clicked(object sender, EventArgs e)
        {
            string contextId = ((DefaultButton)sender).ClassId;

            string[] respStr = GetLocalizedTextList<MotifAbattage>(_staticData.MotifAbattageList);

            var response = await UserDialogs.Instance.ActionSheetAsync(AppResources.LabelMotifDeLAbattage,
                AppResources.GenericCancel,
                null,
                null,
                respStr);

            // Only a real choice is stored, as the slaughter reason's Id, not its displayed text.
            if (!string.IsNullOrEmpty(response) && response != AppResources.GenericCancel)
            {
                _complementaryDataEntityList.FirstOrDefault(aw => aw.NumeroBoucle == contextId).MotifAbattage = LocalizedTextToKey<MotifAbattage>(_staticData.MotifAbattageList, response);
                CheckIfComplete(contextId);
                UpdateButton(sender, response);
            }
        }
        private async void CauseDisparition_Clicked(object sender, EventArgs e)
        {
            string contextId = ((DefaultButton)sender).ClassId;

            string[] respStr = GetLocalizedTextList<Mortalite>(_staticData.MortaliteList);

            var response = await UserDialogs.Instance.ActionSheetAsync(AppResources.LabelCauseDeLaDisparition,
                                            AppResources.GenericCancel,
                                            null,
                                            null,
                                            respStr);

            // A dismissed or cancelled sheet leaves the death cause unset and the section colour
            // unchanged.
            if (!string.IsNullOrEmpty(response) && response != AppResources.GenericCancel)
            {
                _complementaryDataEntityList.FirstOrDefault(aw => aw.NumeroBoucle == contextId).Mortalite = LocalizedTextToKey<Mortalite>(_staticData.MortaliteList, response);
                CheckIfComplete(contextId);
                UpdateButton(sender, response);
            }
        }
        private async void Poid_Clicked(object sender, EventArgs e)
        {
            string contextId = ((DefaultButton)sender).ClassId;

            PromptResult result = await UserDialogs.Instance.PromptAsync("", AppResources.LabelPoids,
                AppResources.BoutonOk,
                AppResources.GenericCancel,
                "",
                InputType.DecimalNumber);

            // The parse here only checks the input; Poids keeps the raw text, so "350" is stored
            // as "350" and the button shows "350 Kg".
            if (result.Ok && result.Text != AppResources.GenericCancel && double.TryParse(result.Text, out double poids))
            {
                _complementaryDataEntityList.FirstOrDefault(aw => aw.NumeroBoucle == contextId).Poids = result.Text;
                UpdateButton(sender, result.Text + " Kg");
                CheckIfComplete(contextId);
            }
        }
        private async void TypePoids_Clicked(object sender, EventArgs e)
        {
            try
            {
                string contextId = ((DefaultButton)sender).ClassId;

                string[] respStr = GetLocalizedTextList<TypePoids>(_staticData.TypePoidsList);

                var response = await UserDialogs.Instance.ActionSheetAsync(AppResources.LabelTypeDePoids,
                                                AppResources.GenericCancel,
                                                null,
                                                null,
                                                respStr);

                // The chosen text maps back to the weight-type Id through LocalizedTextToKey,
                // searched in both languages.
                if (!string.IsNullOrEmpty(response) && response != AppResources.GenericCancel)
                {
                    _complementaryDataEntityList.FirstOrDefault(aw => aw.NumeroBoucle == contextId).TypePoids = LocalizedTextToKey<TypePoids>(_staticData.TypePoidsList, response);
                    CheckIfComplete(contextId);
                    UpdateButton(sender, response);
                }
            }
            catch (Exception)
            {
            }
        }
        private async void CategoriePoids_Clicked(object sender, EventArgs e)
        {
            string contextId = ((DefaultButton)sender).ClassId;

            string[] respStr = GetLocalizedTextList<CategoriePoids>(_staticData.CategoriePoidsList);

            var response = await UserDialogs.Instance.ActionSheetAsync(AppResources.LabelCategorieDePoids,
                                                AppResources.GenericCancel,
                                                null,
                                                null,
                                                respStr);

            // Same flow as the other sheets: store the category Id, recolour the section, then
            // relabel the button with the chosen text.
            if (!string.IsNullOrEmpty(response) && response != AppResources.GenericCancel)
            {
                _complementaryDataEntityList.FirstOrDefault(aw => aw.NumeroBoucle == contextId).CategoriePoids = LocalizedTextToKey<CategoriePoids>(_staticData.CategoriePoidsList, response);
                CheckIfComplete(contextId);
                UpdateButton(sender, response);
            }
        }

        private void UpdateButton(object sender, string result)
        {
            try
            {
                // Blue text and border mark a button that already holds a value; a failure, such
                // as a sender of another type, is posted to the App Center service without
                // awaiting it.
                DefaultButton theButton = (DefaultButton)sender;
                theButton.Text = result;
                theButton.TextColor = Theme.Blue;
                theButton.BorderColor = Theme.Blue;
            }
            catch (Exception ex)
            {
                AppContainer.Container.Resolve<IAppCenterEventHandlerService>().PostExceptionAsync(ex);
            }
        }

        private void CheckIfComplete(string contextId)
        {
            FoldableButton foldableButton = _foldableButtonList.FirstOrDefault(fb => fb.Title == contextId);

            // Green means AreCompletedFromSortie holds for this animal; otherwise the section
            // turns blue, which shows that at least one value was entered.
            if (_complementaryDataEntityList.FirstOrDefault(aw => aw.NumeroBoucle == contextId).AreCompletedFromSortie())
            {
                foldableButton.UpdateBorderColor(Theme.Green);
            }
            else
            {
                foldableButton.UpdateBorderColor(Theme.Blue);
            }
        }

        private async void Suivant_Clicked(object sender, EventArgs e)
        {
            try
            {
                UserDialogs.Instance.ShowLoading();

                // The entities are added only when the notification has none yet, so coming back
                // to this page and pressing Suivant again adds no duplicates.
                if (!_notification.ComplementaryDataList.Any())
                {
                    _notification.ComplementaryDataList.AddRange(_complementaryDataEntityList);
                }

                // Summary gets the same notification object, which now carries the signatory
                // string and the per-animal data.
                await Navigation.PushAsync(new Summary(_notification, true));
            }
            catch (Exception ex)
            {
                await AppContainer.Container.Resolve<IAppCenterEventHandlerService>().PostExceptionAsync(ex);
            }
            finally
            {
                // The loading indicator is hidden in every case, including when navigation fails
                // and the error is posted.
                UserDialogs.Instance.HideLoading();
            }
        }

        private string LocalizedTextToKey<TEntity>(List<TEntity> list, string response)
            where TEntity : IStaticDataEntity, IHasPrimaryKey<string>
        {
            // Compares against both the French and the German text whatever the UI language, and
            // returns the Id of the first match. The response is expected to be one of the texts
            // GetLocalizedTextList produced for the same list.
            return list.FirstOrDefault(d => d.TextFr == response || d.TextDe == response).Id;
        }

        private string[] GetLocalizedTextList<Tentity>(List<Tentity> list)
            where Tentity : IStaticDataEntity
        {
            // Keeps the order of the static list, so the sheet shows the entries in the order they
            // were loaded.
            return list.Select(d => _isLanguageDe ? d.TextDe : d.TextFr).ToArray();
        }

    }
}

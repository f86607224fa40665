/*
 * Shows a read-only summary of an exit notification and lets the user either confirm it or ask for
 * an update. The constructor resolves managers from the Autofac container and waits for the
 * localized static data and the animal entities to load. It then fills the page: error stack,
 * language flag, field values and animal folds, and finally the section titles. Each animal
 * becomes a FoldableButton, and coded complementary values are turned into French or German text
 * through the static data lists. Next saves the notification through the manager that matches its
 * runtime type, while the update tap calls that manager's Check4Update behind a loading dialog.
 */
using Acr.UserDialogs;
using SyneRex.CoreShared.Common.Extension;
using SyneRex.CoreShared.Models;
using Melreza.Core.BU.Interface;
using Melreza.Core.Localisation;
using Melreza.Core.Models;
using Melreza.Core.Models.Notification;
using Melreza.Core.Models.Notification.SubEntity;
using Melreza.Core.Views.CustomControls;
using System;
using System.Collections.Generic;
using System.Linq;
using SyneRex.CoreShared.DependencyInjection;
using SyneRex.CoreShared.Logger;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Plugin.Connectivity;
using SyneRex.CoreShared.Common.Enum;
using System.Threading;
using System.Threading.Tasks;
using SyneRex.CoreShared.Managers;
using Xamarin.Essentials;
using Melreza.Core.Common.Scheme;
using Autofac;

namespace Melreza.Core.Views.Pages.Sortie
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Summary : ContentPage
    {
        #region Constructor

        /// <summary>
        /// Order matters here: _staticData, _melrezaList and _isLanguageDe must all be set before
        /// Init, because CreateMelrezaButton and GetLocalizedTextFromKey read them. With showNext
        /// false the Next button is hidden and RowNext shrinks to 1 so the layout keeps no empty
        /// row.
        /// </summary>
        public Summary(SanitraceNotification sanitraceNotification, bool showNext = true)
        {
            InitializeComponent();

            _notification = sanitraceNotification;

            // Task.Run(...).Result waits synchronously for the async lookup, so the constructor
            // only continues once the data is loaded; a failure in the lookup surfaces here
            // wrapped in an AggregateException.
            _staticData = Task.Run(() => AppContainer.Container.Resolve<IComplementaryStaticDataManager>().GetFromUserLanguageCode()).Result;
            _movementNotificationManager = AppContainer.Container.Resolve<IMovementNotificationManager>();
            _foodChainNotificationManager = AppContainer.Container.Resolve<IFoodChainNotificationManager>();

            Suivant.IsVisible = showNext;
            if (!showNext)
            {
                RowNext.Height = 1;
            }

            _melrezaList = new List<MelrezaEntity>();

            // Entities are first looked up by the notification Id; only when that returns nothing
            // are they looked up from AnimalList, so a notification with no stored entries for its
            // Id but three animals in AnimalList goes to the second query.
            _melrezaList = Task.Run(() => AppContainer.Container.Resolve<IMelrezaManager>().GetAllFromSortieNumber(_notification.Id)).Result.ToList();
            if (!_melrezaList.Any())
            {
                _melrezaList = Task.Run(() => AppContainer.Container.Resolve<IMelrezaManager>().GetAllFromAnimalList(_notification.AnimalList)).Result.ToList();
            }

            // Adds the error stack only when CeriseXmlStatus is set and its Status is
            // Cerise_PasDeRetourSanitel; a null CeriseXmlStatus is skipped by the ?. check.
            ShowHideErrorMessageStack();

            DefineLanguage();

            Init();

            InitVisual();
        }

        private void DefineLanguage()
        {
            // Only the uppercased two-letter code "DE" selects German; every other culture reads
            // TextFr in GetLocalizedTextFromKey.
            string CurrentLanguage = AppResources.Culture.TwoLetterISOLanguageName.ToUpper();
            _isLanguageDe = CurrentLanguage == "DE";
        }
        protected override void OnAppearing()
        {
            base.OnAppearing();
        }

        private void InitVisual()
        {
            // The type label is appended to whatever SectionTitleOrigine already holds, so calling
            // this twice would append it twice; a type not listed appends the name of
            // NotificationType.All.
            switch (_notification.NotificationType)
            {
                case SyneRex.CoreShared.Common.Enum.Enumerator.NotificationType.Slaughter:
                    SectionTitleOrigine.Text += " " + AppResources.LabelSortieAbattoir;
                    break;
                case SyneRex.CoreShared.Common.Enum.Enumerator.NotificationType.Death:
                    SectionTitleOrigine.Text += " " + AppResources.LabelSortieDeces;
                    break;
                case SyneRex.CoreShared.Common.Enum.Enumerator.NotificationType.TradingTrader:
                    SectionTitleOrigine.Text += " " + AppResources.LabelSortieNegociant;
                    break;
                case SyneRex.CoreShared.Common.Enum.Enumerator.NotificationType.Normal:
                    SectionTitleOrigine.Text += " " + AppResources.LabelSortieNormale;
                    break;
                default:
                    SectionTitleOrigine.Text += " " + Enumerator.NotificationType.All.ToString();
                    break;
            }
            CancelNotification.Text = AppResources.GenericUpdate;
            Suivant.Text = AppResources.GenericSuivant;
            NumeroOperationLabel.Text = AppResources.LabelNumeroOperation;
            DateSortieLabel.Text = AppResources.LabelDateDeSortie;
            AcheteurLabel.Text = AppResources.LabelAcheteur;
        }

        /// <summary>
        /// Fetches each animal one by one through its REF_NBR, skips null results and appends to
        /// _melrezaList without clearing it; any exception is posted to the AppCenter handler
        /// instead of being thrown.
        /// </summary>
        private async void FillupMelrezaList()
        {
            try
            {
                IMelrezaManager melrezaManager = AppContainer.Container.Resolve<IMelrezaManager>();

                foreach (var melrezaId in _notification.AnimalList.Select(a => a.REF_NBR))
                {
                    MelrezaEntity melreza = await melrezaManager.Get(melrezaId);
                    if (melreza != null)
                    {
                        _melrezaList.Add(melreza);
                    }
                }
            }
            catch (Exception ex)
            {
                await AppContainer.Container.Resolve<IAppCenterEventHandlerService>().PostExceptionAsync(ex);
            }
        }

        private void ShowHideErrorMessageStack()
        {
            if (_notification.CeriseXmlStatus?.Status == Enumerator.CeriseXmlStatus.Cerise_PasDeRetourSanitel)
            {
                // The error stack shows the status Summary, and tapping it runs Modifier_Clicked.
                MouvementErrorStack errorStack = new MouvementErrorStack(_notification.CeriseXmlStatus.Summary);
                errorStack.AddTapEventHandler(Modifier_Clicked);
                MessageStack.Children.Add(errorStack);
            }
        }

        private void Modifier_Clicked(object sender, EventArgs e)
        {
        }

        private void Init()
        {
            try
            {
                // Date Sortie
                if (_notification.OCR_DTE.Date < DateTime.Now.Date.AddDays(-7))
                {
                    // Only the date parts are compared, so the time of day is ignored: if today is
                    // the 10th, an exit on the 2nd is before the 3rd and shows the warning, while
                    // an exit on the 3rd does not.
                    DateSortieWarningLabel.Text = AppResources.AlertNaissancesEtSortiesDansLes7Jours;
                    DateSortieWarningLabel.IsVisible = true;
                }

                // Numero d'operation
                var show = (_notification.NotificationStatus == Enumerator.NotificationStatus.Sent && _notification.REF_NBR != "GetSanitraceIdFromLocalDb");
                // The operation number is shown only for Sent notifications whose REF_NBR differs
                // from the literal string it is compared with; otherwise its container stays
                // hidden.
                ContainerDetailsNumeroOperation.IsVisible = show;
                if (show)
                {
                    NumeroOperation.Text = _notification.REF_NBR;
                }

                // "dd-MMMM-yyyy" writes a two-digit day, the full month name in the current
                // culture and a four-digit year, joined by hyphens.
                DateSortie.Text = _notification.OCR_DTE.ToString("dd-MMMM-yyyy");

                if (_notification.NotificationType != Enumerator.NotificationType.Death)
                {
                    // For every type except Death the buyer comes from Preneur, so Preneur has to
                    // be set for those types; Death shows a fixed text instead.
                    Acheteur.Text = _notification.Preneur.Nom + " " + _notification.Preneur.NumeroOperateur;
                }
                else
                {
                    Acheteur.Text = "Rendac BE03313736";
                }

                // The MelrezaEntity overload builds the detailed fold with age, sex, race, status
                // and complementary data. The Animal fallback shows only the plain fold.
                if (_melrezaList.Any())
                {
                    foreach (MelrezaEntity melreza in _melrezaList)
                    {
                        CreateMelrezaButton(melreza);
                    }
                }
                else
                {
                    foreach (Animal melreza in _notification.AnimalList)
                    {
                        CreateMelrezaButton(melreza.ToMelreza());
                    }
                }

                FillUpTreatmentList();
            }
            catch (Exception ex)
            {
                // Init is synchronous, so the post is started without being awaited; an exception
                // here skips the rest of the filling, but the page is still shown.
                AppContainer.Container.Resolve<IAppCenterEventHandlerService>().PostExceptionAsync(ex);
            }
        }

        private void FillUpTreatmentList()
        {
            if (_notification is FoodChainNotification castedNotification)
            {
                var any = castedNotification.TreatmentList.Any();
            }
        }

        /// <summary>
        /// The Animal overload adds a fold with no detail rows.
        /// </summary>
        private void CreateMelrezaButton(Animal melreza)
        {
            ContainerMelrezaSource.Children.Add(new FoldableButton(melreza));
        }
        private void CreateMelrezaButton(MelrezaEntity melreza)
        {

            // Rows are added in a fixed order: age, sex and breed first, then health status, then
            // complementary data; the fold is added to the page only after all its rows.
            FoldableButton melrezaFold = new FoldableButton(melreza, false);

            StackLayout ageSexeStack = new StackLayout()
            {
                Orientation = StackOrientation.Horizontal,
                HorizontalOptions = LayoutOptions.FillAndExpand
            };

            ageSexeStack.Children.Add(new DetailLabel() { Text = melreza.GetShortBirthAndAge() + " - " + melreza.SexeSymbol(), HorizontalOptions = LayoutOptions.FillAndExpand });
            ageSexeStack.Children.Add(new DetailLabel() { Text = melreza.ComprehensiveTypeRacial(), TextColor = Color.DarkGray, HorizontalOptions = LayoutOptions.FillAndExpand });

            melrezaFold.Add(ageSexeStack);

            // Status Acquisition if any
            if (melreza.Status != null && !string.IsNullOrWhiteSpace(melreza.Status.Status))
            {
                // Both status labels share one colour taken from IsBlocked: red when the animal is
                // blocked, green otherwise.
                melrezaFold.Add(new StackLayout()
                {
                    Orientation = StackOrientation.Horizontal,
                    HorizontalOptions = LayoutOptions.FillAndExpand,

                    Children =
                    {
                        // BVD
                        new DetailLabel() { Text = $"{AppResources.LabelStatusBVD}-{melreza.Status.BVD}", TextColor = melreza.IsBlocked() ? Theme.Red : Theme.Green, HorizontalOptions = LayoutOptions.FillAndExpand },
                        // IBR
                        new DetailLabel() { Text = $"{AppResources.LabelStatusIBR}-{melreza.Status.IBR}", TextColor = melreza.IsBlocked() ? Theme.Red : Theme.Green, HorizontalOptions = LayoutOptions.FillAndExpand }
                    }
                });
            }

            // Add Complementary Data if any
            var complementaryDataInQuestion = _notification.ComplementaryDataList.FirstOrDefault(d => d.NumeroBoucle == melreza.Id);
            // Only the first complementary entry whose NumeroBoucle equals the entity Id is used;
            // any further match is ignored.
            if (complementaryDataInQuestion != null)
            {
                foreach (var model in ConfigureComplementaryData(complementaryDataInQuestion))
                {
                    melrezaFold.Add(model);
                }
            }
            ContainerMelrezaSource.Children.Add(melrezaFold);
        }

        /// <summary>
        /// Returns rows in a fixed order: weight, weight type, weight category, then the
        /// type-specific rows, with a 1-unit blue BoxView after each row except the last price or
        /// cause row. Example: Poids "450", blank TypePoids, and a Normal notice with MotifVente
        /// set and Prix 1200 give weight, separator, motive, separator, price.
        /// </summary>
        private List<View> ConfigureComplementaryData(ComplementaryDataEntity complementaryDataInQuestion)
        {
            var list = new List<View>();
            // Poids is a string and appears only when it parses as an int above zero, so "abc",
            // "0", "-5" and "450.5" are all skipped; the original string, not the parsed number,
            // is displayed.
            if (int.TryParse(complementaryDataInQuestion.Poids, out int poids) && poids > 0)
            {
                list.Add(BuildStackForComplementaryData(AppResources.LabelPoids, complementaryDataInQuestion.Poids.ToString() + " Kg"));
                list.Add(new BoxView()
                {
                    HeightRequest = 1,
                    Color = Theme.Blue
                });
            }

            if (!string.IsNullOrWhiteSpace(complementaryDataInQuestion.TypePoids))
            {
                // Coded values are shown through GetLocalizedTextFromKey, so each code must exist
                // in the matching static data list.
                list.Add(BuildStackForComplementaryData(AppResources.LabelTypeDePoids, GetLocalizedTextFromKey(_staticData.TypePoidsList, complementaryDataInQuestion.TypePoids)));
                list.Add(new BoxView()
                {
                    HeightRequest = 1,
                    Color = Theme.Blue
                });
            }

            if (!string.IsNullOrWhiteSpace(complementaryDataInQuestion.CategoriePoids))
            {
                list.Add(BuildStackForComplementaryData(AppResources.LabelCategorieDePoids, GetLocalizedTextFromKey(_staticData.CategoriePoidsList, complementaryDataInQuestion.CategoriePoids)));
                list.Add(new BoxView()
                {
                    HeightRequest = 1,
                    Color = Theme.Blue
                });
            }

            switch (_notification.NotificationType)
            {
                case Enumerator.NotificationType.Normal:
                    if (!string.IsNullOrWhiteSpace(complementaryDataInQuestion.MotifVente))
                    {
                        list.Add(BuildStackForComplementaryData(AppResources.LabelMotifDeLaVente, GetLocalizedTextFromKey(_staticData.MotifVenteList, complementaryDataInQuestion.MotifVente)));
                        list.Add(new BoxView()
                        {
                            HeightRequest = 1,
                            Color = Theme.Blue
                        });
                    }
                    // Prix appears only when it is above zero, followed by the euro sign and the
                    // LabelHTVA text.
                    if (complementaryDataInQuestion.Prix > 0)
                    {
                        list.Add(BuildStackForComplementaryData(AppResources.LabelPrixDeLaVente, complementaryDataInQuestion.Prix.ToString() + " € " + AppResources.LabelHTVA));
                    }
                    break;
                case Enumerator.NotificationType.Death:
                    if (!string.IsNullOrWhiteSpace(complementaryDataInQuestion.Mortalite))
                    {
                        // A Death notice shows only the cause of loss, with no price row.
                        list.Add(BuildStackForComplementaryData(AppResources.LabelCauseDeLaDisparition, GetLocalizedTextFromKey(_staticData.MortaliteList, complementaryDataInQuestion.Mortalite)));
                    }
                    break;
                case Enumerator.NotificationType.Slaughter:
                    if (!string.IsNullOrWhiteSpace(complementaryDataInQuestion.MotifAbattage))
                    {
                        list.Add(BuildStackForComplementaryData(AppResources.LabelMotifDeLAbattage, GetLocalizedTextFromKey(_staticData.MotifAbattageList, complementaryDataInQuestion.MotifAbattage)));
                        list.Add(new BoxView()
                        {
                            HeightRequest = 1,
                            Color = Theme.Blue
                        });
                    }
                    if (complementaryDataInQuestion.Prix > 0)
                    {
                        list.Add(BuildStackForComplementaryData(AppResources.LabelPrixDeLaVente, complementaryDataInQuestion.Prix.ToString() + " € " + AppResources.LabelHTVA));
                    }
                    break;
                case Enumerator.NotificationType.TradingTrader:
                    if (!string.IsNullOrWhiteSpace(complementaryDataInQuestion.MotifVente))
                    {
                        list.Add(BuildStackForComplementaryData(AppResources.LabelMotifDeLaVente, GetLocalizedTextFromKey(_staticData.MotifVenteList, complementaryDataInQuestion.MotifVente)));
                        list.Add(new BoxView()
                        {
                            HeightRequest = 1,
                            Color = Theme.Blue
                        });
                    }
                    if (complementaryDataInQuestion.Prix > 0)
                    {
                        list.Add(BuildStackForComplementaryData(AppResources.LabelPrixDeLaVente, complementaryDataInQuestion.Prix.ToString() + " € " + AppResources.LabelHTVA));
                    }
                    break;
                // All, and any type not listed, adds no type-specific rows.
                case Enumerator.NotificationType.All:
                    break;
            }
            return list;
        }

        /// <summary>
        /// Builds one row: the title sits on the left in dark gray and the value on the right in
        /// black.
        /// </summary>
        private StackLayout BuildStackForComplementaryData(string title, string data)
        {
            var stack = new StackLayout() { Orientation = StackOrientation.Horizontal,HorizontalOptions = LayoutOptions.FillAndExpand };
            var titleLabel = new DetailLabel() { HorizontalOptions = LayoutOptions.StartAndExpand, TextColor = Color.DarkGray, HorizontalTextAlignment = TextAlignment.Start,Text= title };
            var dataLabel = new DetailLabel() { HorizontalOptions = LayoutOptions.EndAndExpand, TextColor = Color.Black, HorizontalTextAlignment = TextAlignment.End,Text=data };

            stack.Children.Add(titleLabel);
            stack.Children.Add(dataLabel);

            return stack;
        }

        private async void Suivant_Clicked(object sender, EventArgs e)
        {
            // The button is disabled first so a second tap cannot start another save; nothing here
            // turns it back on, because the page is popped when the save ends.
            Suivant.IsEnabled = false;

            if (!CrossConnectivity.Current.IsConnected)
            {
                // Being offline only shows a toast; the save continues anyway.
                UserDialogs.Instance.Toast(AppResources.AlertDontForgetToConnectToInternet, TimeSpan.FromSeconds(5));
            }

            var user = await AppContainer.Container.Resolve<IUserManager>().GetUser("CurrentUser");

            // ANM_CNT is set to the current AnimalList count so the saved count matches the
            // animals being sent.
            _notification.ANM_CNT = _notification.AnimalList.Count();

            bool check = true;

            if (_notification is global::Melreza.Core.Models.Notification.MovementNotification)
            {
                var check1 = check;
                // A MovementNotification is saved on its own; a FoodChainNotification is first
                // passed through SortItAllOut and every notification returned is then saved; any
                // other type is saved by neither branch.
                var update = await _movementNotificationManager.InsertOrUpdate((global::Melreza.Core.Models.Notification.MovementNotification)_notification);
                check = check1 && update;
            }
            else if (_notification is global::Melreza.Core.Models.Notification.FoodChainNotification)
            {
                var sortedList = await _foodChainNotificationManager.SortItAllOut((global::Melreza.Core.Models.Notification.FoodChainNotification)_notification);
                var check1 = check;
                var update = await _foodChainNotificationManager.InsertOrUpdateAll(sortedList);
                check = check1 && update;
            }


            // Returns to the root page whatever the save returned.
            await Navigation.PopToRootAsync(true);
        }
        #endregion

        #region Helpers
        /// <summary>
        /// Returns the first entity whose Id equals key, as TextDe when German is active and TextFr
        /// otherwise. The key is expected to be in the list: with no match, entity is null and
        /// reading its text throws NullReferenceException.
        /// </summary>
        private string GetLocalizedTextFromKey<TEntity>(List<TEntity> list, string key) where TEntity : IStaticDataEntity, IHasPrimaryKey<string>
        {
            var entity = list.FirstOrDefault(d => d.Id == key);
            return _isLanguageDe ? entity.TextDe : entity.TextFr;
        }
        #endregion

        #region Members

        /// <summary>
        /// The notification being summarized, read by every method on the page.
        /// </summary>
        SanitraceNotification _notification;

        /// <summary>
        /// Filled once in the constructor; when it is empty, Init builds the folds from AnimalList
        /// instead.
        /// </summary>
        List<MelrezaEntity> _melrezaList;

        IMovementNotificationManager _movementNotificationManager;
        IFoodChainNotificationManager _foodChainNotificationManager;
        /// <summary>
        /// Set by DefineLanguage before Init; true selects the German static data texts.
        /// </summary>
        private bool _isLanguageDe;

        /// <summary>
        /// Static data lists loaded in the constructor and read by ConfigureComplementaryData to
        /// translate codes.
        /// </summary>
        ComplementaryStaticDataEntity _staticData;
        #endregion

        /// <summary>
        /// Shows a loading dialog and fades in Loader, then calls Check4Update with REF_NBR and Id
        /// on the manager that matches the notification's type, and shows a toast when it reports
        /// success. For any other type neither manager is called and success stays true.
        /// </summary>
        private async void CancelNotificationEvent_Tapped(object sender, EventArgs e)
        {

            try
            {
                var tokenSource = new CancellationTokenSource();

                // The dialog's cancel action does nothing, and the using block hides the dialog
                // before the finally fades Loader out.
                using (var progressDialog = UserDialogs.Instance.Loading(null, () => { }, AppResources.GenericCancel, true, MaskType.Gradient))
                {
                    await Loader.FadeTo(1, 500);

                    bool success = true;

                    if (_notification is FoodChainNotification)
                    {
                        Task task = Task.Run(async () =>
                        {
                            var check1 = success;
                            var update = await _foodChainNotificationManager.Check4Update(_notification.REF_NBR, _notification.Id);
                            // The lambda writes the captured success; awaiting the task makes sure
                            // it has been written before it is read below.
                            success = check1 && update;
                        }, tokenSource.Token);
                        await task;
                    }
                    else if (_notification is MovementNotification)
                    {
                        Task task = Task.Run(async () =>
                        {
                            var check1 = success;
                            var update = await _movementNotificationManager.Check4Update(_notification.REF_NBR, _notification.Id);
                            success = check1 && update;
                        }, tokenSource.Token);
                        await task;
                    }


                    if (success)
                    {
                        UserDialogs.Instance.Toast(AppResources.AlertNotificationHasBeenCanceled, TimeSpan.FromSeconds(5));
                    }

                }

            }
            catch (Exception ex)
            {
                // A failure in either Check4Update ends up here, so no toast is shown and the
                // exception is posted instead.
                await AppContainer.Container.Resolve<IAppCenterEventHandlerService>().PostExceptionAsync(ex);
            }
            finally
            {
                // Runs after the catch as well, so Loader is faded out even when Check4Update
                // throws.
                await Loader.FadeTo(0, 500);
            }
        }
    }
}

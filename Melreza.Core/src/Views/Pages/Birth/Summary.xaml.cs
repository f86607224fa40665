/*
 * Shows a read-only summary of one or more birth notifications and lets the user either save them
 * or check them for updates. The constructor takes the notification list and fills the page in
 * order: it adds an error banner, sets the labels, then builds the warning, operation numbers,
 * notification details and one foldable card per notification. The Next handler stamps each
 * notification with the list size, runs the consistency check, saves, and returns to the root
 * page. The update handler calls Check4Update for each notification, one after another, behind a
 * cancellable loading dialog.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Acr.UserDialogs;
using Autofac;
using SyneRex.CoreShared.DependencyInjection;
using SyneRex.CoreShared.Logger;
using SyneRex.CoreShared.Managers;
using SyneRex.CoreShared.Models;
using Plugin.Connectivity;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Melreza.Core.BU.Interface;
using Melreza.Core.Common.Scheme;
using Melreza.Core.Localisation;
using Melreza.Core.Models;
using Melreza.Core.Models.Notification;
using Melreza.Core.Views.CustomControls;
using static SyneRex.CoreShared.Common.Enum.Enumerator;

namespace Melreza.Core.Views.Pages.Birth
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Summary
    {
        private List<AnimalNotification> _notificationList;
        private List<MelrezaEntity> _melrezaList;
        private IAnimalNotificationManager _animalNotificationManager;
        private IComplementaryStaticDataManager _complementaryDataManager;
        private bool _isLanguageDe;

        /// <summary>
        /// The list must hold at least one notification. ShowHideErrorMessageStack and InitVisual
        /// read it outside any try block, so an empty list makes the constructor throw.
        /// </summary>
        public Summary(List<AnimalNotification> notificationList, bool showNext = true)
        {

            InitializeComponent();
            Suivant.IsVisible = showNext;
            if (!showNext)
            {
                // Hiding the Next button does not remove its row, so the row is shrunk to a height
                // of 1 to collapse the gap.
                RowNext.Height = 1;
            }

            // The field is set before the three builder calls because each of them reads the list.
            _notificationList = notificationList;
            _animalNotificationManager =
                AppContainer.Container.Resolve<IAnimalNotificationManager>();
            // Built Page
            ShowHideErrorMessageStack();
            InitVisual();
            Init();
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
        }

        private void InitVisual()
        {
            // A count above one selects the multiple-births title; a single notification uses the
            // plain birth menu title.
            if (_notificationList.Count > 1)
            {
                SectionTitleOrigine.Text = AppResources.LabelResume + " " +
                   AppResources.LabelNaissanceMultiple.ToLower();
            }
            else
            {
                SectionTitleOrigine.Text = AppResources.LabelResume + " " +
                   AppResources.MenuNaissance.ToLower();
            }
            CancelNotification.Text = AppResources.GenericUpdate;
            Suivant.Text = AppResources.GenericSuivant;
            NumeroOperationLabel.Text = AppResources.LabelNumeroOperation;
            DateNotificationLabel.Text = AppResources.LabelDateDeNotification;
            TroupeauEntreeLabel.Text = AppResources.LabelNumeroDeTroupeau;
        }

        private void ShowHideErrorMessageStack()
        {
            // Only the first notification's status is checked. The null-conditional means a
            // notification with no status shows no banner.
            if (_notificationList[0].CeriseXmlStatus?.Status == CeriseXmlStatus.ValidationError)
            {
                var mouvementErrorStack =
                    new MouvementErrorStack(_notificationList[0].CeriseXmlStatus.Summary);

                mouvementErrorStack.AddTapEventHandler(Modifier_Clicked);

                MessageStack.Children.Add(mouvementErrorStack);
            }
        }

        private void Modifier_Clicked(object sender, EventArgs e)
        {
        }

        private void Init()
        {
            try
            {
                // Show/Hide warning stack
                if ((_notificationList[0].AnimalList[0].BTH_DTE.Date - _notificationList.Last().AnimalList[0].BTH_DTE.Date).TotalDays > 0)
                {
                    // This branch runs when the first notification's birth date is later than the
                    // last one's. In both branches the test is made on the earlier of the two
                    // dates. For example, if the first calf was born yesterday and the last one
                    // ten days ago, the difference is 9 days, so the last date is checked; it is
                    // before the cutoff of seven days ago, and the warning is shown.
                    if (_notificationList.Last().AnimalList[0].BTH_DTE.Date < DateTime.Now.AddDays(-7).Date)
                    {
                        DateSortieWarningLabel.Text = AppResources.AlertNaissancesEtSortiesDansLes7Jours;
                        DateSortieWarningLabel.IsVisible = true;
                    }
                    else
                    {
                        DateSortieWarningLabel.IsVisible = false;
                    }
                }

                else
                {
                    // The first birth date is the same as or earlier than the last, so it is the
                    // one compared with the seven-day cutoff.
                    if (_notificationList[0].AnimalList[0].BTH_DTE.Date < DateTime.Now.AddDays(-7).Date)
                    {
                        DateSortieWarningLabel.Text = AppResources.AlertNaissancesEtSortiesDansLes7Jours;
                        DateSortieWarningLabel.IsVisible = true;
                    }
                    else
                    {
                        DateSortieWarningLabel.IsVisible = false;
                    }
                }



                // Numero Operation
                if (AreNotificationsValidAndHaveBothOperationNumber())
                {
                    // Only the first two reference numbers are shown, even when the list holds
                    // more notifications.
                    ContainerDetailsNumeroOperation.IsVisible = true;
                    NumeroOperation0.Text = _notificationList[0].REF_NBR;
                    if (_notificationList.Count > 1)
                    {
                        NumeroOperation1.Text = _notificationList[1].REF_NBR;
                    }
                }

                // General Notification stuff
                DateNotification.Text = _notificationList.Last().OCR_DTE.ToString("dd-MMMM-yyyy");
                // The date and herd number come from the last notification, and only from its
                // first facility entry.
                TroupeauEntree.Text = _notificationList.Last().FacilityList[0].SNUN_CDE;

                // Fill melreza button
                foreach(AnimalNotification notification in _notificationList)
                {
                    CreateMelrezaButton(notification);
                }
            }
            catch (Exception e)
            {
                // Init is synchronous, so the exception report is started but not awaited. A
                // failure partway through leaves the controls filled up to that point.
                AppContainer.Container.Resolve<IAppCenterEventHandlerService>()
                    .PostExceptionAsync(e);
            }
        }

        private bool AreNotificationsValidAndHaveBothOperationNumber()
        {
            // Both tests succeed when no element matches. So this returns true only when every
            // notification is Validated and none still has the "GetSanitraceIdFromLocalDb" text as
            // its REF_NBR. An empty list also returns true.
            return _notificationList.FirstOrDefault(n =>
                    n.NotificationStatus != NotificationStatus.Validated) == null &&
                   _notificationList.FirstOrDefault(n => n.REF_NBR == "GetSanitraceIdFromLocalDb") == null;
        }

        private void CreateMelrezaButton(AnimalNotification notification)
        {
            // Only the first animal of each notification is turned into a card, so each
            // notification gives exactly one card.
            MelrezaEntity melreza = notification.AnimalList[0].ToMelreza();
            var foldableButton = new FoldableButton(melreza, false);
            // Birth Date
            foldableButton.Add(BuildStackForDataWithTitle(
                AppResources.LabelDateNaissance, melreza.DateNaissance.ToString("dd-MMM-yyyy")));

            // Death Date
            if (notification.TypeNaissance == TypeNaissance.NaissanceMort)
            {
                // For a stillbirth, the death date row shows the death date entered.
                foldableButton.Add(BuildStackForDataWithTitle(
                    AppResources.LabelDateDeces, melreza.DateDeces.ToString("dd-MMM-yyyy")));
            }

            // Mother Button Number
            foldableButton.Add(BuildStackForDataWithTitle(AppResources.BoutonMere, melreza.NumeroBoucleMere));

            #region genetique mother
            // Genetic Mother Button Number
            if (notification.AnimalList[0].ANCP_CDE == "INV")
                foldableButton.Add(BuildStackForDataWithTitle(AppResources.BoutonMereGenetique, melreza.NumeroBoucleMereGenetique));
            #endregion

            // Gender

            if (notification.TypeNaissance != TypeNaissance.AbortionApres8Mois)
            {
                // The sex and robe lines are left out for AbortionApres8Mois notifications. The
                // racial type line below is always added.
                foldableButton.Add(new DetailLabel { Text = melreza.ComprehensiveSexe() });

                // Robe
                foldableButton.Add(new DetailLabel { Text = melreza.ComprehensiveRobe() });
            }

            // Type Racial
            foldableButton.Add(new DetailLabel { Text = melreza.ComprehensiveTypeRacial() });

            // Complementary Data
            ComplementaryDataEntity complementaryData = notification.ComplementaryDataList.FirstOrDefault();

            // Only the first complementary data entry is shown. A notification with none gets no
            // complementary section.
            if (complementaryData != null)
            {
                foldableButton.Add(new BirthComplementaryDataStack(notification.TypeNaissance, complementaryData));
            }

            // Add it to the melreza list
            ContainerMelrezaSource.Children.Add(foldableButton);
        }

        private StackLayout BuildStackForDataWithTitle(string title, string data)
        {
            // Builds one row with the title on the left in dark grey and the value on the right in
            // black. Both labels expand, so the two texts sit at opposite edges.
            var stackForDate = new StackLayout { Orientation = StackOrientation.Horizontal };
            stackForDate.HorizontalOptions = LayoutOptions.FillAndExpand;

            var leftLabel = new DetailLabel
            {
                HorizontalOptions = LayoutOptions.StartAndExpand,
                HorizontalTextAlignment =  TextAlignment.Start,
                Text = title,
                TextColor = Color.DarkGray,
            };

            var rightLabel = new DetailLabel
            {
                HorizontalOptions = LayoutOptions.EndAndExpand,
                HorizontalTextAlignment = TextAlignment.End,
                Text = data,
                TextColor = Color.Black,
            };

            stackForDate.Children.Add(leftLabel);
            stackForDate.Children.Add(rightLabel);

            return stackForDate;
        }

        private async void Suivant_Clicked(object sender, EventArgs e)
        {
            // The button is disabled before any await, so a second tap cannot start a parallel
            // check-and-save while this one is running.
            Suivant.IsEnabled = false;

            try
            {
                if (!CrossConnectivity.Current.IsConnected)
                {
                    // The alert is not awaited and does not stop the method, so the check and the
                    // save still run without a connection.
                    UserDialogs.Instance.Alert(AppResources.AlertDontForgetConnectToInternetNaissance);
                }

                // Each notification carries the number of calves declared together.
                foreach(AnimalNotification animalNotification in _notificationList)
                {
                    // Every notification gets the total count. For example, two notifications
                    // declared together each receive ANM_CNT = 2.
                    animalNotification.ANM_CNT = _notificationList.Count;
                }

                // Check data consistency.
                bool check = true;

                // InsertOrUpdateAll runs only when the consistency check returns true. The page
                // navigates only when both calls return true.
                check &= await _animalNotificationManager.CheckDataConsistency(_notificationList);

                if (check)
                {
                    check &= await _animalNotificationManager.InsertOrUpdateAll(_notificationList);
                }
                else
                {
                    // A failed consistency check shows a 15-second toast and logs an event that
                    // carries the current user's username.
                    UserDialogs.Instance.Toast(AppResources.AlertErrorDataConsistencyBirth, TimeSpan.FromSeconds(15));

                    IAppCenterEventHandlerService postLog = AppContainer.Container.Resolve<IAppCenterEventHandlerService>();

                    await postLog.TrackEvent("Consistency data birth has failed", new Dictionary<string, string>
                    {
                        { "USER", (await AppContainer.Container.Resolve<IUserManager>().GetUser("CurrentUser")).Username }
                    });
                }

                // If still no error
                if (check)
                {
                    // After a successful save the page returns to the root.
                    await Navigation.PopToRootAsync(true);
                }
            }
            catch (Exception exception)
            {
                // This is an async void handler, so exceptions are caught here and posted.
                // Otherwise they would escape to the UI thread.
                await AppContainer.Container.Resolve<IAppCenterEventHandlerService>().PostExceptionAsync(exception);
            }
        }

        private async void CancelNotificationEvent_Tapped(object sender, EventArgs e)
        {
            try
            {
                CancellationTokenSource tokenSource = new CancellationTokenSource();
                // The dialog's cancel button cancels the token and starts fading the loader out.
                // The using block closes the dialog when the loop ends or an exception is thrown.
                using (UserDialogs.Instance.Loading(null, () =>
                {
                    tokenSource.Cancel();
                    Loader.FadeTo(0, 500);
                }, AppResources.GenericCancel, true, MaskType.Black))
                {
                    await Loader.FadeTo(1, 500);

                    bool success = true;

                    foreach (AnimalNotification notification in _notificationList)
                    {
                        // Each check is awaited before the next one starts, so the shared success
                        // flag is never written by two tasks at once. The token is only passed to
                        // Task.Run, so cancelling stops checks that have not started yet; awaiting
                        // a cancelled task throws, and the catch block below posts that exception.
                        var getAllNotification = Task.Run(async () =>
                        {
                            success &= await _animalNotificationManager.Check4Update(notification.REF_NBR, notification.Id);
                        }, tokenSource.Token);

                        await getAllNotification;
                    }

                    // The toast appears only when every Check4Update call returned true.
                    if (success)
                    {
                        UserDialogs.Instance.Toast(AppResources.AlertNotificationHasBeenCanceled, TimeSpan.FromSeconds(5));
                    }
                }
            }
            catch (Exception exception)
            {
                await AppContainer.Container.Resolve<IAppCenterEventHandlerService>().PostExceptionAsync(exception);
            }
            finally
            {
                // The finally block fades the loader out on success, on failure and after a
                // cancellation.
                await Loader.FadeTo(0, 500);
            }
        }
    }
}

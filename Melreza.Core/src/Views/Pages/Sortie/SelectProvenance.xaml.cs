/*
 * Shows a page where the current user picks where animals leave from. It offers one button for
 * each of the user's herds that has animals, and one for each lot not in quarantine. The
 * constructor loads the lots, the animal manager and the user by blocking on async calls, then
 * Init builds the buttons. Each button's ClassId holds either a herd Id or a lot Guid string. A
 * click matches that ClassId against the user's herds first and falls back to a lot lookup, then
 * sets _troupeau (and, for a lot, _melrezaList) and pushes the Sortie page.
 */
using SyneRex.CoreShared.Common.Enum;
using SyneRex.CoreShared.DependencyInjection;
using SyneRex.CoreShared.Logger;
using SyneRex.CoreShared.Managers;
using SyneRex.CoreShared.Models;
using Autofac;
using Melreza.Core.BU.Interface;
using Melreza.Core.Common.Scheme;
using Melreza.Core.Localisation;
using Melreza.Core.Models;
using Melreza.Core.Views.CustomControls;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Acr.UserDialogs;
using SyneRex.CoreShared.Helpers;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using static SyneRex.CoreShared.Common.Enum.Enumerator;

namespace Melreza.Core.Views.Pages.Sortie
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SelectProvenance
    {
        #region Fields 

        private IMelrezaManager _melrezaManager;

        /// <summary>
        /// Filled only when a lot is chosen; it is passed as-is to the next page and emptied in
        /// OnDisappearing.
        /// </summary>
        private List<MelrezaEntity> _melrezaList;

        private List<LotEntity> _listLot;

        /// <summary>
        /// Exit kind given by the caller; GoNextScreen navigates only when it is not InconnuLue.
        /// </summary>
        private NotificationType _typeDeSortie;

        private UserEntity _user;

        /// <summary>
        /// Herd number handed to Sortie: the herd Id itself, or for a lot the herd number of its
        /// first animal.
        /// </summary>
        private string _troupeau;

        #endregion

        #region CTOR

        public SelectProvenance(NotificationType sortieType)
        {
            InitializeComponent();

            NavigationPage.SetTitleIconImageSource(this, "sortie_blanc.png");

            _typeDeSortie = sortieType;
            _melrezaList = new List<MelrezaEntity>();
            // Task.Run with .Result lets the constructor wait on the async query; lots in
            // quarantine are left out and never get a button.
            _listLot = Task.Run(async () =>
                await AppContainer.Container
                    .Resolve<ILotManager>()
                    .GetAllNotInQuarantine()).Result;
            _melrezaManager = AppContainer.Container.Resolve<IMelrezaManager>();

            // The user has to be loaded before Init, because Init filters herds by this user's
            // operator number.
            _user = Task.Run(async () =>
                await AppContainer.Container
                    .Resolve<IUserManager>()
                    .GetUser("CurrentUser")).Result;

            // Not awaited; the buttons are still added synchronously, since the herd query blocks,
            // but the no-herd alert finishes later.
            Init();
        }

        #endregion

        #region Superclass override

        protected override void OnDisappearing()
        {

            _melrezaList.Clear();
            base.OnDisappearing();
        }

        #endregion

        #region Event 

        private async Task Init()
        {
            var troupeauList = Task.Run(async () =>
                    await AppContainer.Container
                        .Resolve<ITroupeauManager>()
                        .GetAll())
                .Result.Where(t => t.NumeroOperateur == _user.Numero_Operateur).ToList();


            // When the operator has no herd, no lot buttons are shown either; only the alert
            // appears.
            if (troupeauList.Count >= 1)
            {
                foreach (TroupeauEntity troupeau in troupeauList)
                {
                    // Herds with zero animals get no button.
                    if (troupeau.AnimalCount > 0)
                    {
                        DefaultButton button = new DefaultButton
                        {
                            Text = troupeau.Id,
                            ClassId = troupeau.Id
                        };
                        button.Clicked += Button_Clicked;
                        ContainerMelrezaSource.Children.Add(button);
                    }
                }

                foreach (var lot in _listLot)
                {
                    DefaultButton button = new DefaultButton
                    {
                        Text = lot.Nom,
                        ClassId = lot.Id.ToString()
                    };
                    button.Clicked += Button_Clicked;
                    ContainerMelrezaSource.Children.Add(button);
                }
            }
            else
            {
                await DisplayAlert(AppResources.GenericError, AppResources.AlertNoTroupeau, AppResources.BoutonOk);
            }
        }

        private async void Button_Clicked(object sender, EventArgs e)
        {
            try
            {
                using (var loader = UserDialogs.Instance.Loading(AppResources.AlertPleaseWait, () => { }, AppResources.GenericCancel, true))
                {
                    // The herd list is read again on every click, so blocked status and animal
                    // counts are current.
                    var troupeauList = Task.Run(async () =>
                            await AppContainer.Container
                                .Resolve<ITroupeauManager>()
                                .GetAll())
                        .Result.Where(t => t.NumeroOperateur == _user.Numero_Operateur).ToList();


                    Button buttonInQuestion = (DefaultButton)sender;
                    // Any ClassId that matches none of the user's herds is treated as a lot Guid;
                    // if it is not a valid Guid, Guid.Parse throws and the catch reports the
                    // exception.
                    var selectedTroupeau = troupeauList.FirstOrDefault(tr => tr.Id == buttonInQuestion.ClassId);
                    if (selectedTroupeau == null)
                    {
                        _melrezaList = await _melrezaManager.GetAllFromLotNumber(Guid.Parse(buttonInQuestion.ClassId));
                        if (_melrezaList.Any())
                        {
                            // The whole lot is attributed to the herd of its first animal.
                            _troupeau = _melrezaList[0].NumeroDeTroupeau;
                            await GoNextScreen();
                        }
                        else
                        {
                            // The loader is hidden before the alert so the dialog is not covered.
                            loader.Hide();
                            await UserDialogs.Instance.AlertAsync(AppResources.AlertNoAnimalInTheLot);
                        }
                    }
                    else if (!selectedTroupeau.IsBlocked())
                    {
                        // For a herd, _melrezaList keeps whatever it holds, which is empty after
                        // OnDisappearing.
                        _troupeau = selectedTroupeau.Id;
                        await GoNextScreen();
                    }
                    else
                    {
                        // A blocked herd stops here with the IBR status alert, and no navigation
                        // happens.
                        loader.Hide();
                        await UserDialogs.Instance.AlertAsync(AppResources.AlertLeStatusIBRPermetPasMovement);
                    }

                    // This runs after navigation is requested or an alert is shown, so the choice
                    // is highlighted when the user comes back.
                    MakeItAppearSelected(buttonInQuestion, ContainerMelrezaSource);
                }
            }
            catch (Exception exception)
            {
                // Exceptions are only sent to App Center; the user sees no message.
                await AppContainer.Container.Resolve<IAppCenterEventHandlerService>().PostExceptionAsync(exception);
            }
            finally
            {
                // Hides any loader still showing, including after an exception.
                UserDialogs.Instance.HideLoading();
            }
        }
        #endregion

        #region Method

        private void MakeItAppearSelected(Button buttonInQuestion, StackLayout container)
        {
            //Selected button changes
            buttonInQuestion.BorderColor = Theme.Green;
            buttonInQuestion.TextColor = Theme.Green;
            buttonInQuestion.BorderWidth = 2;
            buttonInQuestion.FontAttributes = FontAttributes.Bold;

            //Reset other buttons 
            var otherButtons = container.Children.Where(but => but.ClassId != buttonInQuestion.ClassId);
            // Every other child is reset to the default black style with a border of 1; buttons
            // are matched by ClassId, not by reference.
            foreach (Button but in otherButtons)
            {
                but.BorderColor = Color.Black;
                but.TextColor = Color.Black;
                but.BorderWidth = 1;
                but.FontAttributes = FontAttributes.None;
            }
        }

        private async Task GoNextScreen()
        {
            // For InconnuLue, a selection only highlights the button and never opens Sortie.
            if (_typeDeSortie != NotificationType.InconnuLue)
                await Navigation.PushAsync(new Sortie(_melrezaList, _troupeau, _typeDeSortie));
        }

        #endregion
    }
}

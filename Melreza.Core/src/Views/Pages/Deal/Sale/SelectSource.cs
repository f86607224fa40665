/*
 * Lets the current user pick the source of animals for a sale. It shows one button for each of the
 * user's herds that has animals, then one button for each lot not in quarantine. The constructor
 * loads the lots and the user synchronously, builds the buttons through Init and highlights the
 * first one. A click treats the button's ClassId first as a herd id and otherwise as a lot Guid
 * whose animals are then loaded. An unblocked herd or a non-empty lot opens the Source page, with
 * _melrezaList and _troupeau carrying the choice from the click handler to GoNextScreen.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Autofac;
using Melreza.Core.BU.Interface;
using Melreza.Core.Common.Scheme;
using Melreza.Core.Localisation;
using Melreza.Core.Models;
using Melreza.Core.Views.CustomControls;
using SyneRex.CoreShared.DependencyInjection;
using SyneRex.CoreShared.Logger;
using SyneRex.CoreShared.Managers;
using SyneRex.CoreShared.Models;
using Acr.UserDialogs;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Melreza.Core.Views.Pages.Deal.Sale
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SelectSource : ContentPage
    {
        private IMelrezaManager _melrezaManager;
        private List<MelrezaEntity> _melrezaList;
        private List<LotEntity> _listLot;
        private UserEntity _user;
        private string _troupeau;

        public SelectSource()
        {
            InitializeComponent();

            _melrezaList = new List<MelrezaEntity>();

            // Task.Run(...).Result blocks the constructor until the lots arrive; they are fetched
            // once for each page instance.
            _listLot = Task.Run(() => AppContainer.Container.Resolve<ILotManager>().GetAllNotInQuarantine()).Result;

            _melrezaManager = AppContainer.Container.Resolve<IMelrezaManager>();

            _user = Task.Run(() => AppContainer.Container.Resolve<IUserManager>().GetUser("CurrentUser")).Result;

            // Init is not awaited, but when the user has herds it reaches no await before adding
            // the buttons, and its data call blocks. So the buttons already exist at the check
            // below. With no herds it awaits the alert, adds no buttons, and nothing is
            // highlighted.
            Init();

            if (ContainerMelrezaSource.Children.Count > 0)
            {
                MakeItAppearSelected((Button)ContainerMelrezaSource.Children[0], ContainerMelrezaSource);
            }
        }

        protected override void OnDisappearing()
        {
            // This also runs when Source is pushed on top of this page. That page keeps its own
            // copy of the list.
            _melrezaList.Clear();
            
            base.OnDisappearing();
        }

        private async Task Init()
        {
            // Only herds whose NumeroOperateur equals the current user's Numero_Operateur are
            // kept.
            var listTroupeau = Task.Run(() => AppContainer.Container.Resolve<ITroupeauManager>().GetAll()).Result.Where(t => t.NumeroOperateur == _user.Numero_Operateur).ToList();
            
            switch (listTroupeau.Count)
            {
                // With zero herds the lot loop is skipped as well, so no lot buttons appear even
                // if lots exist.
                case 0:
                    await DisplayAlert(AppResources.GenericError, AppResources.AlertNoTroupeau, AppResources.BoutonOk);
                    break;
                default:
                    foreach (var troupeau in listTroupeau)
                    {
                        // Herds without animals get no button.
                        if(troupeau.AnimalCount > 0)
                        {
                            var button = new DefaultButton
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
                        // ClassId holds the lot Guid as a string, which Button_Clicked parses back
                        // with Guid.Parse.
                        var button = new DefaultButton
                        {
                            Text = lot.Nom,
                            ClassId = lot.Id.ToString()
                        };

                        button.Clicked += Button_Clicked;
                        ContainerMelrezaSource.Children.Add(button);
                    }

                    break;
            }
        }

        private async void Button_Clicked(object sender, EventArgs e)
        {
            try
            {
                using (var loader = UserDialogs.Instance.Loading(AppResources.AlertPleaseWait, () => { }, AppResources.GenericCancel))
                {
                    var buttonInQuestion = (DefaultButton)sender;
                    
                    // The herd list is read again on every click. Any ClassId equal to one of the
                    // user's herd ids follows the herd path below.
                    var troupeauInQuestion = Task.Run(() => AppContainer.Container.Resolve<ITroupeauManager>().GetAll()).Result.Where(t => t.NumeroOperateur == _user.Numero_Operateur).ToList().FirstOrDefault(tr => tr.Id == buttonInQuestion.ClassId);

                    switch (troupeauInQuestion)
                    {
                        case null:
                            // Guid.Parse throws on a ClassId that is not a Guid. The catch below
                            // then posts the exception.
                            _melrezaList = await _melrezaManager.GetAllFromLotNumber(Guid.Parse(buttonInQuestion.ClassId));

                            switch (_melrezaList.Any())
                            {
                                case true:
                                    // The herd number is taken from the first animal of the lot.
                                    // For example, a lot holding animals from herds A then B
                                    // passes A.
                                    _troupeau = _melrezaList[0].NumeroDeTroupeau;
                                    await GoNextScreen();
                                    break;
                                case false:
                                    // The loader is hidden first so it does not sit over the
                                    // alert.
                                    loader.Hide();
                                    await UserDialogs.Instance.AlertAsync(AppResources.AlertNoAnimalInTheLot);
                                    break;
                            }

                            break;
                        default:
                            if (!troupeauInQuestion.IsBlocked())
                            {
                                // This path leaves _melrezaList as it is, so the next page gets
                                // its current contents.
                                _troupeau = troupeauInQuestion.Id;

                                await GoNextScreen();
                            }
                            else
                            {
                                loader.Hide();
                                await UserDialogs.Instance.AlertAsync(AppResources.AlertLeStatusIBRPermetPasMovement);
                            }
                            break;
                    }
                    
                    // This runs after the navigation or the alert returns, so the pressed button
                    // shows as selected when the user comes back.
                    MakeItAppearSelected(buttonInQuestion, ContainerMelrezaSource);
                }
            }
            catch (Exception e2)
            {
                await AppContainer.Container.Resolve<IAppCenterEventHandlerService>().PostExceptionAsync(e2);
            }
            finally
            {
                // Runs on every path, including after an exception, so the loading dialog never
                // stays open.
                UserDialogs.Instance.HideLoading();
            }
        }

        private void MakeItAppearSelected(Button buttonInQuestion, StackLayout container)
        {
            // A dynamic resource lets the selected button's colours follow the current theme.
            buttonInQuestion.SetDynamicResource(Button.BorderColorProperty, "PageBackgroundColor");
            buttonInQuestion.SetDynamicResource(Button.TextColorProperty, "PageBackgroundColor");
            buttonInQuestion.BorderWidth = 2;
            buttonInQuestion.FontAttributes = FontAttributes.Bold;

            // Buttons are matched by ClassId, not by reference. Every other child is cast to
            // Button, so the container must hold only buttons.
            var listOfButton = container.Children.Where(but => but.ClassId != buttonInQuestion.ClassId);
            
            foreach (var button in listOfButton)
            {
                ((Button)button).BorderColor = Color.Black;
                ((Button)button).TextColor = Color.Black;
                ((Button)button).BorderWidth = 1;
                ((Button)button).FontAttributes = FontAttributes.None;
            }
        }

        private async Task GoNextScreen()
        {
            // ToList hands the next page its own list, so clearing _melrezaList in OnDisappearing
            // does not empty it.
            await Navigation.PushAsync(new Source(_melrezaList.ToList(), _troupeau));
        }
    }
}

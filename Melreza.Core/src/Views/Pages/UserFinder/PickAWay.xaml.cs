/*
 * Shows the saved favorites whose user type matches the requested types as tappable buttons, and
 * lets the user choose one of them, choose themselves, or search through a popup. Every choice
 * path sets TheChosenOne, raises WhenIMadeMyChoice and then pops the page, so a caller subscribes
 * to the event and reads TheChosenOne. Both constructors load favorites synchronously from the
 * favorites manager before Init builds the buttons. Init also loads the current user, which the
 * self choice needs. A collapsible frame animates between its measured full height and the height
 * of its inner stack.
 */
using Autofac;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using SyneRex.CoreShared.Common.Enum;
using System.Linq;
using Melreza.Core.Models;
using SyneRex.CoreShared.DependencyInjection;
using SyneRex.CoreShared.Models;
using SyneRex.CoreShared.Logger;
using Melreza.Core.BU.Interface;
using SyneRex.CoreShared.Managers;
using Enumerator = SyneRex.CoreShared.Common.Enum.Enumerator;
using Melreza.Core.Views.CustomControls;
using SyneRex.CoreShared.Common.Constant;
using Melreza.Core.Common.Scheme;
using Melreza.Core.Localisation;
using Rg.Plugins.Popup.Extensions;

namespace Melreza.Core.Views.Pages.UserFinder
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PickAWay : ContentPage
    {
        private Enumerator.UserType _userType;
        private Enumerator.UserType _userType2;
        private List<Enumerator.UserType> _userTypeList;
        private UserEntity _me;
        private List<FavoriEntity> _favoriList;
        private IFavoriManager _favoriManager;
        /// <summary>
        /// Null until a choice is made. The search popup handler only accepts a choice while this
        /// is still null.
        /// </summary>
        public FavoriEntity TheChosenOne;
        private string _img;
        /// <summary>
        /// Full height of the frame, recorded on the first toggle and used to expand it again after
        /// a collapse.
        /// </summary>
        public double HeightOfFrame { get; set; }

        public event EventHandler WhenIMadeMyChoice;

        /// <summary>
        /// Collects favorites matching any type in the list. A favorite matching several types is
        /// gathered once per match and deduplicated afterwards.
        /// </summary>
        public PickAWay(List<Enumerator.UserType> userTypeList, bool showMySelf = false)
        {
			InitializeComponent();
            InitVisual();
            this._userTypeList = userTypeList;
            _favoriList = new List<FavoriEntity>();
            _favoriManager = AppContainer.Container.Resolve<IFavoriManager>();
         
            foreach (Enumerator.UserType typ in _userTypeList)
            {
                // HasFlag means a favorite with combined type flags matches each of those flags,
                // so it can be added more than once here.
                _favoriList.AddRange(Task.Run(() => _favoriManager.GetAll()).Result.Where(fav => fav.UserType.HasFlag(typ)).OrderBy(x => x.UserType).ToList());
            }

            // Keeps the first favorite collected for each NumeroOperateur. For example, an
            // operator found under two types yields a single button.
            _favoriList = (_favoriList.Distinct().GroupBy(f => f.NumeroOperateur).Select(f => f.FirstOrDefault())).ToList();

            Init(showMySelf);
        }


        /// <summary>
        /// Leaves _userTypeList null, and that null is what SearchButton_Clicked passes to
        /// PopupUser.
        /// </summary>
        public PickAWay(Enumerator.UserType userType,Enumerator.UserType userType2, bool showMySelf = false)
        {
            try
            {
                InitializeComponent();
                InitVisual();
                this._userTypeList = null;
                this._userType = userType;
                this._userType2 = userType2;
                _favoriManager = AppContainer.Container.Resolve<IFavoriManager>();
                // Keeps favorites matching either flag, ordered by UserType, in a single pass with
                // no grouping.
                _favoriList = Task.Run(() => _favoriManager.GetAll()).Result.Where(fav => fav.UserType.HasFlag(userType) || fav.UserType.HasFlag(userType2)).OrderBy(x => x.UserType).ToList();
                Init(showMySelf);
            }
            catch (Exception ex)
            {

            }
        }
        private void InitVisual()
        {
            SearchButton.Text = AppResources.BoutonRechercher;
            FavoriButtonHiddenText.Text = AppResources.MenuFavori;
        }
        private void Init(bool showMySelf)
        {
            FavoriButtonHiddenText.Text = AppResources.MenuFavori;
            SearchButton.Text = AppResources.BoutonRechercher;
            MeButton.Text = AppResources.LabelMe;
            NavigationPage.SetTitleIcon(this, "search_white.png");
            // The current user is read here because Me_Clicked needs their operator number.
            _me = Task.Run(() => AppContainer.Container.Resolve<IUserManager>().GetUser("CurrentUser")).Result;
            this.Title = "";

            // Favorites without a Nom get no button.
            foreach (FavoriEntity favori in _favoriList.ToList())
            {
                if(favori.Nom != null)
                {
                    // The favorite Id is stored on the button, and Button_Clicked uses it to
                    // reload the favorite.
                    ContentButtonPage btn = new ContentButtonPage(favori.Nom, GenerateSecondLine(favori), favori.Id, null, GenerateThirdLine(favori));
                    btn.Clicked += Button_Clicked;
                    FavorisContainer.Children.Add(btn);
                }
            }

            if (showMySelf)
            {
                MeButton.IsVisible = true;
            }
        }

        private string GenerateSecondLine(FavoriEntity favori)
        {
            if (favori.UserType.HasFlag(Enumerator.UserType.Producteur) && favori.TroupeauList.Count > 0)
            {
                return Constant.UserType(favori.UserType.ToString());
            }
            else
            {
                return (Constant.UserType(favori.UserType.ToString()));
            }
        }
        /// <summary>
        /// Switches on the exact UserType, so combined flag values fall to default and return null.
        /// A producer with 3 herds gives "3 " plus the herd label. With a single herd it gives that
        /// herd's Id, and with none it gives no line.
        /// </summary>
        private string GenerateThirdLine(FavoriEntity favori)
        {
            switch (favori.UserType)
            {
                case Enumerator.UserType.Producteur:
                    if (favori.TroupeauList.Count > 1)
                    {
                        return (favori.TroupeauList.Count).ToString()+" "+ AppResources.LabelTroupeau;
                    }
                    else if (favori.TroupeauList.Count == 1)
                    {
                        return (favori.TroupeauList[0].Id);
                    }
                    else
                    {
                        return null;
                    }
                    
                case Enumerator.UserType.TransporteurFRM:
                    if(favori.VehiculesList.Any())
                    {
                        return (favori.VehiculesList.Count).ToString() + " " + AppResources.LabelVehicule;
                    }
                    else
                    {
                        return null;
                    }
                case Enumerator.UserType.Abattoir:
                    if (favori.EtablissementList.Any())
                    {
                        return (favori.EtablissementList.Count).ToString() + " " + AppResources.LabelAbattoir;
                    }
                    else
                    {
                        return null;
                    }
                default:
                    return null;
            }
        }

        private void SearchButton_Clicked(object sender, EventArgs e)
        {
            PopupUser pop = new PopupUser(_userTypeList);
            pop.PropertyChanged += SearchPopUp_PropertyChanged;
            Navigation.PushPopupAsync(pop);
        }

        /// <summary>
        /// Runs on every property change of the popup. It acts only when the popup has a chosen
        /// favorite and this page has none yet, so repeated notifications neither raise the event
        /// nor pop the page twice.
        /// </summary>
        private async void SearchPopUp_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            try
            {
                FavoriEntity chosenOne = ((PopupUser)sender).TheChosenOne;
                if (chosenOne != null && TheChosenOne == null)
                {
                    TheChosenOne = chosenOne;
                    WhenIMadeMyChoice?.Invoke(this, e);
                    await Navigation.PopAsync();
                }
            }
            catch (Exception ex)
            {
                await AppContainer.Container.Resolve<IAppCenterEventHandlerService>().PostExceptionAsync(ex);
            }
        }

        /// <summary>
        /// Builds a favorite for the current user, holding only the vehicles whose
        /// User_NumeroOperateur matches them. The resulting favorite has no Id.
        /// </summary>
        private async void Me_Clicked(object sender, EventArgs e)
        {
            //appel au model default de favori
            IEnumerable<VehiculeEntity> allvcl = Task.Run(() => AppContainer.Container.Resolve<IVehiculeManager>().GetAll()).Result;
            List<VehiculeEntity> vhclList = allvcl.Where(t => t.User_NumeroOperateur == _me.Numero_Operateur).ToList();
            TheChosenOne = new FavoriEntity { NumeroOperateur = _me.Numero_Operateur, Nom = AppResources.LabelMe, VehiculesList = vhclList};
            WhenIMadeMyChoice?.Invoke(this, e);
            await Navigation.PopAsync();
        }

        /// <summary>
        /// Toggles the frame. The first call records its full height. If the frame is shorter than
        /// that, it expands back to full height while the button rotates to -360. Otherwise it
        /// collapses to the stack height and the button rotates to 180.
        /// </summary>
        private void FavoriDeployButton_Clicked(object sender, EventArgs e)
        {
            // Stops any running "invis" animation so that two height animations don't fight over
            // HeightRequest.
            AnimationExtensions.AbortAnimation(FrameExtContainer, "invis");

            if (HeightOfFrame < 1)
            {
                HeightOfFrame = FrameExtContainer.Height;
            }

            var startingHeight = FrameExtContainer.Height;
            var endingHeight = GetEndingHeight();

            var rotation = 180.0;

            if (FrameExtContainer.Height < HeightOfFrame)
            {
                rotation = -360;
                endingHeight = HeightOfFrame;
            }

            Task.Run(() => FavoriButtonHidden.RotateTo(rotation, 1000, Easing.CubicInOut));
            // Animates HeightRequest from the current height to the target over 1000 ms, at a 16
            // ms frame rate.
            FrameExtContainer.Animate("invis", (input) => { FrameExtContainer.HeightRequest = input; }, startingHeight,
            endingHeight, 16, 1000, Easing.CubicInOut);
        }

        private double GetEndingHeight()
        {
            // The collapsed height is the ControlStack height plus 4. For example, a 60-unit stack
            // gives 64.
            var newHeight = ControlStack.Height;

            newHeight = newHeight + 4;

            return newHeight;
        }

        /// <summary>
        /// Reloads the favorite from the manager by the button's ObjectId instead of reusing the
        /// list entry.
        /// </summary>
        private async void Button_Clicked(object sender, EventArgs e)
        {
            Guid id = ((ContentButtonPage)sender).ObjectId;
            TheChosenOne = await _favoriManager.Get(id);
            WhenIMadeMyChoice?.Invoke(this, e);
            await Navigation.PopAsync();
        }
    }
}

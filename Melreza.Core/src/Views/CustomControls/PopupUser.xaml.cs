/*
 * Shows a popup that searches users by text and lets the user pick one entry to keep as a
 * favourite. The constructor chosen sets which user types are searched: either one pair passed to
 * a single search call, or a list searched one type at a time. Pressing enter runs the search,
 * rebuilds the button list from the deduplicated results and logs the query. Tapping a result
 * loads herds for producers, then asks whether to store the entry. After that dialog, SaveAndClose
 * puts the entry in TheChosenOne and closes every popup with a collapse animation.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using SyneRex.CoreShared.Common.Constant;
using UserType = SyneRex.CoreShared.Common.Enum.Enumerator.UserType;
using NotificationStatus = SyneRex.CoreShared.Common.Enum.Enumerator.NotificationStatus;
using SyneRex.CoreShared.DependencyInjection;
using SyneRex.CoreShared.Logger;
using SyneRex.CoreShared.Managers;
using Autofac;
using Melreza.Core.BU.Interface;
using Melreza.Core.Common.Scheme;
using Melreza.Core.Localisation;
using Melreza.Core.Models;
using Rg.Plugins.Popup.Extensions;
using Rg.Plugins.Popup.Pages;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Melreza.Core.Views.CustomControls
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PopupUser : PopupPage
    {
        /// <summary>
        /// The entry matched from the last tapped result button. Callers should read TheChosenOne,
        /// which is only set once the save dialog has been answered.
        /// </summary>
        public FavoriEntity Selected { get; set; }
        /// <summary>
        /// Holds the results currently shown as buttons. Button_Clicked looks up a tapped button's
        /// id in this list, so it must match the contents of MainStack.
        /// </summary>
        private List<FavoriEntity> _listFavori { get; set; }
        private IAppCenterEventHandlerService _appCenterEventHandlerService;

        private IFavoriManager _favoriManager;
        /// <summary>
        /// _userType and _userType2 are used only when _userTypeList is null, and are passed
        /// together to a single search.
        /// </summary>
        private UserType _userType { get; set; }
        private UserType _userType2 { get; set; }
        private int _totalResult;
        /// <summary>
        /// Maximum number of result buttons drawn. Any extra results are replaced by one notice row
        /// showing the total.
        /// </summary>
        private const int SEARCHLIMIT = 40;

        public string Animal_Subtype_Origine { get; set; }
        public FavoriEntity TheChosenOne { get; set; }

        public Boolean HasMoreResult { get; set; }

        /// <summary>
        /// When not null, the search path changes to one query per listed type. The producer check
        /// in Button_Clicked also reads this list.
        /// </summary>
        private List<UserType> _userTypeList;

        public PopupUser()
        {
            InitializeComponent();
            _favoriManager = AppContainer.Container.Resolve<IFavoriManager>();
            _appCenterEventHandlerService = AppContainer.Container.Resolve<IAppCenterEventHandlerService>();
            Selected = new FavoriEntity();
            _listFavori = new List<FavoriEntity>();
            SearchText.Keyboard = Keyboard.Create(KeyboardFlags.CapitalizeCharacter); // on le place ici pour new qu'une fois
        }

        /// <summary>
        /// Searches with two types in one call. Both may be the same value.
        /// </summary>
        public PopupUser(UserType userType, UserType userType2) : this()
        {
            _userType = userType;
            _userType2 = userType2;
        }

        /// <summary>
        /// Searches each listed type separately and merges the results.
        /// </summary>
        public PopupUser(List<UserType> userTypeList) : this()
        {
            _userTypeList = userTypeList;
        }

        private async void Close_Tapped(object sender, EventArgs e)
        {
            CloseAllPopup();
        }

        /// <summary>
        /// Returning false keeps the popup open when the background is tapped. The close image is
        /// the way to dismiss it.
        /// </summary>
        protected override bool OnBackgroundClicked()
        {
            return false;
        }

        private async void SearchText_EnterKey(object sender, EventArgs args)
        {
            // Requires at least four characters. For example, "ABCD" searches, while "ABC" does
            // nothing and leaves the previous results on screen.
            if (SearchText.Text?.Length > 3)
            {
                try
                {
                    await IsRunning.FadeTo(1, 300);
                    // Blocks touches on the page while the search runs. The finally block turns
                    // them back on, even if the search throws.
                    InputTransparent = true;

                    if (_userTypeList == null)
                    {
                        var result = new List<FavoriEntity>();
                        // Keeps one entry per NumeroOperateur, the first seen in the returned
                        // order. HasMoreResult is based on this deduplicated count. For example,
                        // 45 unique operators gives 40 buttons plus the notice row.
                        result = (await _favoriManager.Search(SearchText.Text, _userType, _userType2))
                            .Distinct()
                            .GroupBy(fav => fav.NumeroOperateur)
                            .Select(f => f.FirstOrDefault()).ToList();
                        _totalResult = result.Count();
                        HasMoreResult = _totalResult > SEARCHLIMIT;

                        _listFavori = result.Take(SEARCHLIMIT).ToList();
                    }
                    else
                    {
                        var result = new List<FavoriEntity>();

                        // Types are queried one after another and their results are appended in
                        // list order. An operator returned under several types therefore appears
                        // more than once until the grouping below.
                        foreach (var userType in _userTypeList)
                        {
                            var searchResult = await _favoriManager.Search(SearchText.Text, userType, userType);
                            result.AddRange(searchResult);
                        }

                        // Here the total is counted over the merged raw results, before grouping
                        // by NumeroOperateur. The number shown in the notice and HasMoreResult
                        // both come from this count.
                        _totalResult = result.Count();
                        HasMoreResult = _totalResult > SEARCHLIMIT;
                        _listFavori = result.Distinct().GroupBy(fav => fav.NumeroOperateur).Select(f => f.FirstOrDefault())
                            .ToList().Take(SEARCHLIMIT).ToList();
                    }

                    MainStack.Children.Clear();
                    
                    foreach (var f in _listFavori)
                    {
                        // The entry's Id is passed as the button's object id so Button_Clicked can
                        // find the entry again. The first line is the name, and the second and
                        // third lines come from the helpers below.
                        var page = new ContentButtonPage(f.Nom, GenerateSecondLine(f), f.Id,
                            null, GenerateThirdLine(f), 
                            NotificationStatus.Active, null, null);
                        page.Clicked += Button_Clicked;
                        MainStack.Children.Add(page);
                    }

                    if (HasMoreResult)
                    {
                        // The notice row has no object id and gets no Clicked handler, so tapping
                        // it does nothing.
                        var page = new ContentButtonPage(AppResources.AlertMoreResult + " (" + _totalResult.ToString() + ")",
                            AppResources.PreciseSearch, null,
                            null, null, 
                            NotificationStatus.Active, null, null);
                        page.SetColorFirstLine(Color.OrangeRed);
                        page.SetColorSecondLine(Color.OrangeRed);
                        MainStack.Children.Add(page);
                    }

                    // The info panel opens by itself when the search finds nothing.
                    InfoStack.IsVisible = !_listFavori.Any();

                    await _appCenterEventHandlerService.TrackEvent("SearchUser",
                        new Dictionary<string, string>
                        {
                            {
                                "STATUS",
                                $"{_listFavori.Count} user(s) found"
                            },
                            {
                                "Query",
                                $"{this.SearchText.Text} | {_userType} | {_userType2}"
                            },
                            {
                                "USER",
                                (await AppContainer.Container.Resolve<IUserManager>().GetUser("CurrentUser")).Username
                            }
                        });
                }
                catch (Exception e)
                {
                    // Any failure, including the tracking call, is only reported to the exception
                    // service. The finally block still restores the spinner and touch input.
                    await AppContainer.Container.Resolve<IAppCenterEventHandlerService>().PostExceptionAsync(e);
                }
                finally
                {
                    await IsRunning.FadeTo(0, 300);
                    InputTransparent = false;
                }
            }
        }

        private string GenerateSecondLine(FavoriEntity favori)
        {
            if(favori.UserType.HasFlag(UserType.Producteur) && favori.TroupeauList.Count > 0)
            {
                int countTroupeau = favori.TroupeauList.Count;
                // Uses the text before the first space of the enum's name as the key for
                // Constant.UserType.
                return Constant.UserType(favori.UserType.ToString().Split(' ')[0]);
            }
            else
            { 
                return Constant.UserType(favori.UserType.ToString().Split(' ')[0]);
            }
        }

        private string GenerateThirdLine(FavoriEntity favori)
        {
            // Matches exact values, so an entry with a combination of flags falls to default and
            // gets no third line. For example, a Producteur with 3 herds shows "3 " plus the herd
            // label, and one with a single herd shows that herd's Id.
            switch (favori.UserType)
            {
                case UserType.Producteur:
                    if (favori.TroupeauList.Count > 1)
                    {
                        return favori.TroupeauList.Count + " " + AppResources.LabelTroupeau;
                    }
                    else if (favori.TroupeauList.Count == 1)
                    {
                        return favori.TroupeauList[0].Id;
                    }
                    else
                    {
                        return null;
                    }

                case UserType.Vehicule:
                    if (favori.VehiculesList.Any())
                    {
                        return favori.VehiculesList.Count + " " + AppResources.LabelVehicule;
                    }
                    else
                    {
                        return null;
                    }

                case UserType.Abbatoir:
                    if (favori.EtablissementList.Any())
                    {
                        return favori.EtablissementList.Count + " " + AppResources.LabelAbattoir;
                    }
                    else
                    {
                        return null;
                    }
                default:
                    {
                        return null;
                    }
            }
        }
            
        private async void Button_Clicked(object sender, EventArgs e)
        {
            try
            {
                // The tapped button's ObjectId is matched against the shown entries' Id.
                this.Selected = _listFavori.FirstOrDefault(fav => fav.Id == ((ContentButtonPage) sender).ObjectId);
                // On a choisit un produteur
                if (Selected.UserType.HasFlag(UserType.Producteur))
                {
                    // Always reloads herds by operator number before any check, replacing whatever
                    // list the search returned.
                    var troupeauxEntities = await AppContainer.Container.Resolve<ITroupeauManager>().DownloadFromFavori(Selected.NumeroOperateur);
                    Selected.TroupeauList = troupeauxEntities;

                    // Stops with an alert only when no herds were found and no type other than
                    // Producteur is allowed. For example, with a list of [Producteur,
                    // Transporteur] and no herds, the code goes on to the type checks below
                    // instead of stopping.
                    if (!(Selected.TroupeauList != null && Selected.TroupeauList.Any()) &&
                        (_userTypeList == null || !_userTypeList.Any(u => u != UserType.Producteur)))
                    {
                        await Acr.UserDialogs.UserDialogs.Instance.AlertAsync(AppResources.AlertNoTroupeauCompatible);

                        return;
                    }

                    // A producer with herds is offered for saving right away, without reaching the
                    // type checks below.
                    if (Selected?.TroupeauList.Any() == true)
                    {
                        await SaveAndClose(Selected);
                        return;
                    }
                }

                // Producers without herds reach this point only when other types are allowed, and
                // are then saved only if they also carry one of these flags.
                if (Selected.UserType.HasFlag(UserType.Transporteur) ||
                    Selected.UserType.HasFlag(UserType.Commercant) ||
                    Selected.UserType.HasFlag(UserType.Abbatoir) ||
                    Selected.UserType.HasFlag(UserType.Marchant))
                {
                    await SaveAndClose(Selected);
                }
                else if (Selected.UserType.HasFlag(UserType.Vehicule))
                {
                    await SaveAndClose(Selected);
                }
            }
            catch (Exception ex)
            {
                await AppContainer.Container.Resolve<IAppCenterEventHandlerService>().PostExceptionAsync(ex);
            }
        }

        private void InfoButton_Clicked(object sender, EventArgs e)
        {
            InfoStack.IsVisible = !InfoStack.IsVisible;
        }

        private async Task SaveAndClose(FavoriEntity favori)
        {
            // The dialog's answer decides how the entry is stored. In both cases the popup closes
            // afterwards.
            var boolResult = await Acr.UserDialogs.UserDialogs.Instance.ConfirmAsync(AppResources.AlertSaveThisFavorite,
                "❤️", AppResources.BoutonEnregistrer, AppResources.BoutonNo);

            if (boolResult)
            {
                // Saves locally first, then pushes. The toast and the tracking event need both
                // steps to succeed, but a failure still closes the popup without a message.
                var resultLocal = await _favoriManager.InsertOrUpdate(favori);
                var resultOnline = await _favoriManager.Push();
                if (resultLocal && resultOnline)
                {
                    _appCenterEventHandlerService.TrackEvent("FavoriAddedEvent",
                        new Dictionary<string, string>
                        {
                            {
                                "USER",
                                (await AppContainer.Container.Resolve<IUserManager>().GetUser("CurrentUser")).Username
                            },
                            {"FavoriUserType", favori.UserType.ToString()}
                        });

                    Acr.UserDialogs.UserDialogs.Instance.Toast(AppResources.AlertFavSaved, TimeSpan.FromSeconds(6));
                }
            }
            else
            {
                // Declining still writes the entry, with IsUserFavorite cleared. The flag is
                // cleared on both the argument and Selected, which are the same object when called
                // from Button_Clicked.
                favori.IsUserFavorite = false;
                await _favoriManager.InsertOrUpdate(favori);
                Selected.IsUserFavorite = false;
            }

            // Set before closing so it is ready when the popups are removed.
            this.TheChosenOne = this.Selected;
            CloseAllPopup();
        }

        private async void SaveButton_Clicked(object sender, EventArgs e)
        {
        }

        protected override async void OnAppearing()
        {
            base.OnAppearing();

            // -1 clears any height left by an earlier close animation, which ends at 80, so the
            // frame sizes to its content again.
            this.FrameContainer.HeightRequest = -1;

            // Start values for the entrance. Each stage below animates these back to scale 1,
            // opacity 1 and rotation 0.
            CloseImage.Rotation = 30;
            CloseImage.Scale = .3;
            CloseImage.Opacity = 0;

            Img.Scale = .3;
            Img.Opacity = 0;

            MainContainer.Scale = .3;
            MainContainer.Opacity = 0;

            ControlStack.Scale = .3;
            ControlStack.Opacity = 0;

            Container.TranslationX = Container.TranslationX = -10;
            Container.Opacity = Container.Opacity = 0;

            uint openDuration = 400;

            // The three stages run one after another: container and image, then main content, then
            // controls and close image.
            await Task.WhenAll(
                Container.TranslateTo(0, 0, openDuration, Easing.SpringOut),
                Container.FadeTo(1, openDuration - 150),
                Img.ScaleTo(1, 250),
                Img.FadeTo(1, 250)
            );

            await Task.WhenAll(
                MainContainer.ScaleTo(1, 250),
                MainContainer.FadeTo(1, 250)
            );

            await Task.WhenAll(
                ControlStack.ScaleTo(1, 250),
                ControlStack.FadeTo(1, 250),
                CloseImage.FadeTo(1, 250),
                CloseImage.ScaleTo(1, 250, Easing.SpringOut),
                CloseImage.RotateTo(0, 250)
            );

            // Focus comes after the animations so the keyboard opens on a fully shown popup.
            this.SearchText.Focus();
        }

        private async void CloseAllPopup()
        {
            var taskSource = new TaskCompletionSource<bool>();
            // The height is captured before fading so the collapse starts from the frame's current
            // size.
            var currentHeight = FrameContainer.Height;

            await MainContainer.FadeTo(0, 250);

            await Task.WhenAll(
                ControlStack.FadeTo(0, 250),
                CloseImage.FadeTo(0, 250),
                CloseImage.ScaleTo(0, 250, Easing.SpringOut)
            );

            // Animates HeightRequest from the current height down to 80 over 250 ms, one step
            // every 16 ms. When it finishes, the callback waits 300 ms and then completes the task
            // source.
            this.FrameContainer.Animate("HideAnimation", d => FrameContainer.HeightRequest = d, currentHeight, 80, 16,
                250, Easing.Linear, async (d, b) =>
                {
                    await Task.Delay(300);
                    taskSource.TrySetResult(true);
                });

            // Waits for the animation callback, so popups are only removed after the collapse
            // finishes.
            await taskSource.Task;

            // Removes every popup on the navigation stack, not only this one.
            await Navigation.PopAllPopupAsync();
            return;
        }
    }
}

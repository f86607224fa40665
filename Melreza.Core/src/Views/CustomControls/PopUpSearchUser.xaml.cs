/*
 * A search popup for finding users: it queries by name or number, shows the matches as tappable
 * buttons and, once one is picked, loads that entry's related data and offers to save it as a
 * favourite. The constructors decide which user types are searched: either a fixed pair or a list
 * searched one type at a time. The enter-key handler fills `_ListFavori` and builds one button per
 * entry. `Button_Clicked` reads that same list back by `Id` and passes the entry to
 * `SaveAndClose`. Every exit path runs through `CloseAllPopup`, which plays the closing animation
 * and then pops all popups.
 */
using SyneRex.CoreShared.Common.Enum;
using SyneRex.CoreShared.DependencyInjection;
using SyneRex.CoreShared.Logger;
using SyneRex.CoreShared.Managers;
using Autofac;
using Microsoft.AppCenter.Analytics;
using Rg.Plugins.Popup.Animations;
using Rg.Plugins.Popup.Extensions;
using Rg.Plugins.Popup.Pages;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Acr.UserDialogs;
using Melreza.Core.BU.Interface;
using Melreza.Core.Common.Scheme;
using Melreza.Core.Models;
using Melreza.Core.Localisation;

namespace Melreza.Core.Views.CustomControls
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class PopUpSearchUser : PopupPage
	{
		/// <summary>
		/// The entry picked from the current result list. It starts as an empty `FavoriEntity` and
		/// is replaced on each result tap.
		/// </summary>
		public FavoriEntity Selected { get; set; }
        private IFavoriManager _favoriManager;
		/// <summary>
		/// Results of the most recent search, one per operator number. The buttons map back to
		/// these entries through `Id`.
		/// </summary>
		List<FavoriEntity> _ListFavori { get; set; }
        /// <summary>
        /// With `_userType2`, this is the type pair passed to `Search` when `_userTypeList` is
        /// null. The parameterless constructor leaves both at the enum's default value.
        /// </summary>
        SyneRex.CoreShared.Common.Enum.Enumerator.UserType _userType { get; set; }
        SyneRex.CoreShared.Common.Enum.Enumerator.UserType _userType2 { get; set; }

        /// <summary>
        /// When non-null, this takes precedence over the type pair in `SearchText_EnterKey`.
        /// </summary>
        List<Enumerator.UserType> _userTypeList;

        public string Animal_Subtype_Origine { get; set; }
        /// <summary>
        /// Set to `Selected` just before closing, whether or not saving was confirmed, so the
        /// opener can read the choice afterwards.
        /// </summary>
        public FavoriEntity TheChosenOne { get; set; }

		public PopUpSearchUser()
		{
			InitializeComponent();
			InitVisual();
			// Resolved from the Autofac container, so the container must be built before this page
			// is created.
			_favoriManager = AppContainer.Container.Resolve<IFavoriManager>();
			Selected = new FavoriEntity();
			_ListFavori = new List<FavoriEntity>();
		}
        /// <summary>
        /// Both overloads chain to `this()`, so the labels, the manager and the empty list exist
        /// before the search types are stored.
        /// </summary>
        public PopUpSearchUser(Enumerator.UserType userType, Enumerator.UserType userType2) : this()
        {
            _userType = userType;
            _userType2 = userType2;
        }
		public PopUpSearchUser(List<Enumerator.UserType> userTypeList) : this()
		{
			_userTypeList = userTypeList;
		}
		private void InfoButton_Clicked(object sender, EventArgs e)
		{
			InfoStack.IsVisible = !InfoStack.IsVisible;
		}

		private void InitVisual()
		{
			SearchLabel.Text = AppResources.LabelUnNumeroOuNom6Min;
			HelpTitle.Text = AppResources.LabelHelpSearch;
			NomLabel.Text = AppResources.LabelHelpSearchNom;
			TroupeauLabel.Text = AppResources.LabelHelpSearchTroupeau;
			OperateurLabel.Text = AppResources.LabelHelpSearchNumeroOperateur;
		}

		private async void SearchText_EnterKey(object sender, EventArgs args)
		{
			// Null text counts as empty. The query needs at least 4 characters; anything shorter only
			// shows the help panel.
			if ((SearchText.Text?.Length ?? 0) > 3)
			{
				try
				{
					// The loading overlay is hidden in the `finally` block, so it goes away even
					// when the search or the analytics call throws.
					UserDialogs.Instance.ShowLoading(AppResources.AlertPleaseWait, MaskType.Black);
					
					if (_userTypeList == null)
					{
						var list = await _favoriManager.Search(SearchText.Text, _userType, _userType2);
						// `Distinct`, then grouping by `NumeroOperateur` and keeping each group's
						// first entry, leaves one entry per operator number, capped at 10.
						// Example: five results, two of which share operator number 123, give four
						// buttons.
						_ListFavori = list.Distinct().GroupBy(fav => fav.NumeroOperateur).Select(f => f.FirstOrDefault()).Take(10).ToList();
					}
					else
					{
						// Each type in the list is searched separately, passing that type as both
						// arguments. The cap of 10 applies per type, so three types can give up to
						// 30 buttons. The list is emptied first, so a new search drops earlier
						// results.
						_ListFavori.Clear();
						foreach (var userType in _userTypeList)
						{
							_ListFavori.AddRange((await _favoriManager.Search(SearchText.Text, userType, userType)).Distinct().GroupBy(fav => fav.NumeroOperateur).Select(f => f.FirstOrDefault()).Take(10).ToList());
						}
					}

					// Buttons from the previous search are removed before the new ones are added.
					MainStack.Children.Clear();
					foreach (var favori in _ListFavori)
					{
                        ContentButtonPage button;
						// `Button_Clicked` finds the tapped entry by matching the button's
						// `ObjectId` against `Id`, which is why `favori.Id` is passed here.
						button  = new ContentButtonPage(favori.Nom, GenerateSecondLine(favori), favori.Id, null,
						GenerateThirdLine(favori), SyneRex.CoreShared.Common.Enum.Enumerator.NotificationStatus.Select);
						button.Clicked += Button_Clicked;
					    MainStack.Children.Add(button);
    				}
                    // The help panel is shown only when the search returned nothing.
                    InfoStack.IsVisible = !_ListFavori.Any();

                    var prop = new Dictionary<string, string>();
                    prop.Add("STATUS", $"{_ListFavori.Count} user(s) found");
                    prop.Add("Query", $"{SearchText.Text} | {_userType} | {_userType2}");
                    prop.Add("USER", (await AppContainer.Container.Resolve<IUserManager>().GetUser("CurrentUser")).Username);
                    Analytics.TrackEvent("SearchUser", prop);
				}
				catch (Exception ex)
				{
					// The exception is reported and not rethrown, so the popup stays open with
					// whatever buttons it already had.
					await AppContainer.Container.Resolve<IAppCenterEventHandlerService>().PostExceptionAsync(ex);
				}
				finally
				{
					UserDialogs.Instance.HideLoading();
				}
			}
			else
			{
				InfoStack.IsVisible = true;
			}
		}
        /// <summary>
        /// Both branches return the same value: the label that `Constant.UserType` gives for the
        /// text before the first space in the enum's name.
        /// </summary>
        string GenerateSecondLine(FavoriEntity favori)
		{
			if (favori.UserType.HasFlag(SyneRex.CoreShared.Common.Enum.Enumerator.UserType.User) &&
						favori.TroupeauList.Count > 0)
			{
				var troupeauCount = favori.TroupeauList.Count;
                return SyneRex.CoreShared.Common.Constant.Constant.UserType(favori.UserType.ToString().Split(' ')[0]);
			}
            return SyneRex.CoreShared.Common.Constant.Constant.UserType(favori.UserType.ToString().Split(' ')[0]);
        }

		/// <summary>
		/// The `switch` matches exact enum values, so a combined flags value falls to `default` and
		/// the button gets no third line. Example: a `User` with one troupeau shows that troupeau's
		/// `Id`; with three it shows "3" followed by the troupeau label.
		/// </summary>
		string GenerateThirdLine(FavoriEntity favori)
		{
			switch (favori.UserType)
			{
                case SyneRex.CoreShared.Common.Enum.Enumerator.UserType.User:
					if (favori.TroupeauList.Count > 1)
					{
						return favori.TroupeauList.Count + " " + AppResources.LabelTroupeau;
					}
					else if (favori.TroupeauList.Count == 1)
					{
						var test = favori.TroupeauList[0].Id;
						return favori.TroupeauList[0].Id;
					}
					else
					{
						return null;
					}

                case SyneRex.CoreShared.Common.Enum.Enumerator.UserType.Vehicule:
					if (!favori.VehiculesList.Any())
					{
						return null;
					}
                    else
					{
						return favori.VehiculesList.Count + " " + AppResources.LabelVehicule;
					}

                case SyneRex.CoreShared.Common.Enum.Enumerator.UserType.Abattoir:
					if (!favori.EtablissementList.Any())
					{
						return null;
					}
					else
					{
						return favori.EtablissementList.Count + " " + AppResources.LabelAbattoir;
					}
				default:
					return null;
			}
		}

        /// <summary>
        /// Flags are tested in order: `User`, `Abattoir`, `Vehicule`, then `Producteur` or
        /// `Marchand`. The first match wins, so an entry flagged both `User` and `Abattoir` only
        /// downloads troupeaux. If no flag matches, nothing happens and the popup stays open.
        /// </summary>
        async void Button_Clicked(object sender, EventArgs e)
        {
            try
            {
                Selected = _ListFavori.FirstOrDefault(fav => fav.Id == (sender as ContentButtonPage).ObjectId);
                if (Selected.UserType.HasFlag(Enumerator.UserType.User))
                {
                    // Downloaded by operator number, this replaces the troupeau list that came
                    // with the search result.
                    Selected.TroupeauList = await AppContainer.Container.Resolve<ITroupeauManager>().DownloadFromFavori(Selected.NumeroOperateur);

                    // With nothing compatible the user is alerted and the popup stays open, so
                    // another result can be picked.
                    if (Selected.TroupeauList == null || !Selected.TroupeauList.Any())
                    {
                        await UserDialogs.Instance.AlertAsync(AppResources.AlertNoTroupeauCompatible);
                    }
                    else
                    {
                        await SaveAndClose(Selected);
                    }
                    return;
                }
                if (Selected.UserType.HasFlag(Enumerator.UserType.Abattoir))
                {
                    Selected.EtablissementList = await AppContainer.Container.Resolve<IEtablissementManager>().DownloadFromFavori(Selected.NumeroOperateur);

                    if (Selected.EtablissementList == null || !Selected.EtablissementList.Any())
                    {
                        await UserDialogs.Instance.AlertAsync(AppResources.AlertNoFacility);
                    }
                    else 
                    {
                        await SaveAndClose(Selected);
                    }
                    return;
                }
                if (Selected.UserType.HasFlag(Enumerator.UserType.Vehicule))
                {
                    await SaveAndClose(Selected);
                    return;
                }
                if (Selected.UserType.HasFlag(Enumerator.UserType.Producteur) || Selected.UserType.HasFlag(Enumerator.UserType.Marchand))
                {
                    await SaveAndClose(Selected);
                    return;
                }
            }
            catch(Exception ex)
            {
                await AppContainer.Container.Resolve<IAppCenterEventHandlerService>().PostExceptionAsync(ex);
            }
        }

        /// <summary>
        /// Rewrites the entry's text in upper case. Any exception is reported instead of being
        /// thrown.
        /// </summary>
        private void MakeTextUpper(object sender, EventArgs e)
        {
            try
            {
                var entry = (Entry)sender;
                entry.Text = entry.Text.ToUpper();
            }
            catch(Exception ex)
            {
                AppContainer.Container.Resolve<IAppCenterEventHandlerService>().PostExceptionAsync(ex);
            }
        }

        /// <summary>
        /// Asks for confirmation before saving. Either answer ends with `TheChosenOne` being set
        /// and the popup closing; the answer only decides what is stored.
        /// </summary>
        async Task SaveAndClose(FavoriEntity favori)
        {
			if (await Acr.UserDialogs.UserDialogs.Instance.ConfirmAsync(Localisation.AppResources.AlertSaveThisFavorite, "?",
					Localisation.AppResources.BoutonEnregistrer, Localisation.AppResources.BoutonNo) == true)
			{
				// The non-short-circuit `&` evaluates both awaits, so `Push` runs even when
				// `InsertOrUpdate` returns false. The toast and analytics happen only when both
				// succeed.
				var test = await _favoriManager.InsertOrUpdate(favori) & await _favoriManager.Push(null,null);
				if (test)
				{
					var prop = new Dictionary<string, string>();
					prop.Add("USER", (await AppContainer.Container.Resolve<IUserManager>().GetUser("CurrentUser")).Username);
					prop.Add("FavoriUserType", favori.UserType.ToString());
					Analytics.TrackEvent("FavoriAddedEvent", prop);
					Acr.UserDialogs.UserDialogs.Instance.Toast(Localisation.AppResources.AlertFavSaved, TimeSpan.FromSeconds(6));
				}
			}
			else
			{
				// On refusal the entry is still stored, with its favourite flag cleared. When
				// called from `Button_Clicked`, `Selected` and `favori` are the same object.
				Selected.IsUserFavorite = false;
				favori.IsUserFavorite = false;
				await _favoriManager.InsertOrUpdate(favori);
			}
			TheChosenOne = Selected;
            CloseAllPopup();
        }

        private void SaveButton_Clicked(object sender, EventArgs e)
        {
            try
            {
                CloseAllPopup();
            }
            catch(Exception ex)
            {
                AppContainer.Container.Resolve<IAppCenterEventHandlerService>().PostExceptionAsync(ex);
            }
        }

		protected override bool OnBackButtonPressed()
		{
			CloseAllPopup();
			// Returning true consumes the hardware back press, so the popup closes through the
			// animated path instead.
			return true;
		}

		void Close_Tapped(object sender, EventArgs e)
		{
			CloseAllPopup();
		}

		protected override bool OnBackgroundClicked()
		{
			// Taps outside the frame do not close the popup.
			return false;
		}

		/// <summary>
		/// Fades out the help panel if shown, fades all controls together, shrinks the frame, then
		/// pops every popup. It is `async void`, so callers continue without waiting for the close
		/// to finish.
		/// </summary>
		async void CloseAllPopup()
		{
			if (InfoStack.IsVisible)
			{
				await InfoStack.FadeTo(0);
				InfoStack.IsVisible = false;
			}
			// Bridges the callback-based `Animate` into an awaitable step, so the pop waits for
			// the shrink to finish.
			var taskSource = new TaskCompletionSource<bool>();
			var currentHeight = FrameContainer.Height;
			await Task.WhenAll(
				MainStack.FadeTo(0, 250),
				SearchLabel.FadeTo(0, 250),
				SearchText.FadeTo(0, 250),
				SearchButton.FadeTo(0, 250),
				CloseImage.FadeTo(0, 250),
				CloseImage.ScaleTo(0, 250, Easing.SpringOut)
			);
			// Animates `HeightRequest` from the current height to 170 at a 16 ms rate over 250 ms.
			// The finish callback adds a further 300 ms pause before completing the task.
			FrameContainer.Animate("HideAnimation", (d) =>
			{
				FrameContainer.HeightRequest = d;
			}, currentHeight, 170, 16, 250, null, async (d, b) =>
			{
				await Task.Delay(300);
				taskSource.TrySetResult(true);
			});
			await taskSource.Task;
			await Navigation.PopAllPopupAsync();
		}

		protected override async void OnAppearing()
		{

			base.OnAppearing();
			// -1 restores automatic height, undoing any earlier shrink before the controls animate
			// in.
			FrameContainer.HeightRequest = -1;
			// Start state for the close icon, which `CloseImage.RotateTo`/`ScaleTo`/`FadeTo` later
			// bring to 0°, full size and full opacity.
			CloseImage.Rotation = 30;
			CloseImage.Scale = 0.3;
			CloseImage.Opacity = 0;
			MainStack.TranslationX = MainStack.TranslationX = -10;
			MainStack.Opacity = MainStack.Opacity = 0;
			// The result list slides in from -10 and fades in first; the search controls and close
			// icon animate only after that finishes.
			await Task.WhenAll(MainStack.TranslateTo(0, 0, 400, Easing.SpringOut), MainStack.FadeTo(1));
			await Task.WhenAll(
				SearchLabel.ScaleTo(1, 250),
				SearchLabel.FadeTo(1, 250),
				SearchText.ScaleTo(1, 250),
				SearchText.FadeTo(1, 250),
				SearchButton.ScaleTo(1, 250),
				SearchButton.FadeTo(1, 250),
				CloseImage.FadeTo(1, 250),
				CloseImage.ScaleTo(1, 250, Easing.SpringOut),
				CloseImage.RotateTo(0, 250)
			);
			// Focus is given only after the entrance animations, so the keyboard opens on a fully
			// shown popup.
			SearchText.Focus();
		}
	}
}

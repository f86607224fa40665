/*
 * Code-behind for the page where one birth entry is filled in: the tag number, dates, race, coat,
 * sex, the mother and the genetic mother. Each handler writes the chosen value into the first
 * animal of the last entry in the shared birth list and greys its button to show it is filled. For
 * a second calf, Init copies the mother, race and multi-birth flag from the first entry and locks
 * those controls. Suivant_Clicked runs the required-field check and then the validator manager,
 * and only then opens the complementary-data, second-birth or summary page. Mother lookups open
 * popups and wait on an EventWaitHandle until the popup reports a choice.
 */
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Melreza.Core.BU.Interface;
using Melreza.Core.Localisation;
using Melreza.Core.Views.CustomControls;
using Rg.Plugins.Popup.Extensions;
using System.Collections.Generic;
using System.ComponentModel;
using Acr.UserDialogs;
using Melreza.Core.Views.Pages.Birth.Control;
using Xamarin.Forms;
using SyneRex.CoreShared.Managers;
using SyneRex.CoreShared.Models;
using SyneRex.CoreShared.DependencyInjection;
using SyneRex.CoreShared.Logger;
using SyneRex.CoreShared.Common.Constant;
using Plugin.Connectivity;
using Melreza.Core.Models;
using Melreza.Core.Models.Notification;
using Melreza.Core.Models.Notification.Validation;
using Xamarin.Forms.Xaml;
using Autofac;
using SyneRex.CoreShared.Common.Enum;

namespace Melreza.Core.Views.Pages.Birth
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class BirthDeclarationDetail : ContentPage
	{
		private IValidatorManager _validatorManager;
		/// <summary>
		/// Tag numbers in stock for the herd, loaded in OnAppearing. For a second calf, the first
		/// calf's tag is removed from it so the same tag cannot be picked twice.
		/// </summary>
		private List<String> _allMyBoucle;
		private UserEntity _user;
		private List<AnimalNotification> _naissanceList;
		/// <summary>
		/// Height of BoucleStack saved when it collapses. Expanding it animates back to this
		/// height.
		/// </summary>
		private double _boucleStackHeight;
		private IMelrezaManager _melrezaManager;
		public BirthDeclarationDetail()
		{
			_validatorManager = AppContainer.Container.Resolve<IValidatorManager>();
			_melrezaManager = AppContainer.Container.Resolve<IMelrezaManager>();
			InitializeComponent();
			Icon = (FileImageSource)"naissance_blanc.png";
			InitVisual();
		}

		/// <summary>
		/// Chaining to this() resolves the managers and builds the controls before the list is
		/// stored.
		/// </summary>
		public BirthDeclarationDetail(List<AnimalNotification> naissancesList) : this()
		{
			_validatorManager = AppContainer.Container.Resolve<IValidatorManager>();
			_naissanceList = naissancesList;
			_allMyBoucle = new List<string>() { };
			if (_naissanceList.Count > 1)
			{
				_allMyBoucle.Remove(_naissanceList[0].AnimalList[0].REF_NBR);
			}			
			// InitVisual must run before Init, because Init overwrites the mother, race and
			// multi-birth label texts for a second calf.
			InitVisual();
			Init();
		}

        private void InitVisual()
        {
			NumeroDeBoucleLabel.Text = AppResources.LabelNumeroDeBoucle;
			DateDeNaissance.Text = AppResources.LabelDateNaissance;
			DateDeDeces.Text = AppResources.LabelDateDeces;
			AgeAvorton.Text = AppResources.LabelAgeAvorton;
			TypeRacialField.Text = AppResources.LabelRace;
			Robe.Text = AppResources.LabelRobe;
			Sexe.Text = AppResources.LabelSexe;
			NumeroDeLaMere.Text = AppResources.LabelNumeroDeLaMere;
			NumeroDeLaMereGenetique.Text = AppResources.LabelNumeroDeLaMereGenetique;
			MultiBirthLB.Text = AppResources.LabelNaissanceMultiple;
			Suivant.Text = AppResources.GenericSuivant;
        }

        protected override async void OnAppearing()
        {
			IUserManager userManager = AppContainer.Container.Resolve<IUserManager>();
			_user = await userManager.GetUser("CurrentUser");
			ITroupeauManager troupeauManager = AppContainer.Container.Resolve<ITroupeauManager>();
			// Tag stock comes from the herd code of the last entry's first facility. With two
			// entries, the first calf's tag is then removed, so a stock of three tags becomes two.
			_allMyBoucle = await troupeauManager.GetBoucle(_naissanceList.Last().FacilityList[0].SNUN_CDE);
			if (_naissanceList.Count > 1)
			{
				_allMyBoucle.Remove(_naissanceList[0].AnimalList[0].REF_NBR);
			}
            base.OnAppearing();
        }

		protected override void OnDisappearing()
		{
			
			base.OnDisappearing();
		}

		private void Init()
        {
			// Each birth type hides the controls it does not use and writes its own status code to
			// both the entry and its animal.
			switch (_naissanceList.Last().TypeNaissance)
			{
				case Enumerator.TypeNaissance.Vivant:
					AgeAvorton.IsVisible = false;
					DateDeDeces.IsVisible = false;
					_naissanceList.Last().ANCO_CDE = "ALIVE";
					_naissanceList.Last().AnimalList[0].ANCO_CDE = "ALIVE";
					break;
				case Enumerator.TypeNaissance.MortNe:
					NumeroDeBoucle.IsVisible = false;
					DateDeDeces.IsVisible = false;
					Sexe.IsVisible = false;
					Robe.IsVisible = false;
					_naissanceList.Last().ANCO_CDE = "DDNOT";
					_naissanceList.Last().AnimalList[0].ANCO_CDE = "DDNOT";
					break;
				case Enumerator.TypeNaissance.MortKyste:
					AgeAvorton.IsVisible = false;
					_naissanceList.Last().ANCO_CDE = "DDMKD";
					_naissanceList.Last().AnimalList[0].ANCO_CDE = "DDMKD";
					break;
				case Enumerator.TypeNaissance.Avortement:
					break;
				default:
					break;
			}
			// From the second entry on, mother, race and multi-birth values come from the first
			// entry. Their controls are greyed and the multi-birth switch is forced on and
			// disabled.
			if (_naissanceList.Count >= 2)
			{
				NumeroDeLaMere.Clicked -= NumeroDeLaMere_Clicked;
				NumeroDeLaMere.Text = _naissanceList[0].AnimalList[0].ANML_REF_NBR_MHR;
				_naissanceList.Last().AnimalList[0].ANML_REF_NBR_MHR = _naissanceList[0].AnimalList[0].ANML_REF_NBR_MHR;
				GreyItOUt(NumeroDeLaMere);
				TypeRacialField.Text = _naissanceList[0].AnimalList[0].ComprehensiveTypeRacial();
				_naissanceList.Last().AnimalList[0].ANRT_CDE = _naissanceList[0].AnimalList[0].ANRT_CDE;
				GreyItOUt(TypeRacialField);
				_naissanceList.Last().AnimalList[0].MLT_BTH_FLG = _naissanceList[0].AnimalList[0].MLT_BTH_FLG;
				if (!string.IsNullOrWhiteSpace(_naissanceList[0].AnimalList[0].ANML_REF_NBR_MHR_GTC))
				{
					NumeroDeLaMereGenetique.Clicked -= NumeroDeLaMere_Clicked;
					NumeroDeLaMereGenetique.Text = _naissanceList[0].AnimalList[0].ANML_REF_NBR_MHR_GTC;
					GreyItOUt(NumeroDeLaMereGenetique);
				}
				MultiBirth.IsEnabled = false;
				MultiBirth.IsToggled = true;
				MultiBirthLB.Text = AppResources.Label2emeVeau;
			}
			NumeroTroupeau.Text = _naissanceList.Last().FacilityList[0].SNUN_CDE;
		}

		/// <summary>
		/// Toggles the tag panel with a one-second animation. The height is saved before collapsing
		/// so the panel can expand back to it.
		/// </summary>
		public async void NumeroDeBoucle_Clicked(object sender, EventArgs ar)
		{
			BoucleStack.CancelAnimations();
			if (BoucleStack.IsVisible)
			{
				_boucleStackHeight = BoucleStack.Height;
				await BoucleStack.LayoutTo(new Rectangle(BoucleStack.X, BoucleStack.Y, BoucleStack.Width, 0), 1000, Easing.CubicInOut);
				BoucleStack.IsVisible = false;
			}
			else
			{
				BoucleStack.IsVisible = true;
				await BoucleStack.LayoutTo(new Rectangle(BoucleStack.X, BoucleStack.Y, BoucleStack.Width, _boucleStackHeight), 1000, Easing.CubicInOut);
			}
		}
		/// <summary>
		/// Shows an alert and stops when the stock is empty. Otherwise the tag popup is built on a
		/// worker thread, and only the push to the navigation stack is marshalled back to the UI
		/// thread.
		/// </summary>
		public async void LookUpNumeroDeBoucle_Clicked(object sender, EventArgs ar)
		{
			try
			{
			if (!_allMyBoucle.Any())
			{
				await UserDialogs.Instance.AlertAsync(AppResources.AlertNoEarringInStock);
				return;
			}
			UserDialogs.Instance.ShowLoading();
				await Task.Run(() =>
				{
					BoucleList popupBoucle = new BoucleList(_allMyBoucle, true);
					// A selection is reported through PropertyChanged, not through a return value.
					popupBoucle.PropertyChanged += PopupBoucle_PropertyChanged;
					Device.BeginInvokeOnMainThread(() => {
						Navigation.PushPopupAsync(popupBoucle);
					});
				});
            }
            catch (Exception ex)
			{
				await AppContainer.Container.Resolve<IAppCenterEventHandlerService>().PostExceptionAsync(ex);
			}
			finally
			{
				UserDialogs.Instance.HideLoading();
            }
        }

        /// <summary>
        /// Fires on any property change of the popup. The change is acted on only when a tag has
        /// been selected and it differs from the current one, and the handler then unsubscribes so
        /// later changes are ignored.
        /// </summary>
        private void PopupBoucle_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
			try
			{
				BoucleList bouclePopup = ((BoucleList)sender);
				if (bouclePopup.SelectedBoucle != null && _naissanceList.Last().AnimalList[0].REF_NBR != bouclePopup.SelectedBoucle)
				{
					bouclePopup.PropertyChanged -= PopupBoucle_PropertyChanged;
					AddOrReplaceBoucle(bouclePopup.SelectedBoucle);
				}
			}
			catch (Exception ex)
			{
				AppContainer.Container.Resolve<IAppCenterEventHandlerService>().PostExceptionAsync(ex);
			}

		}

		/// <summary>
		/// The first two characters of the tag go to MACT_CDE and the rest to MRK_NBR. For example,
		/// "AB12345" gives "AB" and "12345". A tag shorter than two characters makes Substring
		/// throw.
		/// </summary>
		private async void AddOrReplaceBoucle(string response)
		{
			NumeroDeBoucleLabel.Text = response;
			GreyItOUt(NumeroDeBoucle);
			_naissanceList.Last().AnimalList[0].REF_NBR = response;
			_naissanceList.Last().AnimalList[0].MACT_CDE = response.Substring(0, 2);
			_naissanceList.Last().AnimalList[0].MRK_NBR = response.Substring(2);
		}

		/// <summary>
		/// Needs more than three digits. Stock tags that contain the digits anywhere are matched.
		/// For example, "1234" matches both "AB001234" and "AB123499", so an action sheet lets the
		/// user pick one. A single match is used directly.
		/// </summary>
		public async void SearchNumeroDeBoucle_Clicked(object sender, EventArgs ar)
		{
			try
			{
				PromptResult input = await UserDialogs.Instance.PromptAsync("", inputType: InputType.Number, okText: AppResources.BoutonRechercher, cancelText: AppResources.GenericCancel, placeholder: AppResources.LabelBoucle4CharMin);
				if (input.Ok && input.Text.Length > 3)
				{
					List<string> boucleResult = _allMyBoucle.FindAll(b => b.Contains(input.Text));
					if (boucleResult.Count > 0)
					{
						string toReturn = boucleResult[0];
						if(boucleResult.Count > 1)
						{
						toReturn = await UserDialogs.Instance.ActionSheetAsync(AppResources.LabelResultatRecherche, AppResources.GenericCancel, null, null, boucleResult.ToArray());
                        }
						// The action sheet returns the cancel label text when dismissed, so the
						// result is compared against it.
						if (toReturn != AppResources.GenericCancel)
						{
							AddOrReplaceBoucle(toReturn);
						}
					}
					else
					{
						UserDialogs.Instance.Alert(AppResources.AlertNoBoucleFound, null, null);
					}
				}
				if (input.Text.Length <= 3 && input.Ok)
				{
					UserDialogs.Instance.Alert(AppResources.LabelMoreChiffres, AppResources.GenericError, AppResources.BoutonOk);
				}
			}
			catch (Exception ex)
			{
				await AppContainer.Container.Resolve<IAppCenterEventHandlerService>().PostExceptionAsync(ex);
			}
		}
		public async void DateDeNaissance_Clicked(object sender, EventArgs ar)
		{
			DatePromptResult dateResult = await UserDialogs.Instance.DatePromptAsync(new DatePromptConfig { Title = AppResources.LabelDateNaissance, iOSPickerStyle = iOSPickerStyle.Wheels });

			// The button shows the date as day, full month name and four-digit year. The month
			// name follows the current culture.
			if (dateResult.Ok)
			{
				((Button)sender).Text = dateResult.SelectedDate.Date.ToString("dd-MMMM-yyyy");
				_naissanceList.Last().AnimalList[0].BTH_DTE = dateResult.SelectedDate.Date;
				// A stillborn gets the same date as both birth and death date, since its
				// death-date control is hidden.
				if (_naissanceList.Last().TypeNaissance == Enumerator.TypeNaissance.MortNe)
				{
					_naissanceList.Last().AnimalList[0].DTH_DTE = dateResult.SelectedDate.Date;
				}
				GreyItOUt((Button)sender);
			}
		}
		public async void DateDeDeces_Clicked(object sender, EventArgs ar)
		{
			DatePromptResult dateResult = await UserDialogs.Instance.DatePromptAsync(new DatePromptConfig { Title = AppResources.LabelDateDeces, iOSPickerStyle = iOSPickerStyle.Wheels });
			if (dateResult.Ok)
			{
				((Button)sender).Text = dateResult.SelectedDate.Date.ToString("dd-MMMM-yyyy");
				_naissanceList.Last().AnimalList[0].DTH_DTE = dateResult.SelectedDate.Date;
				GreyItOUt((Button)sender);
			}
		}
		public async void TypeRacial_Clicked(object sender, EventArgs ar)
		{
			// Race choices are de-duplicated and exclude the unknown label. The key is then found
			// by the first entry whose display value matches the choice.
			var response = await DisplayActionSheet(AppResources.LabelRace, AppResources.GenericCancel, null, Constant.TypeRacial().Select(val => val.Value).Distinct().Where(v => v != AppResources.LabelUnknown).ToArray());
			if (!string.IsNullOrWhiteSpace(response) && response != AppResources.GenericCancel)
			{
				((Button)sender).Text = response;
				_naissanceList.Last().AnimalList[0].ANRT_CDE = Constant.TypeRacial().FirstOrDefault(r => r.Value == response).Key;
				GreyItOUt((Button)sender);
			}
		}
		public async void Robe_Clicked(object sender, EventArgs ar)
		{
			var response = await DisplayActionSheet(AppResources.LabelRobe, AppResources.GenericCancel, null, Constant.MelrezaAllowedRobe().Select(val => val.Value).ToArray());
			if (!string.IsNullOrWhiteSpace(response) && response != AppResources.GenericCancel)
			{
				((Button)sender).Text = response;
				_naissanceList.Last().AnimalList[0].HRTP_CDE = Constant.MelrezaAllowedRobe().FirstOrDefault(r => r.Value == response).Key;
				GreyItOUt((Button)sender);
			}
		}
		public async void Sexe_Clicked(object sender, EventArgs ar)
		{
			var response = await DisplayActionSheet(AppResources.LabelSexe, AppResources.GenericCancel, null, Constant.Sexe().Select(s => s.Value).ToArray());
			if (!string.IsNullOrWhiteSpace(response) && response != AppResources.GenericCancel)
			{
				((Button)sender).Text = response;
				_naissanceList.Last().AnimalList[0].GNDR_CDE = Constant.Sexe().FirstOrDefault(s => s.Value == response).Key;
				GreyItOUt((Button)sender);
			}
		}
		public async void AgeAvorton_Clicked(object sender, EventArgs ar)
		{
			var response = await DisplayActionSheet(AppResources.LabelAge, AppResources.GenericCancel, null, NaissanceInfo.AgeAvorton);
			if (!string.IsNullOrWhiteSpace(response) && response != AppResources.GenericCancel)
			{
				((Button)sender).Text = response;
				_naissanceList.Last().AnimalList[0].AgeAvorton = response;
				GreyItOUt((Button)sender);
			}
		}
		/// <summary>
		/// Setting a genetic mother also sets ANCP_CDE to "INV" on the animal.
		/// </summary>
		private async void NumeroDeLaMereGenetique_Clicked(object sender, EventArgs ar)
		{
			string input = await SearchMother();
			if (!string.IsNullOrWhiteSpace(input))
			{
				_naissanceList.Last().AnimalList[0].ANML_REF_NBR_MHR_GTC = input;
				_naissanceList.Last().AnimalList[0].ANCP_CDE = "INV";
				((Button)sender).Text = input;
				GreyItOUt((Button)sender);
			}
		}
		private async void NumeroDeLaMere_Clicked(object sender, EventArgs ar)
		{
			// A birth date is required first, because the herd-presence lookup for the mother uses
			// BTH_DTE.
			if (_naissanceList.Last().AnimalList[0].BTH_DTE != default(DateTime))
			{
				string input = await SearchMother();
				if (!string.IsNullOrWhiteSpace(input))
				{
					_naissanceList.Last().AnimalList[0].ANML_REF_NBR_MHR = input;
					((Button)sender).Text = input;
					GreyItOUt((Button)sender);
				}
			}
			else
			{
				await UserDialogs.Instance.AlertAsync(AppResources.AlertPickBirthDate);
			}
		}
		/// <summary>
		/// Returns the mother's tag or null. Null covers a cancelled prompt, fewer than four digits
		/// (for example "123" shows the more-digits alert), no mother found, and the ITSAMALE
		/// marker from GetNumeroDeLaMere, which is shown as an alert instead.
		/// </summary>
		private async Task<String> SearchMother()
		{
			PromptResult input = await UserDialogs.Instance.PromptAsync(AppResources.LabelBoucle4CharMin, inputType: InputType.Number, okText: AppResources.BoutonRechercher, cancelText: AppResources.GenericCancel, placeholder: "1234");
			if (input.Text.Length >= 4 && input.Ok)
			{
				UserDialogs.Instance.ShowLoading(AppResources.AlertPleaseWait, MaskType.Black);
				string motherSearchResult = await GetNumeroDeLaMere(input.Text);
				UserDialogs.Instance.HideLoading();
				if (motherSearchResult == "ITSAMALE")
				{
					await DisplayAlert("", AppResources.AlertItsAmale, AppResources.BoutonOk);
					return null;
				}
				else if (motherSearchResult == null)
				{
					await DisplayAlert("", AppResources.AlertPasDeMereTrouvee, AppResources.BoutonOk);
					return null;
				}
				else return motherSearchResult;
			}
			else if (input.Text.Length < 4 && input.Ok)
			{
				await DisplayAlert("", AppResources.LabelMoreChiffres, AppResources.BoutonOk);
			}
			return null;
		}
		/// <summary>
		/// Looks up stock numbers ending with the typed digits. With no match, and when online, the
		/// server is asked whether that number was in this herd at the birth date. Otherwise the
		/// user is asked to confirm the mother is present, which leads to the recent-purchase
		/// popup. Several matches open a picker.
		/// </summary>
		private async Task<String> GetNumeroDeLaMere(String numeroBoucle)
		{
			try
			{
				IEnumerable<string> allMelrezaResultSearch = await _melrezaManager.GetAllMelrezaWithEndingWith(numeroBoucle);
                // The recent-purchase flag is reset at the start of every lookup, so only the
                // CheckForAchatRecentOrDead path can leave it true.
                _naissanceList.Last().IsMumAnAchatRecent = false;

                UserDialogs.Instance.HideLoading();
				if(!allMelrezaResultSearch.Any())
                {
					string melrezaFound = null;
					if (numeroBoucle != null && CrossConnectivity.Current.IsConnected)
                    {
						melrezaFound = await _melrezaManager.WasMotherPartOfThisHerdAtThisTime(numeroBoucle, _naissanceList.Last().FacilityList[0].SNUN_CDE, _naissanceList.Last().AnimalList[0].BTH_DTE) == true ? numeroBoucle : null;
						if (melrezaFound != null)
						{
							return melrezaFound;
						}
                    }
					if (melrezaFound == null)
					{
						if (await UserDialogs.Instance.ConfirmAsync(AppResources.ConfirmMumPresence, null, AppResources.BoutonYes, AppResources.BoutonNo))
						{
							return await CheckForAchatRecentOrDead(numeroBoucle);
						}
					}					
                }
                else if(allMelrezaResultSearch.Count() > 1)
                {
					return await MoreThan2MumReturned(allMelrezaResultSearch);
                }
				// With a single match, the entity is loaded, and a sex of "MAL" returns the
				// ITSAMALE marker instead of the number.
				return (await _melrezaManager.GetOne(allMelrezaResultSearch?.FirstOrDefault())).Sexe == "MAL" ? "ITSAMALE" : allMelrezaResultSearch?.FirstOrDefault();
			}
			catch (Exception ex)
			{
				await AppContainer.Container.Resolve<IAppCenterEventHandlerService>().PostExceptionAsync(ex);
				return null;
			}
			finally
			{
				UserDialogs.Instance.HideLoading();
			}
		}

		/// <summary>
		/// Runs when more than one number matches. The popup's selection event carries the chosen
		/// string as its sender and releases the wait handle. The wait itself runs on a pool
		/// thread, so the UI thread stays free while the popup is open.
		/// </summary>
		private async Task<String> MoreThan2MumReturned(IEnumerable<string> allMelrezaResultSearch)
		{
			string toReturn = null;
			EventWaitHandle waitHandle = new EventWaitHandle(false, EventResetMode.AutoReset);
			BoucleList popup = new BoucleList(allMelrezaResultSearch, true);
			popup.WhenSomeOrOneHaveBeenSelected += (sender, e) =>
			{
				toReturn = (string)sender;
				waitHandle.Set();
			};
			await Navigation.PushPopupAsync(popup);
			await Task.Run(() => waitHandle.WaitOne());
			return toReturn;
		}
		
		/// <summary>
		/// The recent-purchase flag is set before the popup opens and cleared again if no mother is
		/// resolved. When the popup closes, an entered tag is checked online, first as a recent
		/// purchase (its Id is used) and then for herd presence at the birth date. When offline,
		/// the entered tag is accepted as typed.
		/// </summary>
		private async Task<String> CheckForAchatRecentOrDead(String numeroBoucle)
		{
			String toReturn = null;
			_naissanceList.Last().IsMumAnAchatRecent = true;
            EventWaitHandle waitHandle = new EventWaitHandle(false, EventResetMode.AutoReset);
			BoucleAnimalPopup popup = new BoucleAnimalPopup(numeroBoucle);
			popup.Disappearing += async (object sender, EventArgs e) =>
			{ 
				string boucle = ((BoucleAnimalPopup)sender).Boucle;
				if (boucle != null && CrossConnectivity.Current.IsConnected)
				{
					UserDialogs.Instance.ShowLoading();
					MelrezaEntity achatRecent = await _melrezaManager.IsMumAnAchatRecent(boucle);
					toReturn = achatRecent?.Id ;
					if (toReturn == null)
					{
						toReturn = (await _melrezaManager.WasMotherPartOfThisHerdAtThisTime(numeroBoucle, _naissanceList.Last().FacilityList[0].SNUN_CDE, _naissanceList.Last().AnimalList[0].BTH_DTE) == true) ? boucle : null;
					}
				}
				else
					toReturn = boucle;		
				if(toReturn == null)
                {
					_naissanceList.Last().IsMumAnAchatRecent = false;
				}
				// The handle is released only after the async checks above finish, so the awaiting
				// caller receives the final value.
				waitHandle.Set();
			};
			await Navigation.PushPopupAsync(popup);
			await Task.Run(() => waitHandle.WaitOne());
			return toReturn;
		}
		/// <summary>
		/// Counts missing required fields for the birth type and marks each one red, then shows a
		/// single alert if any are missing. Live and MortKyste births need tag, birth date, race,
		/// coat, sex and mother, and MortKyste also needs a death date. Stillborns need birth date,
		/// abortion age, race and mother. Abortions are not checked here.
		/// </summary>
		private async Task<bool> CheckAllPrerequisiteField()
        {
			int missingFields = 0;
			if(_naissanceList.Last().TypeNaissance == Enumerator.TypeNaissance.Vivant || _naissanceList.Last().TypeNaissance == Enumerator.TypeNaissance.MortKyste)
            {
				if (_naissanceList.Last().AnimalList[0].REF_NBR == null)
				{
					missingFields++;
					// The tag uses a label inside a frame rather than a button, so it is coloured
					// directly instead of through RedItOutOne.
					NumeroDeBoucleLabel.BackgroundColor = Color.White;
					NumeroDeBoucleLabel.TextColor = Color.Red;
				}
				if (_naissanceList.Last().AnimalList[0].BTH_DTE == DateTime.MinValue)
				{
					RedItOutOne(DateDeNaissance);
					missingFields++;
				}
				if (_naissanceList.Last().TypeNaissance == Enumerator.TypeNaissance.MortKyste)
				{
					if (_naissanceList.Last().AnimalList[0].DTH_DTE == DateTime.MinValue)
					{
						RedItOutOne(DateDeDeces);
						missingFields++;
					}
				}
				if (_naissanceList.Last().AnimalList[0].ANRT_CDE == null)
				{
					RedItOutOne(TypeRacialField);
					missingFields++;
				}
				if (_naissanceList.Last().AnimalList[0].HRTP_CDE == null)
				{
					RedItOutOne(Robe);
					missingFields++;
				}
				if (_naissanceList.Last().AnimalList[0].GNDR_CDE == null)
				{
					RedItOutOne(Sexe);
					missingFields++;
				}
				if (_naissanceList.Last().AnimalList[0].ANML_REF_NBR_MHR == null)
				{
					RedItOutOne(NumeroDeLaMere);
					missingFields++;
				}
			}
			else if (_naissanceList.Last().TypeNaissance == Enumerator.TypeNaissance.MortNe)
            {
				if (_naissanceList.Last().AnimalList[0].BTH_DTE == DateTime.MinValue)
				{
					RedItOutOne(DateDeNaissance);
					missingFields++;
				}
				if (_naissanceList.Last().AnimalList[0].AgeAvorton == null)
				{
					RedItOutOne(AgeAvorton);
					missingFields++;
				}
				if (_naissanceList.Last().AnimalList[0].ANRT_CDE == null)
				{
					RedItOutOne(TypeRacialField);
					missingFields++;
				}
				if (_naissanceList.Last().AnimalList[0].ANML_REF_NBR_MHR == null)
				{
					RedItOutOne(NumeroDeLaMere);
					missingFields++;
				}
			}
			if (missingFields > 0)
            {
				await UserDialogs.Instance.AlertAsync(AppResources.NaiccanceCheckMissingInformation);
				return false;
			}
			return true;
		}
		public async void Suivant_Clicked(object sender, EventArgs ar)
		{
			try
			{
				// The && short-circuits, so the validator manager runs only when every required
				// field is present.
				bool isValid = await CheckAllPrerequisiteField() && await ValidatorCheck();
				// The multi-birth switch is copied to the animal before the validity check, so it
				// is recorded even when validation fails.
				_naissanceList.Last().AnimalList[0].MLT_BTH_FLG = MultiBirth.IsToggled;
                if (isValid)
				{
					if(await IVeChosenToShowThisScreen())
                    {
						await Navigation.PushAsync(new ComplementaryData(_naissanceList));
					}
					else
                    {
						_naissanceList.Last().IsValid = true;
						// A multi-birth with only one entry so far goes back to BirthDeclaration
						// to enter the second calf. Otherwise the summary page opens.
						if (_naissanceList.Last().AnimalList[0].MLT_BTH_FLG && _naissanceList.Count == 1)
						{
							await Navigation.PushAsync(new BirthDeclaration(_naissanceList));
						}
						else
						{
							await Navigation.PushAsync(new Summary(_naissanceList, true));
						}
					}
				}
			}
			catch (Exception ex)
			{
				await AppContainer.Container.Resolve<IAppCenterEventHandlerService>().PostExceptionAsync(ex);
			}
			finally
			{
				UserDialogs.Instance.HideLoading();
			}
		}
		/// <summary>
		/// The validator sees the whole birth list. On failure, its message is shown, and each
		/// returned id is matched against the ClassId of Container's direct children to mark that
		/// control red.
		/// </summary>
		private async Task<bool> ValidatorCheck()
		{
			try
			{
                ValidatorEntity validationResult;
				using (UserDialogs.Instance.Loading(AppResources.AlertPleaseWait, () => { }, AppResources.GenericCancel))
                {
                     validationResult = await _validatorManager.ValidateAsync(_naissanceList);
                }
                
                UserDialogs.Instance.HideLoading();
				if (validationResult.IsValid)
				{
					return true;
				}
				else
				{
					string messageErreur = validationResult.Message;
					await UserDialogs.Instance.AlertAsync(messageErreur, null, AppResources.BoutonOk);
					if (validationResult.IdList.Count != 0)
					{
						foreach (var id in validationResult.IdList)
						{
							View matchingView = Container.Children.FirstOrDefault(b => b.ClassId == id);
							if (matchingView != null) RedItOutButton(matchingView);
						}
					}
					return false;
				}
			}            
			catch (Exception ex)
			{
				await AppContainer.Container.Resolve<IAppCenterEventHandlerService>().PostExceptionAsync(ex);
				return false;
			}
		}
		/// <summary>
		/// A Frame argument also recolours the tag label and its inner frame, so this branch
		/// applies to the tag control. Buttons turn light grey to show a value has been entered.
		/// </summary>
		private void GreyItOUt(View viewElement)
		{
			if (viewElement is Frame)
			{
				viewElement.BackgroundColor = Color.Black;
                ((Frame)viewElement).OutlineColor = Color.Black;
				NumeroDeBoucleLabel.TextColor = Color.Black;
				NumeroDeBoucleInnerFrame.OutlineColor = Color.Black;
			}
			else if (viewElement is Button)
			{
				((Button)viewElement).BackgroundColor = Color.LightGray;
				((Button)viewElement).BorderColor = Color.Black;
				((Button)viewElement).TextColor = Color.Black;
			}
		}
		private void RedItOutOne(Button button)
        {
			button.BackgroundColor = Color.White;
			button.TextColor = Color.Red;
			button.BorderColor = Color.Red;
		}
        private void RedItOut(List<Button> button)
		{			
			foreach(Button b in button){
				b.BackgroundColor = Color.White;
				b.TextColor = Color.Red;
				b.BorderColor = Color.Red;
			}
		}
		/// <summary>
		/// Same colour scheme as GreyItOUt but in red, for controls named by the validator. Any
		/// exception while recolouring is swallowed.
		/// </summary>
		private void RedItOutButton(View viewElement)
		{
			try
			{
				if (viewElement is Frame)
				{
					viewElement.BackgroundColor = Color.Red;
					((Frame)viewElement).OutlineColor = Color.Red;
					NumeroDeBoucleLabel.TextColor = Color.Red;
					NumeroDeBoucleInnerFrame.OutlineColor = Color.Red;
				}
				else if (viewElement is Button)
				{
					((Button)viewElement).BackgroundColor = Color.White;
					((Button)viewElement).TextColor = Color.Red;
					((Button)viewElement).BorderColor = Color.Red;
				}
			}
			catch (Exception)
			{
			}
		}
		/// <summary>
		/// True once the genetic-mother button shows something other than its default label text.
		/// </summary>
		private Boolean MereGenetiqueRenseigne()
		{
			return NumeroDeLaMereGenetique.Text != null && NumeroDeLaMereGenetique.Text != AppResources.LabelNumeroDeLaMereGenetique;
		}

		/// <summary>
		/// Reads the current user's preference for showing the complementary-data page after this
		/// one.
		/// </summary>
		private async Task<Boolean> IVeChosenToShowThisScreen()
        {
			IUserManager userManager = AppContainer.Container.Resolve<IUserManager>();
			var user = await userManager.GetUser("CurrentUser");
			return user.WantsComplementaryScreen;
		}
		/// <summary>
		/// Records the multi-birth switch and opens the complementary-data page when the user wants
		/// it. Unlike Suivant_Clicked, it runs neither the required-field check nor the validator
		/// manager.
		/// </summary>
		private async void Validate()
        {
            try
            {
				_naissanceList.Last().AnimalList[0].MLT_BTH_FLG = MultiBirth.IsToggled;
                if (await IVeChosenToShowThisScreen())
				{
					await Navigation.PushAsync(new ComplementaryData(_naissanceList));
				}
			}
            catch (Exception e)
            {
				await AppContainer.Container.Resolve<IAppCenterEventHandlerService>().PostExceptionAsync(e);
			}
			
		}

	}
}

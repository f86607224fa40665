/*
 * Starts a retag request for the signed-in user. The constructor loads the current user and the
 * billing accounts that share the user's operator number. Init then fills the labels and the herd
 * picker and sets the starting Facility on a new RetagEntity. A button click checks the user's
 * role and the herd and billing choices, and sets the retag type from the button's text. It then
 * copies role, herd and billing id into RetagData through init_retag_object and opens RetagStepTwo
 * with that entity.
 */
using Melreza.Core.Common.Scheme;
using Melreza.Core.Localisation;
using Melreza.Core.Models;
using Melreza.Core.Views.CustomControls;
using SyneRex.CoreShared.Managers;
using SyneRex.CoreShared.Models;
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using DI = SyneRex.CoreShared.DependencyInjection;
using Acr.UserDialogs;
using Autofac;
using System.Threading.Tasks;
using SyneRex.CoreShared.Common.Constant;
using SyneRex.CoreShared.Common.Enum;
using Plugin.Connectivity;

namespace Melreza.Core.Views.Pages.Retag
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class RetagPage : ContentPage
	{
		private IUserManager _userManager;
		private BU.Interface.IUserFacturationListManager _facturationManager;
		private UserEntity _me;
		public ObservableCollection<ATAccount> FacturationList { get; set; }
		public RetagEntity RetagData;

		public event PropertyChangedEventHandler PropertyyChanged;

		private ATAccount selectedFacturation;
		public ATAccount SelectedFacturation
		{
			get { return selectedFacturation; }
			set
			{
				selectedFacturation = value;
				PropertyyChanged?.Invoke(this, new PropertyChangedEventArgs("SelectedFacturation"));
			}
		}

		public RetagPage()
		{
			InitializeComponent();

			IconImageSource = "cartboucle.png";

            _userManager = DI.AppContainer.Container.Resolve<IUserManager>();
			// Loads the user stored under the key "CurrentUser" and waits for the result; the rest
			// of the page reads its Numero_Operateur, Username and UserType.
			_me = System.Threading.Tasks.Task.Run(() => _userManager.GetUser("CurrentUser")).Result;
			_facturationManager = DI.AppContainer.Container.Resolve<BU.Interface.IUserFacturationListManager>();

			// Keeps only accounts whose OperatorNumber equals the user's Numero_Operateur; for
			// example, for a user with operator number 7 an account with number 12 is left out.
			FacturationList = new ObservableCollection<ATAccount>(System.Threading.Tasks.Task.Run(() => _facturationManager.GetAllFacturationList()).Result.Where(n => n.OperatorNumber == _me.Numero_Operateur));

			BindingContext = new { FacturationList, SelectedFacturation };
			
			Init();
		}

		private void Init()
		{
			// Each page instance starts a fresh entity with ConditionTwoBoucleAccepted set to
			// false.
			RetagData = new RetagEntity();
			RetagData.ConditionTwoBoucleAccepted = false;

			// LANGUAGE INIT
			TitleLabel.Text = AppResources.RetagLabeltitle;
			RoleRetagLabel.Text = AppResources.RetagLabelOperatorRole;
			troupeauNumberRetagLabel.Text = AppResources.LabelNumeroDeTroupeau;
			FacturationRetagLabel.Text = AppResources.RetagLabelFacturation;
			typeRetagLabel.Text = AppResources.RetagLabelTypeRetag;
			Retag1Boucle.Text = AppResources.RetagLabelOneLost;
			Retag2Boucles.Text = AppResources.RetagLabelTwoLost;
			// Colours bound with SetDynamicResource follow later changes to the
			// PageBackgroundColor resource.
			Retag1Boucle.SetDynamicResource(Button.BorderColorProperty, "PageBackgroundColor");
			Retag1Boucle.SetDynamicResource(Button.TextColorProperty, "PageBackgroundColor");
			Retag2Boucles.SetDynamicResource(Button.BorderColorProperty, "PageBackgroundColor");
			Retag2Boucles.TextColor = Theme.CoolBlack;


			RetagData.Login = _me.Username;
			// Appends the user's type text to the label; init_retag_object later reads this whole
			// label text back to work out the role.
			RoleRetagRetag.Text += _me.ComprehensiveUserType();

			TroupeauNumberPicker.Title = AppResources.LabelSelectionTroupeau;
			var troupeauManager = DI.AppContainer.Container.Resolve<BU.Interface.ITroupeauManager>();
			// Herds are filtered by the same operator number as the billing accounts, and picker
			// positions match the order of this list.
			var troupeaux = Task.Run(() => troupeauManager.GetAll()).Result.Where(troupeau => troupeau.NumeroOperateur == this._me.Numero_Operateur).ToList();

			foreach (var troupeau in troupeaux)
			{
				TroupeauNumberPicker.Items.Add(troupeau.Id);
				// Facility is replaced by the selected herd's facility when a herd is selected;
				// with no herds it is never set.
				RetagData.Facility = troupeau.Facility;
			}
			// Keeps Facility in step with the chosen herd; the range check skips index -1, which
			// means nothing is selected.
			TroupeauNumberPicker.SelectedIndexChanged += (s, e) =>
			{
				if (TroupeauNumberPicker.SelectedIndex >= 0 && TroupeauNumberPicker.SelectedIndex < troupeaux.Count)
					RetagData.Facility = troupeaux[TroupeauNumberPicker.SelectedIndex].Facility;
			};
			// Choosing index 0 here raises SelectedIndexChanged, so Facility comes from the first
			// herd.
			if(troupeaux.Count >= 1)
			{
				TroupeauNumberPicker.SelectedIndex = 0;
			}




			FacturationRetag.Title = AppResources.LabelRetagSelectFacturationAdress;
			FacturationRetag.SelectedIndex = 0;
		}

		private void init_retag_object()
		{
			// Transform string host roletype to enumarator values
			string searchRole = RoleRetagRetag.Text;
			// Looks for the localized user-type entry whose text matches the label, ignoring case
			// and surrounding spaces. A matching key that parses as a UserType is stored by its
			// enum name; otherwise the raw label text is stored.
			var pair = Constant.LocalizedUserType().FirstOrDefault(x => x.Value.Trim().ToLower() == searchRole.Trim().ToLower());
			if (pair.Key != null && Enum.TryParse(pair.Key, out Enumerator.UserType result))
			{
				RetagData.RoleOperateur = result.ToString();
			}
			else
			{
				RetagData.RoleOperateur = searchRole;
			}
			
			// Click has already checked that both pickers have a selection before this runs.
			RetagData.NumeroTroupeau = TroupeauNumberPicker.SelectedItem.ToString();
			RetagData.CoordoneFacturation = (FacturationRetag.SelectedItem as ATAccount).Id.ToString();
		}

		async void Click(object sender, EventArgs evt)
		{
			bool twoBoucle = false;


			// UserType holds flags, so any combination that includes OPERATOR passes.
			if(!_me.UserType.HasFlag(Enumerator.UserType.OPERATOR))
			{
				UserDialogs.Instance.Alert(AppResources.AlertRetagRoleError);
				return;
			}
			if (TroupeauNumberPicker.SelectedItem == null)
			{
				UserDialogs.Instance.Alert(AppResources.AlertRetagnoHerdNumberChoice);
				return;
			}
			if (FacturationRetag.SelectedItem == null)
			{
				UserDialogs.Instance.Alert(AppResources.AlertRetagNoFacturationAdressChoice);
				return;
			}
			
			// The type is chosen by comparing the button's text with the localized labels set in
			// Init: "1" for one lost tag, "2" plus twoBoucle for two. Text that matches neither
			// leaves type_retag unchanged.
			if ((sender as DefaultButton).Text == AppResources.RetagLabelOneLost)
			{
				RetagData.type_retag = "1";
			}
			else if ((sender as DefaultButton).Text == AppResources.RetagLabelTwoLost)
			{
				twoBoucle = true;
				RetagData.type_retag = "2";
			}

			init_retag_object();

			if (RetagData.NumeroTroupeau == null)
			{
				UserDialogs.Instance.Alert(AppResources.RetagLabelErrorNoHerdNumber);
				return;
			}

			if (RetagData.CoordoneFacturation == null)
			{
				UserDialogs.Instance.Alert(AppResources.RetagLabelErrorFacturationMissing);
				return;
			}

			try
			{
				// The push is only queued on the main thread, so the loading dialog is hidden as
				// soon as it has been queued.
				UserDialogs.Instance.ShowLoading();
				await Task.Run(() =>
				{
					Device.BeginInvokeOnMainThread(() =>
					{
						Navigation.PushAsync(new RetagStepTwo(twoBoucle, RetagData));
					});
				});

			}
			catch (Exception)
			{
			}
			finally
			{
				UserDialogs.Instance.HideLoading();
			}
		}
	}
}

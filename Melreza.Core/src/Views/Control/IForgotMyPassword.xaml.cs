/*
 * Drives a password-reset popup that collects an identifier, confirms it, then asks the user
 * manager to send a new password. The constructor pre-fills the entry, and OnAppearing staggers
 * the entrance animations. Continue_Clicked works in two steps: while the entry is visible,
 * SwitchView slides it away and shows the confirmation state; once it is hidden,
 * RequestNewPassword is called. On success, CloseThisShit collapses the frame and pops all popups;
 * on failure, an alert is shown. An identifier that is blank or shorter than four characters makes
 * NudgeMessage shake the header instead.
 */
using Acr.UserDialogs;
using SyneRex.CoreShared.DependencyInjection;
using SyneRex.CoreShared.Managers;
using Autofac;
using Melreza.Core.BU;
using Melreza.Core.Common.Scheme;
using Rg.Plugins.Popup.Animations;
using Rg.Plugins.Popup.Extensions;
using System;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Melreza.Core.Views.Control
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class IForgotMyPassword
	{

		public string Result { get; private set; }

		public IForgotMyPassword(string identifiant)
		{
			InitializeComponent();
			Identifiant.Text = identifiant;
			Message.Text = Localisation.AppResources.LabelLoginConfirmResetPassword;
			// Closes any loading indicator still open when this popup is built.
			UserDialogs.Instance.HideLoading();

		}

		protected override void OnAppearingAnimationEnd()
		{
			WhenYouNeedFocus();
		}

		private void WhenYouNeedFocus()
		{
			Identifiant.Focus();
		}

		private void Nom_TextChanged(object sender, TextChangedEventArgs e)
		{
			Entry mEntry = (Entry)sender;
			// Assigning Text raises TextChanged again, but that second pass produces the same
			// value, so the loop stops: "ab" becomes "AB", then "AB" is left as is.
			mEntry.Text = mEntry.Text.ToUpper();
		}

		private async void CloseThisShit()
		{
			// Animate only reports completion through a callback, so this source turns it into
			// something awaitable; the pop then waits for the collapse plus the 300 ms delay.
			var taskSource = new TaskCompletionSource<bool>();


			var currentHeight = FrameContainer.Height;

			await Task.WhenAll(new[]
			{
				Message.FadeTo(0, 250),
				Identifiant.FadeTo(0, 250),
				ButtonStack.FadeTo(0, 250),
				CloseImage.FadeTo(0, 250),
				CloseImage.ScaleTo(0, 250, Easing.SpringOut),
			});

			// Shrinks HeightRequest from the current height to 80 over 250 ms, one step every 16
			// ms.
			FrameContainer.Animate("HideAnimation", d => FrameContainer.HeightRequest = d, currentHeight, 80.0F, 16, 250, null, async (d, b) =>
			{
				await Task.Delay(300);
				taskSource.TrySetResult(true);
			});


			await taskSource.Task;

			await Navigation.PopAllPopupAsync(true);
		}

		private void Close_Tapped(object sender, EventArgs e)
		{
			CloseThisShit();
		}

		protected override async void OnAppearing()
		{
			base.OnAppearing();

			// -1 clears any fixed height, so the frame sizes to its content again.
			FrameContainer.HeightRequest = -1;
			CloseImage.Rotation = -180;
			CloseImage.Scale = 0.3;
			CloseImage.Opacity = 0;
			Img.Scale = 0.3;
			Img.Opacity = 0;
			Message.Scale = 0.3;
			Message.Opacity = 0;
			// A zero-length translation moves the entry off-screen to the left at once, ready to
			// slide back in later.
			await Identifiant.TranslateTo(-App.ScreenWidth, 0, 0); // NOT SET TRANSLATE ON STACK
			Identifiant.Scale = 0.3;
			Identifiant.Opacity = 0;
			ButtonStack.Scale = 0.3;
			ButtonStack.Opacity = 0;

			Container.TranslationX = Container.TranslationX = -10;
			Container.Opacity = Container.Opacity = 0;
			await Task.WhenAll(new[]
			{
					Container.TranslateTo(0, 0, 400, Easing.SpringOut),
					Container.FadeTo(1, 250),
					Img.ScaleTo(1, 250),
					Img.FadeTo(1, 250),
					Message.ScaleTo(1, 250),
					Message.FadeTo(1, 250)

				});

			// This second stage starts only after the first group has finished.
			await Task.WhenAll(new[]
			{
					Identifiant.TranslateTo(0, 0,300),
					Identifiant.ScaleTo(1, 250),
					Identifiant.FadeTo(1, 250),
					ButtonStack.ScaleTo(1,250),
					ButtonStack.FadeTo(1,250),
					CloseImage.FadeTo(1,250),
					CloseImage.ScaleTo(1,250,Easing.SpringOut),
					CloseImage.RotateTo(0,250),
				});
		}
		private async void Continue_Clicked(object sender, EventArgs e)
		{
			// For example, "ABC" (3 characters) shakes the header, while "ABCD" continues.
			if (!string.IsNullOrWhiteSpace(Identifiant.Text) && Identifiant.Text.Length >= 4)
			{

				// SwitchView hides the entry, so the first valid tap only changes the view and the
				// second one sends the request.
				if (Identifiant.IsVisible)
				{
					await SwitchView();
				}
				else
				{
					var success = false;
					// The loading dialog is disposed when the using block ends, so it is gone
					// before the result is handled.
					using (UserDialogs.Instance.Loading(Localisation.AppResources.AlertPleaseWait, () => { }, Localisation.AppResources.GenericCancel, true, null))
					{
						var manager = AppContainer.Container.Resolve<IUserManager>() as UserManager;
						success = await manager.RequestNewPassword(Identifiant.Text);
					}

					if (success)
					{
						CloseThisShit();
					}
					else
					{
						await UserDialogs.Instance.AlertAsync(Localisation.AppResources.LabelConnectionError, null, Localisation.AppResources.BoutonOk);
					}
				}
			}
			else
			{
				await NudgeMessage();
			}
		}

		private async Task NudgeMessage()
		{
			// Four 50 ms swings and a 25 ms return, about 225 ms in total.
			await Header.TranslateTo(-10, 0, 50);
			await Header.TranslateTo(10, 0, 50);
			await Header.TranslateTo(-10, 0, 50);
			await Header.TranslateTo(10, 0, 50);
			await Header.TranslateTo(0, 0, 25);
		}

		private async Task SwitchView()
		{
			await Task.WhenAll(
				 Identifiant.TranslateTo(-App.ScreenWidth, 0, 400, Easing.SinIn),
				 Message.TranslateTo(-App.ScreenWidth, 0, 400),
				 Continue.TranslateTo(-App.ScreenWidth, 0, 800, Easing.SinIn),
				 Header.TranslateTo(-App.ScreenWidth, 0, 200));


			// These elements are off-screen at this point, so the text and colour swap is not
			// seen.
			Device.BeginInvokeOnMainThread(() =>
			{
				// Texte switch 2
				Continue.Text = Localisation.AppResources.GenericConfirmNSend;
				Identifiant.IsVisible = false;
				Message.IsVisible = true;
				Continue.BackgroundColor = Theme.Green;
				Continue.BorderColor = Theme.Green;
			});


			await Task.WhenAll(
				 Message.TranslateTo(0, 0, 300, Easing.SinOut),
				 Continue.TranslateTo(0, 0, 600, Easing.SinOut));
		}


		/// <summary>
		/// Pressing return in the entry acts the same as tapping Continue.
		/// </summary>
		private void Identifiant_Completed(object sender, EventArgs e)
		{
			Continue_Clicked(sender, e);
		}
	}
}

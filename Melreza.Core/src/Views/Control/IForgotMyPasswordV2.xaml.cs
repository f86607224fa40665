/*
 * A popup page that walks a user through a password reset in stages: identifier entry, a message
 * before sending a reset request, entry of the received code, a new-password form and a final
 * confirmation panel. Each stage is a layout that is slid off to the left, hidden while the next
 * one is shown, then slid back to zero. Every server call resolves IUserManager from AppContainer,
 * casts it to UserManager and runs under a loading dialog. The identifier typed first is reused by
 * every later call, and the validated code text is sent again with the new password. Closing fades
 * the content, shrinks the frame and pops all popups.
 */
using System;
using System.ComponentModel;
using Plugin.Connectivity;
using Rg.Plugins.Popup.Extensions;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Acr.UserDialogs;
using System.Threading.Tasks;
using Melreza.Core.Localisation;
using Melreza.Core.BU;
using Melreza.Core.Common.Scheme;
using Autofac;
using SyneRex.CoreShared.Managers;
using SyneRex.CoreShared.DependencyInjection;
using Melreza.Core.Views.CustomControls;
using Rg.Plugins.Popup.Pages;

namespace Melreza.Core.Views.Control
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class IForgotMyPasswordV2 : PopupPage
    {
        public string Result { get; private set; }

        /// <summary>
        /// Pre-fills the identifier entry with the caller's value and sets every label and
        /// placeholder from AppResources. It then hides any UserDialogs loading indicator still
        /// showing, so it does not cover the popup.
        /// </summary>
        public IForgotMyPasswordV2(string identifiant)
        {
            InitializeComponent();
            Identifiant.Text = identifiant;
            Message.Text = AppResources.LabelLoginConfirmResetPassword;
            HeaderCode.Text = AppResources.LabelNewPasswordValidationCodeReceived;
            HeaderNewPassword.Text = AppResources.LabelNewPassword;
            password.Placeholder = AppResources.LabelPasswordPlaceHolder;
            HeaderConfirmationNewPassword.Text = AppResources.LabelNewPasswordConfirm;
            confirmPassword.Placeholder = AppResources.LabelPasswordConfirmPlaceHolder;
            HeaderPasswordChanged.Text = AppResources.LabelNewPasswordOver;
            MessagePasswordChanged.Text = AppResources.LabelNewPasswordsuccessfullyChanged;
            UserDialogs.Instance.HideLoading();

        }



        /// <summary>
        /// Focus is set only once the appearing animation ends, so the keyboard does not open while
        /// the fields are still scaled down and sliding in.
        /// </summary>
        protected override void OnAppearingAnimationEnd()
        {
            WhenYouNeedFocus();
        }

        private void WhenYouNeedFocus()
        {
            Identifiant.Focus();
        }

        /// <summary>
        /// Setting Text raises TextChanged again, but the second pass assigns an identical string.
        /// A bindable property set to an equal value raises no change, so this does not loop.
        /// </summary>
        private void Nom_TextChanged(object sender, TextChangedEventArgs e)
        {   // UPPERCASE
            var entry = (Entry)sender;
            entry.Text = entry.Text.ToUpper();
        }

        /// <summary>
        /// Being async void, callers cannot await it; they return at once while the fade and shrink
        /// continue. The frame height goes from its current value down to 80 over 250 ms in 16 ms
        /// ticks. For example, a 400-high frame shrinks to 80. The finish callback waits another
        /// 300 ms before the popups are popped.
        /// </summary>
        private async void CloseThisShit()
        {
            // Bridges the callback-based Animate call to something that can be awaited, so the pop
            // waits for the shrink to finish.
            var taskSource = new TaskCompletionSource<bool>();
            // Read before the fade so the height animation starts from the laid-out height rather
            // than from a request value.
            var currentHeight = FrameContainer.Height;
            await Task.WhenAll(
                Message.FadeTo(0, 250),
                Identifiant.FadeTo(0, 250),
                ButtonStack.FadeTo(0, 250),
                CloseImage.FadeTo(0, 250),
                CloseImage.ScaleTo(0, 250, Xamarin.Forms.Easing.SpringOut)
                );
            FrameContainer.Animate("HideAnimation",
                (d) => FrameContainer.HeightRequest = d,
                0.0 + currentHeight, 80.0, 16u, 250u, null,
                async (d, b) => {
                    await Task.Delay(300);
                    // TrySetResult does not throw if the finish callback runs more than once.
                    taskSource.TrySetResult(true);
                });


            await taskSource.Task;
            // Removes every popup on the stack, not only this page.
            await Navigation.PopAllPopupAsync(true);
        }

        private void Close_Tapped(object sender, EventArgs e)
        {
            CloseThisShit();
        }

        /// <summary>
        /// Puts every element in a hidden, shrunken state, then reveals them in two awaited waves.
        /// The container, image and message appear first; the identifier, buttons and close icon
        /// follow.
        /// </summary>
        protected override async void OnAppearing()
        {
            base.OnAppearing();

            // A value of -1 means no explicit height request, so the frame sizes itself to its
            // content.
            FrameContainer.HeightRequest = -1;

            CloseImage.Rotation = -180;
            CloseImage.Scale = .3;
            CloseImage.Opacity = 0;

            Img.Scale = .3;
            Img.Opacity = 0;

            Message.Scale = .3;
            Message.Opacity = 0;
            // A zero-length translate moves the field off-screen to the left at once, so the
            // second wave slides it in from that side.
            await Identifiant.TranslateTo(-App.ScreenWidth, 0, 0, null);
            Identifiant.Scale = .3;
            Identifiant.Opacity = 0;

            ButtonStack.Scale = .3;
            ButtonStack.Opacity = 0;

            // Starts 10 units left and transparent; the spring-out translate gives a small bounce
            // into place.
            Container.TranslationX = Container.TranslationX = -10;
            Container.Opacity = Container.Opacity = 0;

            await Task.WhenAll(Container.TranslateTo(0, 0, 400, Xamarin.Forms.Easing.SpringOut),
            Container.FadeTo(1, 250),
            Img.ScaleTo(1, 250),
            Img.FadeTo(1, 250),
            Message.ScaleTo(1, 250),
            Message.FadeTo(1, 250)
            );

            await Task.WhenAll(
                Identifiant.TranslateTo(0, 0, 300, null),
                Identifiant.ScaleTo(1, 250),
                Identifiant.FadeTo(1, 250),
                ButtonStack.ScaleTo(1, 250),
                ButtonStack.FadeTo(1, 250),

                CloseImage.FadeTo(1, 250),
                CloseImage.ScaleTo(1, 250, Xamarin.Forms.Easing.SpringOut),
                CloseImage.RotateTo(0, 250)
                );
        }
        /// <summary>
        /// The identifier must be non-blank and at least 4 characters before the code-entry stage
        /// is shown. For example, "ab" only shakes the header, while "ab12" moves on.
        /// </summary>
        private async void IHaveACode_Clicked(object sender, EventArgs e)
        {
            if (!CrossConnectivity.Current.IsConnected)
            {
                await UserDialogs.Instance.AlertAsync(AppResources.AlertNoInternet, null, null);
            }
            else
            {
                if (!string.IsNullOrWhiteSpace(Identifiant.Text) && Identifiant.Text.Length >= 4)
                {
                    await SwitchViewIHaveACode();
                }
                else
                {
                    await NudgeMessage();
                }
            }

        }

        private async void CodeValidationButton_Clicked(object sender, EventArgs e)
        {
            // The code must be non-empty and at least 3 characters long. For example, "12" gets
            // the three-character alert, and no request is made.
            if (CodeValidation == null || CodeValidation.Text == null || CodeValidation.Text == "")
            {
                await UserDialogs.Instance.AlertAsync(AppResources.AlertNPassValidationCodeNotBeEmpty, null, AppResources.BoutonOk);
            }
            else if (CodeValidation.Text.Length < 3)
            {
                await UserDialogs.Instance.AlertAsync(AppResources.AlertNPassValidationCodeMustHave3Char, null, AppResources.BoutonOk);
            }
            else
            {
                string returnValue = "";
                // The dialog is disposed at the end of the using block, so the spinner is gone
                // before any alert below appears. The cancel action is an empty lambda, so the
                // awaited request itself keeps running.
                using (UserDialogs.Instance.Loading(AppResources.AlertPleaseWait, () => { }, AppResources.GenericCancel, true, null))
                {
                    // The server answers with a status string rather than a bool; the branches
                    // below map it to the next stage or to an alert.
                    returnValue = await (AppContainer.Container.Resolve<IUserManager>() as UserManager).mobileCheckTheVerificationCode(Identifiant.Text, CodeValidation.Text);
                }
                // Only "CODEOK" advances to the password form. Any token not listed in the switch
                // shows no alert and leaves the code stage on screen.
                if (returnValue == "CODEOK")
                {
                    await SwitchViewFromCodeToNewPasswordForm();
                }
                else
                {
                    switch (returnValue)
                    {
                        case "NOREQUEST":
                            await UserDialogs.Instance.AlertAsync(AppResources.LabelNPasswordVerificationCodeNoRequest, null, AppResources.BoutonOk);
                            break;
                        case "TIMEEXPIRE":
                            await UserDialogs.Instance.AlertAsync(AppResources.LabelNPasswordVerificationCodeTimeExpire, null, AppResources.BoutonOk);
                            break;
                        case "CODENOTVALIDE":
                            await UserDialogs.Instance.AlertAsync(AppResources.LabelNPasswordVerificationCodeNotValide, null, AppResources.BoutonOk);
                            break;
                        case "ERROR":
                        case "NULL":
                            await UserDialogs.Instance.AlertAsync(AppResources.GenericError, null, AppResources.BoutonOk);
                            break;
                        default:
                            break;
                    }
                }
            }
        }

        /// <summary>
        /// The checks run in order: empty, then shorter than 3, then mismatch. The comparison is
        /// ordinal and case-sensitive, so "Abc" and "abc" fail. The identifier and the code text
        /// from the earlier stage are sent along with the new password.
        /// </summary>
        private async void ChangeMyPassword_Clicked(object sender, EventArgs e)
        {

            //Check le password
            if (password == null || password.Text == null || password.Text == "")
            {
                await UserDialogs.Instance.AlertAsync(AppResources.AlertNPassCannotBeEmpty, null, AppResources.BoutonOk);
            }
            else if (password.Text.Length < 3 || password.Text == null || password.Text == "")
            {
                await UserDialogs.Instance.AlertAsync(AppResources.AlertNPassMustHave3Char, null, AppResources.BoutonOk);
            }
            else if (password.Text != confirmPassword.Text)
            {
                await UserDialogs.Instance.AlertAsync(AppResources.AlertNPassNotTheSame, null, AppResources.BoutonOk);
            }
            else
            {
                bool returnValue = false;
                using (UserDialogs.Instance.Loading(AppResources.AlertPleaseWait, () => { }, AppResources.GenericCancel, true, null))
                {
                    returnValue = await (AppContainer.Container.Resolve<IUserManager>() as UserManager).PasswordLDAPChangeByIdentifiant(Identifiant.Text, password.Text, CodeValidation.Text);
                }
                // A false result, whatever its cause, shows the same connection-error alert and
                // keeps the form open for another try.
                if (returnValue)
                {
                    await SwitchViewPasswordSuccessfullyChanged();
                }
                else
                {
                    await UserDialogs.Instance.AlertAsync(AppResources.LabelConnectionError, null, AppResources.BoutonOk);
                }
            }
        }

        /// <summary>
        /// The confirmation button on the final panel reuses the close sequence.
        /// </summary>
        private void PasswordChangedButton_Clicked(object sender, EventArgs e)
        {
            CloseThisShit();
        }

        /// <summary>
        /// This button has two roles, chosen by whether the identifier entry is visible. The first
        /// press only hides the entry and shows the message. The second press sends the reset
        /// request and, on success, moves to the code-entry stage. Connectivity and the 4-character
        /// rule are checked on both presses.
        /// </summary>
        private async void Continue_Clicked(object sender, EventArgs e)
        {
            if (!CrossConnectivity.Current.IsConnected)
            {
                await UserDialogs.Instance.AlertAsync(AppResources.AlertNoInternet, null, null);
            }
            else
            {
                if (!string.IsNullOrWhiteSpace(Identifiant.Text) && Identifiant.Text.Length >= 4)
                {
                    if (Identifiant.IsVisible)
                    {
                        await SwitchView();
                    }
                    else
                    {
                        bool returnValue = false;
                        using (UserDialogs.Instance.Loading(AppResources.AlertPleaseWait, () => { }, AppResources.GenericCancel, true, null))
                        {
                            returnValue = await (AppContainer.Container.Resolve<IUserManager>() as UserManager).RequestNewPassword(Identifiant.Text);
                        }
                        if (returnValue)
                        {
                            await SwitchViewPasswordSuccessfullyChangedReturnToValidationCode();
                        }
                        else
                        {
                            await UserDialogs.Instance.AlertAsync(AppResources.LabelConnectionError, null, AppResources.BoutonOk);
                        }
                    }
                }
                else
                {
                    await NudgeMessage();
                }
            }
        }
        /// <summary>
        /// Shakes the header left and right to signal invalid input, taking about 225 ms (four 50
        /// ms moves plus 25 ms to recentre).
        /// </summary>
        private async Task NudgeMessage()
        {
            await Header.TranslateTo(-10, 0, 50);
            await Header.TranslateTo(10, 0, 50);
            await Header.TranslateTo(-10, 0, 50);
            await Header.TranslateTo(10, 0, 50);
            await Header.TranslateTo(0, 0, 25);
        }

        /// <summary>
        /// After this runs, the identifier entry is hidden, which is what makes the next Continue
        /// press take the request branch.
        /// </summary>
        private async Task SwitchView()
        {
            await Task.WhenAll(Identifiant.TranslateTo((-App.ScreenWidth), 0, 400, Easing.SinIn),
                Message.TranslateTo((-App.ScreenWidth), 0, 400),
                Continue.TranslateTo((-App.ScreenWidth), 0, 800, Easing.SinIn),
                Header.TranslateTo((-App.ScreenWidth), 0, 200),
                IHaveACode.TranslateTo((-App.ScreenWidth), 0, 200)
            );

            // BeginInvokeOnMainThread queues these changes instead of running them inline, so they
            // apply on a later main-thread pass.
            Device.BeginInvokeOnMainThread(() =>
            {
                Continue.Text = AppResources.GenericConfirmNSend;
                Identifiant.IsVisible = false;
                Message.IsVisible = true;
                IHaveACode.IsVisible = false;
                Continue.BackgroundColor = Theme.Green;
                Continue.BorderColor = Theme.Green;
            });

            // Only the message and the button slide back; the identifier, header and code link
            // stay off-screen at the left.
            await Task.WhenAll(
             Message.TranslateTo((0), 0, 300, Easing.SinOut),
            Continue.TranslateTo((0), 0, 600, Easing.SinOut)
            );

        }

        /// <summary>
        /// The same slide-out, swap and slide-in pattern used by every stage change. Here it goes
        /// from the request panel to code entry without sending a request, for users who already
        /// hold a code.
        /// </summary>
        private async Task SwitchViewIHaveACode()
        {
            await Task.WhenAll(GiveMeTheCodeStack.TranslateTo((-App.ScreenWidth), 0, 400, Easing.SinIn),
                IHaveACodeStack.TranslateTo((-App.ScreenWidth), 0, 400)
            );

            Device.BeginInvokeOnMainThread(() =>
            {
                GiveMeTheCodeStack.IsVisible = false;
                IHaveACodeStack.IsVisible = true;
            });

            await Task.WhenAll(
             IHaveACodeStack.TranslateTo((0), 0, 300, Easing.SinOut)
            );
        }

        /// <summary>
        /// Reached only after the server has accepted the code, so the password form always follows
        /// a successful check.
        /// </summary>
        private async Task SwitchViewFromCodeToNewPasswordForm()
        {
            await Task.WhenAll(IHaveACodeStack.TranslateTo((-App.ScreenWidth), 0, 400, Easing.SinIn),
                ChangePasswordStack.TranslateTo((-App.ScreenWidth), 0, 400, Easing.SinIn)
            );

            Device.BeginInvokeOnMainThread(() =>
            {
                IHaveACodeStack.IsVisible = false;
                ChangePasswordStack.IsVisible = true;
            });

            await Task.WhenAll(
             ChangePasswordStack.TranslateTo((0), 0, 300, Easing.SinOut)
            );
        }

        private async Task SwitchViewPasswordSuccessfullyChanged()
        {
            await Task.WhenAll(ChangePasswordStack.TranslateTo((-App.ScreenWidth), 0, 400, Easing.SinIn),
                PasswordChangedStack.TranslateTo((-App.ScreenWidth), 0, 400, Easing.SinIn)
            );

            Device.BeginInvokeOnMainThread(() =>
            {
                ChangePasswordStack.IsVisible = false;
                PasswordChangedStack.IsVisible = true;
            });

            await Task.WhenAll(
             PasswordChangedStack.TranslateTo((0), 0, 300, Easing.SinOut)
            );
        }

        /// <summary>
        /// Has the same effect as SwitchViewIHaveACode; it is used after a successful reset
        /// request, so the user lands on code entry.
        /// </summary>
        private async Task SwitchViewPasswordSuccessfullyChangedReturnToValidationCode()
        {
            await Task.WhenAll(GiveMeTheCodeStack.TranslateTo((-App.ScreenWidth), 0, 400, Easing.SinIn),
                IHaveACodeStack.TranslateTo((-App.ScreenWidth), 0, 400, Easing.SinIn)
            );

            Device.BeginInvokeOnMainThread(() =>
            {
                GiveMeTheCodeStack.IsVisible = false;
                IHaveACodeStack.IsVisible = true;
            });

            await Task.WhenAll(
             IHaveACodeStack.TranslateTo((0), 0, 300, Easing.SinOut)
            );
        }

        /// <summary>
        /// Pressing return in the identifier entry behaves exactly like tapping Continue.
        /// </summary>
        private void Identifiant_Completed(object sender, EventArgs e)
        {
            Continue_Clicked(sender, e);
        }
    }
}

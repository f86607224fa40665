/*
 * Shows a login popup that pre-fills the last connected user's credentials and lets the user sign
 * in again without leaving the current screen. The constructor resolves the user manager, queues
 * FillLogins on the main thread and sets the localized texts, and OnAppearing then animates the
 * controls in. A successful SaveButton_Clicked sets LoggedIn and runs CloseAllPopup, which
 * animates the frame shut before popping every popup. Cancelling through Close_Tapped logs out
 * first, while the back button does not; both open LoginPage and close the popups.
 */
using System;
using System.Threading.Tasks;
using Acr.UserDialogs;
using SyneRex.CoreShared.Common.Constant;
using SyneRex.CoreShared.DependencyInjection;
using SyneRex.CoreShared.Logger;
using SyneRex.CoreShared.Managers;
using SyneRex.CoreShared.Models;
using SyneRex.CoreShared.Service;
using Autofac;
using Melreza.Core.Localisation;
using Melreza.Core.Views.Pages;
using Rg.Plugins.Popup.Extensions;
using Rg.Plugins.Popup.Pages;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Melreza.Core.Views.CustomControls
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PopUpLogin : PopupPage
    {
        /// <summary>
        /// Resolved once in the constructor and used by FillLogins and SaveButton_Clicked;
        /// Close_Tapped resolves its own instance.
        /// </summary>
        private IUserManager _userManager;

        public PopUpLogin()
        {
            // Must run first, because FillLogins and InitVisual write to the XAML controls.
            InitializeComponent();

            _userManager = AppContainer.Container.Resolve<IUserManager>();
            // FillLogins runs asynchronously, so Login and Password may still be empty when the
            // popup first appears.
            Device.BeginInvokeOnMainThread(() => _ = FillLogins());
            InitVisual();
        }

        /// <summary>
        /// Set to true only after a successful login and never reset by this class.
        /// </summary>
        public bool LoggedIn { get; private set; }

        #region -- Overrides --

        private void InitVisual()
        {
            CancelButton.Text = AppResources.GenericCancel;
            SaveButton.Text = AppResources.BoutonLogin;
            Message.Text = AppResources.AlertDisconected;
            SaveLoginLabel.Text = AppResources.LabelSaveLogins;
        }

        /// <summary>
        /// Returning true consumes the back press. LoginPage is pushed without awaiting, and unlike
        /// Close_Tapped the user is not logged out.
        /// </summary>
        protected override bool OnBackButtonPressed()
        {
            Navigation.PushModalAsync(new LoginPage(false));
            CloseAllPopup();
            return true;
        }

        /// <summary>
        /// Logout completes before LoginPage is pushed, and the popups are closed after that.
        /// </summary>
        private async void Close_Tapped(object sender, EventArgs e)
        {
            await AppContainer.Container.Resolve<IUserManager>().Logout();
            await Navigation.PushModalAsync(new LoginPage(false));
            CloseAllPopup();
        }

        protected override bool OnBackgroundClicked()
        {
            // Return false if you don't want to close this popup page when a background of the popup page is clicked
            return false;
        }

        /// <summary>
        /// If no last user is found, both fields stay empty. If a user exists but the stored
        /// password is blank, only Login is filled and SwitchStack stays visible.
        /// </summary>
        private async Task FillLogins()
        {
            var res = await this._userManager.GetLastConnectedUser();

            if (res != null)
            {
                Login.Text = res.Username;
                var pwd = await AppContainer.Container.Resolve<IAccountStoreService>().GetPwd(res.Username);
                if (!string.IsNullOrWhiteSpace(pwd))
                {
                    Password.Text = pwd;
                    SwitchStack.IsVisible = false;
                }
            }
        }

        /// <summary>
        /// Each empty-field check shows an alert and returns early; the finally block still calls
        /// HideLoading even though the loading indicator was never shown.
        /// </summary>
        private async void SaveButton_Clicked(object sender, EventArgs e)
        {
            try
            {
                var login = Login.Text;
                var pwd = Password.Text;

                if (string.IsNullOrEmpty(login))
                {
                    await UserDialogs.Instance.AlertAsync(AppResources.GenericSuivant, AppResources.BoutonOk);
                    return;
                }
                if (string.IsNullOrEmpty(pwd))
                {
                    await UserDialogs.Instance.AlertAsync(AppResources.AlertPassword, AppResources.BoutonOk);
                    return;
                }

                UserDialogs.Instance.ShowLoading(AppResources.AlertPleaseWait);

                var user = new LoginEntity { Identifiant = Login.Text, Password = Password.Text };

                var res = await _userManager.Login(user, false);

                // When Success is false, this handler leaves the popup open and shows no message
                // of its own.
                if (res.Success)
                {
                    LoggedIn = true;
                    CloseAllPopup();
                    // CloseAllPopup is async void and is not awaited, so this assignment runs
                    // while the close animation is still playing.
                    Constant.TimerTime = 60000;
                }
            }
            catch (Exception ex)
            {
                // Exceptions are only posted to the reporting service; the user sees no message.
                await AppContainer.Container.Resolve<IAppCenterEventHandlerService>().PostExceptionAsync(ex);
            }
            finally
            {
                UserDialogs.Instance.HideLoading();
            }
        }

        /// <summary>
        /// The controls fade out in parallel over 250 ms. FrameContainer.HeightRequest then shrinks
        /// to 70 over 250 ms in 16 ms steps, for example from 400 down to 70. The finish callback
        /// waits 300 ms and completes taskSource, so the popups are popped only about 800 ms after
        /// the call.
        /// </summary>
        private async void CloseAllPopup()
        {
            var taskSource = new TaskCompletionSource<bool>();

            // Captured before the animation starts, because the animation overwrites HeightRequest
            // at each step.
            double currentHeight = FrameContainer.Height;

            await Task.WhenAll(
                                Message.FadeTo(0, 250),
                                Login.FadeTo(0, 250),
                                Password.FadeTo(0, 250),
                                SwitchStack.FadeTo(0, 250),
                                ButtonStack.FadeTo(0, 250),
                                CloseImage.FadeTo(0, 250),
                                CloseImage.ScaleTo(0, 250, Easing.SpringOut));

            FrameContainer.Animate("HideAnimation", d =>
            {
                FrameContainer.HeightRequest = d;
            }, currentHeight, 70, 16, 250, null, async (d, b) =>
            {
                await Task.Delay(300);
                taskSource.TrySetResult(true);
            });

            await taskSource.Task;

            await Navigation.PopAllPopupAsync();
        }

        /// <summary>
        /// Entry runs in two phases. The container slides in from -10 with the image and message,
        /// and then the form, buttons and close icon follow, with the icon rotating from 30 to 0.
        /// </summary>
        protected override async void OnAppearing()
        {
            base.OnAppearing();

            // reset values
            FrameContainer.HeightRequest = -1;

            CloseImage.Rotation = 30;
            CloseImage.Scale = 0.3;
            CloseImage.Opacity = 0;

            Img.Scale = 0.3;
            Img.Opacity = 0;

            Message.Scale = 0.3;
            Message.Opacity = 0;

            Login.Scale = 0.3;
            Login.Opacity = 0;

            Password.Scale = 0.3;
            Password.Opacity = 0;

            SwitchStack.Scale = 0.3;
            SwitchStack.Opacity = 0;

            ButtonStack.Scale = 0.3;
            ButtonStack.Opacity = 0;

            Container.TranslationX = Container.TranslationX = -10;
            Container.Opacity = Container.Opacity = 0;

            // animate
            var time = 400u;
            await Task.WhenAll(Container.TranslateTo(0, 0, time, easing: Easing.SpringOut),
                        Container.FadeTo(1, 250),
                        Img.ScaleTo(1, 250),
                        Img.FadeTo(1, 250),
                        Message.ScaleTo(1, 250),
                        Message.FadeTo(1, 250)
            );
            await Task.WhenAll(Login.ScaleTo(1, 250),
                        Login.FadeTo(1, 250),
                        Password.ScaleTo(1, 250),
                        Password.FadeTo(1, 250),
                        SwitchStack.ScaleTo(1, 250),
                        SwitchStack.FadeTo(1, 250),
                        ButtonStack.ScaleTo(1, 250),
                        ButtonStack.FadeTo(1, 250),
                        CloseImage.FadeTo(1, 250),
                        CloseImage.ScaleTo(1, 250, Easing.SpringOut),
                        CloseImage.RotateTo(0, 250)
            );
        }
        #endregion
    }
}

/*
 * A contact popup that sends a help-desk message of up to 500 characters through
 * IUserManager.SendMailToHelpDesk, optionally flagged to include the database, along with the user
 * that OnAppearing loads. OnAppearing shrinks and hides the controls, then animates them in two
 * waves. Message_TextChanged keeps the character counter and its colour in step with the text.
 * Every way of closing the popup (back button, background tap, close tap, successful or empty
 * send) goes through CloseAllPopup, which fades the controls, collapses the frame and then pops
 * all popups.
 */
using System;
using System.Threading.Tasks;
using Acr.UserDialogs;
using SyneRex.CoreShared.Logger;
using SyneRex.CoreShared.Managers;
using SyneRex.CoreShared.Models;
using Autofac;
using Melreza.Core.Common.Scheme;
using Melreza.Core.Localisation;
using Melreza.Core.Views.Pages.Tutorial;
using Rg.Plugins.Popup.Extensions;
using Rg.Plugins.Popup.Pages;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using SyneRex.CoreShared.DependencyInjection;

namespace Melreza.Core.Views.Pages.MenuPages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Contact : PopupPage
    {
        #region Private Fields

        private IUserManager _userManager;
        private string _messageText;
        /// <summary>
        /// Counts image taps and wraps back to zero once it reaches 22.
        /// </summary>
        private int _imgTapCounter;
        /// <summary>
        /// Stops CloseAllPopup from starting twice. OnAppearing sets it back to false.
        /// </summary>
        private bool _isClosing;
        /// <summary>
        /// Holds an empty entity until OnAppearing replaces it with the result of
        /// GetUser("CurrentUser").
        /// </summary>
        private UserEntity user = new UserEntity();

        #endregion

        #region Constructors
        public Contact()
        {
            try
            {
                _messageText = "";
                InitializeComponent();
                
                Message.WidthRequest = (App.ScreenWidth - 25);
                Message.Placeholder = AppResources.ContactTexboxPlaceHolder;
                
                _userManager = AppContainer.Container.Resolve<IUserManager>();

                InitVisual();
            }
            catch (Exception e)
            {
                System.Diagnostics.Debugger.Break();
            }
        }
        
        private void InitVisual()
        {
            CancelButton.Text = AppResources.GenericCancel;
            SaveButton.Text = AppResources.BoutonOk;

            Message.Placeholder = AppResources.ContactTexboxPlaceHolder;
            LabelCheckBoxDataBase.Text = AppResources.LabelSendDB;
            sendDataBaseBlock.IsVisible = true;
        }
        #endregion

        #region Events
        protected void Message_TextChanged(object sender, EventArgs e)
        {
            _messageText = Message.Text;
            if (Message.Text == "BLA BLA BLA")
            {
                // When the text is exactly "BLA BLA BLA", an Alert popup is pushed without being
                // awaited, and the rest of the handler still runs.
                _ = Navigation.PushPopupAsync(new Alert());
            }
            
            // Setting Message.Text raises TextChanged again, so text over the limit loses its last
            // character on each pass until it is 500 long. For example, 502 characters become 501
            // and then 500, which turns the counter red.
            if (Message.Text.Length > 500)
            {
                _messageText = Message.Text.Remove(Message.Text.Length - 1);
                Message.Text = _messageText;
            }
            else if (Message.Text.Length == 500)
            {
                CharCounter.TextColor = Color.Red;
            }
            else if (Message.Text.Length == 499)
            {
                CharCounter.TextColor = Color.Orange;
            }
            else if (Message.Text.Length < 499)
            {
                // The counter is blue below 499 characters, orange at 499 and red at 500.
                CharCounter.TextColor = Theme.Blue;
            }

            CharCounter.Text = string.Format("{0}/500", Message.Text.Length);
        }
        #endregion

        protected override bool OnBackButtonPressed()
        {
            CloseAllPopup();
            // Returning true consumes the back press, so the popup is removed only by the animated
            // close.
            return true;
        }

        private void Close_Tapped(object sender, EventArgs e)
        {
            CloseAllPopup();
        }

        protected override bool OnBackgroundClicked()
        {
            CloseAllPopup();
            // Returning false stops the plugin from dismissing the popup itself, so the closing
            // animation can run first.
            return false;
        }

        private async void Img_Tapped(object sender, EventArgs e)
        {
            _imgTapCounter++;

            if (_imgTapCounter >= 22)
            {
                _imgTapCounter = 0;
            }
        }
        
        private void Senddatabase_CheckedChanged(object sender, EventArgs e)
        {
        }

        private async void SaveButton_Clicked(object sender, EventArgs e)
        {
            try
            {
                if (!String.IsNullOrWhiteSpace(Message.Text))
                {
                    // Disposing the loading dialog hides it when the send finishes, whether it
                    // succeeded or failed.
                    using (UserDialogs.Instance.Loading(AppResources.AlertPleaseWait))
                    {
                        var mail = new MailEntity()
                        {
                            Message = Message.Text,
                        };

                        // Sends the checkbox state and the user loaded in OnAppearing. A false
                        // result shows two alerts one after the other and leaves the popup open.
                        if (await _userManager.SendMailToHelpDesk(mail, Checkboxdatabase.IsChecked, user))
                        {
                            UserDialogs.Instance.Toast(AppResources.LabelMessageSent, TimeSpan.FromSeconds(5));
                            CloseAllPopup();
                        }
                        else
                        {
                            await UserDialogs.Instance.AlertAsync(SyneRex.CoreShared.Localisation.AppResources.LabelConnectionError);
                            await UserDialogs.Instance.AlertAsync(Localisation.AppResources.AlertSendMailError);
                        }
                    }
                }
                else
                {
                    // With an empty message, a ticked database box asks the user for a message. An
                    // unticked box closes the popup instead.
                    if (Checkboxdatabase.IsChecked == true)
                    {
                        await UserDialogs.Instance.AlertAsync(AppResources.AlertContactMessageVide);
                        UserDialogs.Instance.Loading().Hide();
                    }
                    else
                    {
                        CloseAllPopup();
                    }
                }
            }
            catch (Exception exception)
            {
                // Exceptions from the send or the dialogs are posted to the exception service and
                // not rethrown.
                await AppContainer.Container.Resolve<IAppCenterEventHandlerService>().PostExceptionAsync(exception);
            }
            finally
            {
                UserDialogs.Instance.HideLoading();
            }
        }

        private async void CloseAllPopup()
        {
            if (_isClosing)
            {
                return;
            }
            _isClosing = true;

            // Completed by the height animation's finish callback, so that popping waits until the
            // collapse and the 300 ms pause are over.
            var taskSource = new TaskCompletionSource<bool>();
            var currentHeight = FrameContainer.Height;

            await Task.WhenAll(
                Message.FadeTo(0, 250),
                CharCounter.FadeTo(0, 250),
                ButtonStack.FadeTo(0, 250),
                CloseImage.FadeTo(0, 250),
                CloseImage.ScaleTo(0, 250,Easing.SpringOut)
                );
            
            // Animates HeightRequest from the frame's current height down to 70, at a 16 ms rate
            // over 250 ms.
            FrameContainer.Animate("HideAnimation",
                x => FrameContainer.HeightRequest = x, 
                currentHeight, 
                70, 
                16, 
                250, 
                null,
                async (h, b) =>
                {
                    await Task.Delay(300);
                    taskSource.TrySetResult(true);
                });

            await taskSource.Task;
            
            await Navigation.PopAllPopupAsync();
        }
        protected override async void OnAppearing()
        {
             // Loads the user before any animation starts. SaveButton_Clicked passes this user
             // along with the mail.
             user = await AppContainer.Container.Resolve<IUserManager>().GetUser("CurrentUser");
            
             // Setting HeightRequest to -1 clears the height fixed by an earlier close, so the
             // frame sizes itself again.
             FrameContainer.HeightRequest = -1;
             _isClosing = false;

             CloseImage.Rotation = 30;
             CloseImage.Scale = 0.3;
             CloseImage.Opacity = 0;

             Img.Scale = 0.3;
             Img.Opacity = 0;

             Message.Scale = 0.3;
             Message.Opacity = 0;

             CharCounter.Scale = 0.3;
             CharCounter.Opacity = 0;

             ButtonStack.Scale = 0.3;
             ButtonStack.Opacity = 0;

             // Starts the container 10 units to the left and fully transparent, so the TranslateTo
             // below slides it back to 0 with a spring easing over 400 ms.
             Container.TranslationX =  Container.TranslationX = -10;
             Container.Opacity = Container.Opacity = 0;

             var title = Container.TranslateTo(0, 0, 400, easing: Easing.SpringOut);

            await Task.WhenAll(
                title,
                Container.FadeTo(1, 250),
                Img.ScaleTo(1, 250), Img.FadeTo(1, 250),
                Message.ScaleTo(1, 250), Message.FadeTo(1, 250),
                CharCounter.ScaleTo(1, 250), CharCounter.FadeTo(1, 250));

            // This second wave brings in the buttons and the close image, which also rotates from
            // 30 degrees back to 0.
            await Task.WhenAll(
                Message.ScaleTo(1, 250),
                Message.FadeTo(1, 250),
                ButtonStack.ScaleTo(1, 250),
                ButtonStack.FadeTo(1, 250),
                CloseImage.FadeTo(1, 250),
                CloseImage.ScaleTo(1, 250, Easing.SpringOut),
                CloseImage.RotateTo(0, 250)
                );
   
            // Focuses the message box only after both animation waves have finished.
            Message.Focus();

            base.OnAppearing();
        }
    }
}

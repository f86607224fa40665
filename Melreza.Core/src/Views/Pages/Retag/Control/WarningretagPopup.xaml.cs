/*
 * Shows a localized retag warning popup and records in accepted whether the user confirmed. Both
 * buttons share one close routine, and only the OK handler sets accepted to true before calling
 * it.
 */
using System;
using System.Threading.Tasks;
using Rg.Plugins.Popup.Extensions;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using Melreza.Core.Common.Scheme;
using Melreza.Core.Localisation;

namespace Melreza.Core.Views.Pages.Retag.Control
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class WarningretagPopup : Rg.Plugins.Popup.Pages.PopupPage
    {
        public bool accepted { get; set; }
        public WarningretagPopup()
        {
            InitializeComponent();
            Init();
        }

        private void Init()
        {
            warningTitle.Text = AppResources.RetagLabelWarningPopupTitle;
            CancelButton.Text = AppResources.GenericCancel;
            SaveButton.Text = AppResources.BoutonOk;
            WarningText.Text = AppResources.RetagLabelWarningPopupPaveCesar;
            WarningText.TextColor = Theme.Orange;
            // Starts false so that closing through the cancel path reports no confirmation.
            accepted = false;
        }

        private void CloseButton_Tapped(object sender, EventArgs evt)
        {
            CloseThisShit();
        }

        private void OkButton_Clicked(object sender, EventArgs evt)
        {
            accepted = true;
            CloseThisShit();
        }

        private async void CloseThisShit()
        {
            // Turns the animation's finished callback into an awaitable, so the pop waits until
            // the animation and the extra delay are done.
            TaskCompletionSource<bool> taskSource = new TaskCompletionSource<bool>();
            double height = FrameContainer.Height;
            // Shrinks HeightRequest from the current height to 80 over 250 ms, in steps of 16 ms
            // (e.g. 400 to 80).
            FrameContainer.Animate("HideAnimation",
                               d => FrameContainer.HeightRequest = d,
                               start: height,
                               end: 80,
                               rate: 16,
                               length: 250,
                               easing: null,
                               finished: async (v, b) =>
                               {
                                   await Task.Delay(300);
                                   // TrySetResult does not throw if the callback runs more than
                                   // once.
                                   taskSource.TrySetResult(true);
                               });

            await taskSource.Task;
            // Pops every open popup, not just this one.
            await Navigation.PopAllPopupAsync();
        }
    }
}

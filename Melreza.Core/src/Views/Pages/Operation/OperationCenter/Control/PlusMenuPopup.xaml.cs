/*
 * Popup page offering two choices, each of which records a string key in selectView and then
 * closes. Building it hides every child of the grid passed in. A tap shrinks the frame, waits for
 * that animation to finish, and then pops all popups.
 */
using System;
using System.Threading.Tasks;
using Melreza.Core.Common.Scheme;
using Rg.Plugins.Popup.Animations;
using Rg.Plugins.Popup.Extensions;
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using static Melreza.Core.Localisation.AppResources;

namespace Melreza.Core.Views.Pages.Operation.OperationCenter.Control
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PlusMenuPopup : PopupPage
    {
        public string selectView { get; set; }
        #region Constructors

        public PlusMenuPopup(Grid view)
        {
            InitializeComponent();
            renitialiseMenu(view);
        }

        private void renitialiseMenu(Grid view)
        {
              // Each child must be a ContentView, or the cast throws.
              foreach (View con in view.Children)
            {
                ((ContentView)con).IsVisible = false;
            }
        }
        #endregion
        #region Events
        private void Vente_Tapped(object sender, EventArgs e)
        {
               // The key is set before closing begins, so it already holds the choice once the
               // popup is gone.
               selectView = "VenteButton";
                CloseThisShit();
        }
        private void Achat_Tapped(object sender, EventArgs e)
        {
               selectView = "AchatButton";
                CloseThisShit();
        }
        #endregion
        
        private async void CloseThisShit()
        {
            // Turns Animate's finished callback into an awaitable task, so popping waits until the
            // shrink and extra delay are over.
            TaskCompletionSource<bool> taskSource = new TaskCompletionSource<bool>();
            var t = this.FrameContainer.Height;
            // Shrinks HeightRequest from the current height to 80 over 250 ms.
            this.FrameContainer.Animate("HideAnimation", d =>
             this.FrameContainer.HeightRequest = d,
             start: t,
             end: 80,
             length: 250,
             easing: null,
             finished: async (d, b) =>
             {
                 await Task.Delay(300);
                 taskSource.TrySetResult(true);
             });
            await taskSource.Task;
            // Removes every popup on the stack, not only this one.
            await Navigation.PopAllPopupAsync(true);
        }
    }
}

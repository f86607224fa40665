/*
 * Renders one deal as a swipeable card: the constructor fills three text lines, colours and a
 * state image from the deal, then prepares the action and delete buttons that a swipe reveals. A
 * left swipe slides the card 135 units left to show the buttons, or bounces back with a toast when
 * no action is available; a right swipe slides it home. The action button marks the deal
 * Concrétisée and saves it with PutInCloud, while delete asks for confirmation, marks it
 * Concrétisée and saves with Cancel. Both paths animate the buttons, refresh the visuals through
 * SetMood, save and push through the resolved deal manager, then raise WhenActionHasBeenTaken.
 */
using System;
using System.Threading.Tasks;
using SyneRex.CoreShared.DependencyInjection;
using SyneRex.CoreShared.Common.Enum;
using Autofac;
using Melreza.Core.Localisation;
using Melreza.Core.BU.Interface;
using Melreza.Core.Models.Deal;
using Newtonsoft.Json;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Acr.UserDialogs;
using DealState = SyneRex.CoreShared.Common.Enum.Enumerator.DealState;
using DealType = SyneRex.CoreShared.Common.Enum.Enumerator.DealType;

namespace Melreza.Core.Views.Control
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class SwipableButtonDeal : ContentView
	{
		public Guid ObjectId { get; set; }

        /// <summary>
        /// This is a settable delegate property rather than an event, so assigning it replaces any
        /// earlier handler; it is invoked when GoDetail is tapped.
        /// </summary>
        public EventHandler Clicked { get; set; }

		/// <summary>
		/// Raised after SaveAndGo returns, whether the save reported success or not.
		/// </summary>
		public event EventHandler WhenActionHasBeenTaken;

		private readonly IDealManager _dealManager;
		public bool IsJustConsultation { get; set; } = false;

		/// <summary>
		/// Set by SetNextAction; while true, a left swipe only bounces the card and shows a toast.
		/// </summary>
		private bool _noActionIsAvailable = false;

		public bool ActionHasBeenTaken { get; private set; }

		public DealEntity DaDeal { get; private set; }

		/// <summary>
		/// Any exception here is caught and posted to the App Center logger, so a failed
		/// construction leaves a partly filled view instead of throwing to the caller.
		/// </summary>
		public SwipableButtonDeal(DealEntity movement)
		{
			try
			{
				InitializeComponent();

				DaDeal = movement;
				ObjectId = DaDeal.Id;

				_dealManager = AppContainer.Container.Resolve<IDealManager>();

				GoDetail.Tapped += (sender, e) =>
				{
					this.OnClicked();
				};
				// Already concretised deals get no delete button.
				Delete.IsVisible = movement.DealState != DealState.Concrétisée;

				SetMood();
				// Starts on the calling thread; failures are logged once the task completes.
				// SetNextAction marshals the image sources to the main thread.
				SetNextAction().ContinueWith(t => AppContainer.Container.Resolve<SyneRex.CoreShared.Logger.IAppCenterEventHandlerService>().PostExceptionAsync(t.Exception), TaskContinuationOptions.OnlyOnFaulted);
				// Base height 84; EvaluateHeight raises it to 110 for long lines.
				Padding = 5;
				HeightRequest = 84;

				this.EvaluateHeight(this.FirstLine.Text, this.SecondLine.Text);
			}
			catch(Exception e)
			{
				var appCenterService = AppContainer.Container.Resolve<SyneRex.CoreShared.Logger.IAppCenterEventHandlerService>();
				appCenterService.PostExceptionAsync(e);
			}
		}

        private void OnClicked()
        {
            Clicked?.Invoke(this, new EventArgs());
        }

        /// <summary>
        /// A 40-character line on either row gives 110; lines of 38 characters or fewer, or null or
        /// empty, keep the current height.
        /// </summary>
        private void EvaluateHeight(string firstLine, string secondLine)
        {

            if (((String.IsNullOrEmpty(firstLine) ? 0 : firstLine.Length) > 38) ||
                ((String.IsNullOrEmpty(secondLine) ? 0 : secondLine.Length) > 38))
            {
                this.HeightRequest = 110;
            }
        }

        public void SetMood()
        {
            // Formats as two-digit day, full month name and four-digit year in the app's
            // localisation culture.
            FirstLine.Text = (this.DaDeal.SaleDate.ToString("dd-MMMM-yyyy", AppResources.Culture) ?? "");

            if (DaDeal != null)
            {
                this.DaDeal.SetSateVisualAsset(out Color color, out string image, out string status);

                // The second line names the counterparty: the buyer for outgoing auctions, the
                // seller for incoming ones, otherwise the party who authored the deal, falling
                // back from name to facility id; if no branch matches, the earlier text stays.
                if (DaDeal.DealType == DealType.EnchèreSortante)
                {
                    SecondLine.Text = DaDeal.Buyer?.Nom ?? DaDeal.BuyerFacilityId;
                }
                else if (DaDeal.DealType == DealType.EnchèreEntrante)
                {
                    SecondLine.Text = DaDeal.Seller?.Nom ?? DaDeal.SellerFacilityId;
                }
                else if (DaDeal.AuthorId == DaDeal.SellerId)
                {
                    SecondLine.Text = (DaDeal.Seller?.Nom ?? DaDeal.SellerFacilityId) ?? "";
                }
                else if (DaDeal.AuthorId == DaDeal.BuyerId)
                {
                    SecondLine.Text = (DaDeal.Buyer?.Nom ?? DaDeal.BuyerFacilityId) ?? "";
                }

                // A status of "S" with IntegerId 12 gives "S N°12"; with IntegerId 0 it gives "S "
                // with a trailing space.
                ThirdLine.Text = string.Format("{0} {1}", status, DaDeal.IntegerId > 0 ? string.Format("N°{0}", DaDeal.IntegerId) : "");

                ImageState.Source = image;
                OutterFrame.BorderColor = color;
                OutterFrame.BackgroundColor = color;
                InnerFrame.BorderColor = color;
                Separator.Color = color;
                Separator1.Color = color;
            }
        }

        /// <summary>
        /// Both buttons are made invisible before animating so the fades start from zero;
        /// exceptions are swallowed because this async void handler has no caller to receive them.
        /// </summary>
        async void Button_LeftSwiped(System.Object sender, Xamarin.Forms.SwipedEventArgs e)
        {
            try
            {
                Action.Opacity = 0;
                Delete.Opacity = 0;

                if (_noActionIsAvailable)
                {
                    // Bounce: slide 135 left over 250 ms, then back to 0.
                    await OutterFrame.TranslateTo(-135, 0, 250, Easing.Linear);
                    await OutterFrame.TranslateTo(0, 0, 250);
                    UserDialogs.Instance.Toast("Pas d'action disponible", TimeSpan.FromSeconds(10));
                    return;
                }

                // The slide, fades and rotations run together; RotateTo(0) undoes the 720-degree
                // spin left by UpdateUI.
                await Task.WhenAll(
                               OutterFrame.TranslateTo(-135, 0, 250, Easing.Linear),
                               Action.FadeTo(1, 500),
                               Delete.FadeTo(1, 750),
                               Action.RotateTo(0, 500),
                               Delete.RotateTo(0, 750)
                              );
            }
            catch (Exception)
            {

            }
        }

        async void Button_RightSwiped(System.Object sender, Xamarin.Forms.SwipedEventArgs e)
        {
            try
            {
                await SwipeItToTheRight();
            }
            catch (Exception)
            {
            }
        }

        private async Task SwipeItToTheRight()
        {
            await Task.WhenAll(
                            OutterFrame.TranslateTo(0, 0, 250, Easing.Linear),
                            Action.FadeTo(0, 150),
                            Delete.FadeTo(0, 100)
                           );
        }

        /// <summary>
        /// The card is closed before saving; Push runs whatever InsertOrUpdate returned, and only
        /// that result picks the toast.
        /// </summary>
        private async Task SaveAndGo(Enumerator.TransmitState state)
        {
            await SwipeItToTheRight();

            var check = await _dealManager.InsertOrUpdate(this.DaDeal, state);
            await _dealManager.Push();
            
            if (check == true)
            {
                UserDialogs.Instance.Toast(AppResources.AlertNotificationEnregistree, TimeSpan.FromSeconds(10));

                SetNextAction();
            }
            else
            {
                UserDialogs.Instance.Toast(AppResources.GenericError, TimeSpan.FromSeconds(10));
            }

        }

        private async void Action_Clicked(object sender, EventArgs e)
        {
            // Stamps the local current time before the state change is saved.
            DaDeal.PurchaseDate = DateTime.Now;

            if (this.DaDeal.DealType.HasFlag(DealType.Achat))
            {
                DaDeal.DealState = DealState.Concrétisée;
            }
            else
            {
                DaDeal.DealState = DealState.Concrétisée;
            }

            // Animating and calling SetMood before the save lets the card show the new state while
            // the save is in progress.
            await UpdateUI();

            await SaveAndGo(Enumerator.TransmitState.PutInCloud);

            this.WhenActionHasBeenTaken?.Invoke(this, e);
        }

        private async Task UpdateUI()
        {
            await Task.WhenAll(
               Action.FadeTo(0, 500),
               Action.RotateTo(720, 500),
               Delete.FadeTo(0, 500),
               Delete.RotateTo(720, 500)
              );

            SetMood();
        }

        async Task SetNextAction()
        {
            // No action is offered in consultation mode or once the state carries the Concrétisée
            // flag.
            _noActionIsAvailable = IsJustConsultation || this.DaDeal.DealState.HasFlag(DealState.Concrétisée);

            await Task.WhenAll(
                           OutterFrame.TranslateTo(0, 0, 250, Easing.Linear),
                            Action.FadeTo(0, 50)
                           );

            var image = string.Empty;
            var deleteSource = string.Empty;

            // The action button reuses the same state image that SetMood shows.
            this.DaDeal.SetSateVisualAsset(out Color color, out image, out string status);

            // Deal types carrying the Achat flag show a refuse icon instead of the trash icon.
            deleteSource = "trash";

            if (this.DaDeal.DealType.HasFlag(DealType.Achat))
            {
                deleteSource = "refuse.png";
            }

            // Image sources are set on the main thread because the code after the awaits may not
            // resume on the UI thread.
            Device.BeginInvokeOnMainThread(() =>
            {
                Action.Source = image;
                Delete.Source = deleteSource;
            });

            if (!IsJustConsultation)
            {
                ActionTapped.Tapped += Action_Clicked;
            }
            else
            {
                await Task.WhenAll(
                            OutterFrame.TranslateTo(0, 0, 250, Easing.Linear),
                            Action.FadeTo(0, 50)
                           );

                _noActionIsAvailable = true;

            }
        }

        async void Delete_Tapped(Object sender, EventArgs e)
        {
            // The prompt is the localised delete text followed by a question mark; nothing happens
            // if the user declines.
            var result = await UserDialogs.Instance.ConfirmAsync(AppResources.GenericDelete + "?");

            if (result)
            {
                DaDeal.DealState = DealState.Concrétisée;
                await UpdateUI();

                // Saved with the Cancel transmit state, unlike the PutInCloud state used by the
                // action button.
                await SaveAndGo(Enumerator.TransmitState.Cancel);

                this.WhenActionHasBeenTaken?.Invoke(this, e);
            }
        }
    }
}

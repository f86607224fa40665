/*
 * Shows a notification icon that switches between a plain icon and a red icon with a count stamp,
 * fading the badge in or out. While there is something new, the whole view wiggles every three
 * seconds. UpdateUI sets the state, and CanAnimate both gates each wiggle and decides whether the
 * repeating timer started by Animate keeps running. Errors are posted to a service resolved from
 * the app container.
 */
using System;
using System.Threading.Tasks;

using SyneRex.CoreShared.DependencyInjection;
using SyneRex.CoreShared.Logger;

using Autofac;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Melreza.Core.Views.NotificationCenter.Control
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class NotificationIcon : ContentView
	{
		public bool CanAnimate { get; private set; }
		public NotificationIcon()
		{
			InitializeComponent();

			HorizontalOptions = LayoutOptions.End;
			VerticalOptions = LayoutOptions.Center;
		}

		/// <summary>
		/// Running fades are cancelled first, so a new call takes over from a fade that is only
		/// half done.
		/// </summary>
		internal async void UpdateUI(bool isThereAnyNew, int number)
		{
			try
			{ 
				IconRed.CancelAnimations();
				Stamp.CancelAnimations();
				Number.CancelAnimations();

				if(isThereAnyNew)
				{
					Device.BeginInvokeOnMainThread(() =>
					{
						IconRed.IsVisible = true;
						Stamp.IsVisible = true;
						Number.IsVisible = true;

						Icon.IsVisible = false;
					});

					await Task.WhenAll(IconRed.FadeTo(1, 500), Stamp.FadeTo(1, 500), Number.FadeTo(1, 500));

					Device.BeginInvokeOnMainThread(() =>
					{
						Number.Text = number.ToString();

						// The timer starts only on the change from no items to new items, so
						// repeated updates don't stack timers.
						if (!CanAnimate)
						{
							Animate();
						}

						CanAnimate = true;
					});
				}
				else
				{
					Device.BeginInvokeOnMainThread(() =>
					{
						// The plain icon is made visible before the fade, so it shows through as
						// the badge fades out.
						Icon.IsVisible = true;
					});
					await Task.WhenAll(IconRed.FadeTo(0, 500), Stamp.FadeTo(0, 500), Number.FadeTo(0, 500));
					
					Device.BeginInvokeOnMainThread(() =>
					{
						IconRed.IsVisible = false;
						Stamp.IsVisible = false;
						Number.IsVisible = false;

						Number.Text = "0";

						CanAnimate = false;
					});
				}
			}
			catch (Exception ex)
			{
				await AppContainer.Container.Resolve<IAppCenterEventHandlerService>().PostExceptionAsync(ex);
			}
		}

		public void AddGestureRecognizer(EventHandler action)
		{
			var tapGesture = new TapGestureRecognizer();
			tapGesture.Tapped += action;
			GestureRecognizers.Add(tapGesture);
		}

		public void ClearGestureRecognizer()
		{
			GestureRecognizers.Clear();
		}

		private void Animate()
		{
			// The timer repeats while the callback returns true. If CanAnimate is cleared one
			// second in, the tick at three seconds returns false and the timer stops.
			Device.StartTimer(TimeSpan.FromSeconds(3), () =>
			{
				Task.Factory.StartNew(async () =>
				{
					if (CanAnimate)
					{
						await AnimationNudge();
					}
				});

				return CanAnimate;
			});
		}

		/// <summary>
		/// Eight swings of 50 ms between plus and minus 10 degrees, then 25 ms back to upright,
		/// take about 425 ms.
		/// </summary>
		private async Task AnimationNudge()
		{
			this.CancelAnimations();
			await this.RotateTo(10, 50);
			await this.RotateTo(-10, 50);
			await this.RotateTo(10, 50);
			await this.RotateTo(-10, 50);
			await this.RotateTo(10, 50);
			await this.RotateTo(-10, 50);
			await this.RotateTo(10, 50);
			await this.RotateTo(-10, 50);
			await this.RotateTo(0, 25);
		}
	}
}

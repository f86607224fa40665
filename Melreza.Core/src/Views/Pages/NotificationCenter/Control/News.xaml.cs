/*
 * Shows one notification as a card whose title label is built in code, with the frame and button
 * coloured red while the notification is unread. Tapping the button opens a Detail popup. For an
 * unread item, the card listens to that popup's property changes and recolours itself green once
 * the popup reports IsRead.
 */
using SyneRex.CoreShared.DependencyInjection;
using Autofac;
using Melreza.Core.BU.Interface;
using Melreza.Core.Common.Scheme;
using Melreza.Core.Localisation;
using Melreza.Core.Models.NotificationCenterEntity;
using Rg.Plugins.Popup.Extensions;
using System;
using System.ComponentModel;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Melreza.Core.Views.Pages.NotificationCenter.Control
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class News : ContentView
	{
		private NotificationEntity _notification;
		private INotificationResponseManager _responseManager;
		public News(NotificationEntity notificationEntity)
		{
			InitializeComponent();
			_notification = notificationEntity;
			_responseManager = AppContainer.Container.Resolve<INotificationResponseManager>();
			// Init reads _notification, so it must run after the field is assigned;
			// NotificationResponseEntity must be non-null here.
			Init();
			InitVisual();
		}

		private void InitVisual()
		{
			ReadMoreButton.Text = AppResources.ButtonClickForMore;
		}

		private void Init()
		{
			if (!_notification.NotificationResponseEntity.IsRead)
			{
				UpdateFrameColor(Theme.Red);
			}

			MainContainer.Children.Add(new Label()
			{
				Text = _notification.Title,
				TextColor = Color.Black,
				FontAttributes = FontAttributes.Bold,
				FontSize = 28,
				HorizontalTextAlignment = TextAlignment.Center,
				HorizontalOptions = LayoutOptions.CenterAndExpand,
				BackgroundColor = Color.White,
				VerticalOptions = LayoutOptions.CenterAndExpand,
				LineBreakMode = LineBreakMode.TailTruncation
			});
		}

		private void UpdateFrameColor(Color color)
		{
			FrameExtContainer.OutlineColor = color;
			FrameExtContainer.BackgroundColor = color;
			FrameContainer.OutlineColor = color;
			ReadMoreButton.TextColor = color;
			ReadMoreButton.BorderColor = color;
		}

		private void Detail_PropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			try
			{
				// If the cast or anything below throws, the exception is swallowed and the colours
				// stay as they were.
				var detail = (Detail)sender;

				if (detail.IsRead)
				{
					// Unsubscribing on the first read means later property changes never recolour
					// the card again.
					detail.PropertyChanged -= Detail_PropertyChanged;
					UpdateFrameColor(Theme.Green);
				}
			}
			catch (Exception)
			{
				// ignored
			}
		}

		private void GoForDetail(object sender, EventArgs e)
		{
			var pUpage = new Detail(_notification);
			// Already-read notifications get no listener, since they never need recolouring.
			if (!_notification.NotificationResponseEntity.IsRead)
			{
				pUpage.PropertyChanged += Detail_PropertyChanged;
			}
			// The popup call is not awaited, so this handler returns before the popup finishes
			// opening.
			Navigation.PushPopupAsync(pUpage);
		}
	}
}

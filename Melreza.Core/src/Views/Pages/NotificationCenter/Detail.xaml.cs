/*
 * Builds a popup from one NotificationEntity and marks its response read when the popup appears.
 * The constructor turns each paragraph into a Label made of styled spans. OnAppearing saves the
 * response through INotificationResponseManager. Only when that save succeeds does IsRead change
 * and the home bell refresh from INotificationManager.GetNewNotification.
 */
using System;
using System.Linq;
using SyneRex.CoreShared.DependencyInjection;
using Autofac;
using Melreza.Core.BU.Interface;
using Melreza.Core.Models.NotificationCenterEntity;
using Rg.Plugins.Popup.Extensions;
using Rg.Plugins.Popup.Pages;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Melreza.Core.Views.Pages.NotificationCenter
{
    /// <summary>
    /// Shows one notice with its paragraphs and spans, and marks it read when it appears.
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Detail : PopupPage
    {
        private NotificationEntity _notification;
        private bool _isRead;

        /// <summary>
        /// Turns true once the notice's response is saved as read.
        /// </summary>
        public bool IsRead
        {
            get => _isRead;
            private set
            {
                _isRead = value;
                OnPropertyChanged();
            }
        }

        public Detail(NotificationEntity notification)
        {
            InitializeComponent();
            _notification = notification;

            TitleLabel.Text = _notification.Title;

            // Paragraphs in their Index order; each shows its own text, then its spans.
            foreach (var paragraph in (_notification.ParagraphList ?? Enumerable.Empty<NotificationParagraphEntity>()).OrderBy(p => p.Index))
            {
                var text = new FormattedString();
                if (!string.IsNullOrEmpty(paragraph.Text))
                {
                    text.Spans.Add(new Span { Text = paragraph.Text });
                }
                foreach (var span in paragraph.SpanList)
                {
                    // A span with no colour gets Color.Default, while a paragraph with none gets
                    // black.
                    text.Spans.Add(new Span { Text = span.Text, FontAttributes = span.FontAttributes, TextColor = ToColor(span.TextColor, Color.Default) });
                }

                ParagraphStack.Children.Add(new Label { FormattedText = text, FontAttributes = paragraph.FontAttributes, TextColor = ToColor(paragraph.TextColor, Color.Black) });
            }
        }

        /// <summary>
        /// A null, empty or whitespace hex gives the fallback colour; any other text goes to
        /// Color.FromHex, so "#FF0000" gives red.
        /// </summary>
        private static Color ToColor(string hex, Color otherwise)
        {
            return string.IsNullOrWhiteSpace(hex) ? otherwise : Color.FromHex(hex);
        }

        protected override async void OnAppearing()
        {
            base.OnAppearing();

            var response = _notification.NotificationResponseEntity;
            // A notice with no response, or one already read, is left untouched, so ReadOn keeps
            // the time of the first reading.
            if (response == null || response.IsRead)
            {
                return;
            }

            // The flags are set on the in-memory response before the save; if InsertOrUpdate
            // reports false, IsRead and the bell stay as they were.
            response.IsRead = true;
            response.ReadOn = DateTime.Now;

            // Saved as a pending change: closing the notification centre pushes the responses.
            if (await AppContainer.Container.Resolve<INotificationResponseManager>().InsertOrUpdate(response))
            {
                IsRead = true;
                // Refreshes the home bell from the unread notices fetched after the save.
                App.NotificationInfo.UpdateInfo(await AppContainer.Container.Resolve<INotificationManager>().GetNewNotification());
            }
        }

        private async void Close_Clicked(object sender, EventArgs e)
        {
            await Navigation.PopPopupAsync();
        }
    }
}

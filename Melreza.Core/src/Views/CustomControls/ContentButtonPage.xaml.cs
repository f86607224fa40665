/*
 * Builds a tappable row view with a left image, two or three lines of text and a right status
 * image. The constructor hooks the inner button to raise Clicked, stores the ids, sets white
 * colours and a base height per platform, then picks the right image from the XML status if one is
 * given, or otherwise from the local status. It then raises the height to fit long text. Callers
 * can later change the text, colours or left image, stop or play the shrink animations, or gray
 * the row out.
 */
using static SyneRex.CoreShared.Common.Enum.Enumerator;
using Melreza.Core.Common.Scheme;
using Melreza.Core.Models.Notification.Response;
using System;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Melreza.Core.Views.CustomControls
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ContentButtonPage : ContentView
    {
        /// <summary>
        /// Holds Guid.Empty when the constructor gets no objectId, so callers check for Guid.Empty
        /// rather than null.
        /// </summary>
        public Guid ObjectId { get; set; }
        public string ObjectIdString { get; set; }

        /// <summary>
        /// Raised by OnClicked with this view as sender, both when TheButton is tapped and when
        /// OnClicked is called directly.
        /// </summary>
        public event EventHandler Clicked;

        public ContentButtonPage(
            string FirstLine,
            string SecondLine,
            Guid? objectId = null,
            string objectIdString = null,
            string ThirdLine = null,
            NotificationStatus status = NotificationStatus.NotProcessed,
            string imageLeft = null,
            CeriseXmlStatusEntity xmlStatus = null
        )
        {
            InitializeComponent();

            TheButton.Clicked += (sender, e) =>
            {
                OnClicked();
            };

            if (objectId.HasValue)
                ObjectId = (Guid)objectId;
            else
                ObjectId = Guid.Empty;

            ObjectIdString = objectIdString;
            BackgroundColor = Color.White;
            TextFirstLine.BackgroundColor = Color.White;
            TextSecondLine.BackgroundColor = Color.White;
            TextThirdLine.BackgroundColor = Color.White;
            TextFirstLine.Text = FirstLine;
            TextSecondLine.Text = SecondLine;
            Padding = 5;
            SetImageMarginAndroid();

            // Platforms other than iOS and Android keep the default HeightRequest. EvaluateHeight
            // runs afterwards and can only set it to 110 or 150.
            switch (Device.RuntimePlatform)
            {
                case Device.iOS:
                    HeightRequest = 60;
                    break;

                case Device.Android:
                    HeightRequest = 70;
                    break;
            }

            XamlImageLeft.Source = imageLeft;

            // SetImageRight is async void and not awaited, so its pop-in animation is still
            // running when the constructor returns.
            SetImageRight(status, xmlStatus);

            EvaluateHeight(FirstLine, SecondLine, ThirdLine);
        }

        /// <summary>
        /// A non-null xmlStatus takes priority over status. It also shows the logo and the
        /// third-line stack, which the local-status path leaves as they are.
        /// </summary>
        private async void SetImageRight(NotificationStatus status, CeriseXmlStatusEntity xmlStatus) {
            if (xmlStatus != null) {
                AfscaaLogo.Opacity = 1;
                ThirdLineStack.IsVisible = true;
                FromXmlStatus(xmlStatus);
            } else {
                FromLocalStatus(status);
            }

            // Hide, then show
            await XamlImageRight.ScaleTo(0, 1);
            // Scaling to 0 over 1 ms and then to 1 over 250 ms makes the image pop in.
            await XamlImageRight.ScaleTo(1, 250);
        }

        private void FromXmlStatus(CeriseXmlStatusEntity xmlStatus) {
            // A null status, or one not listed here, leaves both the image and the third line
            // unchanged. Unknown sets an image but no text.
            switch (xmlStatus?.Status) {
                case CeriseXmlStatus.Unknown:
                    ImageRightSource.Source = "unknown.png";
                    break;

                case CeriseXmlStatus.Waiting:
                    ImageRightSource.Source = "waiting.png";
                    TextThirdLine.Text = Melreza.Core.Localisation.AppResources.LabelWaitingForSanitrace;
                    break;

                case CeriseXmlStatus.Accepted:
                    ImageRightSource.Source = "ok.png";
                    TextThirdLine.Text = Melreza.Core.Localisation.AppResources.LabelAcceptedBySanitrace;
                    break;

                case CeriseXmlStatus.ProcessedOnLimsAccepted:
                    ImageRightSource.Source = "ok.png";
                    TextThirdLine.Text = Melreza.Core.Localisation.AppResources.LabelAcceptedBySanitrace;
                    break;

                case CeriseXmlStatus.ProcessedOnLimsRefused:
                    ImageRightSource.Source = "notok.png";
                    TextThirdLine.Text = Melreza.Core.Localisation.AppResources.LabelRefusedBySanitrace;
                    break;

                case CeriseXmlStatus.Canceled:
                    ImageRightSource.Source = "canceled.png";
                    TextThirdLine.Text = Melreza.Core.Localisation.AppResources.AlertNotificationHasBeenCanceled;
                    break;
            }
        }

        private void SetImageMarginAndroid()
        {
            if (Device.RuntimePlatform == Device.Android)
            {
                XamlImageRight.Margin = new Thickness(5, 0, 5, 0);
                XamlImageLeft.Margin = new Thickness(5, 0, 0, 0);
            }
        }

        /// <summary>
        /// Lines longer than 38 characters count as long. With no third line and a 40-character
        /// first line, the height becomes 110. With a 10-character third line and all lines at 38
        /// or fewer, it becomes 110. If any line is 39 or more, it becomes 150. FirstLine and
        /// SecondLine are read for Length, so they must be non-null.
        /// </summary>
        private void EvaluateHeight(string FirstLine, string SecondLine, string ThirdLine)
        {
            if (string.IsNullOrWhiteSpace(ThirdLine))
            {
                if (FirstLine.Length > 38 || SecondLine.Length > 38)
                {
                    HeightRequest = 110;
                }
            }
            else
            {
                HeightRequest = 110;
                if (FirstLine.Length > 38 || SecondLine.Length > 38 || ThirdLine.Length > 38)
                {
                    HeightRequest = 150;
                }
            }
        }

        public void SetColorFirstLine(Color color)
        {
            TextFirstLine.TextColor = color;
        }

        public void SetColorSecondLine(Color color)
        {
            TextSecondLine.TextColor = color;
        }

        /// <summary>
        /// NotProcessed, the constructor default, matches no case here, so the right image keeps
        /// its XAML source.
        /// </summary>
        public void FromLocalStatus(NotificationStatus status) {
            switch (status)
            {
                case NotificationStatus.Waiting:
                    ImageRightSource.Source = "waiting.png";
                    break;

                case NotificationStatus.Ok:
                    ImageRightSource.Source = "ok.png";
                    break;

                case NotificationStatus.Ko:
                    ImageRightSource.Source = "notok.png";
                    break;
            }
        }

        public async void UpdateImageLeft(string imageSource)
        {
            XamlImageLeft.Source = imageSource;
        }

        public void UpdateFirstLineOfText(string textContent)
        {
            TextFirstLine.Text = textContent;
            // The new text is passed as both lines with no third line. The height only changes, to
            // 110, when this text is longer than 38 characters. The other line's length is not
            // taken into account here.
            EvaluateHeight(textContent, textContent, null);
        }

        public void UpdateSecondLineOfText(string textContent)
        {
            TextSecondLine.Text = textContent;
            EvaluateHeight(textContent, textContent, null);
        }

        public void OnClicked()
        {
            Clicked?.Invoke(this, new EventArgs());
        }

        /// <summary>
        /// Stops any running ScaleTo on both images, such as the pop-in from SetImageRight or the
        /// shrink from MakeItDisappear.
        /// </summary>
        public void CancelAnimation()
        {
            XamlImageRight.CancelAnimations();
            XamlImageLeft.CancelAnimations();
        }

        public async Task MakeItDisappear()
        {
            // The two shrinks run one after the other, so the whole animation takes about 500 ms.
            await XamlImageRight.ScaleTo(0, 250);
            await XamlImageLeft.ScaleTo(0, 250);
        }

        internal void GrayItOut()
        {
            // Only BackgroudBox changes colour. The view's own BackgroundColor, set to white in
            // the constructor, stays the same.
            BackgroudBox.BackgroundColor = Color.LightGray;
        }
    }
}

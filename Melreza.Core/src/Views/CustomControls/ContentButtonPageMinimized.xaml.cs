/*
 * Builds one compact, tappable row with a line of text, a left image and a right status image, for
 * a Xamarin.Forms page. The constructor stores the row's ids and text, applies platform margins
 * and heights, picks the right-hand icon, and finally sizes the row from the text length. The
 * right icon comes from an XML status when one is supplied, otherwise from a local notification
 * status, and then pops in with a short scale animation. Callers subscribe to Clicked and can
 * later change the text or image, gray the row out, or shrink both images away.
 */
using SyneRex.CoreShared.Common.Enum;
using Melreza.Core.Common.Scheme;
using Melreza.Core.Models.Notification.Response;
using System;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Melreza.Core.Views.CustomControls
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ContentButtonPageMinimized : ContentView
    {
        public ContentButtonPageMinimized(string FirstLine, Guid? objectId = null, string objectIdString = null, Enumerator.NotificationStatus status = Enumerator.NotificationStatus.Received, string imageLeft = null, CeriseXmlStatusEntity xmlStatus = null)
        {
            InitializeComponent();

            // Tapping the inner button raises this view's own Clicked event, with this view as the
            // sender.
            TheButton.Clicked += (sender, e) =>
            {
                this.OnClicked();
            };

            // ObjectId is never null: a missing id is stored as Guid.Empty.
            if (objectId.HasValue)
                this.ObjectId = objectId.Value;
            else
                this.ObjectId = Guid.Empty;

            this.ObjectIdString = objectIdString;
            BackgroundColor = Color.White;
            TextFirstLine.BackgroundColor = Color.White;
            this.TextFirstLine.Text = FirstLine;

            this.Padding = 5;

            SetImageMarginAndroid();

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

            SetImageRight(status, xmlStatus);

            // This runs after the platform switch, so its 50 or 80 is the height that remains.
            // FirstLine must not be null here, because its Length is read.
            EvaluateHeight(FirstLine);
        }

        /// <summary>
        /// The XML status takes priority and also makes the AfscaaLogo fully visible; without it
        /// the local status picks the icon.
        /// </summary>
        private async void SetImageRight(Enumerator.NotificationStatus status, CeriseXmlStatusEntity xmlStatus)
        {
            if (xmlStatus != null)
            {
                AfscaaLogo.Opacity = 1;
                FromXmlStatus(xmlStatus);
            }
            else
            {
                FromLocalStatus(status);
            }
            // Shrinking to zero over 1 ms and then growing over 250 ms makes the icon pop in.
            await XamlImageRight.ScaleTo(0, 1);
            await XamlImageRight.ScaleTo(1, 250);
        }

        private void FromXmlStatus(CeriseXmlStatusEntity xmlStatus)
        {
            switch (xmlStatus?.Status)
            {
                case Enumerator.CeriseXmlStatus.Unknown:
                    ImageRightSource.Source = "unknown.png";
                    break;
                case Enumerator.CeriseXmlStatus.Waiting:
                    ImageRightSource.Source = "waiting.png";
                    break;
                // Received and Informed both show the same ok icon.
                case Enumerator.CeriseXmlStatus.Received:
                    ImageRightSource.Source = "ok.png";
                    break;
                case Enumerator.CeriseXmlStatus.Informed:
                    ImageRightSource.Source = "ok.png";
                    break;
                case Enumerator.CeriseXmlStatus.NotOkScript:
                    ImageRightSource.Source = "notok.png";
                    break;
                case Enumerator.CeriseXmlStatus.Canceled:
                    ImageRightSource.Source = "canceled.png";
                    break;
                // Any other value leaves the current image source unchanged.
                default:
                    break;
            }
        }

        private void SetImageMarginAndroid()
        {
            if (Device.RuntimePlatform == Device.Android)
            {
                XamlImageRight.Margin = new Thickness(0, 5, 0, 5);
                XamlImageLeft.Margin = new Thickness(5, 0, 0, 0);
            }
        }

        /// <summary>
        /// The height is chosen from the text length alone: a 40-character line exceeds 38 and
        /// gives 80, and a 20-character line gives 50.
        /// </summary>
        private void EvaluateHeight(string FirstLine)
        {
            HeightRequest = 50;
            if (FirstLine.Length > 38)
            {
                HeightRequest = 80;
            }
        }

        public void SetColorFirstLine(Color color)
        {
            TextFirstLine.TextColor = color;
        }

        public Guid ObjectId { get; set; }
        public string ObjectIdString { get; set; }

        /// <summary>
        /// The Received case and any unlisted status leave the image defined in the XAML as it is.
        /// </summary>
        public void FromLocalStatus(Enumerator.NotificationStatus status)
        {
            switch (status)
            {
                case Enumerator.NotificationStatus.Waiting:
                    ImageRightSource.Source = "waiting.png";
                    break;
                case Enumerator.NotificationStatus.Complete:
                    ImageRightSource.Source = "ok.png";
                    break;
                case Enumerator.NotificationStatus.Error:
                    ImageRightSource.Source = "notok.png";
                    break;
                case Enumerator.NotificationStatus.Received:
                    break;
                default:
                    break;
            }
        }
        public async void UpdateImageLeft(string imageSource)
        {
            XamlImageLeft.Source = imageSource;
        }
        /// <summary>
        /// Setting new text also recalculates the row height, so a longer line can make the row
        /// grow to 80.
        /// </summary>
        public void UpdateFirstLineOfText(string textContent)
        {
            this.TextFirstLine.Text = textContent;
            EvaluateHeight(textContent);
        }
        public void UpdateSecondLineOfText(string textContent)
        {
            EvaluateHeight(textContent);
        }
        public event EventHandler Clicked;

        /// <summary>
        /// Nothing happens when there are no subscribers, because of the null-conditional invoke.
        /// </summary>
        public void OnClicked()
        {
            Clicked?.Invoke(this, new EventArgs());
        }

        /// <summary>
        /// Stops any running scale animations on both images, such as the pop-in started by
        /// SetImageRight.
        /// </summary>
        public void CancelAnimation()
        {
            XamlImageRight.CancelAnimations();
            XamlImageLeft.CancelAnimations();
        }

        /// <summary>
        /// The two shrinks run one after the other, so the right image vanishes first and the whole
        /// call takes about 500 ms.
        /// </summary>
        public async Task MakeItDisappear()
        {
            await XamlImageRight.ScaleTo(0, 250);
            await XamlImageLeft.ScaleTo(0, 250);
        }

        internal void GrayItOut()
        {
            this.BackgroudBox.BackgroundColor = Color.LightGray;
        }

        /// <summary>
        /// This handler leads to the same Clicked event as the inner button.
        /// </summary>
        private void gop(object sender, EventArgs e)
        {
            OnClicked();
        }
    }
}

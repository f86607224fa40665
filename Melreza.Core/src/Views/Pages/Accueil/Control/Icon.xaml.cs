/*
 * A tile that shows an image, a caption and a numeric badge, and reports taps through the Touched
 * event. Each property setter stores its value and updates its visual element only when the value
 * changes. The badge is updated on the main thread, while Image and Text update their elements on
 * the calling thread. A tap plays a short grow animation before Touched is raised.
 */
using Melreza.Core.Common.Scheme;
using Melreza.Core.Config;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using SyneRex.CoreShared.Models;

namespace Melreza.Core.Views.Pages.Accueil.Control
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class Icon : StackLayout
	{
        private string _image;
        private string _text;
        private int _badge;
        public string Image
        {
            get => _image;
            set
            {
                // Setting the same path again is skipped, so the image source is not reassigned.
                if (value != _image)
                {
                    _image = value;
                    ImageSource.Source = value;
                }
            }
        }

        public int Badge
        {
            get => _badge;
            set
            {
                if (value != _badge)
                {
                    _badge = value;
                    SetBadge(value);
                }
            }
        }

        

        private void SetBadge(int value)
        {
            Device.BeginInvokeOnMainThread(() =>
            {
                // A badge of zero or below hides the stamp and the number. The text is still
                // updated, so 0 sets "0" while hidden and 3 shows "3".
                Stamp.IsVisible = value > 0;
                Number.IsVisible = value > 0;
                Number.Text = value.ToString();
            });
        }

        public string Text
        {
            get => _text;
            set
            {
                if (value != _text)
                {
                    _text = value;
                    TextLabel.Text = value;
                }
            }
        }

        public event System.EventHandler Touched;

		public Icon(UserEntity user = null)
		{
			InitializeComponent();
            
            // With no user, the label keeps its existing font size.
            if(user != null)
            {
				// Only the RALVATEC affiliation gets the larger 20 size; every other code gets 16.
				if(MelrezaConfiguration.Affiliation_CODE == MelrezaConfiguration.RALVATEC_CODE)
				{
					TextLabel.FontSize = 20;
				}
				else
				{
					TextLabel.FontSize = 16;
				}
            }
        }

        private async System.Threading.Tasks.Task AnimateClick()
		{
			// Cancelling first stops rapid taps from stacking scale animations on top of each
			// other.
			this.CancelAnimations();

			await this.ScaleTo(1.2, 25);

			// After the 25 ms grow to 1.2, the scale snaps back to 1 without any animation.
			Scale = 1;
		}


		async void Tap_Tapped(object sender, System.EventArgs e)
		{
			await AnimateClick();

            // Touched fires only after the animation finishes, and it passes on the tap's own
            // sender and arguments.
            Touched?.Invoke(sender, e);
		}
	}
}

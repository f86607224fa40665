/*
 * A tappable vertical button view in which property setters push text and an image source into
 * named XAML children, and a border flag restyles two nested frames. The Tapped event forwards
 * subscriptions to a tap recognizer. Separate methods animate an arrow image in from below or
 * above, or fade it out.
 */
using System;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Melreza.Core.Views.CustomControls
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ButtonVerticalLayout : ContentView
    {
        private string _text;
        private string _image;
        private bool _hasBorder;

        public string Text
        {
            get => _text;
            set
            {
                // Assigning the same string again skips the label update.
                if (value != _text)
                {
                    _text = value;
                    TextLabel.Text = value;
                }
            }
        }

        public string Image
        {
            get => _image;
            set
            {
                if (value != _image)
                {
                    _image = value;
                    ImageSource.Source = value;
                }
            }
        }

        public bool HasBorder
        {
            get => _hasBorder;

            set
            {
                _hasBorder = value;

                // With a border, the lower frame's 1-unit padding exposes its background as a ring
                // around the upper frame, and the upper corner radius drops by that same 1.
                if (!value)
                {
                    LowerBorderControl.Padding = 0;
                    LowerBorderControl.BackgroundColor = Color.Transparent;
                    UpperBorderControl.CornerRadius = 10;
                    LowerBorderControl.BorderColor = Color.Transparent;
                    UpperBorderControl.BorderColor = Color.Transparent;
                }
                else
                {
                    LowerBorderControl.Padding = 1;
                    LowerBorderControl.SetDynamicResource(Frame.BackgroundColorProperty, "PageBackgroundColor");
                    UpperBorderControl.CornerRadius = 9;
                    LowerBorderControl.SetDynamicResource(Frame.BorderColorProperty, "PageBackgroundColor");
                    UpperBorderControl.SetDynamicResource(Frame.BorderColorProperty, "PageBackgroundColor");
                }
            }
        }

        public event EventHandler Tapped
        {
            add
            {
                // Locking on the recognizer instance keeps concurrent add and remove calls from
                // interleaving.
                lock (Tap)
                {
                    Tap.Tapped += value;
                }
            }
            remove
            {
                lock (Tap)
                {
                    Tap.Tapped -= value;
                }
            }
        }

        public ButtonVerticalLayout()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Callers cannot await this fade, and CancelAnimations first stops an arrow slide that is
        /// still running.
        /// </summary>
        public async void Disapear()
        {
            ImageArrow.CancelAnimations();
            await ImageArrow.FadeTo(0);
        }

        public async Task AppearAsc()
        {
            ImageArrow.Opacity = 0;
            ImageArrow.Rotation = 180;
            // A 10 ms jump moves the arrow one control height below its rest position; for a
            // Height of 40 it lands at 40, then slides back to 0 over 750 ms while fading in
            // within 50 ms.
            await ImageArrow.TranslateTo(0, 0 + this.Height, 10);
            await Task.WhenAll(ImageArrow.TranslateTo(0, 0, 750), ImageArrow.FadeTo(1, 50));
        }
        public async Task AppearDesc()
        {
            ImageArrow.Opacity = 0;
            ImageArrow.Rotation = 0;
            // Mirrors AppearAsc, but the arrow is unrotated and starts one height above its rest
            // position.
            await ImageArrow.TranslateTo(0, 0 - this.Height, 10);
            await Task.WhenAll(ImageArrow.TranslateTo(0, 0, 750), ImageArrow.FadeTo(1, 50));
        }

  }
}

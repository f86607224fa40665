/*
 * Builds a tappable button from an image, a text label and two nested frames declared in XAML.
 * Each public property keeps a backing field and pushes the value straight onto those named
 * children, so the setters rely on InitializeComponent having created them. Most setters do
 * nothing when the value is unchanged, but HoldsText and ImageAllignement always write. Both of
 * those set the image's HorizontalOptions, so whichever is set last wins. Clicked passes handlers
 * through to a tap recognizer.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Melreza.Core.Views.Control
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ImageButton : ContentView
    {
        #region INPUT
        public int IconSize
        {
            get { return _iconSize; }
            set
            {
                // The field starts at 0, so setting 0 as the first value changes nothing on the
                // children.
                if (value != _iconSize)
                {
                    _iconSize = value;
                    // The image is 5 smaller than the control on each side, so IconSize 40 gives a
                    // 35 by 35 image in a control 40 high; the control's width is left alone.
                    ImageSource.HeightRequest = value - 5;
                    ImageSource.WidthRequest = value - 5;
                    HeightRequest = value;
                }
            }
        }

        public string Text
        {
            get { return _text; }
            set
            {
                if (value != _text)
                {
                    _text = value;
                    TextLabel.Text = value;
                }
            }
        }

        public bool HoldsText
        {
            get { return _holdsText; }
            set
            {
                // There is no equality check, so every set reapplies visibility and replaces any
                // alignment set through ImageAllignement.
                _holdsText = value;
                TextLabel.IsVisible = value;
                // With text shown, the image is pinned to the start; without text, it is centred.
                ImageSource.HorizontalOptions = value ? LayoutOptions.Start : LayoutOptions.CenterAndExpand;
            }
        }

        private string _text;
        private bool _holdsText;
        private Color _textColor, _borderColor, _backColor;

        public Color TextColor
        {
            get { return _textColor; }
            set {
                if (value != _textColor)
                {
                    _textColor = value;
                    TextLabel.TextColor = value;
                }
            }
        }

        public Color BorderColor
        {
            get { return _borderColor; }
            set {
                if (value != _borderColor)
                {
                    _borderColor = value;
                    // The outer frame's background also takes the border colour, while BackColor
                    // only reaches the inner frame.
                    OutterFrame.BorderColor = value;
                    OutterFrame.BackgroundColor = value;
                    InnerFrame.BorderColor = value;
                }
            }
        }

        public Color BackColor
        {
            get { return _backColor; }
            set {
                if (value != _backColor)
                {
                    _backColor = value;
                    InnerFrame.BackgroundColor = value;
                }
            }
        }

        public event System.EventHandler Clicked
        {
            add
            {
                // Only the latest added handler is remembered, so adding the same handler twice in
                // a row attaches it once. Adding a different handler replaces _clicked, but the
                // earlier handler stays attached to Action.Tapped.
                if (value != _clicked)
                {
                    _clicked = value;
                    Action.Tapped += value;
                }
            }
            remove
            {
                // Removing the stored handler clears _clicked so it can be added again.
                if (value == _clicked)
                    _clicked = null;
                // The handler is detached from the tap recognizer whether or not it was the stored
                // one.
                Action.Tapped -= value;
            }
        }

        private event System.EventHandler _clicked;

        public string Image
        {
            get { return _image; }
            set {
                if (value != _image)
                {
                    _image = value;
                    // The string converts implicitly to an image source.
                    ImageSource.Source = value;
                }
            }
        }

        public LayoutOptions ImageAllignement
        {
            get { return _imageAllignement; }
            set {
                _imageAllignement = value;
                ImageSource.HorizontalOptions = value;
            }
        }

        private string _image;
        private LayoutOptions _imageAllignement;
        private int _iconSize;
        #endregion

        public ImageButton()
        {
            InitializeComponent();
        }
    }
}

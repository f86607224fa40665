// Stand-in for the ZXing.Net.Mobile.Forms package: ZXingDefaultOverlay, the texts and flash button shown over the scanner.
using System;
using Xamarin.Forms;

namespace ZXing.Net.Mobile.Forms
{
    /// <summary>
    /// A three-row grid: the top text, the flash button, the bottom text. Callers may add their own
    /// views to its rows.
    /// </summary>
    public class ZXingDefaultOverlay : Grid
    {
        private readonly Label _texteHaut = new Label { HorizontalTextAlignment = TextAlignment.Center };
        private readonly Label _texteBas = new Label { HorizontalTextAlignment = TextAlignment.Center };
        private readonly Button _boutonFlash = new Button { Text = "Flash", IsVisible = false };

        public ZXingDefaultOverlay()
        {
            RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });
            RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            Children.Add(_texteHaut, 0, 0);
            Children.Add(_boutonFlash, 0, 1);
            Children.Add(_texteBas, 0, 2);
            _boutonFlash.Clicked += (sender, e) => FlashButtonClicked?.Invoke(_boutonFlash, e);
        }

        public event EventHandler FlashButtonClicked;

        public string TopText
        {
            get => _texteHaut.Text;
            set => _texteHaut.Text = value;
        }

        public string BottomText
        {
            get => _texteBas.Text;
            set => _texteBas.Text = value;
        }

        public bool ShowFlashButton
        {
            get => _boutonFlash.IsVisible;
            set => _boutonFlash.IsVisible = value;
        }
    }
}

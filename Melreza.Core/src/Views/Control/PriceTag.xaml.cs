/*
 * Shows a price with a euro sign over a tag image and raises Touched when tapped. GrayItOut and
 * RedItOut switch the label colour and the tag image between a grey look and a blue look.
 */
using Melreza.Core.Common.Scheme;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Melreza.Core.Views.Control
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PriceTag : StackLayout
    {
        #region INPUT
        public double Price
        {
            get { return _price; }
            set
            {
                if (_price != value)
                {
                    _price = value;
                    // For example, 12.5 gives "12.5€". The number is formatted with the current
                    // culture, so a comma may appear as the decimal separator.
                    TextLabel.Text = "" + value + "€";
                    // A new price turns the label blue but leaves the image alone, so after
                    // GrayItOut the text is blue on a grey tag.
                    TextLabel.TextColor = Theme.Blue;
                }
            }
        }
        public string MelrezaId { get; set; }
        public event EventHandler Touched;
        private double _price;
        #endregion

        public PriceTag()
        {
            InitializeComponent();
        }

        private void PriceSet_Tapped(object sender, EventArgs e)
        {
            // The PriceTag itself is passed as the sender, not the gesture.
            Touched?.Invoke(this, e);
        }

        public void GrayItOut()
        {
            TextLabel.TextColor = Color.Gray;
            Tag.Source = "pricegray.png";
        }
        public void RedItOut()
        {
            TextLabel.TextColor = Theme.Blue;
            Tag.Source = "priceblue.png";
        }
    }
}

/*
 * Groups a Xamarin.Forms Color with image and text strings for display.
 */
using Xamarin.Forms;

namespace SyneRex.CoreShared.Models
{
    public class StateVisualAsset
    {
        public Color Color { get; set; }
        public string Image { get; set; }
        public string Text { get; set; }
    }
}

/*
 * Defines a label whose text is right-aligned and centred in its layout, using the shared default
 * font size and family. The parameterless constructor uses the info text colour, and the bool
 * overload gives bold text in the plain label colour.
 */
using Xamarin.Forms;
using SyneRex.CoreShared.Common;
using Melreza.Core.Common.Scheme;

namespace Melreza.Core.Views.CustomControls
{
    class DetailLabel : Label
    {

        public DetailLabel()
        {
            this.HorizontalOptions = LayoutOptions.CenterAndExpand;
            this.FontSize = EleveurStyles.defaultTextSize;
            this.FontFamily = EleveurStyles.defaultFontFamily;
            this.TextColor = EleveurStyles.labelTextColorInfo;
            this.HorizontalTextAlignment = TextAlignment.End;

        }

        /// <summary>
        /// Any value passed here gives the bold style in labelTextColor.
        /// </summary>
        public DetailLabel(bool ValueText)
        {
            this.HorizontalTextAlignment = TextAlignment.End;
            this.HorizontalOptions = LayoutOptions.CenterAndExpand;
            this.FontSize = EleveurStyles.defaultTextSize;
            this.FontFamily = EleveurStyles.defaultFontFamily;
            this.FontAttributes = FontAttributes.Bold;
            this.TextColor = EleveurStyles.labelTextColor;

        }
    }
}

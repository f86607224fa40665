/*
 * Holds the app's named colours as static fields of a partial struct. The static constructor fills
 * them once from hex strings, before any of them is first read. The fields are public and not
 * readonly, so any code can reassign one, and every later reader then sees the new value.
 */
using Xamarin.Forms;

namespace Melreza.Core.Common.Scheme
{
    public partial struct Theme
    {
        /// <summary>
        /// The app's colours, read from code and from XAML through x:Static.
        /// </summary>
        public static Color Blue, RALVATECBlue, BlueBluetooth, BlueGreen, Red, Green, PrimaryColor, Orange, Violet, Gray, Pink,
            LightGray, Snow, CyanBlue, CoolBlue, CoolBlack, BgMenuColor, SlideMenuBgColor, MainBgColor, LightYellow, DarkYellow;

        /// <summary>
        /// The runtime runs this once, before the first access to a static member. As an example,
        /// FromHex("#235789") gives red 0x23=35, green 0x57=87 and blue 0x89=137, each stored as a
        /// fraction of 255.
        /// </summary>
        static Theme()
        {
            Blue = Color.FromHex("#235789");
            RALVATECBlue = Color.FromHex("#00a7d4");
            BlueBluetooth = Color.FromHex("#0A3C91");
            BlueGreen = Color.FromHex("#157a6e");
            Red = Color.FromHex("#CC0000");
            Green = Color.FromHex("#218c21");
            // PrimaryColor uses the same hex as RALVATECBlue, while BgMenuColor and
            // SlideMenuBgColor repeat Green.
            PrimaryColor = Color.FromHex("#00a7d4");
            Orange = Color.FromHex("#eca400");
            Violet = Color.FromHex("#7309AA");
            Gray = Color.FromHex("#656565");
            Pink = Color.FromHex("#ffa9e7");
            LightGray = Color.FromHex("#CED3DC");
            Snow = Color.FromHex("#FCF7F8");
            CyanBlue = Color.FromHex("#086FA1");
            CoolBlue = Color.FromHex("#0099ff");
            CoolBlack = Color.FromHex("#503026");
            // These are separate fields, so changing Green's hex leaves both of them unchanged.
            BgMenuColor = Color.FromHex("#218c21");
            SlideMenuBgColor = Color.FromHex("#218c21");
            MainBgColor = Color.FromHex("#FAFAFA");
            LightYellow = Color.FromHex("#FFF380");
            DarkYellow = Color.FromHex("#E9D405");
        }
    }
}

/*
 * Holds fixed Xamarin.Forms colors as static readonly fields built from hex strings and read by
 * name elsewhere; the struct carries no instance data.
 */
using Xamarin.Forms;

namespace SyneRex.CoreShared.Common.Theme
{
    public struct Colors
    {
        public static readonly Color Blue = Color.FromHex("#235789");
        public static readonly Color BlueBluetooth = Color.FromHex("#0A3C91");
        public static readonly Color BlueGreen = Color.FromHex("#157a6e");
        public static readonly Color Red = Color.FromHex("#CC0000");
        public static readonly Color Green = Color.FromHex("#218c21");
        public static readonly Color Orange = Color.FromHex("#eca400");
        public static readonly Color Violet = Color.FromHex("#7309AA");
        public static readonly Color Gray = Color.FromHex("#656565");
        public static readonly Color Pink = Color.FromHex("#ffa9e7");
        public static readonly Color LightGray = Color.FromHex("#CED3DC");
        public static readonly Color Snow = Color.FromHex("#FCF7F8");
        public static readonly Color CyanBlue = Color.FromHex("#086FA1");
        public static readonly Color CoolBlue = Color.FromHex("#0099ff");
        public static readonly Color CoolBlack = Color.FromHex("#503026");

        /// <summary>
        /// BgMenuColor and SlideMenuBgColor repeat Green's hex value instead of referring to Green,
        /// so changing Green leaves these two menu colors as they are.
        /// </summary>
        public static readonly Color BgMenuColor = Color.FromHex("#218c21");
        public static readonly Color SlideMenuBgColor = Color.FromHex("#218c21");
    }
}

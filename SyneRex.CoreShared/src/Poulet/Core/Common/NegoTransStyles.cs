/*
 * Central palette, font names, text size and paddings for Xamarin.Forms views, held as public
 * static fields that any view can read. Colors are built once, on first use of the class, either
 * by parsing a hex string with Color.FromHex or from a named Color. None of the fields are
 * readonly, so a reassignment only reaches views styled after it. Color and Thickness are structs,
 * so a view that has already copied a value keeps the old one.
 */
namespace Poulet.Core.Common
{
	using Xamarin.Forms;

	/// <summary>
	/// Style for Negotrans.
	/// </summary>
	public static class NegoTransStyles
	{
		/// <summary>
		/// The hex "#CC0000" recurs in the menu, obligatory border, toolbar, mandatory label, entry
		/// text, slide menu and Red fields. Each field parses its own copy, so changing this red
		/// means editing every one of them.
		/// </summary>
		public static Color bgMenuColor = Color.FromHex("#CC0000");
		public static Color borderFacultatifButton = Color.FromHex("#cccccc");
		public static Color borderColorButton = Color.Black;
		public static Color borderColorButtonObligatory = Color.FromHex("#CC0000");
		public static Color straightLineColor = Color.Black;
		public static Color bgButtonColor = Color.FromHex("#787878");
		public static Color bgButtonColorUseless = Color.FromHex("#cccccc");
		public static Color bgTabColor = Color.FromHex("#787878");
		public static Color bgPageColor = Color.FromHex("#FFFFFF");
		public static Color bgListColor = Color.FromHex("#FFFFFF");
		public static Color toolbarColor = Color.FromHex("#CC0000");
		public static Color toolbarTextColor = Color.FromHex("#FFFFFF");
		public static Color listItemColor = Color.FromHex("#FFFFFF");
		/// <summary>
		/// The selected and not-selected multilist colors differ only here. Unselected rows share
		/// white with the page, list and item backgrounds, so only the selected shade marks a row.
		/// </summary>
		public static Color multilistSelectedItemColor = Color.FromHex("#95aeab");
		public static Color multilistlistNotSelectedItemColor = Color.FromHex("#FFFFFF");
		public static Color labelTextColorInfo = Color.FromHex("#787878");
		public static Color labelTextColor = Color.Black;
		public static Color labelTextColorMandatory = Color.FromHex("#CC0000");
		public static Color menuLabelTextColor = Color.FromHex("#FFFFFF");
		public static Color bgLabelColor = Color.FromHex("#FFFFFF");
		public static Color bgLabelColorPreFilled = Color.FromHex("#cccccc");
		public static Color bgLabelColorClicked = Color.Aqua;
		public static Color entryTextColor = Color.FromHex("#CC0000");
		public static Color entryBgColor = Color.FromHex("#cccccc");
		public static Color bgMenuItemColor = Color.FromHex("#FFFFFF");
		public static Color slideMenuBgColor = Color.FromHex("#CC0000");
		public static Color slideMenuHeaderColor = Color.FromHex("#FFFFFF");
		/// <summary>
		/// Named accent colors that stand apart from the role-based fields above. Red repeats the
		/// same hex as the menu and toolbar fields.
		/// </summary>
		public static Color Gray = Color.FromHex("#656565");
		public static Color Orange = Color.FromHex("#FF8900");
		public static Color Red = Color.FromHex("#CC0000");
		public static Color Violet = Color.FromHex("#7309AA");
		public static Color Blue = Color.FromHex("#4f7283");
		public static Color BlueGreen = Color.FromHex("#368E5A");
		public static Color Green = Color.FromHex("#00CC00");

		/// <summary>
		/// Plain family-name strings; a view assigns them to its FontFamily.
		/// </summary>
		public static string defaultFontFamily = "HelveticaNeue-Medium";
		public static string defaultFontFamilyMenu = "FranklinGothic-Medium";
		public static int lblImageButtonTextSize = 13;
		/// <summary>
		/// Thickness arguments run left, top, right, bottom, so this gives 5 units at each side and
		/// 10 above and below.
		/// </summary>
		public static Thickness defaultPadding = new Thickness(5, 10, 5, 10);
		public static Thickness dechargementViewPadding = new Thickness(10, 0, 10, 0);
		public static Thickness slideMenuPadding = new Thickness(10, 5, 0, 5);
		/// <summary>
		/// No horizontal padding, with 5 units above and below.
		/// </summary>
		public static Thickness PaddingVertical = new Thickness(0, 5, 0, 5);
	}
}

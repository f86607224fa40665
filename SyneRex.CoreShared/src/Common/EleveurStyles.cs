/*
 * Holds the app-wide Xamarin.Forms colours, font family names, text sizes and paddings as public
 * static fields for views to read. Only the row height is derived, and no field is readonly, so
 * any code can reassign a value at runtime.
 */
using Xamarin.Forms;

namespace SyneRex.CoreShared.Common
{
	public static class EleveurStyles
	{

		// color (the theme colours as the hex values of Melreza.Core's Theme)
		public static Color bgMenuColor = Color.FromHex("#218c21");

		// Button
		public static Color borderFacultatifButton = Color.FromHex("#cccccc");
		public static Color borderColorButton = Color.Black;
		/// <summary>
		/// Uses the same green as labelTextColorMandatory, so mandatory buttons and labels match.
		/// </summary>
		public static Color borderColorButtonObligatory = Color.FromHex("#218c21");
		public static Color straightLineColor = Color.Black;
		public static Color bgButtonColor = Color.FromHex("#787878");

		public static Color bgButtonColorUseless = Color.FromHex("#cccccc");
		public static Color bgTabColor = Color.FromHex("#787878");

		// Page
		public static Color bgPageColor = Color.FromHex("#FFFFFF");

		// List
		public static Color bgListColor = Color.FromHex("#FFFFFF");
		// Toolbar
		public static Color toolbarColor = Color.FromHex("#218c21");
		public static Color toolbarTextColor = Color.FromHex("#FFFFFF");

		public static Color listItemColor = Color.FromHex("#FFFFFF");

		/// <summary>
		/// Selected and unselected multi-list items reuse the grey and white used elsewhere for
		/// clicked and plain backgrounds.
		/// </summary>
		public static Color multilistSelectedItemColor = Color.FromHex("#787878");
		public static Color multilistlistNotSelectedItemColor = Color.FromHex("#FFFFFF");

		// Label
		public static Color labelTextColorInfo = Color.FromHex("#787878");
		public static Color labelTextColor = Color.Black;
		public static Color labelTextColorMandatory = Color.FromHex("#218c21");
		public static Color menuLabelTextColor = Color.FromHex("#FFFFFF");

		public static Color bgLabelColor = Color.FromHex("#FFFFFF");
		public static Color bgLabelColorPreFilled = Color.FromHex("#cccccc");
		public static Color bgLabelColorClicked = Color.FromHex("#787878");

		public static Color imageColorClicked = Color.FromHex("#787878");

		//Entry
		public static Color entryTextColor = Color.FromHex("#218c21");
		public static Color entryBgColor = Color.FromHex("#cccccc");

		// Menu
		public static Color bgMenuItemColor = Color.FromHex("#FFFFFF");

		public static Color slideMenuBgColor = Color.FromHex("#218c21");
		public static Color slideMenuHeaderColor = Color.FromHex("#FFFFFF");

		public static Color green = Color.FromHex("#218c21");

		public static Color validateBTcolor = Color.FromHex("#218c21");

		/// <summary>
		/// The field names red and Red differ only by case and hold different hex values.
		/// </summary>
		public static Color red = Color.FromHex("#CC0000");

		public static Color Orange = Color.FromHex("#FF7400");
		public static Color Yellow = Color.FromHex("#FFAA00");
		public static Color Red = Color.FromHex("#FF0000");

		public static Color Blue = Color.FromHex("#235789");


		//FONT
		public static string defaultFontFamily = "HelveticaNeue-Medium";
		public static string defaultFontFamilyMenu = "FranklinGothic-Medium";



		public static int lblImageButtonTextSize = 13;
		public static int defaultTextSize = 17;
		public static int labelTextSize = 17;
		public static int labelDataSize = 17;

		/// <summary>
		/// Computed once during type initialisation: 17 * 3 = 51. Static initialisers run in
		/// textual order, so this relies on defaultTextSize being declared above it. Reassigning
		/// defaultTextSize later does not update this value.
		/// </summary>
		public static int defaultOpListRowHeight = defaultTextSize * 3;

		// Padding
		public static Thickness defaultPadding = new Thickness(5, 10, 5, 10);
		/// <summary>
		/// Thickness takes left, top, right and bottom, so this pads 10 on each side and nothing
		/// vertically.
		/// </summary>
		public static Thickness dechargementViewPadding = new Thickness(10, 0, 10, 0);
		public static Thickness slideMenuPadding = new Thickness(10, 5, 0, 5);
		/// <summary>
		/// Pads only the top and bottom, by 5 each.
		/// </summary>
		public static Thickness PaddingVertical = new Thickness(0, 5, 0, 5);
	}
}

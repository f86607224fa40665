/*
 * Builds a side-menu row entirely in code: an icon and a white title laid out side by side. They
 * bind by name to IconSource and Title, the properties that the MasterButton entries in
 * MenuListData set. The row's background follows a shared resource rather than a fixed colour.
 */
using SyneRex.CoreShared.Common;
using Xamarin.Forms;

namespace Melreza.Core.Views.Pages.Accueil.Control
{
    /// <summary>
    /// MenuCell est une personnalisation d'une cellule du menu
    /// </summary>
    public class MenuCell : ViewCell
    {
        /// <summary>
        /// Etablie le design
        /// </summary>
        public MenuCell()
        {
            // Icon
            var image = new Image()
            {
                Aspect = Aspect.AspectFit,
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center,
            };

            // The binding path is a plain string resolved at runtime, so a misspelt name is not
            // caught at compile time.
            image.SetBinding(Image.SourceProperty, "IconSource");

            // Text
            var title = new Label
            {
                TextColor = Color.White,
                FontFamily = EleveurStyles.defaultFontFamily
            };

            title.SetBinding(Label.TextProperty, "Title");


            // On ajoute l'élément dans la stacklayout
            var stacklayout = new StackLayout
            {
                Spacing = 5,
                Padding = new Thickness(10, 10, 5, 10),
                Orientation = StackOrientation.Horizontal,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Children = {
                    image,
                    title
                },
            };

            // A dynamic resource means the row follows later changes to PageBackgroundColor, not
            // just its value when the row was created.
            stacklayout.SetDynamicResource(VisualElement.BackgroundColorProperty, "PageBackgroundColor");

            // The horizontal stack becomes the whole visible content of the cell.
            View = stacklayout;
        }
    }
}

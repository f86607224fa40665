namespace Melreza.Core.Views.Components
{
    /// <summary>
    /// Theme colour keys, named as in Themes/*Theme.xaml, for SetDynamicResource.
    /// </summary>
    public enum ThemeColor
    {
        PageBackgroundColor
    }
}

namespace Melreza.Core.Views.Pages.MenuPages
{
    /// <summary>
    /// Menu target only: RootPage logs the user out when the entry of this type is tapped.
    /// </summary>
    public class Logout
    {
    }
}

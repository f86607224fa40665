/*
 * Declares an empty class with only a parameterless, empty constructor.
 */
namespace Melreza.Core.Views.Pages.MenuPages
{
    public class Synchronisation
    {
        public Synchronisation()
        {
        }
    }
}

namespace Melreza.Core.ViewModels
{
    /// <summary>
    /// Variant of the user list view model whose list loads in the background.
    /// </summary>
    public interface IUserViewModel_NOTIFYTASKCOMPvs
    {
    }
}

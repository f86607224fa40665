/*
 * Two parameterless calls, Mystify and DeMystify, for the soft keyboard.
 */
namespace Melreza.Core.Service.Interface
{
    public interface IMystifySoftKeyboardService
    {
        void Mystify();

        void DeMystify();
    }
}

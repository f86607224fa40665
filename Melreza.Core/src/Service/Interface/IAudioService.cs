/*
 * Three parameterless audio calls: good status, blocked status and login.
 */
namespace Melreza.Core.Service.Interface
{
    public interface IAudioService
    {
        void MelrezaStatusIsGood();

        void MelrezaStatusIsBlocked();

        void Login();
    }
}

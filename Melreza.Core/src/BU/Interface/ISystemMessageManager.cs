/*
 * Fetches a SystemMessageEntity, and posts back a message id with an approval code, returning a
 * bool.
 */
using Melreza.Core.Models.SystemMessage;
using System.Threading.Tasks;

namespace Melreza.Core.BU.Interface
{
    public interface ISystemMessageManager
    {
        Task<SystemMessageEntity> getSystemMessage();

        Task<bool> postSystemMessage(string systemMessageId, string approuvedCODE);
    }
}

/*
 * Add accepts a QueueEntity, and TreatQueue and PullAll return bools. PullAll is silent by
 * default.
 */
using Melreza.Core.Models;
using System.Threading.Tasks;

namespace Melreza.Core.BU.Interface
{
    public interface IQueueManager
    {
        Task<bool> PullAll(bool silent = true);

        Task Add(QueueEntity queueEntity);

        Task<bool> TreatQueue();
    }
}

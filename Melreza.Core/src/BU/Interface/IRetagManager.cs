using SyneRex.CoreShared.Managers;
using Melreza.Core.Models;
using System;
using System.Threading.Tasks;

namespace Melreza.Core.BU.Interface
{
    /// <summary>
    /// Replacement-tag orders keyed by Guid, pushed to the registry one by one.
    /// </summary>
    public interface IRetagManager : IBaseSyncManager<RetagEntity, Guid>
    {
        /// <summary>
        /// Reports whether this operator still has orders not yet sent.
        /// </summary>
        Task<bool> IsThereAnyUnsent(string operatorNumber);
    }
}

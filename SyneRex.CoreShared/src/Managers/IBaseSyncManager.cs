using System.Collections.Generic;
using System.Threading.Tasks;

using SyneRex.CoreShared.Common.Enum;
using SyneRex.CoreShared.Models;

namespace SyneRex.CoreShared.Managers
{
    /// <summary>
    /// Adds push operations and a transmit-state upsert to the one-way pull manager. Entities must
    /// derive from BaseEntity, expose a TPrimaryKey through IHasPrimaryKey and have a parameterless
    /// constructor.
    /// </summary>
    public interface IBaseSyncManager<TEntity, TPrimaryKey> : IBaseSyncOneWayManager<TEntity, TPrimaryKey>
        where TEntity : BaseEntity, IHasPrimaryKey<TPrimaryKey>, new()
    {
        Task<bool> Push(string apiUrl = null,
                        string filter = null,
                        object[] parameters = null,
                        Dictionary<string, object> remoteParameters = null);

        /// <summary>
        /// Takes the same optional arguments as Push: an API address, a local filter with its
        /// parameters, and remote parameters.
        /// </summary>
        Task<bool> PushCommon(string apiUrl = null,
                              string filter = null,
                              object[] parameters = null,
                              Dictionary<string, object> remoteParameters = null);

        /// <summary>
        /// Overloads the base InsertOrUpdate(entity) so the caller chooses the TransmitState
        /// recorded with the entity.
        /// </summary>
        Task<bool> InsertOrUpdate(TEntity entity, Enumerator.TransmitState transmitState);
    }
}

using System.Collections.Generic;
using System.Threading.Tasks;

namespace SyneRex.CoreShared.Managers
{
    /// <summary>
    /// Adds Pull to the base manager. Pull returns a BaseSyncOneWayOutput and takes an optional API
    /// address, a local filter with its parameters, and a dictionary of remote parameters.
    /// </summary>
    public interface IBaseSyncOneWayManager<TEntity, TPrimaryKey> : IBaseManager<TEntity, TPrimaryKey> where TEntity : class, new()
    {
        Task<BaseSyncOneWayOutput<TEntity, TPrimaryKey>> Pull(string apiUrl = null,
                                                              string filter = null,
                                                              object[] parameters = null,
                                                              Dictionary<string, object> remoteParameters = null);
    }
}

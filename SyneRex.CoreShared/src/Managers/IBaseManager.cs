using System.Collections.Generic;
using Newtonsoft.Json;
using System.Threading.Tasks;

namespace SyneRex.CoreShared.Managers
{
    /// <summary>
    /// Generic async CRUD manager for one entity type keyed by TPrimaryKey. The write methods
    /// report success as a bool, and GetAll leaves out deleted entities unless asked.
    /// </summary>
    public interface IBaseManager<TEntity, TPrimaryKey>
    {
        Task<TEntity> Get(TPrimaryKey id);

        Task<bool> Any(TPrimaryKey id);

        Task<IEnumerable<TEntity>> GetAll(bool withDeleted = false);

        Task<IEnumerable<TEntity>> Query(string where, object[] parameter);

        Task<bool> Insert(TEntity entity);

        Task<bool> InsertOrUpdate(TEntity entity);

        Task<bool> InsertOrUpdateAll(IEnumerable<TEntity> entity);

        Task<bool> Update(TEntity entity);

        Task<bool> Delete(TEntity entity);

        Task<bool> Delete(TPrimaryKey id);

        /// <summary>
        /// where defaults to an empty string and parameter is a params array, so DeleteAll() can be
        /// called with no arguments.
        /// </summary>
        Task<bool> DeleteAll(string where = "", params object[] parameter);
    }

}

using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using System.Threading.Tasks;

using SyneRex.CoreShared.Common.Enum;

namespace SyneRex.CoreShared.LocalRepository
{
    /// <summary>
    /// A generic async repository over local storage for one entity type keyed by TPrimaryKey. It
    /// offers lookups by id or expression, filtered queries, inserts, updates, upserts and deletes,
    /// one at a time or in bulk. Most methods report success as a bool. GetAllAsync leaves out
    /// deleted entities unless withDeleted is true.
    /// </summary>
    public interface IBaseLocalRepository<TEntity, TPrimaryKey> where TEntity : class
    {
        Task<bool> AnyAsync(Expression<Func<TEntity, bool>> expression);

        Task<bool> DeleteAllAsync();

        Task<bool> DeleteAllAsync(IEnumerable<TEntity> entities);

        Task<bool> DeleteAsync(TEntity entity);

        Task<IEnumerable<TEntity>> GetAllAsync(bool withDeleted = false);

        Task<TEntity> GetAsync(Expression<Func<TEntity, bool>> expression);

        Task<TEntity> GetByIdAsync(TPrimaryKey id);

        Task<bool> InsertAllAsync(IEnumerable<TEntity> entity);

        Task<bool> InsertAsync(TEntity entity);

        /// <summary>
        /// Callers that omit state pass TransmitState.ToBeUploaded.
        /// </summary>
        Task<bool> InsertOrUpdateAsync(TEntity entity, Enumerator.TransmitState state = Enumerator.TransmitState.ToBeUploaded);

        Task<IEnumerable<TEntity>> QueryAsync(string query);

        /// <summary>
        /// The filter text is paired with a separate parameter array instead of values written into
        /// the string. The join overload adds a join clause alongside it.
        /// </summary>
        Task<IEnumerable<TEntity>> QueryAsync(string filter, object[] filterParameters);

        Task<IEnumerable<TEntity>> QueryAsync(string filter, string join, object[] filterParameters);

        Task<bool> UpdateAsync(TEntity entity);

        Task<bool> UpdateAsync(string set, string filter, object[] filterParameters);

        /// <summary>
        /// Unlike the other write methods, this returns an int rather than a bool.
        /// </summary>
        Task<int> ExecuteAsync(string query, params object[] param);

        Task<bool> InsertOrUpdateAll(IEnumerable<TEntity> entity);

        Task<bool> DeleteAll(IEnumerable<TPrimaryKey> deletedIds);

        Task<bool> DeleteAll(string filter, object[] filterParameters = null);

        Task<bool> DeleteAsync(TPrimaryKey id);
    }
}

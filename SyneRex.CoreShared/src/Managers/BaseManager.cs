/*
 * Generic manager that forwards lookups, inserts, updates, deletes and filtered queries for one
 * entity type to the local repository given at construction. Every method delegates to Repository.
 * The sync managers derive from it and reuse Query, GetAll and InsertOrUpdateAll.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Threading.Tasks;
using SyneRex.CoreShared.LocalRepository;
using SyneRex.CoreShared.Models;

namespace SyneRex.CoreShared.Managers
{
	public abstract class BaseManager<TEntity, TPrimaryKey> : IBaseManager<TEntity, TPrimaryKey>
		where TEntity : class, IHasPrimaryKey<TPrimaryKey>
		where TPrimaryKey : IEquatable<TPrimaryKey>
	{

		protected IBaseLocalRepository<TEntity, TPrimaryKey> Repository;

		public BaseManager(IBaseLocalRepository<TEntity, TPrimaryKey> repo)
		{
			Repository = repo;
		}

		public async virtual Task<bool> Any(TPrimaryKey id)
		{
			// The repository evaluates the predicate, which compares Id with the key type's
			// default equality comparer.
			return await Repository.AnyAsync(e => EqualityComparer<TPrimaryKey>.Default.Equals(e.Id, id));
		}

		public async virtual Task<bool> Delete(TEntity entity)
		{
			// A null entity counts as success and never reaches the repository; Insert and
			// InsertOrUpdate do the same.
			return entity == null || await Repository.DeleteAsync(entity);
		}

		public async virtual Task<bool> Delete(TPrimaryKey id)
		{
			return await Repository.DeleteAsync(id);
		}

		public async virtual Task<bool> DeleteAll(string where = "", params object[] parameter)
		{
			var tableName = typeof(TEntity).Name;
			// The table name is the entity type's name. A non-empty where text is appended
			// verbatim and its placeholders are bound from parameter. The result is true only when
			// at least one row is affected, so an empty table reports false.
			var sql = $"Delete from {tableName}";
			if (!string.IsNullOrEmpty(where))
				sql += $" where {where}";
			return await Repository.ExecuteAsync(sql, parameter) > 0;
		}

		public async virtual Task<TEntity> Get(TPrimaryKey id)
		{
			return await Repository.GetByIdAsync(id);
		}

		public async virtual Task<IEnumerable<TEntity>> GetAll(bool withDeleted = false)
		{
			return await Repository.GetAllAsync(withDeleted);
		}

		public async virtual Task<bool> Insert(TEntity entity)
		{
			return entity == null || await Repository.InsertAsync(entity);
		}

		public async virtual Task<bool> InsertOrUpdate(TEntity entity)
		{
			// Unlike the sync overload that takes a state, this always marks the entity
			// ToBeUploaded.
			return entity == null || await Repository.InsertOrUpdateAsync(entity, Common.Enum.Enumerator.TransmitState.ToBeUploaded);
		}

		public async virtual Task<bool> InsertOrUpdateAll(IEnumerable<TEntity> entity)
		{
			// An empty sequence reports success without calling the repository.
			return ! entity.Any() || await Repository.InsertOrUpdateAll(entity);
		}

		public async virtual Task<IEnumerable<TEntity>> Query(string where, object[] parameters)
		{
			return await Repository.QueryAsync(where, parameters);
		}

		public async virtual Task<bool> Update(TEntity entity)
		{
			return await Repository.UpdateAsync(entity);
		}
	}
}

/*
 * A generic sqlite-net store for one entity type. Every public method first awaits Table(), which
 * makes sure TEntity's table exists and gives its mapped name, and then makes one call on the
 * shared async connection. The methods that take filter, set or join text paste those strings into
 * the SQL after the quoted table name, and only the parameter arrays are bound; a null array
 * becomes an empty one. The bulk writes over a list run inside one RunInTransactionAsync, so they
 * are committed together.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Threading.Tasks;

using SyneRex.CoreShared.Common.Enum;
using SyneRex.CoreShared.Data;
using SyneRex.CoreShared.Models;

using SQLite;

namespace SyneRex.CoreShared.LocalRepository
{
	/// <summary>
	/// Async CRUD over the SQLite table of TEntity. The table is created before each use, because
	/// DataBaseInfoManager may drop every table while repositories are alive.
	/// </summary>
	public class BaseLocalRepository<TEntity, TPrimaryKey> : IBaseSyncLocalRepository<TEntity, TPrimaryKey> where TEntity : class, new()
	{
		/// <summary>
		/// Taken once in the constructor and used by every method, so all repositories built on the
		/// same ISqLite share what it hands out.
		/// </summary>
		protected readonly SQLiteAsyncConnection Connection;

		public BaseLocalRepository(ISqLite sqLite)
		{
			Connection = sqLite.GetAsyncConnection();
		}

		/// <summary>
		/// Creates the table if it is missing and returns its name.
		/// </summary>
		protected async Task<string> Table()
		{
			await Connection.CreateTableAsync<TEntity>();
			// The mapping's TableName is the name that the raw-SQL methods below put inside double
			// quotes.
			return (await Connection.GetMappingAsync<TEntity>()).TableName;
		}

		public async Task<bool> AnyAsync(Expression<Func<TEntity, bool>> expression)
		{
			await Table();
			// The count is taken in SQLite, and the result is true when at least one row matches.
			return await Connection.Table<TEntity>().Where(expression).CountAsync() > 0;
		}

		public async Task<bool> DeleteAllAsync()
		{
			await Table();
			// Gives true whatever the number of rows deleted, including zero.
			await Connection.DeleteAllAsync<TEntity>();
			return true;
		}

		public async Task<bool> DeleteAllAsync(IEnumerable<TEntity> entities)
		{
			await Table();
			await Connection.RunInTransactionAsync(connection =>
			{
				foreach (var entity in entities)
					connection.Delete(entity);
			});
			return true;
		}

		public async Task<bool> DeleteAsync(TEntity entity)
		{
			await Table();
			// Deletes by the entity's primary key and gives false when no row had that key.
			return await Connection.DeleteAsync(entity) > 0;
		}

		public async Task<bool> DeleteAsync(TPrimaryKey id)
		{
			await Table();
			return await Connection.DeleteAsync<TEntity>(id) > 0;
		}

		public async Task<IEnumerable<TEntity>> GetAllAsync(bool withDeleted = false)
		{
			await Table();
			var all = await Connection.Table<TEntity>().ToListAsync();
			// The filter runs in memory after all rows are loaded. An entity that is not an
			// IBaseEntity yields null, which differs from ToBeDeleted, so that entity is always
			// kept.
			return withDeleted ? all : all.Where(entity => (entity as IBaseEntity)?.TransmitState != Enumerator.TransmitState.ToBeDeleted).ToList();
		}

		public async Task<TEntity> GetAsync(Expression<Func<TEntity, bool>> expression)
		{
			await Table();
			return await Connection.Table<TEntity>().Where(expression).FirstOrDefaultAsync();
		}

		public async Task<TEntity> GetByIdAsync(TPrimaryKey id)
		{
			await Table();
			// sqlite-net's FindAsync gives null when no row has the key, unlike its GetAsync,
			// which throws.
			return await Connection.FindAsync<TEntity>(id);
		}

		public async Task<bool> InsertAllAsync(IEnumerable<TEntity> entity)
		{
			await Table();
			await Connection.InsertAllAsync(entity.ToList());
			return true;
		}

		public async Task<bool> InsertAsync(TEntity entity)
		{
			await Table();
			return await Connection.InsertAsync(entity) > 0;
		}

		public async Task<bool> InsertOrUpdateAsync(TEntity entity, Enumerator.TransmitState state = Enumerator.TransmitState.ToBeUploaded)
		{
			await Table();
			// The state is written into the caller's object itself and defaults to ToBeUploaded;
			// entities that are not IBaseEntity are saved unchanged.
			if (entity is IBaseEntity baseEntity)
				baseEntity.TransmitState = state;
			// A row with the same primary key is replaced in full, not merged.
			return await Connection.InsertOrReplaceAsync(entity) > 0;
		}

		public async Task<bool> InsertOrUpdateAll(IEnumerable<TEntity> entity)
		{
			await Table();
			// Unlike InsertOrUpdateAsync, this leaves TransmitState as each item already has it.
			var entities = entity.ToList();
			await Connection.RunInTransactionAsync(connection =>
			{
				foreach (var item in entities)
					connection.InsertOrReplace(item);
			});
			return true;
		}

		public async Task<IEnumerable<TEntity>> QueryAsync(string query)
		{
			await Table();
			return await Connection.QueryAsync<TEntity>(query);
		}

		public async Task<IEnumerable<TEntity>> QueryAsync(string filter, object[] filterParameters)
		{
			var table = await Table();
			// For example, filter "Id = ?" with ["A1"] gives SELECT * FROM "T" WHERE Id = ?, bound
			// to A1. A blank filter returns every row.
			var sql = $"SELECT * FROM \"{table}\"";
			if (!string.IsNullOrWhiteSpace(filter))
				sql += $" WHERE {filter}";
			return await Connection.QueryAsync<TEntity>(sql, filterParameters ?? new object[0]);
		}

		public async Task<IEnumerable<TEntity>> QueryAsync(string filter, string join, object[] filterParameters)
		{
			var table = await Table();
			// Only this table's columns are selected, so columns from the joined tables are not
			// mapped onto TEntity; the join text is pasted in as written.
			var sql = $"SELECT \"{table}\".* FROM \"{table}\" {join}";
			if (!string.IsNullOrWhiteSpace(filter))
				sql += $" WHERE {filter}";
			return await Connection.QueryAsync<TEntity>(sql, filterParameters ?? new object[0]);
		}

		public async Task<bool> UpdateAsync(TEntity entity)
		{
			await Table();
			return await Connection.UpdateAsync(entity) > 0;
		}

		public async Task<bool> UpdateAsync(string set, string filter, object[] filterParameters)
		{
			var table = await Table();
			// The placeholders of set and filter share one array in text order, for example set
			// "TransmitState = ?" with filter "Id = ?" takes [state, id]. The result is true when
			// at least one row changed.
			var sql = $"UPDATE \"{table}\" SET {set}";
			if (!string.IsNullOrWhiteSpace(filter))
				sql += $" WHERE {filter}";
			return await Connection.ExecuteAsync(sql, filterParameters ?? new object[0]) > 0;
		}

		public async Task<int> ExecuteAsync(string query, params object[] param)
		{
			await Table();
			return await Connection.ExecuteAsync(query, param ?? new object[0]);
		}

		public async Task<bool> DeleteAll(IEnumerable<TPrimaryKey> deletedIds)
		{
			await Table();
			var ids = deletedIds.ToList();
			await Connection.RunInTransactionAsync(connection =>
			{
				foreach (var id in ids)
					connection.Delete<TEntity>(id);
			});
			return true;
		}

		public async Task<bool> DeleteAll(string filter, object[] filterParameters = null)
		{
			var table = await Table();
			var sql = $"DELETE FROM \"{table}\"";
			// A blank filter deletes every row of the table.
			if (!string.IsNullOrWhiteSpace(filter))
				sql += $" WHERE {filter}";
			await Connection.ExecuteAsync(sql, filterParameters ?? new object[0]);
			return true;
		}
	}
}

/*
 * Pull-only sync against the common JSON API. It posts the ids held locally for the filter, then
 * applies the server's inserted, updated and deleted sets to the local repository. Envelope errors
 * and exceptions become a failed output carrying a message instead of an exception.
 */
using Autofac;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using SyneRex.CoreShared.Api;
using SyneRex.CoreShared.Common.Enum;
using SyneRex.CoreShared.Config;
using SyneRex.CoreShared.DependencyInjection;
using SyneRex.CoreShared.Logger;
using SyneRex.CoreShared.Models;
using Newtonsoft.Json;
using SyneRex.CoreShared.LocalRepository;
using Method = SyneRex.CoreShared.Common.Enum.Enumerator.Method;

namespace SyneRex.CoreShared.Managers
{
	public abstract class BaseSyncOneWayCommonManager<TEntity, TPrimaryKey> : BaseSyncOneWayManager<TEntity, TPrimaryKey>, IBaseSyncOneWayManager<TEntity, TPrimaryKey>
		where TEntity : class, IHasPrimaryKey<TPrimaryKey>, new()
		where TPrimaryKey : IEquatable<TPrimaryKey>
	{
		public BaseSyncOneWayCommonManager(IBaseLocalRepository<TEntity, TPrimaryKey> baseRepo, string basePullUrl) : base(baseRepo, basePullUrl)
		{
		}

		public async override Task<BaseSyncOneWayOutput<TEntity, TPrimaryKey>> Pull(string apiUrl = null, string filter = null, object[] parameters = null, Dictionary<string, object> remoteParameters = null)
		{
			try
			{
				BaseSyncInput<TEntity, TPrimaryKey> userInput = new BaseSyncInput<TEntity, TPrimaryKey> {
					ExistingIds = await GetExistingIds(filter, parameters),
					Filter = filter,
					Parameters = parameters
				};

				// Endpoint is a non-empty apiUrl, else a non-empty BasePullUrl, else the type
				// name; empty strings count as missing here.
				StandardJsonResponse<BaseSyncOneWayOutput<TEntity, TPrimaryKey>> result = await ApiClient.ConnectJSON<StandardJsonResponse<BaseSyncOneWayOutput<TEntity, TPrimaryKey>>>(!string.IsNullOrEmpty(apiUrl) ? apiUrl : (!string.IsNullOrEmpty(BasePullUrl) ? BasePullUrl : typeof(TEntity).Name), method: Method.POST, content: JsonConvert.SerializeObject(userInput), url: AppContainer.Container.Resolve<IVelvalinConfiguration>().CommonApiUrl);

				// Errors win over data: two errors "A" and "B" give the message "A - B", and
				// nothing local is changed.
				if (result.Errors != null && result.Errors.Any())
				{
					return new BaseSyncOneWayOutput<TEntity, TPrimaryKey>() { Message = string.Join(" - ", result.Errors), Success = false };
				}
				// Each set is applied only when present and non-empty. Upserts run before
				// deletions.
				if (result.Data != null && result.Data.Inserted != null && result.Data.Inserted.Any())
					await Repository.InsertOrUpdateAll(result.Data.Inserted);
				if (result.Data != null && result.Data.Updated != null && result.Data.Updated.Any())
					await Repository.InsertOrUpdateAll(result.Data.Updated);
				if (result.Data != null && result.Data.DeletedIds != null && result.Data.DeletedIds.Any())
					await Repository.DeleteAll(result.Data.DeletedIds);

				// Returns the server's data object, which is null when the envelope carries none.
				return result?.Data;
			}
			catch (Exception ex)
			{
				// Exceptions are reported, then returned as a failed output with the exception
				// message.
				await AppContainer.Container.Resolve<IAppCenterEventHandlerService>().PostExceptionAsync(ex);
				return new BaseSyncOneWayOutput<TEntity, TPrimaryKey>() { Message = ex.Message, Success = false };
			}
		}

		/// <summary>
		/// Declared without override, so it hides the base method. This class's Pull calls this
		/// version; the base Pull and PullCommon keep calling their own.
		/// </summary>
		protected async virtual Task<List<TPrimaryKey>> GetExistingIds(string filter, object[] parameters)
		{
			return (await Query(filter, parameters)).Select(ent => ent.Id).ToList();
		}
	}
}

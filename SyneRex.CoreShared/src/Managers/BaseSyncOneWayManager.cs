/*
 * Pull-only sync: it sends the ids held locally for a filter and applies the server's inserted,
 * updated and deleted sets to the local repository. Pull posts XML through ApiClient.Connect and
 * gets a bare output back. PullCommon posts JSON to the common API URL and unwraps a standard
 * envelope. Both report exceptions through the resolved exception service and return a failed
 * output with the exception message.
 */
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
using Autofac;
using Newtonsoft.Json;
using SyneRex.CoreShared.LocalRepository;
using Method = SyneRex.CoreShared.Common.Enum.Enumerator.Method;

namespace SyneRex.CoreShared.Managers
{
	public abstract class BaseSyncOneWayManager<TEntity, TPrimaryKey> : BaseManager<TEntity, TPrimaryKey>, IBaseSyncOneWayManager<TEntity, TPrimaryKey>
		where TEntity : class, IHasPrimaryKey<TPrimaryKey>, new()
		where TPrimaryKey : IEquatable<TPrimaryKey>
	{
		/// <summary>
		/// Default pull endpoint name; missing values fall back to the entity type name.
		/// </summary>
		protected readonly string BasePullUrl;

		public BaseSyncOneWayManager(IBaseLocalRepository<TEntity, TPrimaryKey> baseRepo, string basePullUrl = null) : base(baseRepo)
		{
			BasePullUrl = basePullUrl;
		}

		public async virtual Task<BaseSyncOneWayOutput<TEntity, TPrimaryKey>> Pull(string apiUrl = null, string filter = null, object[] parameters = null, Dictionary<string, object> remoteParameters = null)
		{
			try
			{
				// Only ExistingIds reaches the XML, since Filter and Parameters are marked
				// XmlIgnore; the filter only narrows which local ids are listed.
				BaseSyncInput<TEntity, TPrimaryKey> userInput = new BaseSyncInput<TEntity, TPrimaryKey> { ExistingIds = await GetExistingIds(filter, parameters), Filter = filter, Parameters = parameters };
				string dataStream = userInput.ToXML();

				// Non-empty apiUrl first, then a non-empty BasePullUrl, then the type name.
				BaseSyncOneWayOutput<TEntity, TPrimaryKey> result = await ApiClient.Connect<BaseSyncOneWayOutput<TEntity, TPrimaryKey>>(!string.IsNullOrEmpty(apiUrl) ? apiUrl : (!string.IsNullOrEmpty(BasePullUrl) ? BasePullUrl : typeof(TEntity).Name), method: Method.POST, content: dataStream);
				if (result.Success)
				{
					// Inserted and Updated are both upserted, then DeletedIds removed; these calls
					// run without null or empty checks.
					await Repository.InsertOrUpdateAll(result.Inserted);
					await Repository.InsertOrUpdateAll(result.Updated);
					await Repository.DeleteAll(result.DeletedIds);
				}
				return result;
			}
			catch (Exception ex)
			{
				await AppContainer.Container.Resolve<IAppCenterEventHandlerService>().PostExceptionAsync(ex);
				return new BaseSyncOneWayOutput<TEntity, TPrimaryKey>() { Message = ex.Message, Success = false };
			}
			
		}

		public async virtual Task<BaseSyncOneWayOutput<TEntity, TPrimaryKey>> PullCommon(string apiUrl = null, string filter = null, object[] parameters = null, Dictionary<string, object> remoteParameters = null)
		{
			try
			{
				BaseSyncInput<TEntity, TPrimaryKey> userInput = new BaseSyncInput<TEntity, TPrimaryKey> { ExistingIds = await GetExistingIds(filter, parameters), Filter = filter, Parameters = parameters };

				// The ?? chain skips only null, so an empty apiUrl is used as it stands, unlike
				// Pull.
				StandardJsonResponse<BaseSyncOneWayOutput<TEntity, TPrimaryKey>> response = await ApiClient.ConnectJSON<StandardJsonResponse<BaseSyncOneWayOutput<TEntity, TPrimaryKey>>>(apiUrl ?? BasePullUrl ?? typeof(TEntity).Name, method: Method.POST, content: JsonConvert.SerializeObject(userInput), url: AppContainer.Container.Resolve<IVelvalinConfiguration>().CommonApiUrl);
				// A missing envelope yields null rather than a failed output, so callers must
				// handle null.
				if (response == null)
					return null;

				// Changes are applied only on success; Data is returned in either case.
				if (response.Success)
				{
					if (response.Data.Inserted != null && response.Data.Inserted.Any())
						await Repository.InsertOrUpdateAll(response.Data.Inserted);
					if (response.Data.Updated != null && response.Data.Updated.Any())
						await Repository.InsertOrUpdateAll(response.Data.Updated);
					if (response.Data.DeletedIds != null && response.Data.DeletedIds.Any())
						await Repository.DeleteAll(response.Data.DeletedIds);
				}

				return response.Data;
			}
			catch(Exception ex)
			{
				await AppContainer.Container.Resolve<IAppCenterEventHandlerService>().PostExceptionAsync(ex);
				return new BaseSyncOneWayOutput<TEntity, TPrimaryKey>() { Message = ex.Message, Success = false };
			}
		}

		/// <summary>
		/// Ids of the local entities matched by the filtered Query, sent so the server can compare
		/// against them.
		/// </summary>
		protected async virtual Task<List<TPrimaryKey>> GetExistingIds(string filter, object[] parameters)
		{
			return (await Query(filter, parameters)).Select(ent => ent.Id).ToList();
		}
	}
}

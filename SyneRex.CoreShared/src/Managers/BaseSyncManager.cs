/*
 * Adds upload to the pull-only sync manager. GetData collects the filtered local entities marked
 * ToBeUploaded and every entity, deleted ones included, marked ToBeDeleted, and keeps both lists
 * in instance fields. Push sends them as XML, and PushCommon sends them as JSON to the common API.
 * After a successful reply, either method deletes the marked rows locally and saves the uploaded
 * ones as UpToDate. Because the lists live in fields, the success handling relies on the GetData
 * call made earlier in the same push, and pushes that overlap on one instance share those lists.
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
using SyneRex.CoreShared.LocalRepository;
using Newtonsoft.Json;
using Autofac.Core.Lifetime;
using TransmitState = SyneRex.CoreShared.Common.Enum.Enumerator.TransmitState;
using Method = SyneRex.CoreShared.Common.Enum.Enumerator.Method;

namespace SyneRex.CoreShared.Managers
{
	public abstract class BaseSyncManager<TEntity, TPrimaryKey> : BaseSyncOneWayManager<TEntity, TPrimaryKey>, IBaseSyncManager<TEntity, TPrimaryKey>
		where TEntity : BaseEntity, IHasPrimaryKey<TPrimaryKey>, new()
		where TPrimaryKey : IEquatable<TPrimaryKey>
	{
		/// <summary>
		/// Default push endpoint name; when it is null, the entity type name is used.
		/// </summary>
		protected readonly string BasePushUrl;
		/// <summary>
		/// Set by GetData and read again after the server replies, to settle local state.
		/// </summary>
		private List<TEntity> _toBeUploaded;
		private List<TPrimaryKey> _toBeDeleted;

		public BaseSyncManager(IBaseSyncLocalRepository<TEntity, TPrimaryKey> baseRepo, string basePullUrl = null, string basePushUrl = null) : base(baseRepo, basePullUrl)
		{
			BasePushUrl = basePushUrl;
		}

		/// <summary>
		/// Stores the given state as is. No null guard and no forced ToBeUploaded, unlike the base
		/// InsertOrUpdate.
		/// </summary>
		public async virtual Task<bool> InsertOrUpdate(TEntity entity, TransmitState transmitState)
		{
			return await Repository.InsertOrUpdateAsync(entity, transmitState);
		}

		public async virtual Task<bool> InsertOrUpdateAll(IEnumerable<TEntity> entity, TransmitState transmitState)
		{
			var entities = entity.ToList();
			// ToList materializes the input once, so the same objects that get the new state are
			// the ones saved.
			entities.ForEach(e => e.TransmitState = transmitState);
			return await Repository.InsertOrUpdateAll(entities);
		}

		public async virtual Task<bool> Push(string apiUrl = null, string filter = null, object[] parameters = null, Dictionary<string, object> remoteParameters = null)
		{
			try
			{
				var data = await GetData(filter, parameters);
				var content = data.ToXML();
				// Endpoint order is apiUrl, then BasePushUrl, then the type name; a Customer
				// entity with neither set posts to "Customer".
				string apiName = apiUrl ?? BasePushUrl;
				apiName = apiName ?? typeof(TEntity).Name;
				BaseSyncOuput response = await ApiClient.Connect<BaseSyncOuput>(apiName, method: Method.POST, content: content);
				// With no response, nothing local changes and the push reports failure.
				if (response == null)
					return false;

				if (response.Success)
				{
					if (_toBeDeleted != null && _toBeDeleted.Any())
						await Repository.ExecuteAsync($"DELETE FROM {typeof(TEntity).Name} where Id in ({string.Join(",", _toBeDeleted.Select(id => "?"))})", _toBeDeleted.Cast<object>().ToArray());

					if (_toBeUploaded != null && _toBeUploaded.Any())
					{
						// Select is lazy, so UpToDate is set on each entity while
						// InsertOrUpdateAll enumerates it.
						var tmpToUpload = _toBeUploaded.Select(ent =>
						{
							ent.TransmitState = TransmitState.UpToDate;
							return ent;
						});
						await Repository.InsertOrUpdateAll(tmpToUpload);
					}
				}

				return response.Success;
			}
			catch (Exception ex)
			{
				// Any failure is reported through the resolved exception service and turned into
				// false.
				await AppContainer.Container.Resolve<IAppCenterEventHandlerService>().PostExceptionAsync(ex);
				return false;
			}
		}

		public async virtual Task<bool> PushCommon(string apiUrl = null, string filter = null, object[] parameters = null, Dictionary<string, object> remoteParameters = null)
		{
			try
			{
				BaseSyncInput<TEntity, TPrimaryKey> userInput = await GetData(filter, parameters);
				string apiName = apiUrl ?? BasePushUrl;
				apiName = apiName ?? typeof(TEntity).Name;

				// JSON body against the common API base URL taken from the configuration, with the
				// reply wrapped in a standard envelope.
				StandardJsonResponse<BaseSyncOuput> responseStd = await ApiClient.ConnectJSON<StandardJsonResponse<BaseSyncOuput>>(apiName, method: Method.POST, content: JsonConvert.SerializeObject(userInput), url: AppContainer.Container.Resolve<IVelvalinConfiguration>().CommonApiUrl);
				if (responseStd == null)
					return false;

				if (responseStd.Success)
				{
					await Repository.ExecuteAsync($"DELETE FROM {typeof(TEntity).Name} where Id in ({string.Join(",", _toBeDeleted.Select(id => "?"))})", _toBeDeleted.Cast<object>().ToArray());

					var tmpToUpload = _toBeUploaded.Select(ent =>
					{
						ent.TransmitState = TransmitState.UpToDate;
						return ent;
					});
					await Repository.InsertOrUpdateAll(tmpToUpload);
				}

				return responseStd.Success;
			}
			catch (Exception ex)
			{
				await AppContainer.Container.Resolve<IAppCenterEventHandlerService>().PostExceptionAsync(ex);
				return false;
			}
		}

		protected async virtual Task<BaseSyncInput<TEntity, TPrimaryKey>> GetData(string filter, object[] parameters)
		{
			_toBeUploaded = new List<TEntity>();
			_toBeDeleted = new List<TPrimaryKey>();
			var localResult = await GetLocalData(filter, parameters);
			// Upload candidates respect filter and parameters. Deletion ids come from
			// GetAll(true), which ignores the filter.
			_toBeUploaded.AddRange(localResult.Where(result => result.TransmitState == TransmitState.ToBeUploaded));
			_toBeDeleted.AddRange((await GetAll(true)).Where(result => result.TransmitState == TransmitState.ToBeDeleted).Select(result => result.Id));

			return new BaseSyncInput<TEntity, TPrimaryKey>
			{
				ToUpdate = _toBeUploaded,
				ToDelete = _toBeDeleted,
				Parameters = parameters,
				Filter = filter
			};
		}

		/// <summary>
		/// Overridable source of upload candidates; by default it runs the same filtered Query.
		/// </summary>
		protected async virtual Task<IEnumerable<TEntity>> GetLocalData(string filter, object[] parameters)
		{
			return await Query(filter, parameters);
		}
	}
}

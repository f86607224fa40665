using SyneRex.CoreShared.Api;
using SyneRex.CoreShared.Common.Enum;
using SyneRex.CoreShared.DependencyInjection;
using SyneRex.CoreShared.Logger;
using SyneRex.CoreShared.Managers;
using Acr.UserDialogs;
using Autofac;
using Melreza.Core.BU.Interface;
using Melreza.Core.DAL.Repositories.Interface;
using Melreza.Core.Models;
using Melreza.Core.Service.Interface;
using System;
using System.Linq;
using System.Threading.Tasks;

namespace Melreza.Core.BU
{
    /// <summary>
    /// Submissions kept on the device until the registry can take them, sent in the order they
    /// were added.
    /// </summary>
    public class QueueManager : IQueueManager
    {
        private IQueueRepository _queueRepository;

        public QueueManager(IQueueRepository queueRepository)
        {
            _queueRepository = queueRepository;
        }

        public async Task Add(QueueEntity queueEntity)
        {
            await _queueRepository.InsertOrUpdateAsync(queueEntity);
        }

        /// <summary>
        /// Posts each queued body to its address, oldest first. An accepted item leaves the queue;
        /// the first refusal stops the run so the order is kept.
        /// </summary>
        public async Task<bool> TreatQueue()
        {
            try
            {
                foreach (QueueEntity queueEntity in (await _queueRepository.GetAllAsync()).OrderBy(q => q.AddedDate))
                {
                    var response = await ApiClient.Connect<BaseSyncOuput>(queueEntity.Adresse, null, Enumerator.Method.POST, queueEntity.Xml);
                    if (response?.Success != true)
                    {
                        return false;
                    }

                    await _queueRepository.DeleteAsync(queueEntity);
                }

                return true;
            }
            catch (Exception ex)
            {
                await AppContainer.Container.Resolve<IAppCenterEventHandlerService>().PostExceptionAsync(ex);
                return false;
            }
        }

        /// <summary>
        /// Sends the queue, then refreshes the herds, their animals and the lots.
        /// </summary>
        public async Task<bool> PullAll(bool silent = true)
        {
            if (!silent)
            {
                UserDialogs.Instance.ShowLoading();
            }

            try
            {
                var success = await TreatQueue();
                success &= await AppContainer.Container.Resolve<ISyncService>().SoftSyncky();
                return success;
            }
            finally
            {
                if (!silent)
                {
                    UserDialogs.Instance.HideLoading();
                }
            }
        }
    }
}

/*
 * Extends the shared sync-manager contract for AnimalNotification records keyed by Guid with three
 * asynchronous true-or-false checks: one update, one list consistency and one unsent-per-operator
 * check.
 */
using SyneRex.CoreShared.Managers;
using Melreza.Core.Models.Notification;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Melreza.Core.BU.Interface
{
    /// <summary>
    /// Birth declarations keyed by Guid.
    /// </summary>
    public interface IAnimalNotificationManager : IBaseSyncManager<AnimalNotification, Guid>
    {
        Task<bool> Check4Update(string operationId, Guid notificationId);

        Task<bool> CheckDataConsistency(List<AnimalNotification> notificationList);

        Task<bool> IsThereAnyUnsent(string operatorNumber);
    }
}

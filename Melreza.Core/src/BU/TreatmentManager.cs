using SyneRex.CoreShared.Managers;
using Melreza.Core.BU.Interface;
using Melreza.Core.DAL.Repositories.Interface;
using Melreza.Core.Models.Notification.SubEntity;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Melreza.Core.BU
{
    /// <summary>
    /// Treatments declared with a food-chain notification; they are stored beside it and travel
    /// inside it.
    /// </summary>
    public class TreatmentManager : BaseSyncManager<Treatment, Guid>, ITreatmentManager
    {
        public TreatmentManager(ITreatmentRepository treatmentRepository) : base(treatmentRepository)
        {
        }

        public async Task<List<Treatment>> GetByNotificationId(Guid notificationId)
        {
            return (await GetAll()).Where(t => t.NotificationId == notificationId).ToList();
        }
    }
}

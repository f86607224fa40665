using SyneRex.CoreShared.LocalRepository;
using Melreza.Core.Models.Notification.SubEntity;
using System;

namespace Melreza.Core.DAL.Repositories.Interface
{
    /// <summary>
    /// Local store of treatments carried by a food-chain notification (Guid key).
    /// </summary>
    public interface ITreatmentRepository : IBaseSyncLocalRepository<Treatment, Guid>
    {
    }
}

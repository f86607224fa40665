using SyneRex.CoreShared.LocalRepository;
using Melreza.Core.Models.Notification.SubEntity;
using System;

namespace Melreza.Core.DAL.Repositories.Interface
{
    /// <summary>
    /// Local store of facilities named in a notification (Guid key).
    /// </summary>
    public interface IFacilityRepository : IBaseLocalRepository<Facility, Guid>
    {
    }
}

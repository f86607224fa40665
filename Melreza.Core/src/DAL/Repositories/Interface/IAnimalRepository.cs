using SyneRex.CoreShared.LocalRepository;
using Melreza.Core.Models.Notification.SubEntity;
using System;

namespace Melreza.Core.DAL.Repositories.Interface
{
    /// <summary>
    /// Local store of animals carried by a notification (Guid key).
    /// </summary>
    public interface IAnimalRepository : IBaseLocalRepository<Animal, Guid>
    {
    }
}

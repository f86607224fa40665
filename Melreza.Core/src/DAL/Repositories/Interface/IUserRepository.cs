using SyneRex.CoreShared.LocalRepository;
using SyneRex.CoreShared.Models;
using System;

namespace Melreza.Core.DAL.Repositories.Interface
{
    /// <summary>
    /// Local store of users (Guid key).
    /// </summary>
    public interface IUserRepository : IBaseSyncLocalRepository<UserEntity, Guid>
    {
    }
}

using SyneRex.CoreShared.Data;
using SyneRex.CoreShared.LocalRepository;
using Melreza.Core.DAL.Repositories.Interface;
using SyneRex.CoreShared.Models;
using System;

namespace Melreza.Core.DAL.Repositories
{
    /// <summary>
    /// Local store for UserEntity rows keyed by Guid; all data access comes from
    /// BaseLocalRepository over the injected ISqLite. The Guid key is the entity Id, while the
    /// SQLite primary key column is Numero_Operateur.
    /// </summary>
    public class UserRepository : BaseLocalRepository<UserEntity, Guid>, IUserRepository
    {
        public UserRepository(ISqLite sqlite) : base(sqlite)
        {
        }
    }
}

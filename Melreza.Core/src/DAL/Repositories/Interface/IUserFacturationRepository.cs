using SyneRex.CoreShared.LocalRepository;
using Melreza.Core.Models;

namespace Melreza.Core.DAL.Repositories.Interface
{
    /// <summary>
    /// Local store of billing accounts (int key).
    /// </summary>
    public interface IUserFacturationRepository : IBaseLocalRepository<ATAccount, int>
    {
    }
}

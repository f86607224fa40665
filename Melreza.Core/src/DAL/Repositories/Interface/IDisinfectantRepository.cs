using SyneRex.CoreShared.LocalRepository;
using Melreza.Core.Models;

namespace Melreza.Core.DAL.Repositories.Interface
{
    /// <summary>
    /// Local store of disinfectants (int key).
    /// </summary>
    public interface IDisinfectantRepository : IBaseLocalRepository<DisinfectantEntity, int>
    {
    }
}

using SyneRex.CoreShared.Managers;
using Melreza.Core.Models;

namespace Melreza.Core.BU.Interface
{
    /// <summary>
    /// Ear tags held in stock, keyed by tag number.
    /// </summary>
    public interface IBoucleManager : IBaseManager<BoucleEntity, string>
    {
    }
}

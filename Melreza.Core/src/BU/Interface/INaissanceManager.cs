using SyneRex.CoreShared.Managers;
using Melreza.Core.Models;

namespace Melreza.Core.BU.Interface
{
    /// <summary>
    /// Birth records keyed by string.
    /// </summary>
    public interface INaissanceManager : IBaseManager<NaissanceEntity, string>
    {
    }
}

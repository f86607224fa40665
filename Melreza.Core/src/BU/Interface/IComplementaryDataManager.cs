using SyneRex.CoreShared.Managers;
using Melreza.Core.Models;
using System;

namespace Melreza.Core.BU.Interface
{
    /// <summary>
    /// Complementary data of the declarations, keyed by Guid.
    /// </summary>
    public interface IComplementaryDataManager : IBaseSyncManager<ComplementaryDataEntity, Guid>
    {
    }
}

using SyneRex.CoreShared.LocalRepository;

namespace SyneRex.CoreShared.Data
{
    /// <summary>
    /// Local store of the single database information row.
    /// </summary>
    public interface IDataBaseInfoRepository : IBaseLocalRepository<DataBaseInfoEntity, string>
    {
    }
}

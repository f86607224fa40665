using SyneRex.CoreShared.LocalRepository;

namespace SyneRex.CoreShared.Data
{
    /// <summary>
    /// Local store for the DataBaseInfoEntity row; all data access comes from BaseLocalRepository
    /// over the injected ISqLite.
    /// </summary>
    public class DataBaseInfoRepository : BaseLocalRepository<DataBaseInfoEntity, string>, IDataBaseInfoRepository
    {
        public DataBaseInfoRepository(ISqLite sqLite) : base(sqLite)
        {
        }
    }
}

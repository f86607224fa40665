using System.Threading.Tasks;

using SyneRex.CoreShared.Managers;

namespace SyneRex.CoreShared.Data
{
    /// <summary>
    /// Manages the database info record, whose id defaults to "onlyone". ApiClient reads its
    /// Version for the "client" header.
    /// </summary>
    public interface IDataBaseInfoManager : IBaseManager<DataBaseInfoEntity, string>
    {
        Task<DataBaseInfoEntity> Get(string id = "onlyone");

        Task<bool> Check();

        byte[] CopyDatabase();
    }
}

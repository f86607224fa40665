/*
 * Keeps a single bookkeeping row for the local SQLite database, and wipes the other tables when
 * that row is missing or records a version older than the platform's configured threshold. Check
 * reads the row through Get, calls DropDatabase when a reset is needed, then writes the row back
 * through InsertOrUpdate. Create supplies a fresh row stamped with the current build number.
 * DropDatabase lists tables from sqlite_master through the internal Table mapping and spares only
 * the bookkeeping table, so the row survives the wipe. CopyDatabase separately returns the raw
 * database file.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using SyneRex.CoreShared.Common.Enum;
using SyneRex.CoreShared.Config;
using SyneRex.CoreShared.DependencyInjection;
using SyneRex.CoreShared.LocalRepository;
using SyneRex.CoreShared.Logger;
using SyneRex.CoreShared.Managers;
using Autofac;
using SQLite;
using Xamarin.Forms;


namespace SyneRex.CoreShared.Data
{
    public class DataBaseInfoManager : BaseManager<DataBaseInfoEntity, string>, IDataBaseInfoManager
    {
        private IBuildNumberProvider _buildNumberProvider;
        private IDataBaseInfoRepository _dataBaseInfoRepository;
        private ISqLite _sqLite;

        public DataBaseInfoManager(IBuildNumberProvider buildNumberProvider,
            IDataBaseInfoRepository dataBaseInfoRepository,
            ISqLite sqLite) : base(dataBaseInfoRepository)
        {
            _buildNumberProvider = buildNumberProvider;
            _dataBaseInfoRepository = dataBaseInfoRepository;
            _sqLite = sqLite;
        }

        /// <summary>
        /// Returns true only when the row was written. Any exception is posted to the event handler
        /// and yields false, and a failed table drop also yields false.
        /// </summary>
        public async Task<bool> Check()
        {
            try
            {
                var info = await Get();
                var updateDone = false;
                if (info == null)
                {
                    await DropDatabase();
                    updateDone = await InsertOrUpdate(Create());
                }
                else
                {
                    var currentVersion = _buildNumberProvider.GetBuildNumber();
                    var config = AppContainer.Container.Resolve<IVelvalinConfiguration>();
                    // Example: on Android with a stored Version of 40 and a
                    // DatabaseAndroidChangeVersion of 45, the tables are dropped and both version
                    // fields take the current build number. At 45 or above, the row is rewritten
                    // unchanged.
                    if ((Device.RuntimePlatform == Device.iOS && info.Version < config.DatabaseiOSChangeVersion)
                        || (Device.RuntimePlatform == Device.Android && info.Version <
                            config.DatabaseAndroidChangeVersion))
                    {
                        // A negative result is DropDatabase's error signal, so the method returns
                        // before writing the row.
                        if (await DropDatabase() < 0)
                        {
                            return false;
                        }
                        info.Version = currentVersion;
                        info.AppVersion = currentVersion;
                    }

                    updateDone = await InsertOrUpdate(info);
                }

                return updateDone;
            }
            catch (Exception error)
            {
                await AppContainer.Container.Resolve<IAppCenterEventHandlerService>()
                    .PostExceptionAsync(error);
                return false;
            }
        }

        private async Task<bool> InsertOrUpdate(DataBaseInfoEntity info)
        {
            return await _dataBaseInfoRepository.InsertOrUpdateAsync(info, Enumerator.TransmitState.UpToDate);
        }

        private DataBaseInfoEntity Create()
        {
            var currentVersion = _buildNumberProvider.GetBuildNumber();
            // The fixed Id matches Get's default, which is how Check finds this row again.
            return new DataBaseInfoEntity
            {
                Id = "onlyone",
                InstallDate = DateTime.Now,
                Version = currentVersion,
                AppVersion = currentVersion
            };
        }


        public async Task<DataBaseInfoEntity> Get(string id = "onlyone")
        {
            await _dataBaseInfoRepository.GetAllAsync(false);
            return await _dataBaseInfoRepository.GetByIdAsync(id);
        }

        /// <summary>
        /// Reads the whole database file into memory; any failure returns null instead of throwing.
        /// </summary>
        public byte[] CopyDatabase()
        {
            try
            {
                return File.ReadAllBytes(_sqLite.GetDatabasePath());
            }
            catch (Exception)
            {
                return null;
            }
        }

        private async Task<int> DropDatabase()
        {
            try
            {
                var result = 0;
                var drops = await _sqLite.GetAsyncConnection().QueryAsync<Table>(
                    "SELECT * FROM sqlite_master WHERE type = 'table'");
                // Leaving the bookkeeping table out of the list keeps its row across the wipe. If
                // that table is absent, nothing is removed.
                drops.Remove(drops.FirstOrDefault(t => t.Name == nameof(DataBaseInfoEntity)));
                foreach (var table in drops)
                {
                    // Embedded double quotes are doubled so each table name stays a single quoted
                    // SQLite identifier.
                    result += await _sqLite.GetAsyncConnection().ExecuteAsync(
                        "DROP TABLE  IF EXISTS \"" + table.Name.Replace("\"", "\"\"") + "\"");
                }

                return result;
            }
            catch (Exception error)
            {
                await AppContainer.Container.Resolve<IAppCenterEventHandlerService>()
                    .PostExceptionAsync(error);
                return -1;
            }
        }
    }

    /// <summary>
    /// Maps rows of sqlite_master, of which DropDatabase reads only the name.
    /// </summary>
    [Table("sqlite_master")]
    internal class Table
    {
        [PrimaryKey] public object Id { get; set; }

        [Column("type")] public string Type { get; set; }

        [Column("name")] public string Name { get; set; }
    }
}

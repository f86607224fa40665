/*
 * Internal contract that saves a SettingEntity and reads one back by a key, which defaults to
 * "CurrentUser".
 */
using System.Threading.Tasks;
using Melreza.Core.Models;

namespace Melreza.Core.BU.Interface
{
    interface ISettingManager
    {
        Task<bool> InsertOrUpdate(SettingEntity settingsEntity);

        Task<SettingEntity> Get(string current = "CurrentUser");
    }
}

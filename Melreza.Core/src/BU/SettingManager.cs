/*
 * Reads and saves settings rows in the local repository by their string Id. Get defaults to the
 * row with Id "CurrentUser" and returns whatever the repository's GetAsync gives for a missing
 * row. Each save is stored with the PENDING transmit state.
 */
using SyneRex.CoreShared.Common.Enum;
using Melreza.Core.BU.Interface;
using Melreza.Core.DAL.Repositories.Interface;
using Melreza.Core.Models;
using System;
using System.Threading.Tasks;
using static SyneRex.CoreShared.Common.Enum.Enumerator;

namespace Melreza.Core.BU
{
    class SettingManager: ISettingManager
    {
        ISettingRepository _settingRepository;

        public SettingManager(ISettingRepository settingRepo)
        {
            _settingRepository = settingRepo;
        }

        public async Task<SettingEntity> Get(string current= "CurrentUser")
        {
                return await _settingRepository.GetAsync(c=>c.Id== current);
        }

        public async Task<bool> InsertOrUpdate(SettingEntity settingEntity)
        {
            return await _settingRepository.InsertOrUpdateAsync(settingEntity, TransmitState.PENDING);
        }
    }
}

using SyneRex.CoreShared.Api;
using SyneRex.CoreShared.Common.Enum;
using SyneRex.CoreShared.Config;
using SyneRex.CoreShared.DependencyInjection;
using SyneRex.CoreShared.Logger;
using SyneRex.CoreShared.Managers;
using SyneRex.CoreShared.Models;
using Autofac;
using Melreza.Core.BU.Interface;
using Melreza.Core.Models.SystemMessage;
using Newtonsoft.Json;
using System;
using System.Threading.Tasks;

namespace Melreza.Core.BU
{
    /// <summary>
    /// Message of the registry to the users, read from and answered to the common API in JSON.
    /// Nothing is kept locally.
    /// </summary>
    public class SystemMessageManager : ISystemMessageManager
    {
        private IUserManager _userManager;

        public SystemMessageManager(IUserManager userManager)
        {
            _userManager = userManager;
        }

        /// <summary>
        /// The message waiting for the current user, or null when there is none or the call failed.
        /// </summary>
        public async Task<SystemMessageEntity> getSystemMessage()
        {
            try
            {
                var response = await ApiClient.ConnectJSON<StandardJsonResponse<SystemMessageEntity>>(nameof(SystemMessageEntity), null,
                    Enumerator.Method.GET, null, null, AppContainer.Container.Resolve<IVelvalinConfiguration>().CommonApiUrl);
                return response?.Success == true ? response.Data : null;
            }
            catch (Exception ex)
            {
                await AppContainer.Container.Resolve<IAppCenterEventHandlerService>().PostExceptionAsync(ex);
                return null;
            }
        }

        /// <summary>
        /// Records that the current user read the message, with the answer given ("YES", "" or
        /// "NOTNEEDED").
        /// </summary>
        public async Task<bool> postSystemMessage(string systemMessageId, string approuvedCODE)
        {
            try
            {
                var read = new SystemMessageUserEntity
                {
                    systemmessage_id = systemMessageId,
                    operatorconcerned = (await _userManager.GetUser())?.Numero_Operateur,
                    isread = true,
                    readat = DateTime.Now.ToString("s"),
                    approuved = approuvedCODE
                };
                var response = await ApiClient.ConnectJSON<StandardJsonResponse<SystemMessageUserEntity>>(nameof(SystemMessageUserEntity), null,
                    Enumerator.Method.POST, JsonConvert.SerializeObject(read), null, AppContainer.Container.Resolve<IVelvalinConfiguration>().CommonApiUrl);
                return response?.Success == true;
            }
            catch (Exception ex)
            {
                await AppContainer.Container.Resolve<IAppCenterEventHandlerService>().PostExceptionAsync(ex);
                return false;
            }
        }
    }
}

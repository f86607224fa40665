/*
 * Handles an incoming push payload. When the data carries both the "Entity" and "Id" keys and the
 * entity names DealEntity, it parses the id as a Guid. It then returns the result of downloading
 * that deal through the IDealManager resolved from AppContainer. Any other payload, including null
 * data, returns false. An exception, such as an id that is not a valid Guid, is posted to the
 * logger and also yields false.
 */
using SyneRex.CoreShared.Common.Enum;
using Autofac;
using Melreza.Core.BU.Interface;
using Melreza.Core.Config;
using SyneRex.CoreShared.DependencyInjection;
using Melreza.Core.Service.Interface;
using SyneRex.CoreShared.Services;
using Melreza.Core.Views.Pages;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Xamarin.Forms;
using Melreza.Core.BU;
using SyneRex.CoreShared.Logger;

namespace Melreza.Core.Service
{
    public class PushNotificationService : IPushNotificationService
    {
        #region Key Const
        private const String ENTITYKEY = "Entity";
        private const String IDKEY = "Id";
        #endregion
        public async Task<Boolean> ProcessNotification(IDictionary<String, String> data)
        {
            try
            {
                if (data?.ContainsKey(ENTITYKEY) == true && data?.ContainsKey(IDKEY) == true)
                {
                    if (data[ENTITYKEY] == nameof(Models.Deal.DealEntity))
                    {
                        return await AppContainer.Container.Resolve<IDealManager>().Download(Guid.Parse(data[IDKEY]));
                    }
                }
                return false;
            }
            catch (Exception e)
            {
                await AppContainer.Container.Resolve<SyneRex.CoreShared.Logger.IAppCenterEventHandlerService>().PostExceptionAsync(e);
                return false;
            }
        }

        /// <summary>
        /// Returns false for every navigation passed in.
        /// </summary>
        private Boolean CanNavigateToNotificationRelatedPage(INavigation navigation)
        {
            return false;
        }
    }
}

/*
 * Validates food chain notifications on top of the shared notification checks. Its date check adds
 * a limit that both dates may be no more than seven days in the future.
 */
using SyneRex.CoreShared.DependencyInjection;
using SyneRex.CoreShared.Logger;
using Autofac;
using Melreza.Core.BU.Interface;
using Melreza.Core.Models.Notification;
using Melreza.Core.Models.Notification.SubEntity;
using Melreza.Core.Service.Validation.Interface;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Melreza.Core.Service.Validation
{
    public class FoodChainNotificationValidatorService : NotificationValidatorService, IFoodChainNotificationValidatorService
    {
        public FoodChainNotificationValidatorService(IFavoriManager favoriManager, ITroupeauManager troupeauManager) : base(favoriManager, troupeauManager)
        {
        }

        public async Task<bool> AreIcaValid(List<Treatment> treatmentList)
        {
            return true;
        }

        /// <summary>
        /// Passes only if the inherited check passes and both dates are at most seven days after
        /// the current moment, time of day included. Without override it hides the inherited
        /// method, so a call through a NotificationValidatorService reference runs only the base
        /// check.
        /// </summary>
        public async Task<bool> AreOCR_DTEAndRCV_DTEValid(DateTime OCR_DTE, DateTime RCV_DTE)
        {
            return await base.AreOCR_DTEAndRCV_DTEValid(OCR_DTE, RCV_DTE)
                   && OCR_DTE <= DateTime.Now.AddDays(7)
                   && RCV_DTE <= DateTime.Now.AddDays(7);
        }

        public async Task<bool> IsETIQUETTE_ABATTOIRValid(string ETIQUETTE_ABATTOIR)
        {
            try
            {
                return true;
            }
            catch (Exception e)
            {
                await AppContainer.Container.Resolve<IAppCenterEventHandlerService>().PostExceptionAsync(e);
                return false;
            }
        }
    }
}

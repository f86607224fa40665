/*
 * Validates movement notifications and adds to the shared date check a rule that no date may lie
 * in the future.
 */
using System;
using System.Threading.Tasks;
using Autofac;
using Melreza.Core.BU.Interface;
using Melreza.Core.Models.Notification;
using Melreza.Core.Models.Notification.SubEntity;
using SyneRex.CoreShared.DependencyInjection;
using SyneRex.CoreShared.Logger;
using Plugin.Connectivity;
using Melreza.Core.Service.Validation.Interface;
using SyneRex.CoreShared.Models;
using Melreza.Core.Service.Xml;

namespace Melreza.Core.Service.Validation
{
    public class MovementNotificationValidatorService : NotificationValidatorService, IMovementNotificationValidatorService
    {
        public MovementNotificationValidatorService(IFavoriManager favoriManager, ITroupeauManager troupeauManager) : base(favoriManager, troupeauManager)
        {
        }

        /// <summary>
        /// Both dates are compared with midnight at the start of today. A date-only value for today
        /// passes, but today with any later time of day fails.
        /// </summary>
        public async Task<bool> AreOCR_DTEAndRCV_DTEValid(DateTime OCR_DTE, DateTime RCV_DTE)
        {
            return await base.AreOCR_DTEAndRCV_DTEValid(OCR_DTE, RCV_DTE)
                   && OCR_DTE <= DateTime.Now.Date 
                   && RCV_DTE <= DateTime.Now.Date;
        }
    }
}

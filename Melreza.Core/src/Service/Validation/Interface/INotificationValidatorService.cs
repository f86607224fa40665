using Melreza.Core.Models.Notification;
using Melreza.Core.Models.Notification.SubEntity;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Melreza.Core.Service.Validation.Interface
{
    public interface INotificationValidatorService
    {
        /// <summary>
        /// Verify AnimalList is not empty
        /// </summary>
        /// <param name="animalList"></param>
        /// <returns>t/f</returns>
        Task<bool> IsAnimalListNotEmpty(List<Animal> animalList);

        /// <summary>
        /// Check OCR_DTE and RCV_DTE
        /// </summary>
        /// <param name="OCR_DTE"></param>
        /// <param name="RCV_DTE"></param>
        /// <returns></returns>
        Task<bool> AreOCR_DTEAndRCV_DTEValid(DateTime OCR_DTE, DateTime RCV_DTE);

        /// <summary>
        /// Check SNUN_CDE
        /// </summary>
        /// <param name="SNUN_CDE"></param>
        /// <returns>bool</returns>
        Task<bool> IsSNUN_CDEValid(string SNUN_CDE);

        /// <summary>
        /// Check REF_NBR
        /// </summary>
        /// <param name="REF_NBR"></param>
        /// <returns></returns>
        Task<bool> IsREF_NBRValid(string REF_NBR);

        /// <summary>
        /// Check PRENEUR_ID
        /// </summary>
        /// <param name="notification"></param>
        /// <returns></returns>
        Task<bool> IsPRENEUR_IDValid(SanitraceNotification notification);

        /// <summary>
        /// Checks the version against the animal list of the same declaration.
        /// </summary>
        Task<bool> IsVERSIONValid(string VERSION, List<Animal> animalList);

        /// <summary>
        /// Check if on of the animal is already out of the herd
        /// </summary>
        /// <param name="notification"></param>
        /// <returns></returns>
        Task<bool> IsAnyOfTheseMelrezaAlreadyOutOfTheHerd(SanitraceNotification notification);
    }
}

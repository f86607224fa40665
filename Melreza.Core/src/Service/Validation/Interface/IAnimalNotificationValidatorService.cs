/*
 * Adds animal-specific checks to the shared notification validator. There are multiple-birth
 * checks over a whole list, and per-notification checks on birth and death dates, reference
 * numbers, mother validity, age, status and recent declarations. IsThereOneBoucleSelelected is the
 * only synchronous check here, so it can be called without awaiting.
 */
using Melreza.Core.Models.Notification;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Melreza.Core.Service.Validation.Interface
{
    public interface IAnimalNotificationValidatorService : INotificationValidatorService
    {
        /// <summary>
        /// The multiple-birth checks take the whole list, so rules that span several notifications
        /// are judged together instead of one notification at a time.
        /// </summary>
        Task<bool> IsMultipleBirthREF_NBRValid(List<AnimalNotification> listNotification);

        Task<bool> IsMultipleBirthValid(List<AnimalNotification> listNotification);

        Task<bool> IsMultipleBirthDateValid(List<AnimalNotification> listNotification);

        Task<bool> IsMultipleBirthNotForSameMother(List<AnimalNotification> listNotification);

        Task<bool> IsBirthREF_NBRInStock(AnimalNotification animalNotification);

        Task<bool> IsBirthNotAlreadyPresent(AnimalNotification notification);

        Task<bool> IsBTH_DTEValid(AnimalNotification notification);

        Task<bool> IsDTH_DTEValid(AnimalNotification notification);

        Task<bool> IsGeneticMotherValid(AnimalNotification notification);

        Task<bool> IsRecentlyBuyMotherValid(AnimalNotification notification);

        Task<bool> IsMotherValid(AnimalNotification notification);

        Task<bool> IsMotherOldEnough(AnimalNotification notification);

        Task<bool> IsLastBirthForMotherFarEnough(AnimalNotification notification);

        Task<bool> IsMotherStatusValid(AnimalNotification notification);

        bool IsThereOneBoucleSelelected(AnimalNotification notification);

        Task<bool> HasMotherBeenDeclaredRecently(AnimalNotification notification);

        Task<bool> IsAvortonAgeValid(AnimalNotification notification);
    }
}

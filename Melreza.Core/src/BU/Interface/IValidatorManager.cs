/*
 * Validates either a single SanitraceNotification or a list of AnimalNotification taken together;
 * both forms return a ValidatorEntity.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Melreza.Core.Models.Notification;
using Melreza.Core.Models.Notification.Validation;

namespace Melreza.Core.BU.Interface
{
    public interface IValidatorManager
    {
        Task<ValidatorEntity> ValidateAsync(SanitraceNotification notification);
        Task<ValidatorEntity> ValidateAsync(List<AnimalNotification> listNotification);
    }
}

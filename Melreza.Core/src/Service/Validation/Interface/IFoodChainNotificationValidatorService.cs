/*
 * Extends the shared notification validator with AreIcaValid over a treatment list and a check of
 * the ETIQUETTE_ABATTOIR value, both async bools.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Melreza.Core.Models.Notification.SubEntity;

namespace Melreza.Core.Service.Validation.Interface
{
    public interface IFoodChainNotificationValidatorService : INotificationValidatorService
    {
        Task<bool> AreIcaValid(List<Treatment> treatmentList);

        Task<bool> IsETIQUETTE_ABATTOIRValid(string ETIQUETTE_ABATTOIR);
    }
}

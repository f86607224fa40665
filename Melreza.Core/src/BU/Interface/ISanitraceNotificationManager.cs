/*
 * Generic base contract for the notification managers, limited to BaseEntity types with a Guid
 * primary key and a parameterless constructor. It adds per-notification lookups of parties,
 * facilities, animals and complementary data, and a preneur lookup by number. It also checks for
 * unsent records per operator number and offers an Any that takes a predicate expression.
 */
using SyneRex.CoreShared.Common.Enum;
using SyneRex.CoreShared.Managers;
using SyneRex.CoreShared.Models;
using Melreza.Core.Models.Notification;
using System.Collections.Generic;
using System.Linq.Expressions;
using System.Threading.Tasks;
using Melreza.Core.Models;
using Melreza.Core.Models.Notification.SubEntity;

namespace Melreza.Core.BU.Interface
{
    public interface ISanitraceNotificationManager<TEntity> : IBaseSyncManager<TEntity, System.Guid>
        where TEntity : BaseEntity, IHasPrimaryKey<System.Guid>, new()
    {
        Task<List<Party>> GetParty(System.Guid notificationId);

        Task<List<Facility>> GetFacility(System.Guid notificationId);

        Task<List<Animal>> GetAnimal(System.Guid notificationId);

        Task<FavoriEntity> GetPreneur(string numero);

        /// <summary>
        /// Returns no value, so its effect can only show through the animal list passed in or in
        /// stored data.
        /// </summary>
        Task GetMelrezaOutOfThisHerd(List<Animal> animalList);

        Task<List<ComplementaryDataEntity>> GetComplementaryData(System.Guid id);

        Task<bool> IsThereAnyUnsent(string operatorNumber);

        Task<bool> Any(Expression<System.Func<TEntity, bool>> predicate);
    }
}

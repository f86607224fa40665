using System.Collections.Generic;
using System.Threading.Tasks;

namespace Melreza.Core.Service.Interface
{
    public interface IPushNotificationService
    {
        /// <summary>
        /// process the push notification data
        /// </summary>
        /// <param name="data"></param>
        /// <returns>true if everything went fine</returns>
        Task<bool> ProcessNotification(IDictionary<string, string> data);
    }
}

using SyneRex.CoreShared.LocalRepository;
using Melreza.Core.Models.Notification.Response;

namespace Melreza.Core.DAL.Repositories.Interface
{
    /// <summary>
    /// Local store of processing statuses of sent notifications (string key).
    /// </summary>
    public interface ICeriseXmlStatusRepository : IBaseLocalRepository<CeriseXmlStatusEntity, string>
    {
    }
}

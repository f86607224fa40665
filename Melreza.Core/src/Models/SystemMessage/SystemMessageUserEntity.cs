/*
 * Ties a message, by systemmessage_id, to an operator and that operator's read state; readat and
 * approuved are plain strings.
 */
using SyneRex.CoreShared.Models;

namespace Melreza.Core.Models.SystemMessage
{
    public class SystemMessageUserEntity : BaseEntity
    {
        public string systemmessage_id { get; set; }
        public string operatorconcerned { get; set; }
        public bool isread { get; set; }
        public string readat { get; set; }

        public string approuved { get; set; }
    }
}

/*
 * Carries one system message with its id, title, text and a needtoapprouve flag.
 */
using SyneRex.CoreShared.Models;

namespace Melreza.Core.Models.SystemMessage
{
    public class SystemMessageEntity : BaseEntity
    {
        public string id { get; set; }
        public string title { get; set; }
        public string message { get; set; }

        public bool needtoapprouve { get; set; }
    }
}

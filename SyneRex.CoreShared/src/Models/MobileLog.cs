/*
 * Plain record of three settable strings for a mobile log entry.
 */
namespace SyneRex.CoreShared.Models
{
    public class MobileLog
    {
        public string debugMessageMobile { get; set; }

        public string AppMobile { get; set; }
        
        public string functionWhenErrorOccured { get; set; }
    }
}

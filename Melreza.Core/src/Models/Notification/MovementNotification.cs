using SQLite;

namespace Melreza.Core.Models.Notification
{
    /// <summary>
    /// Représente une notification de sortie de melreza (à la ferme)
    /// </summary>
    [Table("MovementNotification")]
    public class MovementNotification : SanitraceNotification
    {

    }
}

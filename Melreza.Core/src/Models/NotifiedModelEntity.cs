/*
 * An abstract base holding whether something was received and when.
 */
namespace Melreza.Core.Models
{
    public abstract class NotifiedModelEntity
    {
        public bool Received { get; set; }
        public System.DateTime When { get; set; }
    }
}

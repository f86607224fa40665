/*
 * Gives an entity a readable and settable Id of any key type T.
 */
namespace SyneRex.CoreShared.Models
{
    public interface IHasPrimaryKey<T>
    {
        T Id { get; set; }
    }
}

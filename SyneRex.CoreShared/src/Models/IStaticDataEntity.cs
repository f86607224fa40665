/*
 * Static data entries expose two settable text properties, TextFr and TextDe.
 */
namespace SyneRex.CoreShared.Models
{
    public interface IStaticDataEntity
    {
        string TextFr { get; set; }
        string TextDe { get; set; }
    }
}

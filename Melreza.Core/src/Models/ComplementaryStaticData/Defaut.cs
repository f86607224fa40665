/*
 * SQLite row type for static lookup data, with the table named after the class: a string primary
 * key Id plus TextFr and TextDe.
 */
using SyneRex.CoreShared.Models;
using SQLite;

namespace Melreza.Core.Models.ComplementaryStaticData
{
    public class Defaut : BaseEntity, IHasPrimaryKey<string>, IStaticDataEntity
    {
        #region Properties
        [PrimaryKey]
        public string Id { get; set; }
        public string TextFr { get; set; }
        public string TextDe { get; set; }
        #endregion
    }
}

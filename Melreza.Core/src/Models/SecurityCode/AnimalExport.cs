/*
 * Maps an AnimalExport XML document to three string properties, each bound by XmlElement to an
 * element name that differs from the property name.
 */
using System.Xml.Serialization;
using SyneRex.CoreShared.Models;

namespace Melreza.Core.Models.SecurityCode
{
    /// <summary>
    /// Model of /Animals/CheckAndExport method in web.
    /// </summary>
    [XmlRoot("AnimalExport")]
    public class AnimalExport : BaseEntity
    {
        [XmlElement("SCY_CDE_REF")]
        public string SecurityCode {get; set;}

        [XmlElement("PPT_VRS_NBR")]
        public string VersionNumber {get; set;}

        [XmlElement("ATST_CDE")]
        public string ActualStatus {get; set;}
    }
}

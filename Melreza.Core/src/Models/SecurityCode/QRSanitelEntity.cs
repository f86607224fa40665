using System;
using System.Collections.Generic;
using System.Linq;
using SyneRex.CoreShared.Models;
using Newtonsoft.Json;

namespace Melreza.Core.Models.SecurityCode
{
    /// <summary>
    /// The short JSON keys given to JsonProperty are the ones read from the passport QR code and
    /// also the ones written by ToQueryString.
    /// </summary>
    public class QRSanitelEntity
    {
        /// <summary>
        /// A parameterless constructor is needed so Json.NET can build the object from the QR
        /// payload.
        /// </summary>
        public QRSanitelEntity() {}


        /// <summary>
        /// [Newtonsoft.Json.JsonProperty("sc")]
        /// ex: "FR --- 123456789"
        /// </summary>
        [JsonProperty("sc")]
        public string SecurityCode { get; set; }

        /// <summary>
        /// AnimalBarcode
        /// The animal barcode [Newtonsoft.Json.JsonProperty("am")]
        /// ex: "FR123456789001"
        /// </summary>
        [JsonProperty("am")]
        public string AnimalMarking { get; set; }


        /// <summary>
        /// [Newtonsoft.Json.JsonProperty("bc")]
        /// ex: "000------ 123456789"
        /// </summary>
        [JsonProperty("bc")]
        public string Barcode { get; set; }

        /// <summary>
        /// [Newtonsoft.Json.JsonProperty("dt")]
        /// ex: "2016-11-08"
        /// </summary>
        [JsonProperty("dt")]
        public string Generated { get; set; }

        /// <summary>
        /// [Newtonsoft.Json.JsonProperty("g")]
        /// ex: "Male"
        /// </summary>
        [JsonProperty("g")]
        public string Gender { get; set; }

        /// <summary>
        /// [Newtonsoft.Json.JsonProperty("rt")]
        /// ex: "Multi"
        /// </summary>
        [JsonProperty("rt")]
        public string RaceType { get; set; }



        /// <summary>
        /// AnimalType
        /// [Newtonsoft.Json.JsonProperty("rc")]
        /// ex: "Limousin"
        /// </summary>
        [JsonProperty("rc")]
        public string Race { get; set; }

        /// <summary>
        /// AnimalMotherMarking
        /// The animals mother [Newtonsoft.Json.JsonProperty("mm")]
        /// ex: "FR123456789020"
        /// </summary>
        [JsonProperty("mm")]
        public string Mother { get; set; }


        /// <summary>
        /// [Newtonsoft.Json.JsonProperty("bd")]
        /// </summary>
        [JsonProperty("bd")]
        public string Birth { get; set; }

        /// <summary>
        /// [Newtonsoft.Json.JsonProperty("su")]
        /// </summary>
        [JsonProperty("su")]
        public string SnunSufix { get; set; }

        /// <summary>
        /// Convert all of the QR String to a Query String which can be attache to the animal passport web url.
        /// </summary>
        ///<returns>
        /// Return the Query String.
        ///</returns>
        public string ToQueryString() => Newtonsoft.Json.JsonConvert.DeserializeObject<Dictionary<string, string>>(JsonConvert.SerializeObject(this)).Select(kvp => kvp.Key.ToString() + "=" + Uri.EscapeDataString(kvp.Value ?? string.Empty)).Aggregate((p1,p2) => p1 + "&" + p2);
    }
}

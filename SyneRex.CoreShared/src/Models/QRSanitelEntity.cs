/*
 * Binds QR payload fields to short JSON keys and turns them into a URL query string. ToQueryString
 * serializes the object with Newtonsoft.Json, reads the JSON back as a string dictionary, and
 * joins the escaped key=value pairs with &.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;

namespace SyneRex.CoreShared.Models
{
    public class QRSanitelEntity
    {
        public QRSanitelEntity()
        {
        }

        [JsonProperty("sc")]
        public string SecurityCode { get; set; }

        [JsonProperty("am")]
        public string AnimalMarking { get; set; }

        [JsonProperty("bc")]
        public string Barcode { get; set; }

        [JsonProperty("dt")]
        public string Generated { get; set; }

        [JsonProperty("g")]
        public string Gender { get; set; }
        
        [JsonProperty("rt")]
        public string RaceType { get; set; }
        
        [JsonProperty("rc")]
        public string Race { get; set; }
        
        [JsonProperty("mm")]
        public string Mother { get; set; }
        
        [JsonProperty("bd")]
        public string Birth { get; set; }

        [JsonProperty("su")]
        public string SnunSufix { get; set; }

        public string ToQueryString()
        {
            var deserialize = JsonConvert.SerializeObject(this);
            // Keys come back as the JsonProperty names, such as sc, am and bc, not as the C#
            // property names. EscapeDataString turns a SecurityCode of "a b" into sc=a%20b.
            var dictionnary = JsonConvert.DeserializeObject<Dictionary<string, string>>(deserialize);
            // A null value is written as an empty string, since Uri.EscapeDataString throws on null.
            // Aggregate with no seed throws on an empty sequence.
            var values = dictionnary.Select(kvp => kvp.Key.ToString() + "=" + Uri.EscapeDataString(kvp.Value ?? string.Empty)).Aggregate((p1, p2) => p1 + "&" + p2);

            return values;
        }
    }
}

/*
 * Reads sex strings from JSON as the integer codes of Enumerator.Sexe. On write, it passes a value
 * through unchanged, or puts a "sexe" property first in an object token.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;

namespace SyneRex.CoreShared.Common.Enum
{
    /// <summary>
    /// Custom converter used by <see cref="Enumerator.Sexe"/> enum to convert sanitel strings
    /// </summary>
    public class EnumSexConverter : JsonConverter
    {
        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            // Starts at 2, the value of Sexe.Unknown, so a token that is not a string, or a string
            // that matches no case, reads as Unknown.
            int result = 2;
            if (reader.TokenType == JsonToken.String)
            {
                string value = reader.Value?.ToString();
                if (value == null)
                {
                    result = 2;
                }
                else if (string.Compare(value, "FEM", true) == 0 || string.Compare(value, "F", true) == 0 || string.Compare(value, "Femelle", true) == 0)
                {
                    // The compares ignore case, so "f", "FEM" and "femelle" all give 1
                    // (Sexe.Femelle), and "m", "MAL" and "MALE" give 0 (Sexe.Male).
                    result = 1;
                }
                else if (string.Compare(value, "MAL", true) == 0 || string.Compare(value, "M", true) == 0 || string.Compare(value, "Male", true) == 0)
                {
                    result = 0;
                }
            }

            // The result is returned as a boxed int, not as a Sexe value.
            return result;
        }

        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            JToken t = JToken.FromObject(value);
            if (t.Type != JTokenType.Object)
            {
                t.WriteTo(writer);
            }
            else
            {
                JObject o = (JObject)t;
                // Only object tokens reach here; the new property goes first and holds the value
                // cast to int.
                o.AddFirst(new JProperty("sexe", ((int)value)));
                o.WriteTo(writer);
            }
        }

        public override bool CanConvert(Type objectType)
        {
            // Accepts every type, so the converter handles whatever type it is attached to or
            // registered for.
            return true;
        }
    }
}

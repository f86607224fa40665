/*
 * Reads a flags enum from JSON, given either as an array of member names or as one string of names
 * separated by spaces, and adds the parsed values into an int. On write, non-object tokens pass
 * through unchanged; for objects, a "user_type" property built from the value's text is put first.
 */
using SyneRex.CoreShared.Common.Extension;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Diagnostics;
using System.Linq;

namespace SyneRex.CoreShared.Common.Enum
{
    public class FlagConverter : JsonConverter
    {
        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            // Tokens other than an array or a string, such as null or a number, leave the result
            // at 0.
            int result = 0;
            try
            {
                if (reader.TokenType == JsonToken.StartArray)
                {
                    reader.Read();
                    while(reader.TokenType != JsonToken.EndArray)
                    {
                        // Values are added, not ORed. For UserType, ["FARM","DEALR"] gives 1 + 2 =
                        // 3, but a name listed twice counts twice: ["FARM","FARM"] gives 2, which
                        // is DEALR. Enum.Parse here is case-sensitive and throws on a name the
                        // type lacks, while a numeric string such as "4" parses as its number.
                        result += (int)System.Enum.Parse(objectType, reader.Value.ToString());
                        reader.Read();
                    }
                }
                else if (reader.TokenType == JsonToken.String)
                {
                    string flag = reader.Value.ToString();
                    // "FARM DEALR" splits into two names and gives 3; the empty pieces left by
                    // repeated spaces are skipped.
                    if (flag.Contains(" "))
                    {
                        foreach (string enumElement in flag.Split(' '))
                        {
                            if (enumElement != "" && enumElement != null)
                            {
                                result += (int)System.Enum.Parse(objectType, enumElement);
                            }
                        }
                    }
                    else
                    {
                        // A single name goes straight to Enum.Parse, which also accepts a
                        // comma-separated list such as "FARM, DEALR".
                        result = (int)System.Enum.Parse(objectType, flag);
                    }
                }
            }
            catch (Exception)
            {
                // On a parse failure, the exception is passed on to the caller.
                if (Debugger.IsAttached)
                {
                    Debugger.Break();
                }
                // throw; rethrows the same exception with its original stack trace.
                throw;
            }
            // The result is a boxed int, not a value of objectType.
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
                // Splits the value's text on spaces, drops empty pieces and wraps each piece in
                // quotes, so the text A B becomes "A" "B".
                var userType = value.ToString().Split(new[] { " " }, StringSplitOptions.RemoveEmptyEntries).Select(f => $"\"{f}\"");
                o.AddFirst(new JProperty("user_type", string.Join(" ", userType)));
                o.WriteTo(writer);
            }
        }
        
        public override bool CanConvert(Type objectType)
        {
            return true;
        }
    }
}

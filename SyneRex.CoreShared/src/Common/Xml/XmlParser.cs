/*
 * Converts between XML text and objects of T with XmlSerializer, through in-memory streams built
 * by the private ToStream and ToString helpers. Deserializing expects a root element named either
 * after T's type name or after a name the caller gives, which defaults to ResponseEntity. A
 * failure returns default(T), and only the named-root overload first reports the exception to the
 * resolved IAppCenterEventHandlerService. ObjectToXML serializes with T's type name as the root
 * and reads the bytes back as UTF-8 text.
 */
using System;
using System.IO;
using System.Text;
using System.Xml;
using System.Xml.Serialization;
using SyneRex.CoreShared.DependencyInjection;
using SyneRex.CoreShared.Logger;
using Autofac;

namespace SyneRex.CoreShared.Common.Xml
{
    public abstract class XmlParser<T> where T : new()
    {
        public static T XmlToObject(string xmlDoc, bool fromQr)
        {
            try
            {
                T tempObj = new T();
                // ToStream returns a stream already rewound to position 0, so the reader sees the
                // whole document.
                using (StreamReader reader = new StreamReader(ToStream(xmlDoc)))
                {
                    XmlRootAttribute root = new XmlRootAttribute
                    {
                        ElementName = typeof(T).Name,
                        IsNullable = true
                    };

                    XmlSerializer deserializer = new XmlSerializer(typeof(T), root);

                    return (T)deserializer.Deserialize(reader);
                }
            }
            catch(Exception )
            {
                return default(T);
            }
        }

        public static T XmlToObject(string xmlDoc, string root = "ResponseEntity")
        {
            try
            {
                T tempObj = new T();
                using (StreamReader reader = new StreamReader(ToStream(xmlDoc)))
                {
                    XmlRootAttribute rootAttr = new XmlRootAttribute
                    {
                        ElementName = root,
                        IsNullable = true
                    };

                    XmlSerializer deserializer = new XmlSerializer(typeof(T), rootAttr);

                    return (T)deserializer.Deserialize(reader);
                }
            }
            catch (Exception ex)
            {
                AppContainer.Container.Resolve<IAppCenterEventHandlerService>().PostExceptionAsync(ex);
                // Callers receive default(T), which is null for reference types, so they must test
                // the result.
                return default(T);
            }
        }

        public static string ObjectToXML(T obj)
        {
            MemoryStream memoryStream = new MemoryStream();
            using (new StreamWriter(memoryStream))
            {
                XmlRootAttribute root = new XmlRootAttribute
                {
                    ElementName = typeof(T).Name,
                    IsNullable = true
                };

                XmlSerializer serializer = new XmlSerializer(typeof(T), root);
                serializer.Serialize(memoryStream, obj);
                // Serialize leaves the stream positioned at its end; ToString rewinds it before
                // reading.
                return ToString(memoryStream);
            }
        }

        protected XmlParser() { }

        private static Stream ToStream(string s)
        {
            MemoryStream resultStream = new MemoryStream();
            StreamWriter streamWriter = new StreamWriter(resultStream);
            streamWriter.Write(s);
            // The writer is flushed rather than disposed, because disposing a StreamWriter also
            // closes the stream it wraps, and the caller still needs resultStream.
            streamWriter.Flush();
            resultStream.Position = 0;
            return resultStream;
        }

        private static string ToString(Stream s)
        {
            s.Position = 0;
            using (var sr = new StreamReader(s, Encoding.UTF8))
            {
                return sr.ReadToEnd();
            }
        }
    }
}

/*
 * Converts between XML strings and objects of type T with XmlSerializer, using a root element name
 * chosen per call. The reading methods wrap the string in an in-memory stream through ToStream.
 * They read it with an XmlReader that prohibits DTDs and has no resolver, and any failure yields
 * default(T) instead of an exception. ObjectToXML serializes into a memory stream and reads it
 * back as text through ToString.
 */
using System;
using System.IO;
using System.Text;
using System.Xml;
using System.Xml.Serialization;
using SyneRex.CoreShared.DependencyInjection;
using SyneRex.CoreShared.Logger;
using Autofac;
using XmlDocument = System.Xml.XmlDocument;
using XmlNode = System.Xml.XmlNode;
using XmlWriter = System.Xml.XmlWriter;

namespace Melreza.Core.Service.Xml
{
    public abstract class XmlParser<T> where T : new()
    {
        /// <summary>
        /// Renvoi un T créé depuis le xml passé en paramètre
        /// </summary>
        /// <param name="xmlDoc"></param>
        /// <param name="fromQr"></param>
        /// <returns></returns>
        public static T XmlToObject(string xmlDoc, bool fromQr)
        {
            try
            {
                var obj = new T();
                // A document that contains a DTD makes the reader throw, and the catch turns that
                // into default(T).
                using (var sr = new StreamReader(ToStream(xmlDoc)))
                using (var xr = XmlReader.Create(sr, new XmlReaderSettings { DtdProcessing = DtdProcessing.Prohibit, XmlResolver = null }))
                {
                    XmlRootAttribute xmlAttribute = new XmlRootAttribute
                    {
                        ElementName = typeof(T).Name,
                        IsNullable = true
                    };

                    var s = new XmlSerializer(typeof(T), xmlAttribute);
                    return (T) s.Deserialize(xr);
                }
            }
            catch (Exception)
            {
                return default(T);
            }
        }
        
        /// <summary>
        /// Renvoi un T créé depuis le xml passé en paramètre
        /// </summary>
        /// <param name="xmlDoc"></param>
        /// <returns></returns>
        public static T XmlToObject(string xmlDoc, string root = "ResponseEntity")
        {
            // Uses the given root name, ResponseEntity by default, so a response envelope can be
            // read into T whatever T's class name is.
            try
            {
                var obj = new T();
                using (var sr = new StreamReader(ToStream(xmlDoc)))
                using (var xr = XmlReader.Create(sr, new XmlReaderSettings { DtdProcessing = DtdProcessing.Prohibit, XmlResolver = null }))
                {
                    XmlRootAttribute xmlAttribute = new XmlRootAttribute
                    {
                        ElementName = root,
                        IsNullable = true
                    };

                    var s = new XmlSerializer(typeof(T), xmlAttribute);
                    return (T) s.Deserialize(xr);
                }
            }
            catch (Exception e)
            {
                // Unlike the other overload, this one posts failures for reporting. The returned
                // task is not awaited, so default(T) comes back without waiting for the post.
                AppContainer.Container.Resolve<IAppCenterEventHandlerService>().PostExceptionAsync(e);
                return default(T);
            }
        }

        /// <summary>
        /// Renvoi une chaine de caractère en xml créé depuis l'objet passé en paramètre
        /// </summary>
        /// <param name="obj">Donnée à convertir</param>
        /// <returns></returns>
        public static string ObjectToXML(T obj)
        {
            // Names the root element after T, as the first XmlToObject overload expects, so that
            // overload can read this output back.
            var memoryStream = new MemoryStream();
            using (var sw = new StreamWriter(memoryStream))
            {
                XmlRootAttribute xmlAttribute = new XmlRootAttribute
                {
                    ElementName = typeof(T).Name,
                    IsNullable = true
                };

                var s = new XmlSerializer(typeof(T), xmlAttribute);
                s.Serialize(memoryStream, obj);
                // ToString rewinds the stream before reading it.
                return ToString(memoryStream);
            }
        }

        /// <summary>
        /// Writes the string with StreamWriter's default UTF-8 encoding. Flush pushes the buffered
        /// text into the stream, and rewinding to position 0 lets the reader start from the
        /// beginning.
        /// </summary>
        static Stream ToStream(string s)
        {
            var stream = new MemoryStream();
            var writer = new StreamWriter(stream);
            writer.Write(s);
            writer.Flush();
            stream.Position = 0;
            return stream;
        }

        static string ToString(Stream s)
        {
            // Rewinding is needed because serialization leaves the position at the end. Disposing
            // the reader also disposes the stream.
            s.Position = 0;
            using (var reader = new StreamReader(s, Encoding.UTF8))
            {
                return reader.ReadToEnd();
            }
        }
    }
}

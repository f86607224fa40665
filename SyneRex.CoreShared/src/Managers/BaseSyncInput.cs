/*
 * Request body for sync calls: ids already held locally, entities to update and ids to delete.
 * Filter and Parameters are excluded from XML. ToXML serializes the concrete instance under the
 * root element "BaseSyncInput" whatever the generic arguments are.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Xml.Serialization;

namespace SyneRex.CoreShared.Managers
{
	public class BaseSyncInput<TEntity, TPrimaryKey> where TEntity : class, new()
	{
		[XmlIgnore]
		public string Filter { get; set; }
		[XmlIgnore]
		public object[] Parameters { get; set; }
		[XmlArray("ExistingIds")]
		public List<TPrimaryKey> ExistingIds { get; set; }
		[XmlArray("ToUpdate")]
		public List<TEntity> ToUpdate { get; set; }
		[XmlArray("ToDelete")]
		public List<TPrimaryKey> ToDelete { get; set; }

		/// <summary>
		/// One serializer per runtime type, built on first use inside the lock and reused
		/// afterwards, so the override setup runs only once per type.
		/// </summary>
		private static readonly Dictionary<Type, XmlSerializer> Serializers = new Dictionary<Type, XmlSerializer>();

		public string ToXML()
		{
			var ms = new MemoryStream();
			using (new StreamWriter(ms))
			{
				XmlSerializer xs;
				lock (Serializers)
				{
					if (!Serializers.TryGetValue(GetType(), out xs))
					{
						// The root override keeps the element name the same for every TEntity and
						// TPrimaryKey combination.
						XmlAttributeOverrides attrOverrides = new XmlAttributeOverrides();
						XmlAttributes rootAttributes = new XmlAttributes
						{
							XmlRoot = new XmlRootAttribute("BaseSyncInput"),
						};

						attrOverrides.Add(GetType(), rootAttributes);

						xs = new XmlSerializer(GetType(), attrOverrides);
						Serializers[GetType()] = xs;
					}
				}
				xs.Serialize(ms, this);
				return ToString(ms);
			}
		}

		private string ToString(Stream s)
		{
			// Serialize leaves the stream at its end, so it is rewound before being read back as
			// UTF-8 text.
			s.Position = 0;
			using (var reader = new StreamReader(s, Encoding.UTF8))
				return reader.ReadToEnd();
		}
	}
}

/*
 * Stores a dictionary as XML and any object as JSON files. For XML, WriteXml writes each entry as
 * an item element holding key and value elements, and ReadXml reads that same layout back, so both
 * must keep the element names and order in step. Keys and values go through XmlSerializers built
 * per call for TKey and TValue. The JSON helpers write indented text and read it back.
 */
using System.Collections.Generic;
using System.IO;
using System.Xml;
using System.Xml.Schema;
using System.Xml.Serialization;
using Newtonsoft.Json;

namespace MonoProtoFramework
{
    /// <summary>
    /// A Dictionary that XmlSerializer can write and read, as a list of item elements each holding
    /// a key and a value element.
    /// </summary>
    [XmlRoot("dictionary")]
    public class SerializableDictionary<TKey, TValue> : Dictionary<TKey, TValue>, IXmlSerializable
    {
        private const string ITEM = "item", KEY = "key", VALUE = "value";

        public XmlSchema GetSchema()
        {
            return null;
        }

        public void ReadXml(XmlReader reader)
        {
            XmlSerializer keySerializer = new XmlSerializer(typeof(TKey));
            XmlSerializer valueSerializer = new XmlSerializer(typeof(TValue));
            // IsEmptyElement must be read before Read() moves past the start tag; an empty
            // dictionary element has no end tag, so returning here avoids a failing
            // ReadEndElement.
            bool empty = reader.IsEmptyElement;
            reader.Read();
            if (empty)
                return;
            reader.MoveToContent();
            // MoveToContent skips whitespace, so the loop stops at the wrapper's end tag.
            while (reader.NodeType != XmlNodeType.EndElement)
            {
                reader.ReadStartElement(ITEM);
                reader.ReadStartElement(KEY);
                TKey key = (TKey)keySerializer.Deserialize(reader);
                reader.ReadEndElement();
                reader.ReadStartElement(VALUE);
                TValue value = (TValue)valueSerializer.Deserialize(reader);
                reader.ReadEndElement();
                // The indexer lets a repeated key keep its last value instead of throwing as Add
                // would.
                this[key] = value;
                reader.ReadEndElement();
                reader.MoveToContent();
            }
            // Consumes the wrapper's end tag, leaving the reader after the dictionary.
            reader.ReadEndElement();
        }

        /// <summary>
        /// Writes only the items; the caller writes the enclosing element.
        /// </summary>
        public void WriteXml(XmlWriter writer)
        {
            XmlSerializer keySerializer = new XmlSerializer(typeof(TKey));
            XmlSerializer valueSerializer = new XmlSerializer(typeof(TValue));
            foreach (KeyValuePair<TKey, TValue> kvp in this)
            {
                writer.WriteStartElement(ITEM);
                writer.WriteStartElement(KEY);
                keySerializer.Serialize(writer, kvp.Key);
                writer.WriteEndElement();
                writer.WriteStartElement(VALUE);
                valueSerializer.Serialize(writer, kvp.Value);
                writer.WriteEndElement();
                writer.WriteEndElement();
            }
        }
    }

    /// <summary>
    /// Writing objects to JSON files and reading them back. Paths may use either slash.
    /// </summary>
    public static class SerializationUtil
    {
        public static void WriteJSONToFile<T>(T data, string path)
        {
            path = path.Replace('\\', '/');
            string folder = Path.GetDirectoryName(path);
            // A bare name like "a.json" has no folder, so CreateDirectory is skipped; it would
            // throw on an empty path.
            if (!string.IsNullOrEmpty(folder))
                Directory.CreateDirectory(folder);
            File.WriteAllText(path, JsonConvert.SerializeObject(data, Newtonsoft.Json.Formatting.Indented));
        }

        public static T LoadJSON<T>(string path)
        {
            return JsonConvert.DeserializeObject<T>(File.ReadAllText(path.Replace('\\', '/')));
        }
    }
}

using System.IO;
using System.Xml.Serialization;

namespace Xt
{
    /// <summary>
    /// Provides serialization operations.
    /// </summary>
    public class Serializer
    {
        /// <summary>
        /// Serializes an object to XML.
        /// </summary>
        /// <param name="filename">The file path.</param>
        /// <param name="obj">The object.</param>
        public void SerializeToXml(string filename, object obj)
        {
            // The runtime type, not the declared one, decides the XML shape, so reading the file
            // back needs that same type as T.
            var serializer = new XmlSerializer(obj.GetType());
            // StreamWriter creates or overwrites the file and writes UTF-8.
            using (var sw = new StreamWriter(filename))
            {
                serializer.Serialize(sw, obj);
            }
        }

        /// <summary>
        /// Deserializes an object from XML.
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="filename">The file path.</param>
        /// <returns></returns>
        public T DeserializeFromXml<T>(string filename)
        {
            var serializer = new XmlSerializer(typeof(T));
            using (var sr = new StreamReader(filename))
            {
                return (T)serializer.Deserialize(sr);
            }
        }
    }
}

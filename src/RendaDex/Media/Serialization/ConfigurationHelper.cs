/*
 * Deserializes a T with XmlSerializer from the XML file at path. The stream is closed even when
 * deserialization throws.
 */
using System.IO;
using System.Xml.Serialization;

namespace RendaDex.Media.Serialization
{
    /// <summary>
    /// 配置文件读取
    /// </summary>
    public static class ConfigurationHelper<T>
    {
        /// <summary>
        /// 由 XML 文件读取配置
        /// </summary>
        public static T LoadByXMLPath(string path)
        {
            using (var stream = File.OpenRead(path))
            {
                return (T)new XmlSerializer(typeof(T)).Deserialize(stream);
            }
        }
    }
}

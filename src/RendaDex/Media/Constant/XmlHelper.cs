using System.IO;
using System.Xml.Serialization;

namespace RendaDex.Media.Constant
{
    /// <summary>
    /// XML 序列化辅助
    /// </summary>
    public static class XmlHelper
    {
        /// <summary>
        /// 由 XML 文本还原对象
        /// </summary>
        public static T FromOuterXml<T>(string xml)
        {
            using (var reader = new StringReader(xml))
            {
                return (T)new XmlSerializer(typeof(T)).Deserialize(reader);
            }
        }
    }
}

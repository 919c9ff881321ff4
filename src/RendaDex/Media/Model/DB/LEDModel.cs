/*
 * Holds an LED screen's settings as arbitrary XML attributes captured by XmlAnyAttribute and looks
 * one up by exact, case-sensitive name. The first match wins, and a missing name or a null array
 * throws ExSys naming the attribute.
 */
using System.Xml;
using System.Xml.Serialization;
using RendaDex.Media.Constant;

namespace RendaDex.Media.Model.DB
{
    /// <summary>
    /// LED 屏：屏参数均为 XML 属性
    /// </summary>
    public class LEDModel
    {
        [XmlAnyAttribute]
        public XmlAttribute[] Attributes { get; set; }

        /// <summary>
        /// 取属性值，属性不存在时抛出异常
        /// </summary>
        public string GetAttributeValueByName(string name)
        {
            if (Attributes != null)
            {
                foreach (var attribute in Attributes)
                {
                    if (attribute.Name == name) return attribute.Value;
                }
            }
            throw new ExSys("LEDModel has no attribute \"{0}\".", name);
        }
    }
}

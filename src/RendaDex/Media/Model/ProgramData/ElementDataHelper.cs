/*
 * Parses program XML into an eager tree of ElementData: each child of the root is an element, and
 * its children become Items, recursively. The indexer returns an attribute's value, or null when
 * the attribute is absent, through XAttribute's explicit string conversion. Parse throws
 * XmlException on malformed text.
 */
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

namespace RendaDex.Media.Model.ProgramData
{
    /// <summary>
    /// 节目内容：根节点的每个子节点为一个元素
    /// </summary>
    public class ElementDataHelper
    {
        public List<ElementData> Elements { get; private set; }

        public static ElementDataHelper Parse(string xml)
        {
            return new ElementDataHelper { Elements = ElementData.Of(XElement.Parse(xml)) };
        }
    }

    /// <summary>
    /// 节目元素：属性按名称读取（不存在时为 null），子节点为 Items
    /// </summary>
    public class ElementData
    {
        private readonly XElement element;

        private ElementData(XElement element)
        {
            this.element = element;
            Items = Of(element);
        }

        public string this[string name]
        {
            get { return (string)element.Attribute(name); }
        }

        public List<ElementData> Items { get; private set; }

        internal static List<ElementData> Of(XElement parent)
        {
            return parent.Elements().Select(x => new ElementData(x)).ToList();
        }
    }
}

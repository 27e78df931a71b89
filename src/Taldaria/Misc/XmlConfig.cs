/*
 * Reads and writes attributes of one wrapped XmlElement, addressed by paths. splitPath separates
 * the element steps from the attribute name, and findElem walks the steps, taking the first child
 * element of each name. getConfig gives "" when a step or the attribute is missing, while
 * setConfig and newConfigs create absent elements in the same document; XmlConfigs takes over the
 * element that is reached.
 */
using System;
using System.Xml;

namespace Taldaria.Misc
{
    /// <summary>
    /// One XML element of the settings. A path is element steps separated by '/', then '.' and
    /// an attribute name: "print/font.type", ".name" (this element's own attribute).
    /// </summary>
    public class XmlConfig
    {
        protected XmlElement _elem;

        public XmlConfig(XmlElement elem)
        {
            _elem = elem;
        }

        /// <summary>
        /// This constructor leaves _elem null, so a subclass must set it before any path is looked
        /// up.
        /// </summary>
        protected XmlConfig()
        {
        }

        public string getConfig(string path)
        {
            string attr;
            XmlElement e = findElem(splitPath(path, out attr), false);
            return e == null ? "" : e.GetAttribute(attr);
        }

        public void setConfig(string path, string value)
        {
            string attr;
            findElem(splitPath(path, out attr), true).SetAttribute(attr, value);
        }

        public XmlConfigs getXmlConfigs(string path, string child)
        {
            XmlElement e = findElem(path, false);
            return e == null ? null : new XmlConfigs(e, child);
        }

        public XmlConfigs newConfigs(string path, string child)
        {
            return new XmlConfigs(findElem(path, true), child);
        }

        private static string splitPath(string path, out string attr)
        {
            // The attribute starts at the first '.' after the last '/'. "print/font.type" gives
            // the element path "print/font" and the attribute "type", while "a.b/c" has no
            // attribute and is all element path.
            int i = path.IndexOf('.', path.LastIndexOf('/') + 1);
            attr = i < 0 ? "" : path.Substring(i + 1);
            return i < 0 ? path : path.Substring(0, i);
        }

        // 按路径逐级查找子元素，create 时补建缺少的元素
        private XmlElement findElem(string path, bool create)
        {
            XmlElement e = _elem;
            foreach (string step in path.Split(new char[] { '/' }, StringSplitOptions.RemoveEmptyEntries))
            {
                XmlElement c = e[step];
                if (c == null)
                {
                    if (!create)
                    {
                        return null;
                    }
                    c = (XmlElement)e.AppendChild(e.OwnerDocument.CreateElement(step));
                }
                e = c;
            }
            return e;
        }
    }
}

/*
 * Lists the direct child elements of one exact Name under a parent as XmlConfig wrappers, and can
 * remove them all or append a new one. children() rescans the parent on every call, so the list
 * follows later edits to the document.
 */
using System.Collections;
using System.Collections.Generic;
using System.Xml;

namespace Taldaria.Misc
{
    /// <summary>
    /// The child elements of one name under a settings element.
    /// </summary>
    public class XmlConfigs : IEnumerable<XmlConfig>
    {
        private readonly XmlElement _parent;
        private readonly string _child;

        public XmlConfigs(XmlElement parent, string child)
        {
            _parent = parent;
            _child = child;
        }

        private List<XmlElement> children()
        {
            List<XmlElement> l = new List<XmlElement>();
            foreach (XmlNode n in _parent.ChildNodes)
            {
                if (n is XmlElement && n.Name == _child)
                {
                    l.Add((XmlElement)n);
                }
            }
            return l;
        }

        public IEnumerator<XmlConfig> GetEnumerator()
        {
            foreach (XmlElement e in children())
            {
                yield return new XmlConfig(e);
            }
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        public void RemoveAll()
        {
            // This walks the snapshot from children(), because removing nodes while walking the
            // live ChildNodes list would change that list under the loop.
            foreach (XmlElement e in children())
            {
                _parent.RemoveChild(e);
            }
        }

        public XmlConfig NewChild()
        {
            // The new element goes after all existing children, so it comes last when enumerated.
            XmlElement e = (XmlElement)_parent.AppendChild(_parent.OwnerDocument.CreateElement(_child));
            return new XmlConfig(e);
        }
    }
}

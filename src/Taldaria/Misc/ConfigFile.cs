/*
 * Keeps an XML settings document and points the inherited _elem at its root element. The
 * constructor and initConfig start an empty "config" root, Load replaces the document from
 * FileName, and Save writes it back there, creating the folder first when the path names one.
 */
using System.IO;
using System.Xml;

namespace Taldaria.Misc
{
    /// <summary>
    /// A settings file whose root element is "config".
    /// </summary>
    public class ConfigFile : XmlConfig
    {
        private XmlDocument _doc;

        public ConfigFile()
        {
            initConfig();
        }

        public string FileName { get; set; }

        public void initConfig()
        {
            _doc = new XmlDocument();
            _elem = (XmlElement)_doc.AppendChild(_doc.CreateElement("config"));
        }

        public void Load()
        {
            XmlDocument doc = new XmlDocument();
            doc.Load(FileName);
            // The document is swapped in only after loading succeeds, so a failed Load keeps the
            // previous one.
            _doc = doc;
            _elem = doc.DocumentElement;
        }

        public void Save()
        {
            string dir = Path.GetDirectoryName(FileName);
            if (!string.IsNullOrEmpty(dir))
            {
                IOUtils.AssertDir(dir);
            }
            _doc.Save(FileName);
        }
    }
}

using System;
using System.Collections.Generic;
using System.IO;
using System.Xml.Linq;
using XML.RD.Conf;

namespace LangRD.Language
{
    /// <summary>
    /// Texts read once from the language file of LanguageConf: &lt;Item Key="..." Value="..."/&gt;
    /// elements under the root. A missing file gives no texts.
    /// </summary>
    public class XmlLanguage
    {
        private static readonly Lazy<XmlLanguage> instance = new Lazy<XmlLanguage>(() => new XmlLanguage(LanguageConf.LanguageFile));

        private readonly Dictionary<string, string> texts = new Dictionary<string, string>();

        public static XmlLanguage Instance
        {
            get { return instance.Value; }
        }

        private XmlLanguage(string file)
        {
            if (!File.Exists(file))
                return;
            foreach (XElement item in XDocument.Load(file).Root.Elements("Item"))
            {
                string key = (string)item.Attribute("Key");
                if (key != null)
                    texts[key] = (string)item.Attribute("Value") ?? string.Empty;
            }
        }

        /// <summary>
        /// The text for key; when there is none, the key itself, or "" if emptyWhenMissing.
        /// </summary>
        public string GetLanguage(string key, bool emptyWhenMissing)
        {
            string text;
            if (key != null && texts.TryGetValue(key, out text))
                return text;
            return emptyWhenMissing ? string.Empty : key;
        }
    }
}

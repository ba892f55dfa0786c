using System;
using System.IO;

namespace XML.RD.Conf
{
    /// <summary>
    /// Settings of XmlLanguage.
    /// </summary>
    public static class LanguageConf
    {
        /// <summary>
        /// The language file, by default LangRD\Language\Language.xml beside the program. Set it
        /// before the first GetLanguage call.
        /// </summary>
        public static string LanguageFile { get; set; } = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "LangRD", "Language", "Language.xml");
    }
}

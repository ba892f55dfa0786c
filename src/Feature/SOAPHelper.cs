using System;
using System.Collections.Generic;
using System.Linq;
using System.Collections;
using System.Xml.Linq;

namespace Common.Feature
{
    /// <summary>
    /// 自定义Soap模拟对象
    /// </summary>
    public static class SOAPHelper
    {
        /// <summary>
        /// Soap模拟对象
        /// </summary>
        /// <param name="dic">Dictionary字典</param>
        /// <returns></returns>
        public static string ToXml(SortedDictionary<string, object> dic)
        {

            // An empty dictionary is rejected, so the response body is never empty.
            if (dic.Count <= 0)
            {
                throw new Exception("not filed");

            };
            string xmlElements = string.Empty;
            foreach (var pair in dic)
            {
                // Elements follow the dictionary's sorted key order. Every value must be non-null,
                // because ToString is called on it; its text is escaped as XML.
                xmlElements = $"{xmlElements} <{pair.Key}>{System.Security.SecurityElement.Escape(pair.Value.ToString())}</{pair.Key}>";
            };
            string soap = $@"
                     <soapenv:Envelope xmlns:xsi=""http://www.w3.org/2001/XMLSchema-instance"" xmlns:xsd=""http://www.w3.org/2001/XMLSchema"" xmlns:soapenv=""http://schemas.xmlsoap.org/soap/envelope/"">
                            <soapenv:Body>
                            <ns1:queryPayGsResultResponse xmlns:ns1=""http://server.payapi.example"">
                            <GsRespData xmlns:ns2=""http://bean.payapi.example"">
                              {xmlElements}
                            </GsRespData>
                            </ns1:queryPayGsResultResponse>
                            </soapenv:Body>
                         </soapenv:Envelope>
                ";
            return soap;
        }

        /// <summary>
        /// 不需要自己定义类型。
        /// </summary>
        /// <param name="xml">xml数据</param>
        /// <returns>Dictionary<string,object>字典</returns>
        public static SortedDictionary<string, object> FromXml(string xml)
        {
            if (string.IsNullOrWhiteSpace(xml))
            {
                throw new Exception($"xml 数据异常");
            };
            SortedDictionary<string, object> result = new SortedDictionary<string, object>();
            // Parse drops insignificant whitespace, so FirstNode below is the response element and
            // not a text node.
            XDocument doc = XDocument.Parse(xml);
            // Body is looked up in the root element's namespace. A document without it fails here
            // or on the next line.
            XElement node = doc.Root.Element(XName.Get("Body", doc.Root.Name.NamespaceName));
            node = node.FirstNode as XElement;
            // The pairs sit in the data element (GsRespData) inside the response element, as
            // ToXml writes them.
            node = node.FirstNode as XElement;
            foreach (XElement element in node.Elements())
            {
                // Only direct children are read, and each value is the concatenated text of that
                // child. Duplicate local names make Add throw.
                result.Add(element.Name.LocalName, element.Value);
            };
            return result;


        }
    }
}

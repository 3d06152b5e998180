/*
 * Calls a SOAP 1.1 operation without generated stubs. ExecuteQuery downloads the WSDL on every
 * call. It uses XPath to find the service address, the operation's SOAPAction, and the request
 * element's namespace and child names. It then writes the arguments by position into an envelope,
 * posts it, and returns the text of the result element inside the reply Body. The request must be
 * a schema element named after the operation.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Security;
using System.Text;
using System.Xml;

namespace TPSVService
{
    /// <summary>
    /// 通用SOAP 1.1调用：从服务的WSDL读出命名空间、操作的SOAPAction与参数名、服务地址，按顺序传入参数，返回结果元素的文本
    /// </summary>
    public class WebServiceProxy
    {
        /// <summary>
        /// Namespace URIs of WSDL 1.1, its SOAP 1.1 binding and XML Schema, bound below to the
        /// prefixes w, s and x.
        /// </summary>
        private const string Wsdl = "http://schemas.xmlsoap.org/wsdl/";
        private const string Soap = "http://schemas.xmlsoap.org/wsdl/soap/";
        private const string Schema = "http://www.w3.org/2001/XMLSchema";
        private readonly string wsdlUrl;

        /// <param name="url">服务地址（可带?wsdl）</param>
        /// <param name="serviceName">服务名；为空时取WSDL中的第一个服务</param>
        public WebServiceProxy(string url, string serviceName)
        {
            wsdlUrl = url.EndsWith("?wsdl", StringComparison.OrdinalIgnoreCase) ? url : url + "?wsdl";
            ServiceName = serviceName;
        }

        public string ServiceName { get; private set; }

        public object ExecuteQuery(string methodName, object[] args)
        {
            XmlDocument wsdl = new XmlDocument();
            using (WebClient client = new WebClient { Encoding = Encoding.UTF8 })
            {
                wsdl.LoadXml(client.DownloadString(wsdlUrl));
            }
            XmlNamespaceManager ns = new XmlNamespaceManager(wsdl.NameTable);
            ns.AddNamespace("w", Wsdl);
            ns.AddNamespace("s", Soap);
            ns.AddNamespace("x", Schema);
            string targetNamespace = wsdl.DocumentElement.GetAttribute("targetNamespace");
            // An empty ServiceName takes the first service in document order; a name that matches
            // none gives null, and the next line throws.
            XmlElement service = (XmlElement)wsdl.SelectSingleNode(string.IsNullOrEmpty(ServiceName) ? "//w:service" : "//w:service[@name='" + ServiceName + "']", ns);
            // Only SOAP 1.1 address elements are matched, and the first one under the service
            // wins.
            string address = ((XmlElement)service.SelectSingleNode(".//s:address", ns)).GetAttribute("location");
            XmlElement operation = (XmlElement)wsdl.SelectSingleNode("//w:binding/w:operation[@name='" + methodName + "']/s:operation", ns);
            // Fallback when no binding declares the operation: targetNamespace "ns/" and method
            // "GetX" give "ns/GetX".
            string soapAction = operation == null ? targetNamespace.TrimEnd('/') + "/" + methodName : operation.GetAttribute("soapAction");
            XmlElement request = (XmlElement)wsdl.SelectSingleNode("//x:schema/x:element[@name='" + methodName + "']", ns);
            string elementNamespace = ((XmlElement)request.SelectSingleNode("ancestor::x:schema", ns)).GetAttribute("targetNamespace");
            // Names come in document order, and .// also picks up elements of nested sequences.
            string[] names = request.SelectNodes(".//x:sequence/x:element", ns).Cast<XmlElement>().Select(e => e.GetAttribute("name")).ToArray();

            StringBuilder body = new StringBuilder("<?xml version=\"1.0\" encoding=\"utf-8\"?><soap:Envelope xmlns:soap=\"http://schemas.xmlsoap.org/soap/envelope/\"><soap:Body>");
            body.Append("<" + methodName + " xmlns=\"" + elementNamespace + "\">");
            // Arguments pair with names by position: names [a, b] with args [1] send only
            // <a>1</a>, and extra args are dropped.
            for (int i = 0; i < names.Length && i < args.Length; i++)
            {
                // Convert.ToString gives "" for null, and Escape turns <, >, & and quotes into
                // entities.
                body.Append("<" + names[i] + ">" + SecurityElement.Escape(Convert.ToString(args[i])) + "</" + names[i] + ">");
            }
            body.Append("</" + methodName + "></soap:Body></soap:Envelope>");

            HttpWebRequest http = (HttpWebRequest)WebRequest.Create(address);
            http.Method = "POST";
            http.ContentType = "text/xml; charset=utf-8";
            http.Headers["SOAPAction"] = "\"" + soapAction + "\"";
            byte[] bytes = Encoding.UTF8.GetBytes(body.ToString());
            using (Stream stream = http.GetRequestStream())
            {
                stream.Write(bytes, 0, bytes.Length);
            }
            XmlDocument reply = new XmlDocument();
            // A fault sent with HTTP 500 makes GetResponse throw a WebException, so faults never
            // reach the parsing below.
            using (WebResponse response = http.GetResponse())
            using (StreamReader reader = new StreamReader(response.GetResponseStream(), Encoding.UTF8))
            {
                reply.LoadXml(reader.ReadToEnd());
            }
            XmlNode result = reply.DocumentElement.FirstChild;
            while (result != null && result.LocalName != "Body")
            {
                result = result.NextSibling;
            }
            // The Body's first child is the response wrapper, and the wrapper's first child is the
            // result: <Body><GetXResponse><GetXResult>42</GetXResult>… returns "42". An empty Body
            // or wrapper gives null, and a reply without a Body throws here.
            XmlNode value = result.FirstChild == null ? null : result.FirstChild.FirstChild;
            return value == null ? null : value.InnerText;
        }
    }
}

// Stand-in for the interop platform's client library (transfer.com.solviria): only the classes and
// members the booking code calls. Each query service posts its parameters as XML
// (<QueryName><Property>value</Property>...</QueryName>) to the parameter's Url (the interop stand-in,
// stubs/Interop.ashx) and returns the platform's reply.
using System.Net;
using System.Security;
using System.Text;

namespace transfer.com.solviria.transfer.request
{
    public static class RequestSender
    {
        public static string Post(string queryName, object param, string url)
        {
            StringBuilder xml = new StringBuilder("<" + queryName + ">");
            foreach (System.Reflection.PropertyInfo property in param.GetType().GetProperties())
            {
                if (property.Name != "Url")
                {
                    xml.Append("<" + property.Name + ">" + SecurityElement.Escape((string)property.GetValue(param, null) ?? "") + "</" + property.Name + ">");
                }
            }
            xml.Append("</" + queryName + ">");
            using (WebClient client = new WebClient { Encoding = Encoding.UTF8 })
            {
                client.Headers[HttpRequestHeader.ContentType] = "text/xml; charset=utf-8";
                return client.UploadString(url, xml.ToString());
            }
        }
    }
}

namespace transfer.com.solviria.transfer.request.common.service
{
    /// <summary>推送的请求（不含字段）</summary>
    public class RequestInfo
    {
    }
}

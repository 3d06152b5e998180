<%@ WebHandler Language="C#" Class="InteropStub" %>
// Stand-in for the interop platform (互联互通) that WebServiceForHLHT posts to: it stores every query it
// receives in STUB_INTEROP_MESSAGE and acknowledges it with the stored id and how many queries of that
// method it has received.
using System.IO;
using System.Web;
using System.Xml;
using ADOFactory;

public class InteropStub : IHttpHandler
{
    public bool IsReusable
    {
        get { return true; }
    }

    public void ProcessRequest(HttpContext context)
    {
        string body = new StreamReader(context.Request.InputStream).ReadToEnd();
        XmlDocument doc = new XmlDocument();
        doc.LoadXml(body);
        string method = doc.DocumentElement.Name;
        DataBase db = new DataBase(null);
        object id = db.ExecuteScalar("INSERT INTO STUB_INTEROP_MESSAGE(METHOD, BODY, CREATE_TIME) VALUES(@method, @body, NOW()); SELECT LAST_INSERT_ID()", "@method", method, "@body", body);
        object count = db.ExecuteScalar("SELECT COUNT(*) FROM STUB_INTEROP_MESSAGE WHERE METHOD=@method", "@method", method);
        context.Response.ContentType = "text/xml";
        context.Response.Write("<response><result>1</result><messageId>" + id + "</messageId><received>" + count + "</received></response>");
    }
}

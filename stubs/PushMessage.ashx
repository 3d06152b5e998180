<%@ WebHandler Language="C#" Class="PushMessageStub" %>
// Stand-in for the message push service (setting ExchangeDateWangYi/pushMessageUrl): every JSON message
// posted to it is stored in STUB_PUSH_MESSAGE; the reply is {"success":true,"id":<stored id>}.
using System.IO;
using System.Web;
using ADOFactory;

public class PushMessageStub : IHttpHandler
{
    public bool IsReusable
    {
        get { return true; }
    }

    public void ProcessRequest(HttpContext context)
    {
        string body = new StreamReader(context.Request.InputStream).ReadToEnd();
        object id = new DataBase(null).ExecuteScalar("INSERT INTO STUB_PUSH_MESSAGE(BODY, CREATE_TIME) VALUES(@body, NOW()); SELECT LAST_INSERT_ID()", "@body", body);
        context.Response.ContentType = "application/json";
        context.Response.Write("{\"success\":true,\"id\":" + id + "}");
    }
}

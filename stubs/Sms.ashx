<%@ WebHandler Language="C#" Class="SmsStub" %>
// Stand-in for the SMS services: the HTTP SMS service (setting AppointmentConfig/SMSWebSericeURLForBL,
// a JSON body {"phoneNo":…,"message":…}) and the SMS gateway (HttpURLConntUtil.GetConn, a form body
// phoneNo=…&message=…). Every message it receives is stored in STUB_SMS; the reply is
// {"Returnstatus":"Success","Message":"<stored id>"}, or Faild when the number is missing.
using System.IO;
using System.Web;
using ADOFactory;
using Newtonsoft.Json.Linq;

public class SmsStub : IHttpHandler
{
    public bool IsReusable
    {
        get { return true; }
    }

    public void ProcessRequest(HttpContext context)
    {
        string body = new StreamReader(context.Request.InputStream).ReadToEnd();
        string phoneNo, message;
        if (body.TrimStart().StartsWith("{"))
        {
            JObject json = JObject.Parse(body);
            phoneNo = (string)json["phoneNo"];
            message = (string)json["message"];
        }
        else
        {
            System.Collections.Specialized.NameValueCollection form = HttpUtility.ParseQueryString(body);
            phoneNo = form["phoneNo"];
            message = form["message"];
        }
        context.Response.ContentType = "application/json";
        if (string.IsNullOrEmpty(phoneNo))
        {
            context.Response.Write("{\"Returnstatus\":\"Faild\",\"Message\":\"phoneNo\"}");
            return;
        }
        object id = new DataBase(null).ExecuteScalar("INSERT INTO STUB_SMS(PHONE_NO, MESSAGE, CREATE_TIME) VALUES(@phoneNo, @message, NOW()); SELECT LAST_INSERT_ID()",
            "@phoneNo", phoneNo, "@message", message);
        context.Response.Write("{\"Returnstatus\":\"Success\",\"Message\":\"" + id + "\"}");
    }
}

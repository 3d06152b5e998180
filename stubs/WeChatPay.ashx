<%@ WebHandler Language="C#" Class="WeChatPayStub" %>
// Stand-in for the WeChat prepayment service (setting AppointmentConfig/AppRegPayWebSericeURL):
// ?JSON={'hospitalCode':…,'Amount':…,'ArsRegisterId':…,'PageUrl':…} opens a payment order, stores it in
// STUB_WECHAT_PAY and answers {"result":[{"payId":…,"payUrl":"<PageUrl>?payId=…"}],"success":true}.
using System.Web;
using ADOFactory;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

public class WeChatPayStub : IHttpHandler
{
    public bool IsReusable
    {
        get { return true; }
    }

    public void ProcessRequest(HttpContext context)
    {
        JObject order = JObject.Parse(context.Request.QueryString["JSON"]);
        object payId = new DataBase(null).ExecuteScalar("INSERT INTO STUB_WECHAT_PAY(HOSPITAL_CODE, OUT_PAT_ID, AMOUNT, ARS_REGISTER_ID, REGISTER_TIME, PAGE_URL, CREATE_TIME)"
            + " VALUES(@hospitalCode, @outPatId, @amount, @registerId, @registerTime, @pageUrl, NOW()); SELECT LAST_INSERT_ID()",
            "@hospitalCode", (string)order["hospitalCode"], "@outPatId", (string)order["OutPatId"], "@amount", (string)order["Amount"],
            "@registerId", (string)order["ArsRegisterId"], "@registerTime", (string)order["RegisterTime"], "@pageUrl", (string)order["PageUrl"]);
        context.Response.ContentType = "application/json";
        context.Response.Write(JsonConvert.SerializeObject(new { result = new[] { new { payId = payId, payUrl = (string)order["PageUrl"] + "?payId=" + payId } }, success = true }));
    }
}

<%@ WebHandler Language="C#" Class="WeChatPatCardStub" %>
// Stand-in for the WeChat card service (setting AppointmentConfig/GetPatCardWebSericeURL):
// ?usersPatientId=&hospitalCode= answers {"result":[…that patient's clinic cards…],"success":true}
// from the cards it keeps in STUB_WECHAT_CARD.
using System.Data;
using System.Web;
using ADOFactory;
using Newtonsoft.Json;

public class WeChatPatCardStub : IHttpHandler
{
    public bool IsReusable
    {
        get { return true; }
    }

    public void ProcessRequest(HttpContext context)
    {
        DataTable cards = new DataBase(null).ExecuteDataSet("SELECT CARD_NO cardNo, CARD_TYPE cardType FROM STUB_WECHAT_CARD WHERE USERS_PATIENT_ID=@id AND HOSPITAL_CODE=@hospitalCode ORDER BY CARD_NO",
            "@id", context.Request.QueryString["usersPatientId"], "@hospitalCode", context.Request.QueryString["hospitalCode"]).Tables[0];
        context.Response.ContentType = "application/json";
        context.Response.Write(JsonConvert.SerializeObject(new { result = cards, success = true }));
    }
}

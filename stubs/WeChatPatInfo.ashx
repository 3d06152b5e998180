<%@ WebHandler Language="C#" Class="WeChatPatInfoStub" %>
// Stand-in for the WeChat real-name service (setting AppointmentConfig/GetPatInfoWebSericeURL):
// ?userId=&userCode=&hospitalCode= answers {"result":[…patients bound to that WeChat user…],"success":true}
// from the patients it keeps in STUB_WECHAT_PATIENT.
using System.Data;
using System.Linq;
using System.Web;
using ADOFactory;
using Newtonsoft.Json;

public class WeChatPatInfoStub : IHttpHandler
{
    public bool IsReusable
    {
        get { return true; }
    }

    public void ProcessRequest(HttpContext context)
    {
        DataTable patients = new DataBase(null).ExecuteDataSet("SELECT USERS_PATIENT_ID usersPatientId, PAT_NAME name, ID_CARD idCard, PHONE phone FROM STUB_WECHAT_PATIENT"
            + " WHERE USER_ID=@userId AND HOSPITAL_CODE=@hospitalCode ORDER BY USERS_PATIENT_ID",
            "@userId", context.Request.QueryString["userId"], "@hospitalCode", context.Request.QueryString["hospitalCode"]).Tables[0];
        context.Response.ContentType = "application/json";
        context.Response.Write(JsonConvert.SerializeObject(new { result = patients, success = true }));
    }
}

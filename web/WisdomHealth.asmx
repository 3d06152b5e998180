<%@ WebService Language="C#" Class="WisdomHealth" %>
// 智慧健康平台接口：每个方法把平台送来的XML交给ServiceForWisdomHealthBL，返回它的应答XML
using System.Web.Services;
using IXRANOR.ServiceForWisdomHealth;
using ZYUtilTools;

[WebService(Namespace = "http://tempuri.org/")]
public class WisdomHealth : WebService
{
    private static ServiceForWisdomHealthBL Bll()
    {
        HISDataObj hisDataObj = new HISDataObj(IXRANOR.ConfigARS.GetDateTimeNow());
        hisDataObj.UserSysId = "";
        hisDataObj.DeptId = "";
        hisDataObj.HospitalId = "";
        return new ServiceForWisdomHealthBL(hisDataObj);
    }

    [WebMethod]
    public string getDeptInfoWithscheduled(string inValue)
    {
        return Bll().getDeptInfoWithscheduled(inValue);
    }

    [WebMethod]
    public string getDocInfoWithscheduledByDeptId(string inValue)
    {
        return Bll().getDocInfoWithscheduledByDeptId(inValue);
    }

    [WebMethod]
    public string getDocInfoWithscheduledByDeptIdAndDocId(string inValue)
    {
        return Bll().getDocInfoWithscheduledByDeptIdAndDocId(inValue);
    }

    [WebMethod]
    public string getDocTimeDianInfoCanUseDetails(string inValue)
    {
        return Bll().getDocTimeDianInfoCanUseDetails(inValue);
    }

    [WebMethod]
    public string appointment(string inValue)
    {
        return Bll().appointment(inValue);
    }

    [WebMethod]
    public string GetMzQueue(string inValue)
    {
        return Bll().GetMzQueue(inValue);
    }

    [WebMethod]
    public string cancelAppointment(string inValue)
    {
        return Bll().cancelAppointment(inValue);
    }
}

<%@ WebService Language="C#" Class="jmsyyptlogin" %>
// Stand-in for the regional booking platform's login service (setting ARSServiceWanDa/LoginWebUrl), a
// plain sign-in stand-in: login(jgdm, zhlx, zhm, mm, param) accepts an account kept in
// STUB_PLATFORM_ACCOUNT, issues a session key kept in STUB_PLATFORM_LICENSE and answers
// <rs><m1>1</m1><m2>…</m2><m3>key</m3></rs>; an unknown account gets m1 0 and no key.
using System;
using System.Web.Services;
using ADOFactory;

[WebService(Namespace = "http://tempuri.org/")]
public class jmsyyptlogin : WebService
{
    [WebMethod]
    public string login(string jgdm, string zhlx, string zhm, string mm, string param)
    {
        DataBase db = new DataBase(null);
        if (db.ExecuteScalar("SELECT 1 FROM STUB_PLATFORM_ACCOUNT WHERE JGDM=@jgdm AND ZHLX=@zhlx AND ZHM=@zhm AND MM=@mm", "@jgdm", jgdm, "@zhlx", zhlx, "@zhm", zhm, "@mm", mm) == null)
        {
            return "<rs><m1>0</m1><m2>帐户或密码错误</m2><m3></m3></rs>";
        }
        string license = Guid.NewGuid().ToString("N");
        db.ExecuteNonQuery("INSERT INTO STUB_PLATFORM_LICENSE(LICENSE, JGDM, CREATE_TIME) VALUES(@license, @jgdm, NOW())", "@license", license, "@jgdm", jgdm);
        return "<rs><m1>1</m1><m2>登录成功</m2><m3>" + license + "</m3></rs>";
    }
}

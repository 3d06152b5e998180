<%@ Page Language="C#" %>
<script runat="server">
    // 登录的简单替身（不重建登录服务）：?userSysId=… 把该系统用户的标识放入会话
    protected void Page_Load(object sender, EventArgs e)
    {
        Model.SystemUser user = new Common.SystemUserBL(new ZYUtilTools.HISDataObj()).GetSystemUserById(Request.QueryString["userSysId"]);
        if (user != null)
        {
            Session["UserSysId"] = user.UserSysId;
            Session["DeptId"] = user.DeptId;
            Session["HospitalId"] = user.HospitalId;
        }
        Response.ContentType = "text/plain";
        Response.Write(user != null ? "1" : "0");
    }
</script>

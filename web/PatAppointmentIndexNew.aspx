<%@ Page Language="C#" Inherits="Common.AbstractSubPage" %>
<script runat="server">
    // 网站页面片段：para为BPatAppointmentIndexNew的方法名，参数取自请求体，应答<root>中html为返回的片段（或值）；
    // UpdateAppoint取消“我的预约”里取消链接的id参数所指的预约
    protected void Page_Load(object sender, EventArgs e)
    {
        IXRANOR.InternetAppointmentRegister.BPatAppointmentIndexNew bound = new IXRANOR.InternetAppointmentRegister.BPatAppointmentIndexNew(this);
        ZYUtilTools.ZYXmlAjaxGet get = new ZYUtilTools.ZYXmlAjaxGet(Request);
        ZYUtilTools.ZYXmlAjaxSend send = new ZYUtilTools.ZYXmlAjaxSend();
        string firstDeptClassId;
        switch (Request.Params["para"])
        {
            case "SelectASInfo":
                send.AddTextParam("html", bound.SelectASInfo(get.GetTextValue("PatTelephone"), get.GetTextValue("PatIdCard"), int.Parse(get.GetTextValue("gotoPage"))));
                break;
            case "getTotalCount":
                send.AddTextParam("html", bound.getTotalCount(get.GetTextValue("PatTelephone"), get.GetTextValue("PatIdCard")).ToString());
                break;
            case "getTotalPage":
                send.AddTextParam("html", bound.getTotalPage(int.Parse(get.GetTextValue("totalCount")), int.Parse(get.GetTextValue("pageSize"))).ToString());
                break;
            case "UpdateAppoint":
                send.AddTextParam("html", bound.UpdateAppoint(HttpUtility.ParseQueryString(ZyArsEncryption.Encryption.ArsPostEncryption.Decode(get.GetTextValue("id")))["registerId"], "1") ? "1" : "0");
                break;
            case "GetSelHospitalHTML":
                send.AddTextParam("html", bound.GetSelHospitalHTML(get.GetTextValue("HosId")));
                break;
            case "GetSelDeptClassHTML":
                send.AddTextParam("html", bound.GetSelDeptClassHTML(get.GetTextValue("hospitalId"), out firstDeptClassId));
                send.AddTextParam("firstDeptClassId", firstDeptClassId);
                break;
            case "GetSelDepartmentHTML":
                send.AddTextParam("html", bound.GetSelDepartmentHTML(get.GetTextValue("hospitalId"), get.GetTextValue("DeptClassId")));
                break;
            case "GetDoctorSchedulingHTML":
                send.AddTextParam("html", bound.GetDoctorSchedulingHTML(get.GetTextValue("HosId"), get.GetTextValue("DeptClassId"), get.GetTextValue("DepartmentId")));
                break;
        }
        send.Send(Response);
    }
</script>

/*
 * Answers one AJAX request, which looks up appointment records by phone number and ID card
 * numbers. It returns the records sorted, together with a flag saying whether any exist. Unlike
 * the other handler classes, its constructor logs an exception without rethrowing it.
 */
#region

using System;
using System.Web.SessionState;
using System.Web.UI;
using System.Data;
using System.Web;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using ZYUtilTools;
using ZYARSDAL;
using Model;
using Common;
using IXRANOR.ARS;
using IXRANOR.WebService;

#endregion

namespace IXRANOR.PhnoeAppointmentRegister
{
  /// <summary>
  /// 描述：手机挂号相关业务逻辑类
  /// </summary>
  public class BQueryAppointmentRegister : AbstractBound
  {
    readonly HttpRequest request;
    readonly HttpResponse response;

    public BQueryAppointmentRegister(AbstractSubPage page)
      : base(page)
    {
      request = page.Request;
      response = page.Response;

      try
      {
        switch (page.Request.Params["para"])
        {
          case "QueryAppointmentRegister":
            QueryAppointmentRegister(request, response);
            break;
        }
      }
      catch (Exception ex)
      {
        // The error is logged and swallowed, so construction succeeds and nothing further is sent
        // by this class.
        ErrorLog.AddErrorLog("1", ex, GetType().Name);
      }

    }

    /// <summary>
    /// 病人选择了查询条件，查询预约的记录
    /// </summary>
    /// <param name="request"></param>
    /// <param name="response"></param>
    void QueryAppointmentRegister(HttpRequest request, HttpResponse response)
    {
      var zyXmlAjaxGet = new ZYXmlAjaxGet(this.request);
      var zyXmlAjaxSend = new ZYXmlAjaxSend();

      string result = "0";// 1:表示存在预约信息，0：则无预约信息
      string phoneNum = zyXmlAjaxGet.GetTextValue("phoneNum");
      string IdCard = zyXmlAjaxGet.GetTextValue("IdCard");
      // The comma-separated IdCard value is rewritten by StringHelper before it is used as the ID
      // card filter.
      IdCard = StringHelper.GetStrJoinSingleQuotesFromStr(IdCard,',');
      var patAppointmentInfoBll = new PatAppointmentInfoBll(hisDataObj);
      DataSet dsresult = patAppointmentInfoBll.SelectASInfo("", "", "", "", "-1", "4", "", phoneNum, IdCard, "-1", "-1", "", "", "");
      DataView dv = new DataView(dsresult.Tables[0]);
      // Rows are ordered by INVALID ascending, then by the latest REGISTER_TIME2 and then the
      // latest APPOINT_TIME first. The sorted copy from dv.ToTable() is sent as list, while result
      // becomes 1 whenever the table has at least one row.
      dv.Sort = "  INVALID ASC,REGISTER_TIME2 DESC,APPOINT_TIME DESC ";

      if (dsresult != null && dsresult.Tables[0].Rows.Count > 0)
      {
        result = "1";
      }

      zyXmlAjaxSend.AddTextParam("result", result);
      zyXmlAjaxSend.AddCollectParam("list", dv.ToTable());

      zyXmlAjaxSend.Send(response);
    }
  }
}

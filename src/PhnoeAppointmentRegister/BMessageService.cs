/*
 * Handles SMS-related AJAX requests for phone appointment registration, dispatching on para in the
 * constructor. Sending a verification code stores the phone number, the four-digit code and the
 * send time in session under phone, checkNum and checkTime. ClearCheckNum removes only the code.
 * The general send handlers pass a phone number and message text to WebSericeForSMS, with a
 * numeric flag chosen from appointmentSource.
 */
#region

using System;
using System.Text;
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
  public class BMessageService : AbstractBound
  {
    readonly HttpRequest request;
    readonly HttpResponse response;

    public BMessageService(AbstractSubPage page)
      : base(page)
    {
      request = page.Request;
      response = page.Response;

      try
      {
        // The handlers that take the page need it for session access.
        switch (page.Request.Params["para"])
        {
          case "CheckNumMessageSend":

            CheckNumMessageSend(page);
            break;
          case "MessageSend":
           MessageSend(request, response);
            break;
          case "MessageSendNew":
            MessageSendNew(request, response);
            break;
          case "ClearCheckNum":

            ClearCheckNum(page);
            break;
          case "CheckNumMessageSendNew":
            CheckNumMessageSendNew(page);
            break;
        }
      }
      catch (Exception ex)
      {
        // The error is logged, then a generic exception is thrown without the original as its
        // inner exception.
        ErrorLog.AddErrorLog("1", ex, GetType().Name);
        throw new Exception("出现错误");
      }

    }

    private void ClearCheckNum(AbstractSubPage page)
    {
      // Only the code is removed. phone and checkTime stay, so the 30-second resend gate in
      // CheckNumMessageSendNew still applies.
      page.Session["checkNum"] = null;
    }

    /// <summary>
    /// 密切相关校验码发送
    /// </summary>
    /// <param name="page"></param>
    void CheckNumMessageSend(AbstractSubPage page)
    {
      var zyXmlAjaxGet = new ZYXmlAjaxGet(request);
      var zyXmlAjaxSend = new ZYXmlAjaxSend();
      string telPhone = zyXmlAjaxGet.GetTextValue("telPhone");
      var sm = new WebSericeForSMS(hisDataObj);
      sm.AddSmsMessageSend(telPhone, "", -1, "", "");
      zyXmlAjaxSend.AddTextParam("result", "-1");
      zyXmlAjaxSend.AddTextParam("message", "服务器繁忙！");
      zyXmlAjaxSend.Send(response);
    }


    /// <summary>
    /// Sends a four-digit verification code after three gates. If the phone has reached its daily
    /// limit or the system check is not OK, the reply is -1 with a message. If the same phone asked
    /// within 30 seconds, the reply is 0 with no message. Otherwise the code is sent and the reply
    /// is 1.
    /// </summary>
    void CheckNumMessageSendNew(AbstractSubPage page)
    {
      var zyXmlAjaxGet = new ZYXmlAjaxGet(request);
      var zyXmlAjaxSend = new ZYXmlAjaxSend();
      string telPhone = zyXmlAjaxGet.GetTextValue("telPhone");
      //当天同一手机号挂号不能超过2次      
      BDataEffectivenessValidationFace BdevFace = new BDataEffectivenessValidationFace(hisDataObj);
      if (!BdevFace.checkSamePhoneRegisterCountOneDay(telPhone, ""))
      {
        zyXmlAjaxSend.AddTextParam("result", "-1");
        zyXmlAjaxSend.AddTextParam("message", "该手机号超出当天预约次数！");
        zyXmlAjaxSend.Send(response);
        return;
      }
      string checkIsTrueResult = BdevFace.CheckIsTrueMessageSend();
      if (!checkIsTrueResult.Equals("OK"))
      {
        zyXmlAjaxSend.AddTextParam("result", "-1");
        zyXmlAjaxSend.AddTextParam("message", checkIsTrueResult);
        zyXmlAjaxSend.Send(response);
        return;
      }
      //短信发送控制(30秒)
      if (page.Session["checkTime"] != null)
      {
        if (page.Session["phone"] != null && page.Session["phone"].ToString() == telPhone)
        {
          // The gap is measured on hisDataObj.DateTimeNow after re-parsing the stored time from
          // its string form. For example, a code sent at 10:00:00 and requested again at 10:00:25
          // gives 25 seconds, which is 30 or less, so the request is refused.
          if ((hisDataObj.DateTimeNow - DateTime.Parse(page.Session["checkTime"].ToString())).TotalSeconds <= 30)
          {
            zyXmlAjaxSend.AddTextParam("result", "0");
            zyXmlAjaxSend.Send(response);
            return;
          }
        }
      }


      int fraction = 0;
      string checkNum = "";
      // Each digit comes from a fresh 4-byte random value taken modulo 10. For example, 4294967295
      // gives 5. Four iterations produce four digits.
      using (var random = new System.Security.Cryptography.RNGCryptoServiceProvider())
      {
        byte[] buffer = new byte[4];
        for (int i = 0; i < 4; i++)
        {
          random.GetBytes(buffer);
          fraction = (int)(BitConverter.ToUInt32(buffer, 0) % 10);
          checkNum += fraction;
        }
      }
      checkNum = checkNum.Substring(0, 4);
      //发送手机短信

      string message = "校验码：" + checkNum + "，您正在完成网上预约，请输入验证码。";
      // Session values are written before the SMS call. If the send throws, a code is already
      // stored and the 30-second gate is already running.
      page.Session["phone"] = telPhone;
      page.Session["checkNum"] = checkNum;
      page.Session["checkTime"] = hisDataObj.DateTimeNow;

      var sm = new WebSericeForSMS(hisDataObj);
      sm.MessageSend(telPhone, message, 5, "", "");
      zyXmlAjaxSend.AddTextParam("result", "1");
      zyXmlAjaxSend.Send(response);
    }
    /// <summary>
    /// 统一短信发送接口
    /// </summary>
    /// <param name="request"></param>
    /// <param name="response"></param>
    void MessageSendNew(HttpRequest request, HttpResponse response)
    {
      var zyXmlAjaxGet = new ZYXmlAjaxGet(this.request);
      var zyXmlAjaxSend = new ZYXmlAjaxSend();
      string telPhone = zyXmlAjaxGet.GetTextValue("telPhone");
      string message = zyXmlAjaxGet.GetTextValue("message");
      string appointmentSource = zyXmlAjaxGet.GetTextValue("appointmentSource");
      //1 电子预约挂号 2 自助挂号机 3 预约挂号注册 4 预约诊间支付 5 预约挂号处理 6 预约住院处理 7预约会诊处理 8 诊间支付挂号 9 诊间支付划价 10 诊间支付计费 11 诊间支付 12 诊间预约挂号确认 13 诊间预约挂号注册 14 诊间预约挂号处理 15 手机预约挂号
      int messageFlag = 15;
      // The flag is 15 unless appointmentSource is exactly 1, which selects 20.
      if (appointmentSource == "1")
      {
        messageFlag = 20;
      }
      var sm = new WebSericeForSMS(hisDataObj);
      // When both the phone and the message are non-empty, the text goes through MessageSend.
      // Otherwise the pair goes to AddSmsMessageSend, tagged MessageSendNew. The reply carries no
      // parameters.
      if (telPhone != "" && message != "")
      {
        sm.MessageSend(telPhone, message, messageFlag, "", "");
      }
      else
      {
        sm.AddSmsMessageSend(telPhone, message, messageFlag, "MessageSendNew", "");
      }
      zyXmlAjaxSend.Send(response);
    }

    /// <summary>
    /// 手机预约挂号短信发送
    /// </summary>
    /// <param name="request"></param>
    /// <param name="response"></param>
    void MessageSend(HttpRequest request, HttpResponse response)
    {
      var zyXmlAjaxGet = new ZYXmlAjaxGet(this.request);
      var zyXmlAjaxSend = new ZYXmlAjaxSend();
      string telPhone = zyXmlAjaxGet.GetTextValue("telPhone");
      string message = zyXmlAjaxGet.GetTextValue("message");
      string appointmentSource = zyXmlAjaxGet.GetTextValue("appointmentSource");
      //1 电子预约挂号 2 自助挂号机 3 预约挂号注册 4 预约诊间支付 5 预约挂号处理 6 预约住院处理 7预约会诊处理 8 诊间支付挂号 9 诊间支付划价 10 诊间支付计费 11 诊间支付
      int messageFlag = 15;
      if (appointmentSource == "1")
      {
        messageFlag = 20;
      }
      var sm = new WebSericeForSMS(hisDataObj);
      sm.AddSmsMessageSend(telPhone, message, messageFlag, "MessageSend", "");
      zyXmlAjaxSend.Send(response);
    }
  }
}

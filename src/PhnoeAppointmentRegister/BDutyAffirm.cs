/*
 * Handles AJAX requests for phone appointment registration. The constructor reads the para request
 * value and runs one handler. Each handler reads its inputs through ZYXmlAjaxGet, calls a business
 * or web-service object built on the shared hisDataObj, and writes named text values back with
 * ZYXmlAjaxSend. Lookups such as the card check and the doctor price read only the first row of
 * the first returned table, and send empty strings or zero when there is no row. AddAppointment
 * checks the operator's system account and a system-wide check before it builds a RegisterInfo and
 * inserts it through FPatInfo.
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
using Model.AppointmentRegister;

#endregion

namespace IXRANOR.PhnoeAppointmentRegister
{
  /// <summary>
  /// 描述：手机挂号相关业务逻辑类
  /// </summary>
  public class BDutyAffirm : AbstractBound
  {
    /// <summary>
    /// Captured from the page in the constructor. The constructor passes these same objects to
    /// every handler, so a handler's parameter and the field refer to one request and one response.
    /// </summary>
    readonly HttpRequest request;
    readonly HttpResponse response;

    public BDutyAffirm(AbstractSubPage page)
      : base(page)
    {
      request = page.Request;
      response = page.Response;

      // The whole request is handled while the object is constructed. The para value picks one
      // handler and is matched case-sensitively. A missing or unknown value matches no case, so
      // nothing is sent from here.
      try
      {
        switch (page.Request.Params["para"])
        {
          case "CheckPatCard":
            CheckPatCard(request, response);
            break;
          case "DataEffectivenessValidation":
            DataEffectivenessValidation(request, response);
            break;
          case "GetPatInfo":
            GetPatInfo(request, response);
            break;

          case "GetPatCard":
            GetPatCard(request, response);
            break;
          case "AddAppointment":
            AddAppointment(request, response);
            break;
          case "CheckTodayIsTrue":
            CheckTodayIsTrue(request, response);
            break;
          case "checkSamePhoneRegisterCountOneDay":
            checkSamePhoneRegisterCountOneDay(request, response);
            break;
          case "GetServerTimes":
            GetServerTimes(request, response);
            break;
          case "GetConfigAppointmentTimeLimit":
            GetConfigAppointmentTimeLimit(request, response);
            break;
          case "GetRegisterPriceByDocPostTitle":
            GetRegisterPriceByDocPostTitle(request, response);
            break;
          case "RegisterPayByAppointment": //预约挂号（挂号诊间支付）
            RegisterPayByAppointment(request, response);
            break;
        }
      }
      catch (Exception ex)
      {
        // Any exception that a handler does not catch itself is logged with the class name. It is
        // then replaced by a generic exception that carries no inner exception, so the original
        // message does not reach the caller. AddAppointment and CheckTodayIsTrue catch their own
        // errors and report them in errMsg instead.
        ErrorLog.AddErrorLog("1", ex, GetType().Name);
        throw new Exception("出现错误");
      }
    }

    /// <summary>
    /// Forwards the appointment payment fields to the web-service wrapper. Its JSON string is
    /// returned unchanged as PatInfoJson.
    /// </summary>
    private void RegisterPayByAppointment(HttpRequest request,HttpResponse response)
    {
      var zyXmlAjaxGet = new ZYXmlAjaxGet(this.request);
      var zyXmlAjaxSend = new ZYXmlAjaxSend();

      string hospitalCode = zyXmlAjaxGet.GetTextValue("hospitalCode");
      string Amount = zyXmlAjaxGet.GetTextValue("Amount");
      string DocSysId = zyXmlAjaxGet.GetTextValue("DocSysId");
      string DeptId = zyXmlAjaxGet.GetTextValue("DeptId");
      string RegisterClassId = zyXmlAjaxGet.GetTextValue("RegisterClassId");
      string OutPatId = zyXmlAjaxGet.GetTextValue("OutPatId");
      // Convert.ToDateTime throws FormatException on an unparsable RegisterTime. That exception
      // ends in the constructor's generic error before anything is sent.
      DateTime RegisterTime = Convert.ToDateTime(zyXmlAjaxGet.GetTextValue("RegisterTime"));
      string ArsRegisterId = zyXmlAjaxGet.GetTextValue("ArsRegisterId");
      string PageUrl = zyXmlAjaxGet.GetTextValue("PageUrl");

      var webSericeForBaiLing = new WebSericeForBaiLing(hisDataObj);
      string patInfoJson = webSericeForBaiLing.RegisterPayByAppointment(hospitalCode, OutPatId,Amount, DocSysId, DeptId, RegisterClassId, RegisterTime, ArsRegisterId, PageUrl);

      zyXmlAjaxSend.AddTextParam("PatInfoJson", patInfoJson);
      zyXmlAjaxSend.Send(response);
    }

    /// <summary>
    /// Returns the price and class data for one doctor. When the query returns no table or no rows,
    /// the client receives PriceFirst 0, PriceSecond 0 and two empty ids.
    /// </summary>
    private void GetRegisterPriceByDocPostTitle(HttpRequest request, HttpResponse response)
    {
      var zyXmlAjaxGet = new ZYXmlAjaxGet(this.request);
      var zyXmlAjaxSend = new ZYXmlAjaxSend();
      string DocSysId = zyXmlAjaxGet.GetTextValue("DocSysId");
      var patAppointmentInfoBll = new PatAppointmentInfoBll(hisDataObj);
      DataSet ds = patAppointmentInfoBll.GetRegisterPriceByDocPostTitle(DocSysId);
      decimal PRICE_FIRST = 0;
      decimal PRICE_SECOND = 0;
      string POST_TITLE_ID = "";
      string REGISTER_CLASS_ID = "";
      if (ds != null && ds.Tables.Count > 0)
      {
        if (ds.Tables[0] != null && ds.Tables[0].Rows.Count > 0)
        {
          // Convert.ToDecimal throws InvalidCastException on a DBNull price. That exception
          // reaches the constructor's catch.
          PRICE_FIRST = Convert.ToDecimal(ds.Tables[0].Rows[0]["PRICE_FIRST"]);
          PRICE_SECOND = Convert.ToDecimal(ds.Tables[0].Rows[0]["PRICE_SECOND"]);
          POST_TITLE_ID = ds.Tables[0].Rows[0]["POST_TITLE_ID"].ToString();
          REGISTER_CLASS_ID = ds.Tables[0].Rows[0]["REGISTER_CLASS_ID"].ToString();
        }
      }
      zyXmlAjaxSend.AddTextParam("PriceFirst", PRICE_FIRST.ToString("G0"));
      zyXmlAjaxSend.AddTextParam("PriceSecond", PRICE_SECOND.ToString("G0"));
      zyXmlAjaxSend.AddTextParam("PostTitleId", POST_TITLE_ID);
      zyXmlAjaxSend.AddTextParam("RegisterClassId", REGISTER_CLASS_ID);
      zyXmlAjaxSend.Send(response);
    }

    private void GetServerTimes(HttpRequest request, HttpResponse response)
    {
      var zyXmlAjaxGet = new ZYXmlAjaxGet(this.request);
      var zyXmlAjaxSend = new ZYXmlAjaxSend();

      // The time comes from hisDataObj.DateTimeNow, not from DateTime.Now on the web server. It
      // uses a fixed 24-hour format, for example 2012-08-21 08:30:00.
      zyXmlAjaxSend.AddTextParam("serverTimes", hisDataObj.DateTimeNow.ToString("yyyy-MM-dd HH:mm:ss"));
      zyXmlAjaxSend.Send(response);
    }

    private void GetConfigAppointmentTimeLimit(HttpRequest request, HttpResponse response)
    {
      var zyXmlAjaxGet = new ZYXmlAjaxGet(this.request);
      var zyXmlAjaxSend = new ZYXmlAjaxSend();

      // An empty IsOpen setting is replaced by 0.
      string isOpenConfig = ConfigARS.GetConfigValueForValue("AppointmentTimeLimit", "IsOpen");
      isOpenConfig = isOpenConfig != ""? isOpenConfig : "0";
      // The default window, 00:00:00 to 06:30:00, is sent whenever IsOpen is anything other than
      // exactly 1. When IsOpen is 1, both bounds are read from config and sent as stored, even if
      // a bound is empty.
      string limitStartTime = "00:00:00";
      string limitEndTime = "06:30:00";
      if (isOpenConfig == "1")
      {
        limitStartTime = ConfigARS.GetConfigValueForValue("AppointmentTimeLimit", "LimitStartTime");
        limitEndTime = ConfigARS.GetConfigValueForValue("AppointmentTimeLimit", "LimitEndTime");
      }

      zyXmlAjaxSend.AddTextParam("IsOpenTimeLimit", isOpenConfig);
      zyXmlAjaxSend.AddTextParam("LimitStartTime", limitStartTime);
      zyXmlAjaxSend.AddTextParam("LimitEndTime", limitEndTime);
      // The server time travels in the same response as the window, so both values come from one
      // request.
      zyXmlAjaxSend.AddTextParam("serverTimes", hisDataObj.DateTimeNow.ToString("yyyy-MM-dd HH:mm:ss"));
      zyXmlAjaxSend.Send(response);
    }

    /// <summary>
    /// 校验就诊卡号
    /// </summary>
    /// <param name="request"></param>
    /// <param name="response"></param>
    void CheckPatCard(HttpRequest request, HttpResponse response)
    {

      var zyXmlAjaxGet = new ZYXmlAjaxGet(request);
      var zyXmlAjaxSend = new ZYXmlAjaxSend();
      string patCardCode = zyXmlAjaxGet.GetTextValue("PatCardCode");

      var cardState = "";
      var outPatCode = "";
      var patAppointmentInfoBll = new PatAppointmentInfoBll(hisDataObj);
      // When no card row is found, cardState and outPatCode are both sent as empty strings. An
      // empty cardState therefore means no card was found, which is distinct from the listed
      // status codes.
      DataSet ds = patAppointmentInfoBll.CheckPatCard(patCardCode);
      if (ds != null && ds.Tables.Count > 0)
      {
        if (ds.Tables[0] != null && ds.Tables[0].Rows.Count > 0)
        {
          cardState = ds.Tables[0].Rows[0]["CARD_STATUS"].ToString();
          outPatCode = ds.Tables[0].Rows[0]["OUT_PAT_ID"].ToString();
        }
      }

      zyXmlAjaxSend.AddTextParam("cardState", cardState);//0 未发送 1已发放 2已挂失状态 3已经作废
      zyXmlAjaxSend.AddTextParam("outPatCode", outPatCode);
      zyXmlAjaxSend.Send(response);
    }

    /// <summary>
    /// 当天同一手机号挂号不能超过2次。
    /// </summary>
    /// <param name="request"></param>
    /// <param name="response"></param>
    void checkSamePhoneRegisterCountOneDay(HttpRequest request, HttpResponse response)
    {

      var zyXmlAjaxGet = new ZYXmlAjaxGet(this.request);
      var zyXmlAjaxSend = new ZYXmlAjaxSend();

      string phoneNum = zyXmlAjaxGet.GetTextValue("phoneNum");
      BDataEffectivenessValidationFace BdevFace = new BDataEffectivenessValidationFace(hisDataObj);
      // The limit check takes the phone number and an empty second argument. A false result is
      // sent as -1 and a true result as 1, with no message.
      if (!BdevFace.checkSamePhoneRegisterCountOneDay(phoneNum, ""))
      {
        zyXmlAjaxSend.AddTextParam("result", "-1");
        zyXmlAjaxSend.Send(response);
      }
      else
      {
        zyXmlAjaxSend.AddTextParam("result", "1");
        zyXmlAjaxSend.Send(response);
      }
    }

    /// <summary>
    /// 数据有效性验证
    /// </summary>
    /// <param name="request"></param>
    /// <param name="response"></param>
    void DataEffectivenessValidation(HttpRequest request, HttpResponse response)
    {       
      var zyXmlAjaxGet = new ZYXmlAjaxGet(this.request);
      var zyXmlAjaxSend = new ZYXmlAjaxSend();
      RegisterInfo registerInfo = new RegisterInfo();// 预约挂号表--作为参数穿传入

      BDataEffectivenessValidationFace BdevFace = new BDataEffectivenessValidationFace(hisDataObj);
      var message = "";// 错误调试的信息
      string type = zyXmlAjaxGet.GetTextValue("type");//类型是根据挂号时间的
      registerInfo.DocId = zyXmlAjaxGet.GetTextValue("doctorId");//  医生ID段信息
      registerInfo.DeptId = zyXmlAjaxGet.GetTextValue("depatmentId");//  科室ID段信息
      registerInfo.RegisterCardId = zyXmlAjaxGet.GetTextValue("RegisterCardId");//  卡序号ID段信息
      registerInfo.IdCard = zyXmlAjaxGet.GetTextValue("IdCard");//  VARCHAR2(30) 病人身份证号
      // The date and time parts are joined with a space and parsed with the server's current
      // culture. An empty or malformed part throws FormatException, which ends in the
      // constructor's generic error.
      registerInfo.RegisterTime2 = DateTime.Parse(zyXmlAjaxGet.GetTextValue("dutyDate") + " " + zyXmlAjaxGet.GetTextValue("dutyTime"));//注册时间2012-08-21 08:30
      registerInfo.TimeDianId = zyXmlAjaxGet.GetTextValue("myRadioId");//点信息

      // 数据有效性验证
      var resultSet = BdevFace.checkDataEffectivenessValidation(new FPatInfo(hisDataObj), type, registerInfo, ref message);


      // The validator fills message through the ref argument. result is 1 when validation passed
      // and 0 otherwise, and errMsg carries whatever text the validator set.
      zyXmlAjaxSend.AddTextParam("result", resultSet ? "1" : "0");
      zyXmlAjaxSend.AddTextParam("errMsg", message);//提示信息如果操作成功返回空
      zyXmlAjaxSend.Send(response);
    }

    /// <summary>
    /// Passes the user and hospital identifiers to the web-service wrapper. Its JSON is sent back
    /// unparsed as PatInfoJson.
    /// </summary>
    void GetPatInfo(HttpRequest request, HttpResponse response)
    {
      var zyXmlAjaxGet = new ZYXmlAjaxGet(this.request);
      var zyXmlAjaxSend = new ZYXmlAjaxSend();

      string userId = zyXmlAjaxGet.GetTextValue("userId");
      string userCode = zyXmlAjaxGet.GetTextValue("userCode");
      string hospitalCode = zyXmlAjaxGet.GetTextValue("hospitalCode");//PIT_HOSPITAL-->ID

      var webSericeForBaiLing = new WebSericeForBaiLing(hisDataObj);
      string patInfoJson = webSericeForBaiLing.GetPatInfo(userId, userCode, hospitalCode);

      zyXmlAjaxSend.AddTextParam("PatInfoJson", patInfoJson);
      zyXmlAjaxSend.Send(response);
    }

    /// <summary>
    /// Same pattern as GetPatInfo: the patient id and hospital code go to the wrapper, and its JSON
    /// is returned unparsed as PatCardJson.
    /// </summary>
    void GetPatCard(HttpRequest request, HttpResponse response)
    {
      var zyXmlAjaxGet = new ZYXmlAjaxGet(this.request);
      var zyXmlAjaxSend = new ZYXmlAjaxSend();

      string usersPatientId = zyXmlAjaxGet.GetTextValue("usersPatientId");
      string hospitalCode = zyXmlAjaxGet.GetTextValue("hospitalCode");
      var webSericeForBaiLing = new WebSericeForBaiLing(hisDataObj);
      string patCardJson = webSericeForBaiLing.GetPatCard(usersPatientId, hospitalCode);


      zyXmlAjaxSend.AddTextParam("PatCardJson", patCardJson);
      zyXmlAjaxSend.Send(response);
    }

    /// <summary>
    /// Books an appointment from the phone client. Every error raised inside the try block,
    /// including the account and system checks and any parse failure, is caught and returned as
    /// result 0 with the exception message. These errors therefore never reach the constructor's
    /// catch.
    /// </summary>
    void AddAppointment(HttpRequest request, HttpResponse response)
    {
      var zyXmlAjaxGet = new ZYXmlAjaxGet(request);
      var zyXmlAjaxSend = new ZYXmlAjaxSend();

      PatAppointmentInfoBll PatAppointmentInfoFace = new PatAppointmentInfoBll(hisDataObj);//预约挂号对外接口
      BDataEffectivenessValidationFace CheckingFace = new BDataEffectivenessValidationFace(hisDataObj);
      FPatInfo newOutpatientFace = new FPatInfo(hisDataObj);
      string errMsg = "";

      try
      {
        // docId serves two roles. It is the operator's system user id for the account lookup, and
        // it is also stored below as the booked doctor's id.
        string operatorDocId = zyXmlAjaxGet.GetTextValue("docId");
        if (hisDataObj == null)
        {
          hisDataObj = new HISDataObj();
        }
        var systemUser = GetSysUser(operatorDocId);
        if (systemUser == null)
        {
          throw new Exception("获取工作人员系统账号信息模型失败！");
        }
        if (systemUser.IsInvalid)
        {
          throw new Exception("工作人员系统账号信息已经作废！");
        }
        // The account's hospital id is written onto the shared hisDataObj before the system check
        // and the inserts, which are all given this object.
        hisDataObj.HospitalId = systemUser.HospitalId;

        // CheckIsTrueMessageSend must return exactly OK. Any other string is thrown as the
        // exception message and so becomes errMsg.
        string checkIsTrueResult = CheckingFace.CheckIsTrueMessageSend();

        if (!checkIsTrueResult.Equals("OK")) 
        {
          throw new Exception(checkIsTrueResult);
        }

        RegisterInfo regInfo = new RegisterInfo();

        //插入 REGISTER_BOOK_ARS INBOUND

        regInfo.IdCard = zyXmlAjaxGet.GetTextValue("IdCard");         //IN NVARCHAR2 身份证号
        regInfo.DocId = zyXmlAjaxGet.GetTextValue("docId");      //IN nvarchar2 医生ID
        regInfo.RegisterTime = "41";            //IN nvarchar2 病人建议选择 
        // The appointment is stamped with hisDataObj.DateTimeNow, not with a time sent by the
        // client.
        regInfo.AppointTime = hisDataObj.DateTimeNow;       //IN Date 服务器时间 
        regInfo.AppointorMobile = zyXmlAjaxGet.GetTextValue("AppointorMobile");      //IN NVARCHAR2   
        regInfo.TimeDian = zyXmlAjaxGet.GetTextValue("myTimeForArs");          //IN nvarchar2 
        regInfo.TimeDianId = zyXmlAjaxGet.GetTextValue("myRadioId");        //IN nvarchar2 
        // The date and the time-point text are joined with a space, for example 2012-08-21 and
        // 08:30. A malformed result makes Convert.ToDateTime throw, which is caught below as
        // result 0.
        regInfo.RegisterTime2 = Convert.ToDateTime(zyXmlAjaxGet.GetTextValue("registerDateTime") + " " + regInfo.TimeDian);      //IN Date REGISTER_BOOK  
        regInfo.RegisterCardId = zyXmlAjaxGet.GetTextValue("registerCardId");     //NVARCHAR2
        regInfo.RelationShip = "0";
        // An empty or non-numeric appointmentTypeId makes Convert.ToInt32 throw FormatException,
        // which is reported as result 0.
        regInfo.AppointTypeId = Convert.ToInt32(zyXmlAjaxGet.GetTextValue("appointmentTypeId"));       //IN number 预约业务类型 ： 0 预约挂号  1预约检查 2预约检验
        regInfo.RegisterAddress = "";      //IN NVARCHAR2 
        regInfo.RegisterHomePhone = "";   //IN nvarchar2 
        regInfo.RegisterMobile = zyXmlAjaxGet.GetTextValue("AppointorMobile");      //NVARCHAR2
        regInfo.RegisterUnit = "";       //nvarchar2 
        regInfo.RegisterPro = "";
        regInfo.RegisterBirth = "";
        regInfo.AppointmentSource = 15;     //CHAR 预约挂号来源 1 电子预约挂号 2 自助挂号机 3 预约挂号注册 4 预约诊间支付 5 预约挂号处理 6 预约住院处理 7预约会诊处理 8 诊间支付挂号 9 诊间支付划价 10 诊间支付计费 11 诊间支付
        //12 诊间预约挂号确认 13 诊间预约挂号注册 14 诊间预约挂号处理 15 手机预约挂号



        string tmpSex;
        // When a card id is given, it must match exactly one row, and that row supplies OutPatId.
        // Zero rows or several rows each stop the booking with result 0 and a message. When no
        // card id is given, OutPatId is set to -1.
        if (!string.IsNullOrEmpty(regInfo.RegisterCardId))
        {
          var patAppointmentInfoBll = new PatAppointmentInfoBll(hisDataObj);
          DataSet dss = patAppointmentInfoBll.getInfoByCardId(regInfo.RegisterCardId);

          if (dss.Tables[0].Rows.Count == 1)
          {
            regInfo.OutPatId = dss.Tables[0].Rows[0]["OUT_PAT_ID"].ToString();
          }
          else if (dss.Tables[0].Rows.Count == 0)
          {
            zyXmlAjaxSend.AddTextParam("result", "0");
            zyXmlAjaxSend.AddTextParam("errMsg", "没找到有效的就诊卡信息");
            zyXmlAjaxSend.Send(response);
            return;
          }
          else
          {
            zyXmlAjaxSend.AddTextParam("result", "0");
            zyXmlAjaxSend.AddTextParam("errMsg", "存在同卡号的就诊卡");
            zyXmlAjaxSend.Send(response);
            return;
          }
        }
        else
        {
          regInfo.OutPatId = "-1";
        }

        // Sex accepts either the Chinese character or the digit code, so 男 and 1 both store 1, and
        // 女 and 2 both store 2. Any other value is stored as an empty string.
        tmpSex = zyXmlAjaxGet.GetTextValue("sex");
        if (tmpSex == "男" || tmpSex == "1")
        {
          regInfo.RegisterSex = "1";
        }
        else if (tmpSex == "女" || tmpSex == "2")
        {
          regInfo.RegisterSex = "2";
        }
        else
        {
          regInfo.RegisterSex = "";
        }
        regInfo.RegisterName = zyXmlAjaxGet.GetTextValue("registerName");
        bool resultSet = PatAppointmentInfoFace.CheckTodayIsTrue("", regInfo.DocId, regInfo.RegisterTime2.ToString(), regInfo.TimeDianId, "",
                                                                regInfo.IdCard, regInfo.RegisterMobile, 15, systemUser.DeptId, regInfo.TimeDian, -1);
        // An empty card id takes the no-card insert path; any other value takes the has-card path.
        // In both paths only the text before the first | is sent, so a return of 1|abc reaches the
        // client as 1.
        if (regInfo.RegisterCardId == "")//卡序号
        {
          string resultValue = newOutpatientFace.InsertPatInfoForUnHasCard(regInfo, "0", "");
          zyXmlAjaxSend.AddTextParam("result", resultValue.Split('|')[0]);
          zyXmlAjaxSend.Send(response);
        }
        else
        {
          string resultValue = newOutpatientFace.InsertPatInfoForHasCard(regInfo, "0", "").Split('|')[0]; //预约挂号写入预约表
          zyXmlAjaxSend.AddTextParam("result", resultValue);
          zyXmlAjaxSend.Send(response);
        }
      }
      catch (Exception ex)
      {
        zyXmlAjaxSend.AddTextParam("result", "0");
        zyXmlAjaxSend.AddTextParam("errMsg", ex.Message);//提示信息如果操作成功返回空
        zyXmlAjaxSend.Send(response);
      }
    }

    /// <summary>
    /// Looks up a system user by id with SystemUserBL on the current hisDataObj. AddAppointment
    /// treats a null return, or an account marked invalid, as a failure.
    /// </summary>
    public SystemUser GetSysUser(string systemUserId)
    {
      var systemUserBl = new SystemUserBL(hisDataObj);
      var systemUser = systemUserBl.GetSystemUserById(systemUserId);
      return systemUser;
    }

    /// <summary>
    /// Checks whether the patient may book this slot. visitDeptId is passed as both the visit and
    /// the second department argument, the date is dutyDate alone, and 15 is the source code. An
    /// exception from the check is sent as result 0 with its message rather than reaching the
    /// constructor's catch.
    /// </summary>
    void CheckTodayIsTrue(HttpRequest request, HttpResponse response)
    {
      var zyXmlAjaxGet = new ZYXmlAjaxGet(this.request);
      var zyXmlAjaxSend = new ZYXmlAjaxSend();

      bool resultset = false;
      string error = "";
      string visitDeptId = zyXmlAjaxGet.GetTextValue("depatmentId");
      string docId = zyXmlAjaxGet.GetTextValue("doctorId");
      string registerTime = zyXmlAjaxGet.GetTextValue("dutyDate");
      string IdCard = zyXmlAjaxGet.GetTextValue("IdCard");
      string phoneNumber = zyXmlAjaxGet.GetTextValue("phoneNum");
      string myRadioId = zyXmlAjaxGet.GetTextValue("myRadioId");

      PatAppointmentInfoBll PatAppointmentInfoFace = new PatAppointmentInfoBll(hisDataObj);

      try
      {
        resultset = PatAppointmentInfoFace.CheckTodayIsTrue(visitDeptId, docId, registerTime, myRadioId, "", IdCard, phoneNumber, 15, visitDeptId, "", -1);
      }
      catch (Exception ex)
      {
        error = ex.Message;
      }

      zyXmlAjaxSend.AddTextParam("result", resultset ? "1" : "0");
      zyXmlAjaxSend.AddTextParam("errMsg", error);
      zyXmlAjaxSend.Send(response);
    }

  }
}

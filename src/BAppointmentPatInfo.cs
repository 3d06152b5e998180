/*
 * Serves the outpatient appointment screens from one web request: the constructor reads the "para"
 * request parameter and runs exactly one handler. Each handler reads its inputs through
 * ZYXmlAjaxGet, calls a business object (mostly PatAppointmentInfoBll or ARS.FPatInfo) built on
 * the shared hisDataObj, and writes its answer through ZYXmlAjaxSend to the captured response. The
 * two booking handlers, with and without a card, run the same gate sequence: load the staff
 * account, set hisDataObj.HospitalId, validate, reject duplicates, check the chosen slot, count
 * remaining numbers with GetAppointTimePoint, and only then insert. The other handlers are
 * lookups, statistics, exports and notice-file reads and writes. Any exception escaping a handler
 * is logged and replaced by one generic exception.
 */
using System;
using System.Web;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml;
using System.Drawing.Imaging;
using System.Text.RegularExpressions;


using Common;

using transfer.com.solviria.transfer.request.patientinfo.service;
using transfer.com.solviria.transfer.request.patientinfo.param;
using transfer.com.solviria.transfer.request;
using transfer.com.solviria.transfer.request.patientinfo;
using ZyArsEncryption.Encryption;

namespace IXRANOR
{
    /// <summary>
    /// Request dispatcher for appointment and patient lookups; all work happens inside the
    /// constructor, so creating an instance is what answers the request.
    /// </summary>
    public class BAppointmentPatInfo : Common.AbstractBound
    {

        /// <summary>
        /// Kept from the page so every handler can read inputs and send its reply without reaching
        /// back into the page object.
        /// </summary>
        private readonly HttpRequest request;
        private readonly HttpResponse response;

        #region Constructor
        /// <summary>
        /// constructor
        /// </summary>
        /// <param name="page"></param>
        public BAppointmentPatInfo(Common.AbstractSubPage page)
            : base(page)
        {
            // The request and response must be captured before the switch runs, because every
            // handler reads these fields rather than the page.
            request = page.Request;
            response = page.Response;
            // Handlers may throw from parsing, missing rows or failed lookups; the catch below
            // turns all of them into one logged error.
            try
            {
                // Only one handler runs per request, chosen by the exact, case-sensitive value of
                // "para".
                switch (page.Request.Params["para"])
                {
                    case "InsertPatInfoForUnHasCard":
                        InsertPatInfoForUnHasCard();
                        break;
                    case "InsertPatInfoForHasCard":
                        InsertPatInfoForHasCard();
                        break;
                    case "SelectASInfo":
                        SelectASInfo();
                        break;
                    case "SelectInfoById":
                        SelectInfoById();
                        break;
                    case "SelectAPCount":
                        SelectAPCount();
                        break;
                    case "UpdateAppoint":
                        UpdateAppoint();
                        break;
                    case "GetNoCardInfoByRegisterId":
                        GetNoCardInfoByRegisterId();
                        break;
                    case "RegisterNoCardToCard":
                        RegisterNoCardToCard();
                        break;
                    case "GetAppointmentType":
                        GetAppointmentType();
                        break;
                    case "SelectInfoByCardId":
                        SelectInfoByCardId();
                        break;
                    case "SelectPatInfoByCardId":
                        SelectPatInfoByCardId();
                        break;
                    case "SelectInfoByOutPatId":
                        SelectInfoByOutPatId();
                        break;
                    case "SelectZyPatInfoByPatInHosId":
                        SelectZyPatInfoByPatInHosId();
                        break;
                    case "GetCardIdByInPatId":       // 通过inPatId 查询cardId
                        GetCardIdByInPatId();
                        break;
                    case "SelectAppointTypeCount":
                        SelectAppointTypeCount();
                        break;
                    case "SelectBreakAppointmentCount":
                        SelectBreakAppointmentCount();
                        break;
                    case "GetAppointDept":
                        GetAppointDept();
                        break;
                    case "GetAppointDoc":
                        GetAppointDoc();
                        break;
                    case "GetAppointUserNotice":
                        GetAppointUserNotice();
                        break;
                    case "SaveAppointUserNotice":
                        SaveAppointUserNotice();
                        break;
                    case "SelectASInfoNew":
                        SelectASInfoNew();
                        break;
                    case "GetpPatInfoByRegisterId":
                        GetpPatInfoByRegisterId();
                        break;
                    case "SaveMessage":
                        SaveMessage();
                        break;
                    case "GetMessage":
                        GetMessage();
                        break;
                    case "RegularSMSending":
                        RegularSMSending();
                        break;
                    // An unknown or missing "para" value does nothing, and no response body is
                    // written.
                    default:
                        break;
                }
            }
            catch (Exception ex)
            {
                // The full exception is written to the error log under this type's name; the
                // caller only receives the generic message "出现错误", so the details are available
                // only in the log.
                ZYARSDAL.ErrorLog.AddErrorLog("1", ex, this.GetType().Name);
                throw new Exception("出现错误");
            }
        }
        #endregion


        /// <summary>
        /// Triggers a bulk SMS send through FPatInfo and reports "1" or "0"; the parsed request
        /// object is not read.
        /// </summary>
        private void RegularSMSending()
        {
            ZYUtilTools.ZYXmlAjaxGet aj = new ZYUtilTools.ZYXmlAjaxGet(request);
            ZYUtilTools.ZYXmlAjaxSend ajsend = new ZYUtilTools.ZYXmlAjaxSend();
            ARS.FPatInfo fpatinfo = new ARS.FPatInfo(this.hisDataObj);
            // The boolean from SendSMS is mapped to the text flag the page expects: true gives
            // "1", anything else gives "0".
            bool result = fpatinfo.SendSMS();
            ajsend.AddTextParam("result", result == true ? "1" : "0");
            ajsend.Send(response);
        }

        /// <summary>
        /// Stores a free-text message taken from the "txtMessage" field and returns "1" when the
        /// business layer reports success, otherwise "0".
        /// </summary>
        private void SaveMessage()
        {
            ZYUtilTools.ZYXmlAjaxGet aj = new ZYUtilTools.ZYXmlAjaxGet(request);
            ZYUtilTools.ZYXmlAjaxSend ajsend = new ZYUtilTools.ZYXmlAjaxSend();
            string txtMessage = aj.GetTextValue("txtMessage");

            PatAppointmentInfoBll pai = new PatAppointmentInfoBll(this.hisDataObj);
            bool result = pai.saveMessage(txtMessage);

            ajsend.AddTextParam("result", result == true ? "1" : "0");

            ajsend.Send(response);
        }


        /// <summary>
        /// Returns every row matching the card id as the collection "dt"; the handler assumes the
        /// business call returns a DataSet with at least one table.
        /// </summary>
        private void SelectInfoByCardId()
        {
            ZYUtilTools.ZYXmlAjaxGet aj = new ZYUtilTools.ZYXmlAjaxGet(request);
            ZYUtilTools.ZYXmlAjaxSend ajsend = new ZYUtilTools.ZYXmlAjaxSend();
            string cardId = aj.GetTextValue("cardId");
            PatAppointmentInfoBll pai = new PatAppointmentInfoBll(this.hisDataObj);
            DataSet ds = pai.getInfoByCardId(cardId);
            // Only the first table of the result is sent; an empty table still produces a valid,
            // empty "dt" collection.
            ajsend.AddCollectParam("dt", ds.Tables[0]);
            ajsend.Send(response);
        }
        /// <summary>
        /// Looks up one outpatient by card id and returns it as JSON with its name and ID number
        /// masked; "result" is "1" only when a patient was found.
        /// </summary>
        private void SelectPatInfoByCardId()
        {
            string result = "0";
            ZYUtilTools.ZYXmlAjaxGet aj = new ZYUtilTools.ZYXmlAjaxGet(request);
            ZYUtilTools.ZYXmlAjaxSend ajsend = new ZYUtilTools.ZYXmlAjaxSend();
            string cardId = aj.GetTextValue("cardId");
            PatAppointmentInfoBll pai = new PatAppointmentInfoBll(this.hisDataObj);
            Model.OutPAT PatInfo = pai.GetPatInfoByCardId(cardId);
            // When no patient matches, no masking runs, "result" stays "0", and the JSON
            // serializer writes the literal "null" for jsonStr.
            if (PatInfo != null)
            {
                PatInfo.PatName = OutPatNameHide(PatInfo.PatName);
                PatInfo.PatIdcard = IDCardHide(PatInfo.PatIdcard);

                // Any SexName other than the exact male label, including empty or null, becomes
                // "women".
                if (PatInfo.SexName == "男")
                {
                    PatInfo.Sex = "men";
                }
                else
                {
                    PatInfo.Sex = "women";
                }

                result = "1";
            }

            // The whole Model.OutPAT object is serialized, so every public property reaches the
            // page, including those not masked above.
            string JsonStr = Newtonsoft.Json.JsonConvert.SerializeObject(PatInfo);
            ajsend.AddTextParam("jsonStr", JsonStr);
            ajsend.AddTextParam("result", result);

            ajsend.Send(response);
        }

        /// <summary>
        /// 患者姓名隐身
        /// </summary>
        /// <param name="outPatName">患者姓名</param>
        /// <returns>姓名隐身结果</returns>
        private string OutPatNameHide(string outPatName)
        {
            // Builds the star run one character at a time; a one-character or empty name skips
            // both branches and returns "", and a null name throws on Length.
            string name = "";
            string nameXingHao = "";
            int len = 0;
            // Masks a patient name, keeping only its edge characters.
            if (outPatName.Length > 1)
            {
                //如果超过两个字，保留第一位和最后一位，中间用星号代替 
                if (outPatName.Length > 2)
                {
                    len = outPatName.Length - 2;
                    for (int i = 0; i < len; i++)
                    {
                        nameXingHao += "*";
                    }
                    // Example: a five-character name "ABCDE" has len 3, so the result is "A***E",
                    // the same length as the input.
                    name = outPatName.Substring(0, 1) + nameXingHao + outPatName.Substring(outPatName.Length - 1, 1);
                }
                //如果文两个字，第一个字不变，第二个字用星号代替
                else
                {
                    len = outPatName.Length - 1;
                    for (int i = 0; i < len; i++)
                    {
                        nameXingHao += "*";
                    }
                    // Example: the two-character name "AB" gives len 1 and the result "A*".
                    name = outPatName.Substring(0, 1) + nameXingHao;
                }

            }


            return name;
        }

        /// <summary>
        /// 身份证隐藏
        /// </summary>
        /// <param name="card">身份证</param>
        /// <returns>隐藏后的身份证</returns>
        private string IDCardHide(string card)
        {
            // Handles only the two ID card lengths; any other length, including empty, returns "",
            // and a null card throws on Length.
            string xingAfterCard = "";
            if (card.Length == 18)
            {
                // For 18 characters: the first 5, then 11 stars, then characters 16 and 17, so the
                // output is also 18 characters long.
                xingAfterCard = card.Substring(0, 5) + "***********" + card.Substring(16, 2);
            }
            if (card.Length == 15)
            {
                // For 15 characters: the first 4, then 8 stars, then the last 3 (positions 12 to
                // 14), again keeping the total at 15.
                xingAfterCard = card.Substring(0, 4) + "********" + card.Substring(12, 3);
            }

            return xingAfterCard;
        }

        /// <summary>
        /// Books an appointment for a patient without a card. Reply codes: "1" or "0" from the
        /// insert, "2" when an existing booking matches the ID number, doctor and time, "3" when
        /// the slot is closed or has no numbers left, and "4" when validation fails. Every
        /// non-insert reply carries registerId "-1".
        /// </summary>
        private void InsertPatInfoForUnHasCard()
        {
            ZYUtilTools.ZYXmlAjaxGet aj = new ZYUtilTools.ZYXmlAjaxGet(request);
            ZYUtilTools.ZYXmlAjaxSend ajsend = new ZYUtilTools.ZYXmlAjaxSend();

            Model.AppointmentRegister.RegisterInfo register = new Model.AppointmentRegister.RegisterInfo();
            register.RegisterName = aj.GetTextValue("registerName");
            register.IdCard = aj.GetTextValue("IdCard");
            register.RegisterSex = aj.GetTextValue("registerSex");
            register.RegisterBirth = aj.GetTextValue("registerBirth");
            register.RegisterPro = "";
            register.RegisterAddress = aj.GetTextValue("registerAddress");
            register.RegisterUnit = aj.GetTextValue("registerUnit");
            register.RegisterMobile = aj.GetTextValue("registerMobile");
            register.RegisterHomePhone = aj.GetTextValue("registerHomePhone");
            register.DocId = aj.GetTextValue("docId");
            register.DeptId = aj.GetTextValue("deptId");
            register.RegisterTime = aj.GetTextValue("registerTime");
            register.TimeDian = aj.GetTextValue("myTimeForArs");
            register.TimeDianId = aj.GetTextValue("myRadioId");
            register.AppointTime = DateTime.Now;
            // The booking time is the date from "registerDateTime", a space, and the slot time
            // from "myTimeForArs", for example a date followed by "09:30". Convert.ToDateTime
            // throws if either part is malformed.
            register.RegisterTime2 = Convert.ToDateTime(aj.GetTextValue("registerDateTime") + " " + register.TimeDian);
            // "appointMentSource" must be an integer string; a missing or blank value makes
            // Convert.ToInt32 throw before any checks run.
            register.AppointmentSource = Convert.ToInt32(aj.GetTextValue("appointMentSource"));
            register.aptReason = aj.GetTextValue("aptReasonUnCard");   // 预约原因
            // The end time is always parsed, even when the switch on IsOpenAptTimeEnd later
            // replaces it with the current time, so a malformed "selTimeNoCardEnd" throws either
            // way.
            register.AppointTimeEnd = Convert.ToDateTime(aj.GetTextValue("registerDateTime") + " " + aj.GetTextValue("selTimeNoCardEnd"));   // 预约结束时间

            // 增加逻辑如果DeptId为-1时，使用DocId去查询对应的科室编号
            if (register.DeptId == "-1")
            {
                // A department id of "-1" means none was chosen, so the department comes from the
                // doctor's staff account; this assumes the doctor id resolves to an account.
                Common.SystemUserBL sysBll = new Common.SystemUserBL(hisDataObj);
                Model.SystemUser sysUser = sysBll.GetSystemUserById(register.DocId);
                register.DeptId = sysUser.DeptId;
            }
            // The session user becomes the operator by default; sources 35 and 10 below overwrite
            // it with the operator value from the request.
            if (!string.IsNullOrEmpty(hisDataObj.UserSysId))
            {
                // 增加记录预约操作工号
                register.AppointmentOperator = hisDataObj.UserSysId;
            }

            //存储传递来的预约缴费状态---增加对自助机预约缴费功能的支持
            if (register.AppointmentSource == 35)
            {
                // For source 35 the operator comes from the request field instead of the session.
                register.AppointmentOperator = aj.GetTextValue("AppointmentOperator");
            }
            else if (register.AppointmentSource == 10)
            {
                register.AppointmentOperator = aj.GetTextValue("AppointmentOperator");
            }

            //增加医生预约功能选择预约来源
            string isOpenAddAppointmentSourceByHand = aj.GetTextValue("isOpenAddAppointmentSourceByHand");
            // When the doctor picked the source by hand, "appointmentSourceSelect" replaces the
            // source. This happens after the operator branches above, so those branches still see
            // the original source.
            if (isOpenAddAppointmentSourceByHand == "1")
            {
                register.AppointmentSource = Convert.ToInt32(aj.GetTextValue("appointmentSourceSelect"));
            }

            string phoneOrTel = aj.GetTextValue("phoneOrTel");

            // Defaults to "1" in case reading the field throws; the later validation and slot
            // checks run only while this value is "1".
            register.MzOrZyAppointment = "1";
            try
            {
                register.MzOrZyAppointment = aj.GetTextValue("MzOrZyAppointment");
            }
            catch (Exception)
            {

            }


            // Unless the end-time feature is switched on with the exact value "1", the end time is
            // replaced with the current time.
            string IsOpenAptTimeEnd = aj.GetTextValue("IsOpenAptTimeEnd");
            if (IsOpenAptTimeEnd != "1")
            {
                register.AppointTimeEnd = DateTime.Now;
            }

            //医生补录的预约记录标识
            string isFakeAppointMent = "0";
            // "1" marks a back-filled booking, which later skips the remaining-number count; any
            // exception while reading leaves "0".
            try
            {
                isFakeAppointMent = aj.GetTextValue("isFakeAppointMent");
            }
            catch (Exception)
            {
            }


            //生成新的HISDataObj 对象，指定正在处理预约业务的医生的所在院区的编号
            if (this.hisDataObj == null)
            {
                // Created with default(DateTime) only when no context exists, so the hospital id
                // can be set before FPatInfo is built.
                this.hisDataObj = new ZYUtilTools.HISDataObj(default(DateTime));
            }
            // The doctor's staff account decides the hospital; a missing or voided account throws,
            // and the constructor's catch turns that into the generic error.
            Model.SystemUser sysUserBean = this.GetSysUser(register.DocId);
            if (sysUserBean == null)
            {
                throw new Exception("获取工作人员系统账号信息模型失败！");
            }
            if (sysUserBean.IsInvalid == true)
            {
                throw new Exception("工作人员系统账号信息已经作废！");
            }
            // FPatInfo and the validator are constructed from hisDataObj after this assignment, so
            // the hospital id has to be set first.
            this.hisDataObj.HospitalId = sysUserBean.HospitalId;
            ARS.FPatInfo fpat = new ARS.FPatInfo(this.hisDataObj);

            BDataEffectivenessValidationFace dataEffect = new BDataEffectivenessValidationFace(this.hisDataObj);

            string message = "";
            // Validation mode "2" is used here for the no-card path; on failure its message is
            // returned in errMsg with result "4".
            if (register.MzOrZyAppointment == "1")
            {
                if (!dataEffect.checkDataEffectivenessValidation(fpat, "2", register, ref message))
                {
                    ajsend.AddTextParam("result", "4");
                    ajsend.AddTextParam("registerId", "-1");
                    ajsend.AddTextParam("errMsg", message);
                    ajsend.Send(response);
                    return;
                }
            }
            // An empty card id is passed, so duplicate detection relies on the ID number, doctor
            // and booking time; any returned row rejects the booking with "2".
            DataSet reData = fpat.CheckArsPats("", register.IdCard, register.DocId, register.RegisterTime2);
            if (reData != null && reData.Tables[0].Rows.Count > 0)
            {
                ajsend.AddTextParam("result", "2");
                ajsend.AddTextParam("registerId", "-1");
                ajsend.Send(response);
            }
            else
            {
                //加号预约也跟诊室挂钩--开启也可以加号
                if (register.MzOrZyAppointment == "1")
                {
                    // Returns the doctor's slot rows for the booking time; the per-slot flag then
                    // decides whether the slot chosen on the page may still take bookings.
                    DataSet checkds = fpat.CheckArsPats2(register.DocId, register.RegisterTime2.ToString(), register.AppointmentSource, sysUserBean.DeptId);
                    if (checkds != null && checkds.Tables[0].Rows.Count > 0)
                    {
                        // The filter text is built from TimeDianId, so it must be a value that
                        // forms a valid AUTO_ID comparison, and a matching row must exist because
                        // dr[0] is read without a length check.
                        DataRow[] dr = checkds.Tables[0].Select(" AUTO_ID=" + register.TimeDianId);
                        if (dr[0]["FALG_CAN_APPOINTMENT"].ToString() == "0")
                        {
                            ajsend.AddTextParam("result", "3");
                            ajsend.AddTextParam("registerId", "-1");
                            ajsend.Send(response);
                            return;
                        }
                    }
                }

                int count = 0;
                // Setting count to 1 makes the "count > 0" test pass, so back-filled bookings
                // bypass the remaining-number check.
                if (isFakeAppointMent == "1")
                {
                    //1代表通过，在医生工作站执行补录功能的情况下，会非正常方式导致预约数量跳过检查，这里不需要再次检查
                    //这里做特殊的处理
                    count = 1;
                }
                else
                {
                    // For source 35 the department is forced to the staff account's department
                    // before counting, and that same department is later passed to the insert.
                    if (register.AppointmentSource == 35)
                    {
                        //自助机不选择科室取一体机所在的科室
                        register.DeptId = sysUserBean.DeptId;
                    }
                    // The booking time is passed as both start and end, so the count covers only
                    // the cycle that contains that moment.
                    count = GetAppointTimePoint(register.DeptId, register.DocId, register.RegisterTime2.ToString(), register.RegisterTime2.ToString(), this.hisDataObj, register.AppointmentSource);
                }
                if (count > 0)
                {
                    // 调用门诊挂号服务器调用接口---办理自助预约挂号业务
                    //调用挂号接口先WebServices调用 之后再call XmlServer
                    string result = fpat.InsertPatInfoForUnHasCard(register, phoneOrTel, register.DeptId);
                    // Any status other than "1" is reported as "0", and the part after the first
                    // '|' is still returned as registerId.
                    ajsend.AddTextParam("result", result.Split('|')[0] == "1" ? "1" : "0");
                    ajsend.AddTextParam("registerId", result.Split('|')[1]);
                    ajsend.Send(response);
                }
                else
                {
                    // No remaining numbers in the slot, reported with the same "3" code as a
                    // closed slot.
                    ajsend.AddTextParam("result", "3");
                    ajsend.AddTextParam("registerId", "-1");
                    ajsend.Send(response);
                }
            }
        }

        /// <summary>
        /// Books an appointment for a cardholder. It follows the same sequence and reply codes as
        /// the no-card path, adds card-to-patient resolution with code "4", and for source 10
        /// optionally asks the HIS web service to create a clinic payment after the insert.
        /// </summary>
        private void InsertPatInfoForHasCard()
        {
            ZYUtilTools.ZYXmlAjaxGet aj = new ZYUtilTools.ZYXmlAjaxGet(request);
            ZYUtilTools.ZYXmlAjaxSend ajsend = new ZYUtilTools.ZYXmlAjaxSend();
            Model.AppointmentRegister.RegisterInfo register = new Model.AppointmentRegister.RegisterInfo();
            register.RegisterCardId = aj.GetTextValue("registerCardId");
            register.RegisterName = aj.GetTextValue("registerName");
            register.AppointorMobile = aj.GetTextValue("AppointorMobile");
            register.RelationShip = aj.GetTextValue("RelationShip");
            register.DocId = aj.GetTextValue("docId");
            register.DeptId = aj.GetTextValue("deptId");
            register.IdCard = aj.GetTextValue("IDNumber");
            register.RegisterTime = aj.GetTextValue("registerTime");
            register.AppointTime = DateTime.Now;
            register.TimeDian = aj.GetTextValue("myTimeForArs");
            register.TimeDianId = aj.GetTextValue("myRadioId");
            // The booking time combines the date and slot time the same way as in the no-card
            // path; appointmentTypeId on the next line must also be an integer string.
            register.RegisterTime2 = Convert.ToDateTime(aj.GetTextValue("registerDateTime") + " " + register.TimeDian);
            register.AppointTypeId = Convert.ToInt32(aj.GetTextValue("appointmentTypeId"));
            register.AppointmentSource = Convert.ToInt32(aj.GetTextValue("appointMentSource"));
            register.aptReason = aj.GetTextValue("aptReason");   // 预约原因
            register.AppointTimeEnd = Convert.ToDateTime(aj.GetTextValue("registerDateTime") + " " + aj.GetTextValue("selTimeCardEnd"));   // 预约结束时间

            //停诊挂号--生成停诊预约时使用
            string cycleId = "";
            // cycleId and workDate are optional; any exception while reading them leaves empty
            // strings, which are later passed to GetRegisterClassIdByDoc.
            try
            {
                cycleId = aj.GetTextValue("cycleId");
            }
            catch (Exception)
            {
            }
            //停诊挂号信息
            string workDate = "";
            // An unparseable work date stops at Convert.ToDateTime, so workDate keeps the raw
            // request text rather than the yyyy-MM-dd form.
            try
            {
                workDate = aj.GetTextValue("workDate");
                workDate = Convert.ToDateTime(workDate).ToString("yyyy-MM-dd");
            }
            catch (Exception)
            {
            }

            // 增加逻辑如果DeptId为-1时，使用DocId去查询对应的科室编号
            if (register.DeptId == "-1" || register.DeptId == "")
            {
                // An empty department is treated the same as "-1" here and resolved from the
                // doctor's account.
                Common.SystemUserBL sysBll = new Common.SystemUserBL(hisDataObj);
                Model.SystemUser sysUser = sysBll.GetSystemUserById(register.DocId);
                register.DeptId = sysUser.DeptId;
            }
            if (!string.IsNullOrEmpty(hisDataObj.UserSysId))
            {
                // 增加记录预约操作工号
                register.AppointmentOperator = hisDataObj.UserSysId;
            }
            //补充结束时间变量
            string IsOpenAptTimeEnd = aj.GetTextValue("IsOpenAptTimeEnd");
            if (IsOpenAptTimeEnd != "1")
            {
                register.AppointTimeEnd = DateTime.Now;
            }

            // 通过卡编号查询就诊编号
            if (!string.IsNullOrEmpty(register.RegisterCardId))
            {
                // The card must resolve to exactly one patient; zero rows and several rows each
                // stop the booking with result "4" and a matching errMsg.
                PatAppointmentInfoBll patAppoint = new PatAppointmentInfoBll(this.hisDataObj);
                DataSet dsPatInfo = patAppoint.getInfoByCardId(register.RegisterCardId);
                if (dsPatInfo.Tables[0].Rows.Count == 1)
                {
                    // OUT_PAT_ID from the single row identifies the patient for the insert and for
                    // the payment XML below.
                    register.OutPatId = dsPatInfo.Tables[0].Rows[0]["OUT_PAT_ID"].ToString();
                }
                else
                {
                    if (dsPatInfo.Tables[0].Rows.Count == 0)
                    {
                        ajsend.AddTextParam("result", "4");//存储过程加密状态4代表没找到有效的就诊卡
                        ajsend.AddTextParam("registerId", "-1");
                        ajsend.AddTextParam("errMsg", "没找到有效的就诊卡信息");
                        ajsend.Send(response);
                        return;
                    }
                    // Reached only when more than one row shares this card id.
                    ajsend.AddTextParam("result", "4");//存储过程加密状态4 存在同卡号的就诊卡
                    ajsend.AddTextParam("registerId", "-1");
                    ajsend.AddTextParam("errMsg", "存在同卡号的就诊卡");
                    ajsend.Send(response);
                    return;
                }
            }
            else
            {
                // Without a card id the patient id is set to "-1", and no card lookup is made.
                register.OutPatId = "-1";
            }

            //存储传递来的预约缴费状态---增加对自助机预约缴费功能的支持
            if (register.AppointmentSource == 35)
            {
                // For sources 35 and 10 the operator comes from the request, overriding the
                // session value set above.
                register.AppointmentOperator = aj.GetTextValue("AppointmentOperator");
            }
            else if (register.AppointmentSource == 10)
            {
                register.AppointmentOperator = aj.GetTextValue("AppointmentOperator");
            }

            //门诊住院预约挂号标识
            register.MzOrZyAppointment = "1";
            try
            {
                register.MzOrZyAppointment = aj.GetTextValue("MzOrZyAppointment");
            }
            catch (Exception)
            {

            }

            //增加医生预约功能选择预约来源
            string isOpenAddAppointmentSourceByHand = aj.GetTextValue("isOpenAddAppointmentSourceByHand");
            // The hand-picked source replaces the incoming one after the operator branches, so
            // those branches still see the original source.
            if (isOpenAddAppointmentSourceByHand == "1")
            {
                register.AppointmentSource = Convert.ToInt32(aj.GetTextValue("appointmentSourceSelect"));
            }

            //医生补录的预约记录标识
            string isFakeAppointMent = "0";
            try
            {
                isFakeAppointMent = aj.GetTextValue("isFakeAppointMent");
            }
            catch (Exception)
            {
            }

            string phoneOrTel = aj.GetTextValue("phoneOrTel");


            //生成新的HISDataObj 对象，指定正在处理预约业务的医生的所在院区的编号
            if (this.hisDataObj == null)
            {
                this.hisDataObj = new ZYUtilTools.HISDataObj(default(DateTime));
            }
            // Same staff-account gate as in the no-card path; a null or voided account throws.
            Model.SystemUser sysUserBean = this.GetSysUser(register.DocId);
            if (sysUserBean == null)
            {
                throw new Exception("获取工作人员系统账号信息模型失败！");
            }
            if (sysUserBean.IsInvalid == true)
            {
                throw new Exception("工作人员系统账号信息已经作废！");
            }
            // DeptId and UserSysId are also overwritten here. register.AppointmentOperator was
            // read from UserSysId earlier, so it keeps the original session user, while FPatInfo
            // now sees the doctor as the user.
            this.hisDataObj.HospitalId = sysUserBean.HospitalId;
            this.hisDataObj.DeptId = sysUserBean.DeptId;
            this.hisDataObj.UserSysId = register.DocId;//modefiedseted useid
            ARS.FPatInfo fpat = new ARS.FPatInfo(this.hisDataObj);



            BDataEffectivenessValidationFace dataEffect = new BDataEffectivenessValidationFace(this.hisDataObj);

            string message = "";
            // Validation mode "1" is used for the card path; a failure returns its message with
            // result "4".
            if (register.MzOrZyAppointment == "1")
            {
                if (!dataEffect.checkDataEffectivenessValidation(fpat, "1", register, ref message))
                {
                    ajsend.AddTextParam("result", "4");
                    ajsend.AddTextParam("registerId", "-1");
                    ajsend.AddTextParam("errMsg", message);
                    ajsend.Send(response);
                    return;
                }
            }

            // Unlike the no-card path, the card id is passed along with the ID number, doctor and
            // time for duplicate detection.
            DataSet dsPressNum = fpat.CheckArsPats(register.RegisterCardId, register.IdCard, register.DocId, register.RegisterTime2);
            if (dsPressNum != null && dsPressNum.Tables[0].Rows.Count > 0)
            {
                ajsend.AddTextParam("result", "2");
                ajsend.AddTextParam("registerId", "-1");
                ajsend.Send(response);
            }
            else
            {
                // The slot query runs regardless of MzOrZyAppointment, but its result is read only
                // when that flag is "1".
                DataSet checkds = fpat.CheckArsPats2(register.DocId, register.RegisterTime2.ToString(), register.AppointmentSource, sysUserBean.DeptId);
                //加号预约也跟诊室挂钩
                if (register.MzOrZyAppointment == "1")
                {
                    if (checkds != null && checkds.Tables[0].Rows.Count > 0)
                    {
                        // As in the no-card path, the selected slot's AUTO_ID must match a row,
                        // and a flag of "0" closes the slot with result "3".
                        DataRow[] dr = checkds.Tables[0].Select(" AUTO_ID=" + register.TimeDianId);
                        if (dr[0]["FALG_CAN_APPOINTMENT"].ToString() == "0")
                        {
                            ajsend.AddTextParam("result", "3");
                            ajsend.AddTextParam("registerId", "-1");
                            ajsend.Send(response);
                            return;
                        }
                    }
                }

                int count = 0;
                // Back-filled bookings set count to 1 and skip the remaining-number check.
                if (isFakeAppointMent == "1")
                {
                    //1代表通过，在医生工作站执行补录功能的情况下，会非正常方式导致预约数量跳过检查，这里不需要再次检查
                    //这里做特殊的处理
                    count = 1;
                }
                else
                {
                    if (register.AppointmentSource == 35)
                    {
                        //自助机不选择科室取一体机所在的科室
                        register.DeptId = sysUserBean.DeptId;
                    }
                    // Counts remaining numbers for the single moment of the booking; only a
                    // positive result allows the insert.
                    count = GetAppointTimePoint(register.DeptId, register.DocId, register.RegisterTime2.ToString(), register.RegisterTime2.ToString(), this.hisDataObj, register.AppointmentSource);
                }

                if (count > 0)
                {
                    // 调用门诊挂号服务器调用接口---办理自助预约挂号业务
                    //调用挂号接口先WebServices调用 之后再call XmlServer 
                    string result = fpat.InsertPatInfoForHasCard(register, phoneOrTel, register.DeptId);


                    // The payment step is attempted only for source 10, and only after the insert
                    // has returned.
                    if (register.AppointmentSource == 10)
                    {
                        //增加门诊挂号生成缴费、自助机挂号生成缴费
                        string isOpenClinicPay = ConfigARS.GetConfigValueForValue("AppointmentConfig", "IsOpenClinicPay");
                        // A missing config value counts as "0" (switched off) for both payment
                        // switches.
                        isOpenClinicPay = string.IsNullOrEmpty(isOpenClinicPay) == true ? "0" : isOpenClinicPay;
                        string isOpenInHospitalPay = ConfigARS.GetConfigValueForValue("AppointmentConfig", "IsOpenInHospitalPay");
                        isOpenInHospitalPay = string.IsNullOrEmpty(isOpenInHospitalPay) == true ? "0" : isOpenInHospitalPay;

                        // Inside this block the source is already 10, so the clinic-payment switch
                        // decides whether the payment call is made.
                        if ((isOpenClinicPay == "1" && register.AppointmentSource == 10) || (isOpenInHospitalPay == "1" && register.AppointmentSource == 1))
                        {
                            //门诊生成缴费调用挂号预约接口-用于机器预约或补录预约
                            //先获得挂号级别和挂号科室，挂号医生，appointType--代表挂号级别，deptId--挂号科室，docId挂号医生   
                            string registerClassId = fpat.GetRegisterClassIdByDoc(register.DocId, register.DeptId, cycleId, workDate);

                            //提交调用webservices-此处配置文件提交的是his发布科室的ip
                            string url = ConfigARS.GetConfigValueForValue("AppointmentConfig", "newHisWebUrlIp");
                            // The web service address is built from the configured host and a
                            // fixed service path.
                            string newHisWebServcieUrl = "http://" + url + "/HISWebService/LabInterface/LABService.svc?wsdl";

                            // The payload is a hand-built XML string holding the doctor id,
                            // patient id, booking time in yyyy-MM-dd HH:mm:ss and the register
                            // class id; the values are concatenated without escaping.
                            string methodName = "AppointmentClinicAddRegisters";
                            //传递几个参数的xml docId医生序号   outpatId门诊号 regTime 挂号时间  registerclassId挂号级别编号
                            string xmlStr = "<?xml version='1.0' encoding='UTF-8'?><root><docId>" + register.DocId + "</docId>"
                            + "<outpatId>" + register.OutPatId + "</outpatId><regTime>"
                            + register.RegisterTime2.ToString("yyyy-MM-dd HH:mm:ss")
                            + "</regTime><registerClassId>" + registerClassId + "</registerClassId></root>";

                            // Start, end and any failure of the payment call are all written to
                            // the error log, which serves as the trace for this call.
                            try
                            {

                                ZYARSDAL.ErrorLog.AddErrorLog("InsertPatInfoForHasCard", "调用开始：" + xmlStr, this.GetType().FullName);

                                // The XML string is the only argument passed to the remote method.
                                object[] inputObj = { xmlStr };
                                //生成调用地址

                                IXRANOR.WebService.WebServiceProxyByPay wwd = new IXRANOR.WebService.WebServiceProxyByPay(newHisWebServcieUrl);
                                // The call result is cast to string, so the proxy must return a
                                // string or null for the cast to succeed.
                                string outputObj = (string)wwd.ExecuteQuery(methodName, inputObj);

                                //判断是否调用成功
                                if (outputObj == "" || outputObj == null)
                                {
                                    // An empty or null reply is recorded as "0" and no payment
                                    // link is stored.
                                    outputObj = "0";
                                }
                                else
                                {
                                    // A non-empty reply must be XML containing root/flagSuc and
                                    // root/registerId; a parse error or a missing node throws and
                                    // lands in the catch below.
                                    System.Xml.XmlDocument xmdDoc = new System.Xml.XmlDocument();
                                    xmdDoc.LoadXml(outputObj);
                                    string flagSuc = xmdDoc.SelectSingleNode("//root//flagSuc").InnerText;
                                    string registerId = xmdDoc.SelectSingleNode("//root//registerId").InnerText;
                                    // Only flagSuc "1" links the booking to the HIS register id
                                    // returned by the service.
                                    if (flagSuc == "1")
                                    {
                                        //如果缴费生成成功-调用预约缴费信息
                                        fpat.InserClinicPay(register.RegisterId, registerId);
                                    }
                                }
                                // The raw reply is logged on success paths as well, to trace the
                                // call.
                                ZYARSDAL.ErrorLog.AddErrorLog("InsertPatInfoForHasCard", "调用结束：" + outputObj, this.GetType().FullName);
                            }
                            catch (Exception ex)
                            {

                                //不影响当前提交
                                ZYARSDAL.ErrorLog.AddErrorLog("InsertPatInfoForHasCard", "调用出错：" + ex.ToString(), this.GetType().FullName);
                            }

                        }
                    }

                    // Same "status|registerId" handling as the no-card path; the payment step has
                    // no effect on these values.
                    ajsend.AddTextParam("result", result.Split('|')[0] == "1" ? "1" : "0");
                    ajsend.AddTextParam("registerId", result.Split('|')[1]);
                    ajsend.Send(response);
                }
                else
                {
                    // A zero count means the slot has no numbers left.
                    ajsend.AddTextParam("result", "3");
                    ajsend.AddTextParam("registerId", "-1");
                    ajsend.Send(response);
                }
            }
        }

        /// <summary>
        /// 查看预约号余号 从webservice方式
        /// </summary>
        /// <param name="deptId"></param>
        /// <param name="docId"></param>
        /// <param name="strDate"></param>
        /// <param name="endDate"></param>
        /// <param name="hisDataObj"></param>
        /// <param name="appointmentType"></param>
        /// <returns></returns>
        public int GetAppointTimePoint(string deptId, string docId, string strDate, string endDate, ZYUtilTools.HISDataObj hisDataObj, int appointmentType)
        {
            // Returns how many numbers are still free for a doctor at the given moment, or 0.
            // Tables from GetDocAppointInfo: 0 holds per-cycle limits and closures, 1 the cycle
            // time settings, 2 existing bookings, and 3 bookings excluding trial ones. The cycle
            // matching the start time is chosen, its free time points are fetched from FDocInfo,
            // and the result is limited by APPOINTMENT_LIMITS when that limit is non-zero.
            int count = 0;
            DataSet ds = new DataSet();
            // 调用门诊服务器查询时段
            FDocInfo doc = new FDocInfo(hisDataObj);

            // The config switch is passed through to the stored query unchanged; it is not read
            // here.
            string SetAppointmentLimitsByType = ConfigARS.GetConfigValueForValue("WatchSchedultConfig", "SetAppointmentLimitsByType");
            //为了查询方便修改传入的值 字符串类型
            strDate = Convert.ToDateTime(strDate).ToString("yyyy-MM-dd HH:mm:ss");
            endDate = Convert.ToDateTime(endDate).ToString("yyyy-MM-dd HH:mm:ss");
            // The schedule query is assumed to return at least four tables, which are read by
            // index below.
            ds = doc.GetDocAppointInfo(deptId, docId, strDate, endDate, appointmentType, SetAppointmentLimitsByType);

            // An empty first table means no schedule, and the method returns 0.
            if (ds.Tables[0].Rows.Count > 0)
            {
                // Table 0 is re-sorted by ORDER_NO; CopyToDataTable is safe here because this
                // branch already has at least one row.
                DataTable stoptime = ds.Tables[0].Select("", "ORDER_NO ASC").CopyToDataTable();  //停诊时间段及预约总数 过滤停诊的的分类设置
                DataTable Doc = ds.Tables[1];//时段设置表
                DataTable RequestTime = ds.Tables[2];//对应时段已经预约的数量
                DataTable RequestTime_Ty = ds.Tables[3];//对应时段有预约的数量(排除体验预约)
                int startdate = 0, flag = 0;
                System.DateTime start = Convert.ToDateTime(strDate);
                System.DateTime end = Convert.ToDateTime(endDate);
                DataTable apptime_dt = null;
                //需要获得开始时间在stoptime中的周数  第几次出诊
                TimeSpan ts = end.Subtract(start);
                // day and day_row only bound the loops and values below; with equal start and end,
                // as both callers pass, day is 0.
                int day = ts.Days;
                int day_row = Doc.Rows.Count;//时间段的行数

                System.Collections.Generic.Dictionary<string, string> dic = new Dictionary<string, string>();
                // With neither cycle rows nor limit rows there is nothing to match, so the method
                // returns 0.
                if (Doc.Rows.Count > 0 || stoptime.Rows.Count > 0)
                {
                    //时间是什么格式从传入的字符串中获取
                    string apptime = strDate.Substring(strDate.Length - 8, 8);

                    // The time of day parsed from the normalised start string, for example
                    // "09:30:00".
                    TimeSpan apptime1 = TimeSpan.Parse(apptime);

                    //判断用户时间在上午还是下午
                    if (apptime1 < TimeSpan.Parse("12:00:00.0000000"))
                    {
                        // Before noon, a cycle matches when it contains the time (start <= time <=
                        // end). CopyToDataTable throws if no cycle matches, and the constructor's
                        // catch turns that into the generic error.
                        apptime_dt = ((from q in Doc.AsEnumerable()
                                       join b in stoptime.AsEnumerable()
                                           on q["CYCLE_ID"] equals b["CYCLE_ID"]
                                       where TimeSpan.Parse(q["CYCLE_END"].ToString()).CompareTo(apptime1) >= 0 && TimeSpan.Parse(q["CYCLE_START"].ToString()).CompareTo(apptime1) <= 0
                                       select b)).CopyToDataTable();
                    }
                    else
                    {
                        // From noon on, any cycle ending after the time matches, so several later
                        // cycles can be joined.
                        apptime_dt = ((from q in Doc.AsEnumerable()
                                       join b in stoptime.AsEnumerable()
                                           on q["CYCLE_ID"] equals b["CYCLE_ID"]
                                       where TimeSpan.Parse(q["CYCLE_END"].ToString()).CompareTo(apptime1) > 0
                                       select b)).CopyToDataTable();
                    }

                    // Only the doctor in the first matched row goes into the dictionary, so the
                    // outer loop runs at most once.
                    if (!dic.ContainsKey(apptime_dt.Rows[0]["USER_SYS_ID"].ToString()))
                    {
                        dic.Add(apptime_dt.Rows[0]["USER_SYS_ID"].ToString(), apptime_dt.Rows[0]["UESR_NAME"].ToString());
                    }
                }
                else
                {
                    // Reached only when both tables are empty.
                    return count;
                }
                string doc_id_arr = "";
                string cycle_start = "";
                string cycle_end = "";
                string workDate_str = "";
                string doc_sys_id = "";
                // Per-cycle working values, reset for each cycle row inside the loop.
                int times = 0; //实际有的号码
                int TyTime = 0;//实际有体验的号码
                string times_dianstr = "";//当前个人已经预约的号码字符串方便匹对记数
                string times_dianstr_has = "";//当前体验预约的号码的字符串方便匹对记数
                string[] wdatestr = new string[7] { "7", "1", "2", "3", "4", "5", "6" };
                //计数某个时段的预约人数得到数字
                foreach (KeyValuePair<string, string> doc_user_id in dic)
                {
                    //2015/11/18加号比对时没使用 开始结束时间
                    // 1 取出星期 ， 计算 ， 获取时段 ， 统计。
                    workDate_str = strDate.Substring(0, 10);//工作时间字符串
                    // Walks every cycle setting for the work date. count is reassigned for each
                    // cycle that has a matching limit row, so the last such cycle in Doc order
                    // decides the returned value.
                    for (int i = 0; i < day_row; i++)
                    {
                        doc_id_arr = Doc.Rows[i]["CYCLE_ID"].ToString();
                        cycle_start = Doc.Rows[i]["CYCLE_START"].ToString();
                        cycle_end = Doc.Rows[i]["CYCLE_END"].ToString();
                        // Cycle start and end are combined with the date part of the start string,
                        // for example a date plus "08:00" and "12:00".
                        System.DateTime cycle_start_dt = Convert.ToDateTime(workDate_str + " " + cycle_start);
                        System.DateTime cycle_end_dt = Convert.ToDateTime(workDate_str + " " + cycle_end);

                        // Limit rows for this doctor, date and cycle; an empty result skips the
                        // count for this cycle. The filter strings are built by concatenation, so
                        // the values must not contain quotes.
                        DataRow[] dra = apptime_dt.Select("USER_SYS_ID='" + doc_user_id.Key + "' AND WORK_DATE = '" + workDate_str + "' AND CYCLE_ID = '" + doc_id_arr + "'");
                        // Bookings inside the cycle window, inclusive at both ends; their number
                        // is the figure subtracted from the limit below.
                        DataRow[] drs = RequestTime.Select("DOC_ID='" + doc_user_id.Key + "' AND DATE_TIME >= '" + cycle_start_dt.ToString() + "' AND DATE_TIME <='" + cycle_end_dt.ToString() + "'");  //判断区间范围
                        //DATE_TIME -- 预约时间
                        times = drs.Length;
                        // The same window over table 3; the time-point ids from these rows are
                        // passed to GetLeftTimePoint.
                        DataRow[] drs_ty = RequestTime_Ty.Select("DOC_ID='" + doc_user_id.Key + "' AND DATE_TIME >= '" + cycle_start_dt.ToString() + "' AND DATE_TIME <='" + cycle_end_dt.ToString() + "'");  //判断区间范围
                        TyTime = drs_ty.Length;
                        //加号判断
                        times_dianstr = "";
                        // Joins the booked time-point ids into a comma list and then drops the
                        // trailing comma, for example "3,7,9".
                        if (times > 0)
                        {

                            foreach (DataRow dr in drs)
                            {
                                times_dianstr += dr["TIME_DIAN_ID"].ToString() + ",";
                            }
                            // Safe only because times > 0 guarantees at least one trailing comma
                            // to remove.
                            times_dianstr = times_dianstr.Substring(0, times_dianstr.Length - 1);
                        }
                        //体验号
                        times_dianstr_has = "";
                        // Builds the same comma list for table 3 rows; empty when none.
                        if (TyTime > 0)
                        {

                            foreach (DataRow dr_has in drs_ty)
                            {
                                times_dianstr_has += dr_has["TIME_DIAN_ID"].ToString() + ",";
                            }
                            times_dianstr_has = times_dianstr_has.Substring(0, times_dianstr_has.Length - 1);
                        }


                        // Only cycles with a limit row for this doctor and date change count.
                        if (dra.Length > 0)//看到有那块的数据就提取 查询某个时段的数据
                        {
                            DataSet count_ds = null;


                            //当前时间
                            DateTime nowTime = hisDataObj.DateTimeNow;
                            //传入的字符串

                            string deastr = nowTime.Hour + ":" + nowTime.Minute + ":" + nowTime.Second;
                            // deastr is the current time without zero padding, for example 9:05:03
                            // becomes "9:5:3", which DateTime.Parse still reads.
                            string docId_str = doc_user_id.Key;

                            //先判断是否是今天 如果是今天就从当前时间算起
                            if (nowTime.Date == Convert.ToDateTime(dra[0]["WORK_DATE"]))
                            {
                                // On the booking day, if the current time falls strictly inside
                                // the cycle, the search starts from now so that time points
                                // already past are excluded.
                                TimeSpan cycle_start_tmp = DateTime.Parse(cycle_start).TimeOfDay;
                                TimeSpan cycle_end_tmp = DateTime.Parse(cycle_end).TimeOfDay;
                                TimeSpan left_tmp = DateTime.Parse(deastr).TimeOfDay;
                                // Strict comparisons: exactly at the cycle start or end, the full
                                // cycle window is used instead.
                                if (left_tmp > cycle_start_tmp && left_tmp < cycle_end_tmp)
                                {
                                    //然后判断用户的时间是否是这个开始时间 开始时间与结束时间进行对比 如果当前时间在开始和结束时间段中间就去
                                    //从当前时间查询ARs_AppointmentTimeSetting 帅选领号之后的号码去字符串
                                    count_ds = doc.GetLeftTimePoint(times_dianstr_has, "", deastr, cycle_end, deptId, docId_str, dra[0]["TIME_DIAN_ID_STR"].ToString());
                                }
                                else
                                {
                                    //当天的几次出诊用户的时间不是在开始时间到结束时间段中
                                    count_ds = doc.GetLeftTimePoint(times_dianstr_has, "", cycle_start, cycle_end, deptId, docId_str, dra[0]["TIME_DIAN_ID_STR"].ToString());
                                }
                            }
                            else
                            {
                                //传入的时间不是当天，而是未来的某一天--根据查找出来的时间段查询ARs_AppointmentTimeSetting 帅选领号之后的号码去字符串
                                count_ds = doc.GetLeftTimePoint(times_dianstr_has, "", cycle_start, cycle_end, deptId, docId_str, dra[0]["TIME_DIAN_ID_STR"].ToString());
                            }

                            // A limit of 0 means no cap, so the count is the number of free time
                            // points returned.
                            if (Convert.ToInt32(dra[0]["APPOINTMENT_LIMITS"].ToString()) == 0)
                            {
                                if (count_ds != null)
                                {
                                    // A null result from GetLeftTimePoint means no free points and
                                    // gives 0.
                                    count = count_ds.Tables[0].Rows.Count;
                                }
                                else
                                {
                                    count = 0;
                                }
                            }
                            else
                            {
                                //已经领色的号总数
                                if (count_ds != null)
                                {
                                    //应该是该时段的总数包括体验预约
                                    count = Convert.ToInt32(dra[0]["APPOINTMENT_LIMITS"].ToString()) - times;// 
                                    // With a cap, count is the limit minus existing bookings,
                                    // reduced to the number of free points. Example: limit 20 with
                                    // 5 booked and 8 free points gives min(15, 8) = 8; limit 20
                                    // with 18 booked gives 2. A null count_ds leaves count
                                    // unchanged.
                                    int coutes = count_ds.Tables[0].Rows.Count;
                                    // The smaller of the two figures wins, so the count never
                                    // exceeds the free points actually listed.
                                    if (coutes < count)
                                    {
                                        count = coutes;
                                    }
                                }
                            }
                        }
                    }
                }
            }
            // A non-positive value tells the booking handlers to reply "3".
            return count;
        }

        /// <summary>
        /// Attaches a card to a booking that was made without one, returning "1" when the update
        /// succeeds and otherwise "0".
        /// </summary>
        private void RegisterNoCardToCard()
        {
            ZYUtilTools.ZYXmlAjaxGet aj = new ZYUtilTools.ZYXmlAjaxGet(request);
            ZYUtilTools.ZYXmlAjaxSend ajsend = new ZYUtilTools.ZYXmlAjaxSend();
            string RegisterId = aj.GetTextValue("RegisterId");
            string CardId = aj.GetTextValue("CardId");
            PatAppointmentInfoBll pai = new PatAppointmentInfoBll(this.hisDataObj);
            bool result = pai.UpdateNoCardToCard(RegisterId, CardId);

            ajsend.AddTextParam("result", result == true ? "1" : "0");
            ajsend.Send(response);
        }
        
        /// <summary>
        /// Searches bookings by many optional filters and returns rows as JSON in "asInfo" with the
        /// row count in "total"; the column list depends on the balance config switch.
        /// </summary>
        private void SelectASInfo()
        {
            ZYUtilTools.ZYXmlAjaxGet aj = new ZYUtilTools.ZYXmlAjaxGet(request);
            ZYUtilTools.ZYXmlAjaxSend ajsend = new ZYUtilTools.ZYXmlAjaxSend();
            string registerId = aj.GetTextValue("register_Id");
            string idCard = aj.GetTextValue("idCard");
            string strDate = aj.GetTextValue("dt1");
            string endDate = aj.GetTextValue("dt2");


            // 由于W05业务中decode方法，将decode方法调整到页面获取，上提访问字符串检查是否为解码[ ASPX ]页面 ? decode_DeptId ="CEA977C32CCF56F0"
            string deptId = "";
            // A department id that is empty or an optionally negative integer is used as is, with
            // empty becoming "-1"; any other text is treated as encoded and passed through
            // ArsPostEncryption.Decode.
            if (Regex.IsMatch(aj.GetTextValue("deptId"), @"^(-)?[0-9][0-9]*$") || aj.GetTextValue("deptId") == "")
            {
                deptId = aj.GetTextValue("deptId") == "" ? "-1" : aj.GetTextValue("deptId");
            }
            else
            {
                deptId = ZyArsEncryption.Encryption.ArsPostEncryption.Decode(aj.GetTextValue("deptId"));
            }

            string docId = "";
            // The doctor id follows the same rule: plain integers pass through, empty becomes
            // "-1", and other text is decoded.
            if (Regex.IsMatch(aj.GetTextValue("docId"), @"^(-)?[0-9][0-9]*$") || aj.GetTextValue("docId") == "")
            {
                docId = aj.GetTextValue("docId") == "" ? "-1" : aj.GetTextValue("docId");
            }
            else
            {
                docId = ZyArsEncryption.Encryption.ArsPostEncryption.Decode(aj.GetTextValue("docId"));
            }

            string typ = aj.GetTextValue("typ");
            string timeType = aj.GetTextValue("timeType");
            string patTelephone = aj.GetTextValue("PatTelephone");
            string patIdCard = aj.GetTextValue("PatIdCard");
            string appointmentType = aj.GetTextValue("appointmentType");

            // Search type "3" needs both the patient ID number and the phone; if either is missing
            // an empty result is returned without querying.
            if (typ == "3")
            {
                if (patIdCard == "" || patTelephone == "")
                {
                    ajsend.AddTextParam("asInfo", "");
                    ajsend.AddTextParam("total", "0");
                    ajsend.Send(response);
                    return;
                }
            }

            string patName = "";
            string patCardCode = "";
            string Operator = "";
            // These three filters are optional; any exception while reading leaves them empty.
            try
            {
                patName = aj.GetTextValue("PatName");
                patCardCode = aj.GetTextValue("PatCardCode");
                Operator = aj.GetTextValue("Operator");
            }
            catch (Exception)
            {

            }

            // An empty config value counts as "0", so the PRICE_FIRST column is added only when
            // the switch is exactly "1".
            string AppointmentInquiryShowBalance = ConfigARS.GetConfigValueForValue("AppointmentConfig", "AppointmentInquiryShowBalance");
            AppointmentInquiryShowBalance = AppointmentInquiryShowBalance == "" ? "0" : AppointmentInquiryShowBalance;
            PatAppointmentInfoBll pai = new PatAppointmentInfoBll(this.hisDataObj);
            DataSet ds = pai.SelectASInfo(registerId, idCard, strDate, endDate, deptId, typ, timeType, patTelephone, patIdCard, docId, appointmentType, patName, patCardCode, Operator);
            if (ds != null)
            {
                // Nothing is sent when the business layer returns null, so the page gets no
                // response body in that case.
                int count = ds.Tables[0] == null ? 0 : ds.Tables[0].Rows.Count;
                if (AppointmentInquiryShowBalance == "1")
                {
                    // Same columns as the other branch plus PRICE_FIRST; the order of the names
                    // determines the JSON fields.
                    string[] ColumnNameArr = new string[] { "REGISTER_ID", "ORDER_NO", "REGISTER_NAME", "DOC_NAME", "DEPT_NAME", "APPOINT_TIME", "REGISTER_TIME", "REGISTER_TIME2"
                                                                     ,"APPOINT_TYPE_NAME","DEPT_DESCRIPTION", "MOBILE", "HOME_PHONE", "HOME_ADDRESS","INVALID","APPOINTMENT_TYPE_NAME"
                                                                     ,"IDNUMBER","SEX","UNIT","DOC_ID","CARD_ID","DOC_REGISTER_STATUS","PRICE_FIRST","APPOINTMENT_REASON"
                                                                     ,"APPOINTMENT_OPERATOR_NAME"};
                    string asInfo = ZYUtilTools.JsonTools.SearchToJson.GetJosnString(count, ds.Tables[0], ColumnNameArr);
                    ajsend.AddTextParam("asInfo", asInfo);
                    ajsend.AddTextParam("total", count.ToString());
                    ajsend.Send(response);
                }
                else
                {
                    string[] ColumnNameArr = new string[] { "REGISTER_ID", "ORDER_NO", "REGISTER_NAME", "DOC_NAME", "DEPT_NAME", "APPOINT_TIME", "REGISTER_TIME", "REGISTER_TIME2"
                                                                     ,"APPOINT_TYPE_NAME","DEPT_DESCRIPTION", "MOBILE", "HOME_PHONE", "HOME_ADDRESS","INVALID","APPOINTMENT_TYPE_NAME"
                                                                     ,"IDNUMBER","SEX","UNIT","DOC_ID","CARD_ID","DOC_REGISTER_STATUS","APPOINTMENT_REASON"
                                                                     ,"APPOINTMENT_OPERATOR_NAME"};
                    string asInfo = ZYUtilTools.JsonTools.SearchToJson.GetJosnString(count, ds.Tables[0], ColumnNameArr);
                    ajsend.AddTextParam("asInfo", asInfo);
                    ajsend.AddTextParam("total", count.ToString());
                    ajsend.Send(response);
                }
            }
        }

        /// <summary>
        /// 根据预约编号或身份证号查询无卡预约信息
        /// </summary>
        private void GetNoCardInfoByRegisterId()
        {
            // Blank or whitespace-only inputs become "-1", so the business layer receives "-1" for
            // whichever identifier was not given.
            ZYUtilTools.ZYXmlAjaxGet aj = new ZYUtilTools.ZYXmlAjaxGet(request);
            ZYUtilTools.ZYXmlAjaxSend ajsend = new ZYUtilTools.ZYXmlAjaxSend();
            string registerId = "-1";
            string identityId = "-1";
            PatAppointmentInfoBll pai = new PatAppointmentInfoBll(this.hisDataObj);
            if (aj.GetTextValue("RegisterId").Trim() != "")
            {
                registerId = aj.GetTextValue("RegisterId").Trim();
            }
            if (aj.GetTextValue("IdentityId").Trim() != "")
            {
                identityId = aj.GetTextValue("IdentityId").Trim();
            }
            // Only the first table is used; a null table gives total "0".
            DataTable ds = pai.UnCardPatRegister(registerId, identityId).Tables[0];
            int count = ds == null ? 0 : ds.Rows.Count;
            string[] ColumnNameArr = new string[] { "REGISTER_ID", "REGISTER_NAME", "DOC_NAME", "DEPT_NAME", "APPOINT_TIME", "REGISTER_TIME", "REGISTER_TIME2"
                                                                   ,"DEPT_DESCRIPTION", "MOBILE", "HOME_PHONE", "HOME_ADDRESS","INVALID","CARD_ID"};
            string asInfo = ZYUtilTools.JsonTools.SearchToJson.GetJosnString(count, ds, ColumnNameArr);
            ajsend.AddTextParam("asInfo", asInfo);
            ajsend.AddTextParam("total", count.ToString());
            ajsend.Send(response);
        }

        //根据预约编号查询患者身份证号码信息
        private void GetpPatInfoByRegisterId()
        {
            // Returns the booking's patient rows as the collection "patinfo".
            ZYUtilTools.ZYXmlAjaxGet aj = new ZYUtilTools.ZYXmlAjaxGet(request);
            ZYUtilTools.ZYXmlAjaxSend ajsend = new ZYUtilTools.ZYXmlAjaxSend();
            string registerId = aj.GetTextValue("registerId");
            PatAppointmentInfoBll pai = new PatAppointmentInfoBll(this.hisDataObj);
            DataSet ds = pai.SelectASInfoByRegisterId(registerId);
            ajsend.AddCollectParam("patinfo", ds.Tables[0]);
            ajsend.Send(response);
        }

        /// <summary>
        /// Returns the stored message text as "result", with no input read.
        /// </summary>
        private void GetMessage()
        {
            ZYUtilTools.ZYXmlAjaxGet aj = new ZYUtilTools.ZYXmlAjaxGet(request);
            ZYUtilTools.ZYXmlAjaxSend ajsend = new ZYUtilTools.ZYXmlAjaxSend();
            PatAppointmentInfoBll pai = new PatAppointmentInfoBll(this.hisDataObj);
            string result = pai.GetMessage();
            ajsend.AddTextParam("result", result);
            ajsend.Send(response);
        }

        /// <summary>
        /// Sends the appointment type list twice: as JSON in "appointmentTypeList" and as the
        /// collection "appointmentTypeSel" for building select lists.
        /// </summary>
        private void GetAppointmentType()
        {
            ZYUtilTools.ZYXmlAjaxSend ajsend = new ZYUtilTools.ZYXmlAjaxSend();
            PatAppointmentInfoBll pai = new PatAppointmentInfoBll(this.hisDataObj);
            DataSet ds = pai.GetAppointmentType();
            // A null DataSet gives count 0, but the next line still reads ds.Tables[0], so the
            // business call is assumed to return a DataSet.
            int count = ds == null ? 0 : ds.Tables[0].Rows.Count;
            string[] ColumnNameArr = new string[] { "APPOINTMENT_TYPE_ID", "APPOINTMENT_TYPE_NAME" };
            string appointmentTypeList = ZYUtilTools.JsonTools.SearchToJson.GetJosnString(count, ds.Tables[0], ColumnNameArr);

            //增加门诊诊疗类型编辑页面可以调用这个方法读取数据生成select  
            ajsend.AddTextParam("appointmentTypeList", appointmentTypeList);
            ajsend.AddCollectParam("appointmentTypeSel", ds.Tables[0]);
            ajsend.Send(response);
        }

        /// <summary>
        /// Returns one booking's rows as "dt"; when the interop switches are on, it first sends
        /// patient queries to the external services.
        /// </summary>
        private void SelectInfoById()
        {
            //增加对互联互通的透传过程
            string IsOpenHlht = "";
            // A missing config value counts as "0", which turns the first interop path off.
            IsOpenHlht = ConfigARS.GetConfigValueForValue("ARSHuLianHuTongServersConfig", "IsOpen");
            IsOpenHlht = IsOpenHlht == "" ? "0" : IsOpenHlht;

            ZYUtilTools.ZYXmlAjaxGet aj = new ZYUtilTools.ZYXmlAjaxGet(request);
            ZYUtilTools.ZYXmlAjaxSend ajsend = new ZYUtilTools.ZYXmlAjaxSend();
            string registerId = aj.GetTextValue("registerId");
            PatAppointmentInfoBll pai = new PatAppointmentInfoBll(this.hisDataObj);
            // The first row's OUT_PAT_ID identifies the patient for both interop calls.
            DataTable ds = pai.SelectInfoById(registerId).Tables[0];


            //提前透传诊间预约卡接口
            if (ds != null && ds.Rows.Count > 0 && IsOpenHlht == "1")
            {
                // Exceptions from the first interop call are rethrown unchanged, so they reach the
                // constructor's catch and stop the reply.
                try
                {
                    string patId = "";
                    string outPatId = ds.Rows[0]["OUT_PAT_ID"].ToString();
                    string idCard = "";
                    string CardId = "";
                    Common.WebServiceCall.WebServiceForHLHT hlhtService = new Common.WebServiceCall.WebServiceForHLHT(this.hisDataObj);
                    // Only the outpatient id is passed; the other identifiers are sent as empty
                    // strings.
                    hlhtService.PatientRegistryFindCandidatesQueryAsync(patId, outPatId, idCard, CardId);
                }
                catch (Exception)
                {
                    throw;
                }
            }

            // The second interop path has its own switch and service URL in a separate config
            // section.
            string IsOpenHlhtNew = ConfigARS.GetConfigValueForValue("ARSHuLianHuTongServersConfig_NEW", "IsOpen");
            string hlhtWebServersUrlNew = ConfigARS.GetConfigValueForValue("ARSHuLianHuTongServersConfig_NEW", "HlHtWebServersUrl_NEW");
            if (IsOpenHlhtNew == "1" && ds != null && ds.Rows.Count > 0)
            {
                // The outpatient id fills both OutPatId and SearchId; the remaining fields are
                // fixed values sent with every request.
                PatientInfoQueryParam queryParam = new PatientInfoQueryParam()
                {
                    OutPatId = ds.Rows[0]["OUT_PAT_ID"].ToString(),
                    RequestId = "",
                    SearchId = ds.Rows[0]["OUT_PAT_ID"].ToString(),
                    Version = "v2",
                    Protocol = "1",
                    ReceiverCode = "ZYHIS",
                    SenderCode = "ZYYY",
                    Url = hlhtWebServersUrlNew
                };
                PatientInfoQueryService queryService = new PatientInfoQueryService();
                // The service reply is written to the console only; the page response does not
                // include it.
                Console.WriteLine(queryService.Request(queryParam));
            }
            // The booking rows are returned whether or not any interop call ran.
            ajsend.AddCollectParam("dt", ds);
            ajsend.Send(response);
        }

        /// <summary>
        /// Returns per-department and per-doctor booking counts for the range from "dt1" to "dt2".
        /// </summary>
        private void SelectAPCount()
        {
            ZYUtilTools.ZYXmlAjaxGet aj = new ZYUtilTools.ZYXmlAjaxGet(request);
            ZYUtilTools.ZYXmlAjaxSend ajsend = new ZYUtilTools.ZYXmlAjaxSend();
            string strDate = aj.GetTextValue("dt1");
            string endDate = aj.GetTextValue("dt2");

            PatAppointmentInfoBll pai = new PatAppointmentInfoBll(this.hisDataObj);
            // Only the first table is used; a null table gives total "0".
            DataTable ds = pai.SelectAppointmentByTimes(strDate, endDate).Tables[0];

            int count = ds == null ? 0 : ds.Rows.Count;
            string[] ColumnNameArr = new string[] { "DEPT_NAME", "DOC_NAME", "PEN" };
            string asInfo = ZYUtilTools.JsonTools.SearchToJson.GetJosnString(count, ds, ColumnNameArr);
            ajsend.AddTextParam("asInfo", asInfo);
            ajsend.AddTextParam("total", count.ToString());
            ajsend.Send(response);

        }

        #region 单点作废
        /// <summary>
        /// Voids a booking through the business layer; "errMsg" carries any warning filled in by
        /// that call, even when the update succeeds.
        /// </summary>
        private void UpdateAppoint()
        {
            ZYUtilTools.ZYXmlAjaxGet aj = new ZYUtilTools.ZYXmlAjaxGet(request);
            ZYUtilTools.ZYXmlAjaxSend ajsend = new ZYUtilTools.ZYXmlAjaxSend();
            Model.AppointmentRegister.RegisterInfo register = new Model.AppointmentRegister.RegisterInfo();
            string registerId = aj.GetTextValue("register");
            string type = aj.GetTextValue("type");

            string strDate = aj.GetTextValue("dt1");
            string endDate = aj.GetTextValue("dt2");

            //新增服务器消息提示--营业员端口预约功能
            string warningMessage = "";
            PatAppointmentInfoBll pai = new PatAppointmentInfoBll(this.hisDataObj);
            // warningMessage is passed by reference so the business layer can return text
            // alongside the boolean.
            bool result = pai.UpdateAppoint(registerId, type, ref warningMessage, strDate, endDate);
            ajsend.AddTextParam("result", result == true ? "1" : "0");
            ajsend.AddTextParam("errMsg", warningMessage);
            ajsend.Send(response);
        }
        #endregion

        #region SystemUser
        /// <summary>
        /// Loads a staff account by id using the current hisDataObj; callers treat a null return as
        /// "account not found".
        /// </summary>
        public Model.SystemUser GetSysUser(string systemUserId)
        {
            Common.SystemUserBL systemUser = new Common.SystemUserBL(this.hisDataObj);

            Model.SystemUser sysUserBean = systemUser.GetSystemUserById(systemUserId);

            return sysUserBean;


        }
        #endregion

        #region
        /// <summary>
        /// 通过outPatId 查询  门诊病人基本信息
        /// </summary>
        private void SelectInfoByOutPatId()
        {
            // Returns basic outpatient fields as separate text parameters, with "result" set to
            // "true" or "false".
            ZYUtilTools.ZYXmlAjaxGet aj = new ZYUtilTools.ZYXmlAjaxGet(request);
            ZYUtilTools.ZYXmlAjaxSend ajsend = new ZYUtilTools.ZYXmlAjaxSend();

            // A non-numeric or empty outPatId makes Convert.ToDecimal throw, and the constructor's
            // catch then handles it.
            decimal outPatId = Convert.ToDecimal(aj.GetTextValue("outPatId"));
            PatAppointmentInfoBll pai = new PatAppointmentInfoBll(this.hisDataObj);

            Model.OutPAT outPatInfo = pai.SelectInfoByOutPatId(outPatId);

            // With no patient found, only "result" is sent and every other field is left out.
            if (outPatInfo == null)
            {
                ajsend.AddTextParam("result", "false");
            }
            else
            {
                ajsend.AddTextParam("result", "true");
                ajsend.AddTextParam("outPatCode", outPatInfo.OutPatCode);
                ajsend.AddTextParam("patIdCard", outPatInfo.PatIdcard);
                ajsend.AddTextParam("outPatName", outPatInfo.PatName);

                ajsend.AddTextParam("outPatPhone", outPatInfo.Telphone);
                ajsend.AddTextParam("outPatAccountId", outPatInfo.PatAccountId.ToString());
                ajsend.AddTextParam("outPatId", outPatInfo.OutPatId.ToString());
                ajsend.AddTextParam("outCardId", outPatInfo.OutCardId.ToString());
            }

            ajsend.Send(response);
        }

        /// <summary>
        /// 通过PatInHosId 查询 住院病人基本信息
        /// </summary>
        public void SelectZyPatInfoByPatInHosId()
        {
            // Returns inpatient rows for the numeric stay id as "dt"; a non-numeric id throws.
            ZYUtilTools.ZYXmlAjaxGet aj = new ZYUtilTools.ZYXmlAjaxGet(request);
            ZYUtilTools.ZYXmlAjaxSend ajsend = new ZYUtilTools.ZYXmlAjaxSend();

            decimal patInHosId = Convert.ToDecimal(aj.GetTextValue("patInHosId"));
            PatAppointmentInfoBll pai = new PatAppointmentInfoBll(this.hisDataObj);

            DataTable dtZyPatInfo = pai.SelectZyPatInfoByPatInHosId(patInHosId).Tables[0];

            ajsend.AddCollectParam("dt", dtZyPatInfo);
            ajsend.Send(response);
        }

        /// <summary>
        /// 通过InPatId查询ARS预约对应的cardId-见于上传康复使用
        /// </summary>
        private void GetCardIdByInPatId()
        {
            // Given an inpatient id, returns the linked outpatient's OutPatCode as "result", or an
            // empty string when the id is missing or no patient matches.
            ZYUtilTools.ZYXmlAjaxGet aj = new ZYUtilTools.ZYXmlAjaxGet(request);
            ZYUtilTools.ZYXmlAjaxSend ajsend = new ZYUtilTools.ZYXmlAjaxSend();

            //预约表里面存储OutPatId 和InPatId  但是只有InPatId 相同的情况下 CARD_ID 才有区分意义
            string inPatId = "";
            string outPatCode = "";
            // Any exception while reading the id leaves it empty, and the handler then replies
            // with an empty result.
            try
            {
                inPatId = aj.GetTextValue("InPatId");
            }
            catch (Exception)
            {

            }
            if (!string.IsNullOrEmpty(inPatId))
            {
                // A fresh context with default(DateTime) is created only when none exists, before
                // the business object needs it.
                if (this.hisDataObj == null)
                {
                    this.hisDataObj = new ZYUtilTools.HISDataObj(default(DateTime));
                }
                PatAppointmentInfoBll pai = new PatAppointmentInfoBll(this.hisDataObj);
                Model.OutPAT outPat = pai.GetOutPatInfoByInPatId(inPatId);
                if (outPat != null)
                {
                    outPatCode = outPat.OutPatCode.ToString();
                }
            }
            ajsend.AddTextParam("result", outPatCode);
            ajsend.Send(response);
        }

        #endregion

        #region 返回预约对应的excel列表
        /// <summary>
        /// Builds an export table from the same search that SelectASInfo performs, but reads its
        /// inputs from the query string. Every key except PatName and PatCardCode must be present,
        /// because calling ToString on a missing key throws.
        /// </summary>
        public DataTable GetAppointmentPatInfoForExcel()
        {
            string registerId = request.QueryString["register_Id"].ToString();
            string idCard = request.QueryString["idCard"].ToString();
            string strDate = request.QueryString["dt1"].ToString();
            string endDate = request.QueryString["dt2"].ToString();

            // 由于W05业务中decode方法，将decode方法调整到页面获取，上提访问字符串检查是否为解码[ ASPX ]页面 ? decode_DeptId ="CEA977C32CCF56F0"
            string deptId = "";
            // Department and doctor ids use the same rule as SelectASInfo: plain integers pass
            // through, empty becomes "-1", and other text is decoded.
            if (Regex.IsMatch(request.QueryString["deptId"].ToString(), @"^(-)?[0-9][0-9]*$") || request.QueryString["deptId"].ToString() == "")
            {
                deptId = request.QueryString["deptId"].ToString() == "" ? "-1" : request.QueryString["deptId"].ToString();
            }
            else
            {
                deptId = ZyArsEncryption.Encryption.ArsPostEncryption.Decode(request.QueryString["deptId"].ToString());
            }

            string docId = "";
            if (Regex.IsMatch(request.QueryString["docId"].ToString(), @"^(-)?[0-9][0-9]*$") || request.QueryString["docId"].ToString() == "")
            {
                docId = request.QueryString["docId"].ToString() == "" ? "-1" : request.QueryString["docId"].ToString();
            }
            else
            {
                docId = ZyArsEncryption.Encryption.ArsPostEncryption.Decode(request.QueryString["docId"].ToString());
            }

            string typ = request.QueryString["typ"].ToString();
            string timeType = request.QueryString["timeType"].ToString();
            string patTelephone = request.QueryString["PatTelephone"].ToString();
            string patIdCard = request.QueryString["PatIdCard"].ToString();
            string appointmentType = request.QueryString["appointmentType"].ToString();

            string Operator = request.QueryString["Operator"].ToString();

            string patName = "";
            string patCardCode = "";
            // Only these two keys may be missing; any exception while reading them leaves them
            // empty.
            try
            {
                patName = request.QueryString["PatName"].ToString();
                patCardCode = request.QueryString["PatCardCode"].ToString();
            }
            catch (Exception)
            {

            }
            PatAppointmentInfoBll pai = new PatAppointmentInfoBll(this.hisDataObj);
            // Unlike SelectASInfo, there is no early return for search type "3" and no balance
            // column.
            DataTable ds = pai.SelectASInfo(registerId, idCard, strDate, endDate, deptId, typ, timeType, patTelephone, patIdCard, docId, appointmentType, patName, patCardCode, Operator).Tables[0];

            // The export columns and their order; every value is stored as preformatted text.
            DataTable table = new DataTable();
            table.Columns.Add("REGISTER_ID", typeof(string));
            table.Columns.Add("REGISTER_NAME", typeof(string));
            table.Columns.Add("CARD_ID", typeof(string));
            table.Columns.Add("IDNUMBER", typeof(string));
            table.Columns.Add("HOME_ADDRESS", typeof(string));
            table.Columns.Add("DOC_NAME", typeof(string));
            table.Columns.Add("DEPT_NAME", typeof(string));
            table.Columns.Add("APPOINT_TIME", typeof(string));
            table.Columns.Add("REGISTER_TIME2", typeof(string));
            table.Columns.Add("APPOINT_TYPE_NAME", typeof(string));
            table.Columns.Add("APPOINTMENT_TYPE_NAME", typeof(string));
            table.Columns.Add("MOBILE", typeof(string));
            table.Columns.Add("APPOINTMENT_OPERATOR_NAME", typeof(string));
            //添加复项标志字段
            table.Columns.Add("INVALID", typeof(string));

            // Each source row becomes one export row; blank times become empty strings rather than
            // parse errors.
            foreach (DataRow var in ds.Rows)
            {
                DataRow add = table.NewRow();
                add["REGISTER_ID"] = var["REGISTER_ID"].ToString();
                add["REGISTER_NAME"] = var["REGISTER_NAME"].ToString();
                add["CARD_ID"] = var["CARD_ID"].ToString();
                add["IDNUMBER"] = var["IDNUMBER"].ToString();
                add["MOBILE"] = var["MOBILE"].ToString();
                add["HOME_ADDRESS"] = var["HOME_ADDRESS"].ToString();
                add["DOC_NAME"] = var["DOC_NAME"].ToString();
                add["DEPT_NAME"] = var["DEPT_NAME"].ToString();
                if (!string.IsNullOrEmpty(var["APPOINT_TIME"].ToString()))
                {
                    add["APPOINT_TIME"] = Convert.ToDateTime(var["APPOINT_TIME"]).ToString("yyyy-MM-dd HH:mm:ss");
                }
                else
                {
                    add["APPOINT_TIME"] = "";
                }
                // The booking time gets a morning or afternoon label from its hour: hours 0 to 11
                // get "上午", and hour 12 onward gets "下午".
                if (!string.IsNullOrEmpty(var["REGISTER_TIME2"].ToString()))
                {
                    DateTime dtTime = Convert.ToDateTime(var["REGISTER_TIME2"]);
                    if (dtTime.Hour < 12)
                    {
                        add["REGISTER_TIME2"] = dtTime.ToString("yyyy-MM-dd HH:mm:ss") + " 上午";
                    }
                    else
                    {
                        add["REGISTER_TIME2"] = dtTime.ToString("yyyy-MM-dd HH:mm:ss") + " 下午";
                    }
                }
                else
                {
                    add["REGISTER_TIME2"] = "";
                }
                // Status mapping: "0" or empty gives untriaged, "1" gives void, "2" gives triaged;
                // any other value leaves the cell unset.
                if (var["INVALID"].ToString() == "0" || string.IsNullOrEmpty(var["INVALID"].ToString()))
                {
                    add["INVALID"] = "未分诊";
                }
                else if (var["INVALID"].ToString() == "1")
                {
                    add["INVALID"] = "作废";
                }
                else if (var["INVALID"].ToString() == "2")
                {
                    add["INVALID"] = "已分诊";
                }
                add["APPOINT_TYPE_NAME"] = var["APPOINT_TYPE_NAME"].ToString();
                add["APPOINTMENT_TYPE_NAME"] = var["APPOINTMENT_TYPE_NAME"].ToString();

                // Empty operator names are written as empty strings.
                if (string.IsNullOrEmpty(var["APPOINTMENT_OPERATOR_NAME"].ToString()))
                {
                    add["APPOINTMENT_OPERATOR_NAME"] = "";
                }
                else
                {
                    add["APPOINTMENT_OPERATOR_NAME"] = var["APPOINTMENT_OPERATOR_NAME"].ToString();
                }

                table.Rows.Add(add);
            }

            return table;
        }
        #endregion


        #region 获得预约类型统计数据
        /// <summary>
        /// Returns counts by appointment type as the collection "result", plus the overall total as
        /// "retal" and a second figure as "aptal", filtered by date range, department, doctor and
        /// hospital.
        /// </summary>
        private void SelectAppointTypeCount()
        {
            ZYUtilTools.ZYXmlAjaxGet aj = new ZYUtilTools.ZYXmlAjaxGet(request);
            ZYUtilTools.ZYXmlAjaxSend ajsend = new ZYUtilTools.ZYXmlAjaxSend();
            // A blank date defaults to today.
            string startDate = aj.GetTextValue("startDate") == "" ? DateTime.Now.ToString("yyyy-MM-dd") : aj.GetTextValue("startDate");
            string endDate = aj.GetTextValue("endDate") == "" ? DateTime.Now.ToString("yyyy-MM-dd") : aj.GetTextValue("endDate");
            // A department or doctor of "" or "-1" becomes the "%" wildcard, matching all.
            string deptId = aj.GetTextValue("deptId") == "" || aj.GetTextValue("deptId") == "-1" ? "%" : aj.GetTextValue("deptId");
            string docId = aj.GetTextValue("docId") == "" || aj.GetTextValue("docId") == "-1" ? "%" : aj.GetTextValue("docId");

            // Always true after the defaults above; both dates are re-parsed and rewritten as
            // yyyy-MM-dd, so an unparseable date throws here.
            if (startDate != "" && endDate != "")
            {
                startDate = DateTime.Parse(startDate).ToString("yyyy-MM-dd");
                endDate = DateTime.Parse(endDate).ToString("yyyy-MM-dd");
            }

            PatAppointmentInfoBll pai = new PatAppointmentInfoBll(this.hisDataObj);
            // The query is run three times with the same arguments, and each run's result supplies
            // a different table: 0, 1 and 2.
            DataTable ds = pai.SelectAppointTypeCount(startDate, endDate, deptId, docId, this.hisDataObj.HospitalId).Tables[0];

            DataTable heji = pai.SelectAppointTypeCount(startDate, endDate, deptId, docId, this.hisDataObj.HospitalId).Tables[1];

            DataTable retal = pai.SelectAppointTypeCount(startDate, endDate, deptId, docId, this.hisDataObj.HospitalId).Tables[2];



            // Tables 1 and 2 must each have at least one row, because row 0 is read without a
            // check.
            string registerCountAll = heji.Rows[0]["REGISTER_COUNT"].ToString();
            string registerAfter = retal.Rows[0]["APPOINTMENT_AFTER"].ToString();


            int count = ds == null ? 0 : ds.Rows.Count;
            string[] ColumnNameArr = new string[] { "APPOINTMENT_TYPE_NAME", "APPOINT_COUNT" };
            ajsend.AddCollectParam("result", ds);
            ajsend.AddTextParam("retal", registerCountAll);
            ajsend.AddTextParam("aptal", registerAfter);
            ajsend.Send(response);

        }

        /// <summary>
        /// Returns no-show counts as the collection "appointmentTypeSel". The date range is shifted
        /// so that it never includes today.
        /// </summary>
        private void SelectBreakAppointmentCount()
        {
            ZYUtilTools.ZYXmlAjaxGet aj = new ZYUtilTools.ZYXmlAjaxGet(request);
            ZYUtilTools.ZYXmlAjaxSend ajsend = new ZYUtilTools.ZYXmlAjaxSend();
            string startDate = aj.GetTextValue("startDate") == "" ? DateTime.Now.ToString("yyyy-MM-dd") : aj.GetTextValue("startDate");
            string endDate = aj.GetTextValue("endDate") == "" ? DateTime.Now.ToString("yyyy-MM-dd") : aj.GetTextValue("endDate");
            string deptId = aj.GetTextValue("deptId") == "" || aj.GetTextValue("deptId") == "-1" ? "%" : aj.GetTextValue("deptId");
            string docId = aj.GetTextValue("docId") == "" || aj.GetTextValue("docId") == "-1" ? "%" : aj.GetTextValue("docId");

            try
            {
                // When the end date is today, it moves to yesterday; the start moves back a day
                // too, but only if it was also today. Example: start and end both today become
                // both yesterday, while a start three days ago with an end of today keeps its
                // start and ends yesterday.
                if (endDate == (DateTime.Now.ToString("yyyy-MM-dd")))
                {
                    if (startDate == (DateTime.Now.ToString("yyyy-MM-dd")))
                    {
                        // The comparison is a plain string test against today in yyyy-MM-dd, so
                        // dates sent in another format are not shifted.
                        DateTime sts = Convert.ToDateTime(startDate);
                        sts = sts.AddDays(-1.00);
                        startDate = sts.ToString("yyyy-MM-dd");
                    }
                    DateTime ets = Convert.ToDateTime(endDate);
                    ets = ets.AddDays(-1.00);
                    endDate = ets.ToString("yyyy-MM-dd");
                }
            }
            catch (Exception)
            {

                throw;
            }

            // Department and doctor use the same "%" wildcard rule as the other statistics
            // handlers.
            PatAppointmentInfoBll pai = new PatAppointmentInfoBll(this.hisDataObj);
            DataTable ds = pai.SelectBreakAppointmentCount(startDate, endDate, deptId, docId).Tables[0];

            int count = ds == null ? 0 : ds.Rows.Count;
            string[] ColumnNameArr = new string[] { "BREAK_COUNT" };
            ajsend.AddCollectParam("appointmentTypeSel", ds);
            ajsend.Send(response);
        }

        /// <summary>
        /// Lists the bookable departments of the current hospital as the collection "result".
        /// </summary>
        private void GetAppointDept()
        {
            ZYUtilTools.ZYXmlAjaxGet aj = new ZYUtilTools.ZYXmlAjaxGet(request);
            ZYUtilTools.ZYXmlAjaxSend ajsend = new ZYUtilTools.ZYXmlAjaxSend();

            PatAppointmentInfoBll pai = new PatAppointmentInfoBll(this.hisDataObj);
            // Only the first table is sent; the JSON string built below is not part of the
            // response.
            DataTable ds = pai.GetAppointDept(this.hisDataObj.HospitalId).Tables[0];


            int count = ds == null ? 0 : ds.Rows.Count;
            string[] ColumnNameArr = new string[] { "DEPT_ID", "DEPT_NAME", "INPUT_CODE" };
            string appointDeptList = ZYUtilTools.JsonTools.SearchToJson.GetJosnString(count, ds, ColumnNameArr);
            ajsend.AddCollectParam("result", ds);
            ajsend.Send(response);

        }

        /// <summary>
        /// Lists the bookable doctors of the current hospital as the collection "result",
        /// optionally filtered by department.
        /// </summary>
        private void GetAppointDoc()
        {
            ZYUtilTools.ZYXmlAjaxGet aj = new ZYUtilTools.ZYXmlAjaxGet(request);
            ZYUtilTools.ZYXmlAjaxSend ajsend = new ZYUtilTools.ZYXmlAjaxSend();
            // An empty department or "-1" becomes "%" so that doctors from every department are
            // listed.
            string deptId = aj.GetTextValue("deptId") == "" || aj.GetTextValue("deptId") == "-1" ? "%" : aj.GetTextValue("deptId");

            PatAppointmentInfoBll pai = new PatAppointmentInfoBll(this.hisDataObj);
            DataTable ds = pai.GetAppointDoc(this.hisDataObj.HospitalId, deptId).Tables[0];

            int count = ds == null ? 0 : ds.Rows.Count;
            string[] ColumnNameArr = new string[] { "DOC_ID", "DOC_NAME", "DEPT_ID" };
            string appointDoctorList = ZYUtilTools.JsonTools.SearchToJson.GetJosnString(count, ds, ColumnNameArr);
            ajsend.AddCollectParam("result", ds);
            ajsend.Send(response);
        }

        #endregion

        /// <summary>
        /// 获得预约通知信息
        /// </summary>
        private void GetAppointUserNotice()
        {
            // Returns the content of the notice file at the site root as "result"; a missing or
            // unreadable file gives an empty string.
            ZYUtilTools.ZYXmlAjaxSend ajsend = new ZYUtilTools.ZYXmlAjaxSend();
            string StrResults = "";
            try
            {
                // The file path is resolved against the application root, the same path that
                // SaveAppointUserNotice writes.
                string loadpath = HttpContext.Current.Server.MapPath(@"~/OneShouldKnowThat.txt");
                using (FileStream fileStream = new FileStream(loadpath, FileMode.Open, FileAccess.Read))
                {
                    // Encoding.Default is used for reading, matching the encoding used when
                    // saving, so the text round-trips.
                    using (StreamReader sr = new StreamReader(fileStream, Encoding.Default))
                    {
                        StrResults = sr.ReadToEnd();
                        sr.Close();
                        sr.Dispose();
                    }
                }
            }
            catch (Exception)
            {
            }
            // Sent whether or not the read succeeded, because the catch swallows every failure.
            ajsend.AddTextParam("result", StrResults);
            ajsend.Send(response);
        }

        //保存预约通知信息
        private void SaveAppointUserNotice()
        {
            // Overwrites the notice file with the "info" text and replies "true", or logs the
            // error and replies "false".
            ZYUtilTools.ZYXmlAjaxGet aj = new ZYUtilTools.ZYXmlAjaxGet(request);
            ZYUtilTools.ZYXmlAjaxSend ajsend = new ZYUtilTools.ZYXmlAjaxSend();
            string info = "";
            info = aj.GetTextValue("info");
            try
            {
                string loadpath = HttpContext.Current.Server.MapPath(@"~/OneShouldKnowThat.txt");
                // FileMode.Create truncates an existing file, so the new text replaces the old
                // notice entirely.
                using (FileStream fileStream = new FileStream(loadpath, FileMode.Create, FileAccess.Write))
                {
                    using (StreamWriter sw = new StreamWriter(fileStream, Encoding.Default))
                    {
                        // The reply is sent inside the using block, after the text is written but
                        // before the writer is closed.
                        sw.Write(info);
                        ajsend.AddTextParam("result", "true");
                        ajsend.Send(response);
                        sw.Close();
                        sw.Dispose();
                    }
                }
            }
            catch (Exception ex)
            {
                // Failures are logged under a fixed source label and reported to the page as
                // "false".
                ZYARSDAL.ErrorLog.AddErrorLog("", ex, "BAppointmentPatInfo>SaveAppointUserNotice");
                ajsend.AddTextParam("result", "false");
                ajsend.Send(response);
            }
        }


        //返回代替之前班次选择方式
        private void SelectASInfoNew()
        {
            // Builds an HTML grid of active bookings: a header row of distinct dates, then one row
            // per distinct time, with each cell holding a patient name that opens a detail view on
            // click. It uses the same filters as SelectASInfo.
            ZYUtilTools.ZYXmlAjaxGet aj = new ZYUtilTools.ZYXmlAjaxGet(request);
            ZYUtilTools.ZYXmlAjaxSend ajsend = new ZYUtilTools.ZYXmlAjaxSend();
            string registerId = aj.GetTextValue("register_Id");
            string idCard = aj.GetTextValue("idCard");
            string strDate = aj.GetTextValue("dt1");
            string endDate = aj.GetTextValue("dt2");
            string deptId = "";
            // Department and doctor ids use the same rule: plain integers pass through, empty
            // becomes "-1", and other text is decoded.
            if (Regex.IsMatch(aj.GetTextValue("deptId"), @"^(-)?[0-9][0-9]*$") || aj.GetTextValue("deptId") == "")
            {
                deptId = aj.GetTextValue("deptId") == "" ? "-1" : aj.GetTextValue("deptId");
            }
            else
            {
                deptId = ZyArsEncryption.Encryption.ArsPostEncryption.Decode(aj.GetTextValue("deptId"));
            }

            string docId = "";
            if (Regex.IsMatch(aj.GetTextValue("docId"), @"^(-)?[0-9][0-9]*$") || aj.GetTextValue("docId") == "")
            {
                docId = aj.GetTextValue("docId") == "" ? "-1" : aj.GetTextValue("docId");
            }
            else
            {
                docId = ZyArsEncryption.Encryption.ArsPostEncryption.Decode(aj.GetTextValue("docId"));
            }

            string typ = aj.GetTextValue("typ");
            string timeType = aj.GetTextValue("timeType");
            string patTelephone = aj.GetTextValue("PatTelephone");
            string patIdCard = aj.GetTextValue("PatIdCard");
            string appointmentType = aj.GetTextValue("appointmentType");

            // For search type "3" without both the ID number and the phone, an empty result is
            // returned; the page then receives "asInfo" instead of "html".
            if (typ == "3")
            {
                if (patIdCard == "" || patTelephone == "")
                {
                    ajsend.AddTextParam("asInfo", "");
                    ajsend.AddTextParam("total", "0");
                    ajsend.Send(response);
                    return;
                }
            }

            string patName = "";
            string patCardCode = "";
            string Operator = "";
            try
            {
                patName = aj.GetTextValue("PatName");
                patCardCode = aj.GetTextValue("PatCardCode");
                Operator = aj.GetTextValue("Operator");
            }
            catch (Exception)
            {

            }

            // Same search call as SelectASInfo; only its first table is rendered.
            PatAppointmentInfoBll pai = new PatAppointmentInfoBll(this.hisDataObj);
            DataSet ds = pai.SelectASInfo(registerId, idCard, strDate, endDate, deptId, typ, timeType, patTelephone, patIdCard, docId, appointmentType, patName, patCardCode, Operator);
            DataTable dt = null;
            // ds.Tables[0] is read before the null test, so the business layer is assumed to
            // return a DataSet.
            if (ds.Tables[0].Rows.Count > 0 && ds != null)
            {
                // Voided rows (INVALID = 1) are dropped and the rest are sorted by booking time,
                // which makes the dates and times appear in ascending order.
                DataRow[] drValid = ds.Tables[0].Select("INVALID <> 1 ", " REGISTER_TIME2 ASC");
                dt = drValid.Length == 0 ? null : drValid.CopyToDataTable();//加的作废读取数量不是返回最新的情况 这里提前在存储过程里面进行帅选
            }
            // With no active rows, an empty table element is returned.
            string jsonHtml = "<table>";
            if (dt != null && dt.Rows.Count > 0)
            {
                string time = "";//保存时间去赛选
                string date = "";//保存日期去赛选
                // First header cell labels the row and column axes; then each distinct date gets
                // one column, in first-seen order.
                jsonHtml += "<tr><td style='width:100px;height=30px;line-height=30px;text-align:center;'>时间/日期</td>";
                for (int i = 0; i < dt.Rows.Count; i++)
                {
                    // date is a comma-led list such as ",d1,d2"; searching for ",value," in date +
                    // "," detects duplicates without matching partial dates.
                    if ((date + ",").IndexOf("," + Convert.ToDateTime(dt.Rows[i]["REGISTER_TIME2"]).ToShortDateString() + ",") < 0)
                    {
                        date += "," + Convert.ToDateTime(dt.Rows[i]["REGISTER_TIME2"]).ToShortDateString();
                        jsonHtml += "<td style='width:100px;height=30px;line-height=30px;text-align:center;'>" + Convert.ToDateTime(dt.Rows[i]["REGISTER_TIME2"]).ToShortDateString() + "</td>";
                    }
                }
                jsonHtml += "</tr>";
                // Because date starts with a comma, listdate[0] is empty and real dates start at
                // index 1, which is why the cell scans below start at 1.
                string[] listdate = date.Split(',');
                for (int i = 0; i < dt.Rows.Count; i++)
                {
                    // Each distinct short time opens a new row, found with the same comma-list
                    // test.
                    if ((time + ",").IndexOf("," + Convert.ToDateTime(dt.Rows[i]["REGISTER_TIME2"]).ToShortTimeString() + ",") < 0)
                    {
                        time += "," + Convert.ToDateTime(dt.Rows[i]["REGISTER_TIME2"]).ToShortTimeString();
                        //第一列就是时间去重复
                        jsonHtml += "<tr><td style='width:100px;height=30px;line-height=30px;text-align:center;'>" + Convert.ToDateTime(dt.Rows[i]["REGISTER_TIME2"]).ToShortTimeString() + "</td>";
                        // listdate_count is the next date column to fill in this row;
                        // containt_date is the last column filled, used for padding at the end.
                        int listdate_count = 1;
                        int containt_date = 1;
                        foreach (DataRow var in dt.Rows)
                        {
                            //同时间段的
                            if (Convert.ToDateTime(dt.Rows[i]["REGISTER_TIME2"]).ToShortTimeString() == (Convert.ToDateTime(var["REGISTER_TIME2"]).ToShortTimeString()))
                            {
                                // Empty cells are written for skipped date columns until this
                                // booking's date is reached. Example: with dates ["",d1,d2,d3], a
                                // booking on d2 writes an empty cell for d1, then the name for d2,
                                // and sets containt_date to 2.
                                for (int dtc = listdate_count; dtc < listdate.Length; dtc++)
                                {
                                    if (Convert.ToDateTime(var["REGISTER_TIME2"]).ToShortDateString() == listdate[dtc])
                                    {
                                        // The register id and name are HTML-encoded before going
                                        // into the markup; the id lets opendiv find the booking.
                                        jsonHtml += "<td style='width:100px;height=30px;line-height=30px;text-align:center;' id='" + HttpUtility.HtmlEncode(var["REGISTER_ID"].ToString()) + "' onclick='opendiv(this)'>" + HttpUtility.HtmlEncode(var["REGISTER_NAME"].ToString()) + "</td>";//先判断日期
                                        containt_date = dtc;
                                        listdate_count = dtc + 1;
                                        break;//相同日期替换
                                    }
                                    else
                                    {
                                        jsonHtml += "<td style='width:100px;height=30px;line-height=30px;text-align:center;'></td>";//不去赋值补充空字符串
                                    }
                                }
                            }
                        }
                        //补齐结尾空符串
                        if ((listdate.Length - containt_date) > 0)
                        {
                            // Pads the columns after the last filled one. In the example above,
                            // listdate.Length 4 minus containt_date 2 leaves one empty cell, for
                            // d3.
                            for (int cc = 1; cc < (listdate.Length - containt_date); cc++)
                            {
                                jsonHtml += "<td style='width:100px;height=30px;line-height=30px;text-align:center;'></td>";//不去赋值补充空字符串
                            }

                        }
                        jsonHtml += "</tr>";
                    }
                }
            }
            // The finished markup goes back as the text parameter "html".
            jsonHtml += "</table>";
            ajsend.AddTextParam("html", jsonHtml);
            ajsend.Send(response);
        }
    }
}

/*
 * A business-logic layer for patient appointment registration. Most public methods build a
 * PatAppointmentInfoBll and return its result unchanged. InsertPatInfoForUnHasCard and
 * InsertPatInfoForHasCard do the full flow in order: they allocate an ID with a "30" prefix, write
 * the patient and appointment rows through the inherited transfer, and, when phoneOrTel is "0",
 * send an SMS whose text GetMobileMessageStr builds. They then commit with ExecuteAll and return
 * "1|id" or "0|id". Any failure before the commit rolls back the shared transfer. SendSMS pushes
 * the texts already stored for tomorrow's appointments one row at a time.
 */
using System;
using System.Data;
using ZYARSDAL;
using IXRANOR.ARS;
using IXRANOR.WebService;
using transfer.com.solviria.transfer.request.common.service;
using transfer.com.solviria.transfer.request.medicalstaff.service;
using transfer.com.solviria.transfer.request.medicalstaff.param;
using transfer.com.solviria.transfer.request.organizationinfo.service;
using transfer.com.solviria.transfer.request.organizationinfo.param;
using ZYUtilTools;
using Model.AppointmentRegister;
using Newtonsoft.Json;
using Common;
using System.Web;

namespace IXRANOR.ARS
{
    /// <summary>
    /// 病人挂号业务逻辑处理类 
    /// </summary>
    public class FPatInfo : Common.AbstractBLL
    {

        /// <summary>
        /// Gives the base only the HIS data object, so this.transfer is whatever the base sets. The
        /// two card insert methods create a Transfer themselves when it is null.
        /// </summary>
        public FPatInfo(ZYUtilTools.HISDataObj hisDataObj)
            : base(hisDataObj)
        {
        }

        /// <summary>
        /// Lets the caller supply the transfer. The methods that pass this.transfer down then work
        /// through that same object, and the insert methods roll it back or commit it with
        /// ExecuteAll.
        /// </summary>
        public FPatInfo(ZYUtilTools.ITransfer transfer, ZYUtilTools.HISDataObj hisDataObj)
            : base(transfer, hisDataObj)
        {
        }

        /// <summary>
        /// 查询未赴约的号
        /// </summary>
        /// <param name="registerType"></param>
        /// <param name="cardID_or_idNumb"></param>
        /// <returns></returns>
        public DataSet GetRegisteredInfoByDateWithNoDeal(string registerType, string cardID_or_idNumb)
        {
            // Passes this.transfer to the helper. GetDianInfoByDeptID and the other pass-throughs
            // further down build their helper from hisDataObj alone.
            PatAppointmentInfoBll patApp = new PatAppointmentInfoBll(this.transfer, hisDataObj);
            return patApp.GetRegisteredInfoByDateWithNoDeal(registerType, cardID_or_idNumb);
        }

        /// <summary>
        /// 查询作废的信息
        /// </summary>
        /// <param name="registerType"></param>
        /// <param name="cardID_or_idNumb"></param>
        /// <param name="limitDate"></param>
        /// <returns></returns>
        public DataSet GetVoidRegisteredInfo(string registerType, string cardID_or_idNumb, string limitDate)
        {
            PatAppointmentInfoBll patApp = new PatAppointmentInfoBll(this.transfer, hisDataObj);
            return patApp.GetVoidRegisteredInfo(registerType, cardID_or_idNumb, limitDate);
        }

        /// <summary>
        /// 根据科室ID查询限号信息
        /// </summary>
        /// <param name="deptID">科室ID</param>
        /// <returns></returns>
        public DataSet GetDianInfoByDeptID(string deptID)
        {
            // The helper is built without the transfer, and the DataSet is returned as the helper
            // produced it.
            PatAppointmentInfoBll patApp = new PatAppointmentInfoBll(hisDataObj);
            return patApp.selectDianInfoByDeptID(deptID);
        }

        /// <summary>
        /// 获取已锁定的刻录号
        /// </summary>
        public AppointmentTime GetAppointmentTimeLock(int autoId)
        {
            // autoId picks the locked slot. Whatever the helper returns, including its handling of
            // an unknown id, reaches the caller unchanged.
            PatAppointmentInfoBll patApp = new PatAppointmentInfoBll(this.transfer, hisDataObj);
            return patApp.GetAppointmentTimeLock(autoId);
        }

        /// <summary>
        /// 插入病人挂号信息和病人的基本信息（无卡信息）--未实名认证
        /// </summary>
        /// <param name="registerInfo"></param>
        /// <returns></returns>
        public string InsertPatInfoForUnHasCard(RegisterInfo model, string phoneOrTel, string DeptId)
        {
            // falg stays true unless InsertAppointForDoc or ExecuteAll returns false. At the end
            // it chooses between the "1|" and "0|" prefixes.
            bool falg = true;
            // The assignment inside the argument stores a new Transfer in the inherited field when
            // none was supplied. The RollbackTran and ExecuteAll calls below then act on the same
            // object the helper received.
            PatAppointmentInfoBll patApp = new PatAppointmentInfoBll(transfer = transfer ?? new Transfer(), hisDataObj);
            // Unlike InsertPatInfoForHasCard, this method does not give the ID helper the
            // transfer.
            GetIdBLL getId = new GetIdBLL(hisDataObj);
            // The allocated number is appended to "30" before parsing: "12345" becomes 3012345. An
            // allocated value of eight or more digits overflows int and throws before the try, so
            // nothing is logged or rolled back.
            model.RegisterId = int.Parse("30" + getId.GetIdByTypeForAppoint("REGISTER_ID"));//先获取ARS挂号ID
            try
            {
                // The raw sex is kept for the SMS greeting before it is defaulted. An empty value
                // is stored as "1" but greets the patient with the combined " 先生/女士" form.
                string patSex = model.RegisterSex;
                model.RegisterSex = model.RegisterSex != "" ? model.RegisterSex : "1";//入数据库的时候 1-男 2-女
                // On failure the transaction is rolled back. The returned "0|" string still
                // carries the ID that was already assigned.
                if (!patApp.InsertPatInfoForUnHasCard(model))
                {
                    transfer.RollbackTran();
                    return "0|" + model.RegisterId;
                }
                //还需要执行执行插入ARS_APPOINTMENT_REGISTER
                falg = patApp.InsertAppointForDoc(model);
                // A failed appointment insert also rolls back the patient row written just above,
                // since both went through the same transfer.
                if (!falg)
                {
                    transfer.RollbackTran();
                    return "0|"+model.RegisterId;
                }
                // The doctor's row supplies the department name, the doctor name (column
                // UESR_NAME), the triage flag and the department address for the message. The
                // query runs even when no SMS is sent.
                DataSet dsUser = patApp.GetUserInfo(model.DocId);
                //发送短信 
                if (phoneOrTel == "0")
                {
                    // A text goes out only when the mobile is non-empty and the doctor row was
                    // found. Without a mobile or a doctor row the registration still commits with
                    // no message.
                    if (model.RegisterMobile != "" && dsUser != null && dsUser.Tables[0].Rows.Count > 0)
                    {
                        WebSericeForSMS smsIns = new WebSericeForSMS(hisDataObj);
                        HospitalBL hospitalBL = new HospitalBL(hisDataObj);
                        Model.Hospitals model2 = hospitalBL.GetHospital(hisDataObj.HospitalId);
                        string Sex = "";
                        // Both the code form and the character form are accepted. Any other value,
                        // empty included, gets the combined greeting.
                        if (patSex == "1" || patSex == "男")
                        {
                            Sex = " 先生";
                        }
                        else if (patSex == "2" || patSex == "女")
                        {
                            Sex = " 女士";
                        }
                        else
                        {
                            Sex = " 先生/女士";
                        }

                        MobileMessage modelMes = new MobileMessage();
                        // The card code is blank because the patient has no card. ArsType 0 makes
                        // the default template tell the patient to get a card, while a department
                        // template's OutCardNo token adds nothing.
                        modelMes.OutPatCode = "";
                        modelMes.OutPatName = model.RegisterName;
                        modelMes.OutPatSex = Sex;
                        modelMes.DeptName = dsUser.Tables[0].Rows[0]["DEPT_NAME"].ToString();
                        modelMes.DocName = dsUser.Tables[0].Rows[0]["UESR_NAME"].ToString();
                        // This formatted string is parsed back with Convert.ToDateTime in
                        // GetMobileMessageStr to compute the time window.
                        modelMes.RegisterTime = model.RegisterTime2.ToString("yyyy/MM/dd HH:mm:ss");
                        modelMes.ArsType = 0;
                        // Convert.ToBoolean throws on a DBNull FLAG_TRIAGE. That exception lands
                        // in the catch below and rolls back the whole registration.
                        modelMes.IsTriage = Convert.ToBoolean(dsUser.Tables[0].Rows[0]["FLAG_TRIAGE"]);
                        modelMes.HospitalName = model2.HospitalName;
                        modelMes.DeptAddress = dsUser.Tables[0].Rows[0]["DEPT_ADDRESS"].ToString();
                        string sendMessage = GetMobileMessageStr(modelMes, model, DeptId);
                        // The text is sent before ExecuteAll runs. If the commit then returns
                        // false, the method returns "0|id" after the message has gone out.
                        smsIns.MessageSend(model.RegisterMobile, sendMessage, model.AppointmentSource, "", model.RegisterId.ToString());
                    }

                }
            }
            catch (Exception ex)
            {
                // Every exception in the try is logged with code "10" and the class name, then the
                // transaction is rolled back and the exception rethrown to the caller.
                ZYARSDAL.ErrorLog.AddErrorLog("10", ex, this.GetType().FullName);
                transfer.RollbackTran();
                throw ex;
            }

            if (transfer != null)
            {
                // The commit result replaces falg, so the returned prefix reflects whether
                // ExecuteAll succeeded.
                falg = transfer.ExecuteAll();
            }
            if (falg)
            {
                // A successful call returns a string such as "1|3012345", which callers split on
                // "|" to get the ID.
                return "1|" + model.RegisterId;
            }
            else
            {
                return "0|" + model.RegisterId;
            }
        }


        /// <summary>
        /// 挂号记录短信提示内容获取
        /// </summary>
        /// <param name="modelMsg"></param>
        /// <returns></returns>
        private string GetMobileMessageStr(MobileMessage modelMsg, RegisterInfo model,string DeptId)
        {
            // Each branch below builds the full text on its own. Which one runs depends only on
            // whether a usable department template exists.
            string messageStr = ""; 
            //微信2017-1-5添加               //门诊找Deptid
            if (model.DeptId == null)
            {
                // The DeptId argument is used only when model.DeptId is null; an empty string is
                // kept. The assignment also changes the caller's model.
                model.DeptId = DeptId;
            }
              AppointmentDeptInfoBll patApp2 = new AppointmentDeptInfoBll(hisDataObj);
            // The department template is used only when a row exists and its INVALID flag is
            // false. Otherwise the built-in wording in the else branch applies.
            DataSet ds = patApp2.SelectMessageByDeptId(model.DeptId);
   if (ds != null && ds.Tables[0].Rows.Count > 0 && !Convert.ToBoolean(ds.Tables[0].Rows[0]["INVALID"]))
    {
        // CONTENT is split on "|". Known token names are replaced with message fields and any
        // other token is copied literally. "OutPatName|Sex|，您已预约|DeptName" yields "(hospital)" +
        // name + " 先生" + "，您已预约" + department. Empty tokens add nothing.
        string[] para = ds.Tables[0].Rows[0]["CONTENT"].ToString().Split(new string[2] { "|", "|" }, StringSplitOptions.None);
        //单科室短信模式，医院名称写在前面
        string messageStr1 = "("+modelMsg.HospitalName+")";
        foreach (var data in para)
        {
            //门诊姓名
            switch (data)
            {
                case ("OutPatName"):
                    messageStr1+= modelMsg.OutPatName;
                    break;
                case ("Sex"):
                    //性别			
                    messageStr1 += modelMsg.OutPatSex;
                    break;
                case ("DeptName"):
                    //科室
                    messageStr1 += modelMsg.DeptName;
                    break;
                case ("OutCardNo"):
                    //门诊卡号
                    messageStr1 += modelMsg.OutPatCode;
                    break;
                case ("DocName"):
                    //医生名称
                    messageStr1 += modelMsg.DocName;
                    break;
                case ("AppointTime"):
                    //预约时间
                    messageStr1 += modelMsg.RegisterTime;
                    break;
                default:
                    // Any token that is not a field name is literal text.
                    messageStr1 += data;
                    break;
            }
        }
        // Template messages get only this fixed ending. They have no time window from SMSTimePoint
        // and no configurable closing text.
        messageStr = messageStr1 + ",过时失效，谢谢合作！"; 
    }
    else
    {
            // The built-in wording begins with the hospital, then the patient name and greeting,
            // then the department and doctor.
            messageStr = messageStr + ("(" + modelMsg.HospitalName + ")");
            messageStr = messageStr + modelMsg.OutPatName + modelMsg.OutPatSex;
            messageStr += "，您已预约";
            messageStr = messageStr + modelMsg.DeptName + modelMsg.DocName;
            // ArsType 1 (card holder) shows the card number. Any other value tells the patient to
            // get a card with their identity document.
            if (modelMsg.ArsType == 1)
            {
                //挂号
                messageStr = messageStr + "，请持就诊卡(卡号:" + modelMsg.OutPatCode + ")于";
            }
            else
            {
                //预约窗口取号
                messageStr += "，请持身份证到医院办理就诊卡，并持就诊卡于";
            }

            // SMSTimePoint reads as "mode,minutes" and an empty value means mode "0". For an 08:30
            // appointment, "1,15" gives 08:15至08:30 and "2,15" gives 08:30至08:45. "2" alone uses
            // the default 30 minutes, giving 08:30至09:00.
            string timepoint = ConfigARS.GetConfigValueForValue("AppointmentConfig", "SMSTimePoint");
            timepoint = timepoint == "" ? "0" : timepoint;
            string openBeforeTime = "0";
            string timepointvalue = "30";
            // RemoveEmptyEntries makes "1," a single element, so the minutes stay at 30.
            string[] timepointInfo = timepoint.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
            if (timepointInfo.Length > 0)
            {
                if (timepointInfo[0] == "1")
                {
                    openBeforeTime = "1";
                    // Minutes are read only when there are exactly two parts. "1,15,5" keeps 30.
                    if (timepointInfo.Length == 2)
                    {
                        timepointvalue = timepointInfo[1];
                    }
                }
                else if (timepointInfo[0] == "2")
                {
                    openBeforeTime = "2";
                    if (timepointInfo.Length == 2)
                    {
                        timepointvalue = timepointInfo[1];
                    }
                }
                else
                {
                    // Any mode other than "1" or "2" leaves openBeforeTime at "0", so only the
                    // bare appointment time is printed.
                    if (timepointInfo.Length == 2)
                    {
                        timepointvalue = timepointInfo[1];
                    }
                }
            }

            if (openBeforeTime == "0")
            {
                messageStr += modelMsg.RegisterTime;
            }
            else if (openBeforeTime == "1")
            {
                // int.Parse throws on non-numeric minutes. That is not caught here, so the calling
                // insert method's catch rolls back the registration.
                messageStr += Convert.ToDateTime(modelMsg.RegisterTime).AddMinutes(-int.Parse(timepointvalue)).ToString("yyyy/MM/dd HH:mm:ss") + "至" + modelMsg.RegisterTime;
            }
            else if (openBeforeTime == "2")
            {
                messageStr += modelMsg.RegisterTime + "至" + Convert.ToDateTime(modelMsg.RegisterTime).AddMinutes(int.Parse(timepointvalue)).ToString("yyyy/MM/dd HH:mm:ss");
            }
            messageStr += "到";
            // With an address the text reads "到{address}分诊". Without one it names the department
            // and ends with 护士站分诊 when triage is flagged, otherwise 就诊.
            if (!string.IsNullOrEmpty(modelMsg.DeptAddress))
            {
                messageStr = messageStr + modelMsg.DeptAddress + "分诊";
            }
            else
            {
                messageStr = messageStr + modelMsg.DeptName;
                if (modelMsg.IsTriage)
                {
                    messageStr += "护士站分诊";
                }
                else
                {
                    messageStr += "就诊";
                }
            }
            messageStr += ",过时失效，谢谢合作。";
            // When InHospitalSMSServices is set and not "0", SMSLastMessage is appended, with null
            // treated as empty. Otherwise, or if reading the config throws, a fixed closing
            // sentence is added and the error is logged.
            try
            {
                string remindServices = ConfigARS.GetConfigValueForValue("AppointmentConfig", "InHospitalSMSServices");
                remindServices = (string.IsNullOrEmpty(remindServices)) ? "0" : remindServices;
                string lastMessage = ConfigARS.GetConfigValueForValue("AppointmentConfig", "SMSLastMessage");
                lastMessage = lastMessage == null ? "" : lastMessage;
                if (remindServices != "0")
                { 
                   messageStr += lastMessage;
                } 
                else
                {
                   messageStr += "微信关注睿医通，下载睿医通客户端，手机预约、查寻报告更方便！";
                }
            }
            catch (Exception ex)
            {
                ErrorLog.AddErrorLog("GetMobileMessageStr", ex, "GetMobileMessageStr");
                messageStr += "微信关注睿医通，下载睿医通客户端，手机预约、查寻报告更方便！";
            } 
    }

            // An empty string is never returned, because either branch has at least added the
            // hospital part.
            return messageStr;
        }
        /// <summary>
        /// 插入病人挂号信息和病人的基本信息(已有卡信息）
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        public string InsertPatInfoForHasCard(RegisterInfo model, string phoneOrTel, string DeptId)
        {
            // falg plays the same role as in the no-card method: only InsertAppointForDoc or
            // ExecuteAll can turn the result into "0|".
            bool falg = true;
            // As in the no-card method, this creates and stores a Transfer when none exists, so
            // the rollback and the commit share the helper's object.
            PatAppointmentInfoBll patApp = new PatAppointmentInfoBll(transfer = transfer ?? new Transfer(), hisDataObj);
            // Here the ID helper does receive the transfer.
            GetIdBLL getId = new GetIdBLL(this.transfer, hisDataObj);
            // The same "30" prefix rule applies, along with the same overflow throw outside the
            // try.
            model.RegisterId = int.Parse("30" + getId.GetIdByTypeForAppoint("REGISTER_ID"));//先获取ARS挂号ID
            try
            {
                string patSex = model.RegisterSex;
                // The sex is not defaulted in this method, so it is stored exactly as given.
                if (!patApp.InsertPatInfoForHasCard(model))
                {
                    transfer.RollbackTran();
                    // These early failures return "0|" with no ID, unlike the no-card method,
                    // which appends the ID.
                    return "0|";
                    //还需要执行执行插入ARS_APPOINTMENT_REGISTER
                }
                falg = patApp.InsertAppointForDoc(model);
                if (!falg)
                {
                    transfer.RollbackTran();
                    return "0|";
                }
                // This doctor row feeds the message fields, as in the no-card method.
                DataSet dsUser = patApp.GetUserInfo(model.DocId);
                 string isYMASS ="1";
                if (isYMASS == "1")
                {
                    string outid = "";
                    bool hasOpenCompanyWX = false;//没有开通云柜的
                    // The outpatient row is looked up by card ID. A DBNull FLAG_BAILING makes
                    // Convert.ToBoolean throw, which sends the registration into the catch and
                    // rolls it back.
                    DataSet dsout = patApp.GetOutPatInfoByCardId(model.RegisterCardId);
                    if (dsout != null && dsout.Tables.Count > 0)
                    {
                        if (dsout.Tables[0] != null && dsout.Tables[0].Rows.Count > 0)
                        {
                            hasOpenCompanyWX = Convert.ToBoolean(dsout.Tables[0].Rows[0]["FLAG_BAILING"]);
                            outid = dsout.Tables[0].Rows[0]["OUT_PAT_ID"].ToString();
                        }
                    }
                }

                //发送短信 
                if (phoneOrTel == "0")
                {
                    // Card holders are texted at AppointorMobile, not RegisterMobile.
                    if (model.AppointorMobile != "" && dsUser != null && dsUser.Tables[0].Rows.Count > 0)
                    {
                        WebSericeForSMS smsIns = new WebSericeForSMS(hisDataObj);
                        HospitalBL hospitalBL = new HospitalBL(hisDataObj);
                        Model.Hospitals model2 = hospitalBL.GetHospital(hisDataObj.HospitalId);
                        string Sex = "";
                        if (patSex == "1" || patSex == "男")
                        {
                            Sex = " 先生";
                        }
                        else if (patSex == "2" || patSex == "女")
                        {
                            Sex = " 女士";
                        }
                        else
                        {
                            Sex = " 先生/女士";
                        }
                        MobileMessage modelMes = new MobileMessage();
                        // The card ID fills OutPatCode, and ArsType 1 makes the built-in wording
                        // print it as the card number.
                        modelMes.OutPatCode = model.RegisterCardId;
                        modelMes.OutPatName = model.RegisterName;
                        modelMes.OutPatSex = Sex;
                        modelMes.DeptName = dsUser.Tables[0].Rows[0]["DEPT_NAME"].ToString();
                        modelMes.DocName = dsUser.Tables[0].Rows[0]["UESR_NAME"].ToString();
                        modelMes.RegisterTime = model.RegisterTime2.ToString("yyyy/MM/dd HH:mm:ss");
                        modelMes.ArsType = 1;
                        modelMes.IsTriage = Convert.ToBoolean(dsUser.Tables[0].Rows[0]["FLAG_TRIAGE"]);
                        modelMes.HospitalName = model2.HospitalName;
                        modelMes.DeptAddress = dsUser.Tables[0].Rows[0]["DEPT_ADDRESS"].ToString();
                        string sendMessage = "";
                        sendMessage = GetMobileMessageStr(modelMes, model, DeptId);
                        smsIns.MessageSend(model.AppointorMobile, sendMessage, model.AppointmentSource, "", model.RegisterId.ToString());
                    }
                }
                // Both external queries run only when IsOpen is exactly "1". Each takes its
                // endpoint from HlHtWebServersUrl_NEW.
                string IsConsortiumHospital = ConfigARS.GetConfigValueForValue("ARSHuLianHuTongServersConfig_NEW", "IsOpen");//是否开启
                string interUrl = ConfigARS.GetConfigValueForValue("ARSHuLianHuTongServersConfig_NEW", "HlHtWebServersUrl_NEW");//接入互联互通的地址

                if (IsConsortiumHospital == "1")
                {
                    OrganizationInfoQueryParam organizationInfoQueryParam = new OrganizationInfoQueryParam();
                    // The organisation query uses the model's DeptId as the organisation ID. Its
                    // response is only written to the console.
                    organizationInfoQueryParam.OrganizationID = model.DeptId;
                    organizationInfoQueryParam.RequestId = "";
                    organizationInfoQueryParam.Version = "v2";
                    organizationInfoQueryParam.Protocol = "1";
                    organizationInfoQueryParam.ReceiverCode = "ZYHIS";
                    organizationInfoQueryParam.SenderCode = "ZYYY"; 
                    organizationInfoQueryParam.Url = interUrl;
                    OrganizationInfoQueryService organizationInfoQueryService = new OrganizationInfoQueryService();
                    System.Console.WriteLine(organizationInfoQueryService.Request(organizationInfoQueryParam));
                }

                if (IsConsortiumHospital == "1")
                {

                    ISystemUserBL ISysUserBL = new SystemUserBL(hisDataObj);
                    // The doctor's user code and name identify the provider. An exception from
                    // either query happens before ExecuteAll and rolls back the registration.
                    Model.SystemUser u1 = ISysUserBL.GetSystemUserById(model.DocId);
                    ProviderInfoQueryParam param = new ProviderInfoQueryParam();
                    param.ProviderCode = u1.UserCode;
                    param.ProviderName = u1.UserName;
                    param.RequestId = "";
                    param.Version = "v2";
                    param.Protocol = "1";
                    param.ReceiverCode = "ZYHIS";
                    param.SenderCode = "ZYYY";
                    param.Url = interUrl;
                    ProviderInfoQueryService service = new ProviderInfoQueryService();//医务人员查询
                    // The provider query's response, like the organisation one, is only printed
                    // and does not affect the returned string.
                    Console.WriteLine(service.Request(param));
                }
            }
            catch (Exception ex)
            {
                ZYARSDAL.ErrorLog.AddErrorLog("10", ex, this.GetType().FullName);
                transfer.RollbackTran();
                throw ex;
            }

            if (transfer != null)
            {
                // The commit result decides the prefix, as in the no-card method.
                falg = transfer.ExecuteAll();
            }
            if (falg)
            {
                // Success returns "1|" plus the ID. Callers can tell this apart from the early
                // "0|" returns, which carry no ID.
                return "1|" + model.RegisterId;
            }
            else
            {
                return "0|" + model.RegisterId;
            }
        }

        /// <summary>
        /// 定时发送预约短信
        /// </summary>
        /// <returns></returns>
        public bool SendSMS()
        {
            // The helper is built without a transfer. Each row of the returned set is one message
            // to send.
            PatAppointmentInfoBll patApp = new PatAppointmentInfoBll(hisDataObj);
            DataSet ds = patApp.GetArsPatsForTomorrow();
            try
            {
                // A null DataSet throws here, and the catch only rethrows, so the caller sees any
                // failure. A row that throws stops every later row.
                if (ds.Tables[0] != null && ds.Tables[0].Rows.Count > 0)
                {
                    for (int i = 0; i < ds.Tables[0].Rows.Count; i++)
                    {
                        // A sender of its own for each message: a sender keeps the message it posts until its callback runs.
                        WebSericeForSMS SMS = new WebSericeForSMS(hisDataObj);
                        // The phone, text, memo and register ID are read as strings.
                        // APPOINTMENT_SOURCE goes through Convert.ToInt32, so a DBNull or
                        // non-numeric value throws.
                        SMS.MessageSendTomorrow(ds.Tables[0].Rows[i]["TEL_PHONE"].ToString(), ds.Tables[0].Rows[i]["SMS_MESSAGE"].ToString(), Convert.ToInt32(ds.Tables[0].Rows[i]["APPOINTMENT_SOURCE"]), ds.Tables[0].Rows[i]["MEMO"].ToString(), ds.Tables[0].Rows[i]["REGISTER_ID"].ToString());
                    }
                }
            }
            catch (Exception)
            {
                throw;
            }

            // True means the loop finished without an exception. It is returned even when there
            // were no rows.
            return true;
        }

        /// <summary>
        /// 插入病人挂号信息和病人的基本信息（无卡信息）--未实名认证（互联互通版）
        /// </summary>
        /// <param name="registerInfo"></param>
        /// <returns></returns>
        public string InsertPatInfoForUnHasCardForHLHT(RegisterInfo model, string phoneOrTel, string DeptId)
        {
            // falg is never changed here, so any ID allocation that does not throw returns "1|id".
            bool falg = true;
            PatAppointmentInfoBll patApp = new PatAppointmentInfoBll(hisDataObj);
            GetIdBLL getId = new GetIdBLL(hisDataObj);
            // The "30" prefix and the overflow behaviour match the other insert methods.
            model.RegisterId = int.Parse("30" + getId.GetIdByTypeForAppoint("REGISTER_ID"));//先获取ARS挂号ID
            try
            {
                string patSex = model.RegisterSex;
                // Only the sex default is applied to the model; no row is written in this method.
                model.RegisterSex = model.RegisterSex != "" ? model.RegisterSex : "1";//入数据库的时候 1-男 2-女
            }
            catch (Exception ex)
            {
                ZYARSDAL.ErrorLog.AddErrorLog("10", ex, this.GetType().FullName);
                // This catch rolls back whatever transfer the object already holds, because the
                // method does not create one.
                transfer.RollbackTran();
                throw ex;
            }
            if (falg)
            {
                return "1|" + model.RegisterId;
            }
            else
            {
                return "0|" + model.RegisterId;
            }
        }

        /// <summary>
        /// 插入病人挂号信息和病人的基本信息(已有卡信息）(互联互通版)
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        public string InsertPatInfoForHasCardForHLHT(RegisterInfo model, string phoneOrTel, string DeptId)
        {
            // As in the other network variant, the result depends only on the ID allocation
            // succeeding.
            bool falg = true;

            PatAppointmentInfoBll patApp = new PatAppointmentInfoBll(hisDataObj);
            GetIdBLL getId = new GetIdBLL(this.transfer, hisDataObj);
            // The ID helper receives this.transfer as it stands, which may be whatever the
            // constructor left.
            model.RegisterId = int.Parse("30" + getId.GetIdByTypeForAppoint("REGISTER_ID"));//先获取ARS挂号ID
            try
            {
                string patSex = model.RegisterSex;
            }
            catch (Exception ex)
            {
                ZYARSDAL.ErrorLog.AddErrorLog("10", ex, this.GetType().FullName);
                // The rollback here also uses the inherited transfer without creating one.
                transfer.RollbackTran();
                throw ex;
            }
            if (falg)
            {
                return "1|" + model.RegisterId;
            }
            else
            {
                return "0|" + model.RegisterId;
            }
        }

        /// <summary>
        /// Checks by card number or ID number, doctor and time through a helper built without the
        /// transfer.
        /// </summary>
        public DataSet CheckArsPats(string cardNo, string patIdcard, string docId, DateTime registerTime2)
        {
            PatAppointmentInfoBll patApp = new PatAppointmentInfoBll(hisDataObj);
            return patApp.CheckArsPats(cardNo, patIdcard, docId, registerTime2);
        }

        /// <summary>
        /// dutyDate is passed as a string and appointmentType as an int, straight through to the
        /// helper.
        /// </summary>
        public DataSet CheckArsPats2(string doctorId, string dutyDate, int appointmentType, string deptId)
        {
            PatAppointmentInfoBll patApp = new PatAppointmentInfoBll(hisDataObj);
            return patApp.CheckArsPats2(doctorId, dutyDate, appointmentType, deptId);
        }

        /// <summary>
        /// Booked counts come back as the helper's DataSet for the doctor, department and time
        /// range.
        /// </summary>
        public DataSet SelectActualBooking(string docId, string deptId, string AppTime, string AppTimeing)
        {
            PatAppointmentInfoBll patApp = new PatAppointmentInfoBll(hisDataObj);
            return patApp.SelectActualBooking(docId, deptId, AppTime, AppTimeing);
        }

        /// <summary>
        /// Same arguments as SelectActualBooking, returning the doctor's limit data.
        /// </summary>
        public DataSet SelectDocLimit(string docId, string deptId, string AppTime, string AppTimeing)
        {
            PatAppointmentInfoBll patApp = new PatAppointmentInfoBll(hisDataObj);
            return patApp.SelectDocLimit(docId, deptId, AppTime, AppTimeing);
        }

        /// <summary>
        /// The doctor's department rows are returned without selecting one.
        /// </summary>
        public DataSet GetDeptIDByDocID(string docID)
        {
            PatAppointmentInfoBll patApp = new PatAppointmentInfoBll(hisDataObj);
            return patApp.GetDeptIDByDocID(docID);
        }
        /// <summary>
        /// No result is returned, so callers cannot tell from here whether a row was voided.
        /// </summary>
        public void invalidRegisterByRegisterID(string registerID)
        {
            PatAppointmentInfoBll patAPP = new PatAppointmentInfoBll(hisDataObj);
            patAPP.invalidRegisterByRegisterID(registerID);
        }

        /// <summary>
        /// The register ID is passed as a string to the helper's select.
        /// </summary>
        public DataSet GetRegisterInfoByRegisterID(string registerID)
        {
            PatAppointmentInfoBll patApp = new PatAppointmentInfoBll(hisDataObj);
            return patApp.selectRegisterInfoByRegisterID(registerID);
        }

        /// <summary>
        /// 新增方法：判断当日是否已经挂过一次同样的号
        /// 防止重复病例 
        /// </summary>
        /// <param name="timeDianId">时间分诊ID</param>
        /// <param name="registerTime">挂号时间</param>
        /// <param name="doctId">医生ID</param>
        /// <returns>查询到数据 0则已经挂过号</returns>
        public DataSet CheckTimeDianWhetherUsed(string timeDianId, DateTime registerTime, string doctId)
        {
            // This check runs through this.transfer, so it shares whatever transfer the object
            // holds.
            PatAppointmentInfoBll patApp = new PatAppointmentInfoBll(this.transfer, hisDataObj);
            return patApp.CheckTimeDianWhetherUsed(timeDianId, registerTime, doctId);
        }
        #region 按当天核实预约数量
        /// <summary>
        /// 按当天核实预约数量
        /// </summary>
        /// <param name="phoneNum"></param>
        /// <param name="source"></param>
        /// <returns></returns>
        public int checkSamePhoneRegisterCountOneDay(string phoneNum, string source)
        {
            // Returns the helper's count for one phone and source on the current day.
            PatAppointmentInfoBll patApp = new PatAppointmentInfoBll(this.transfer, hisDataObj);
            return patApp.checkSamePhoneRegisterCountOneDay(phoneNum, source);
        }
        #endregion


        /// <summary>
        /// 根据推送信息
        /// </summary>
        private void pushMassage(string urlForMassage, RequestInfo info)
        {
            // info is serialized with Json.NET and the JSON goes to the web-app request. Any
            // exception is swallowed, so callers never see a push failure.
            try
            {
                string url = urlForMassage;
                WebPageRequestForWebApp request = new WebPageRequestForWebApp(hisDataObj);
                request.SetRequsetJsonToWebAppForOutTriage(JsonConvert.SerializeObject(info));
            }
            catch (Exception)
            {
            }
        }
        /// <summary>
        /// 查询预约黑名单
        /// </summary>
        /// <param name="info"></param>
        /// <returns></returns>
        public DataSet GetAppointmentBlacklist(RegisterInfo info)
        {
            // The blacklist is checked with the whole RegisterInfo. Which fields it uses is up to
            // the helper.
            PatAppointmentInfoBll patApp = new PatAppointmentInfoBll(this.transfer, hisDataObj);
            return patApp.GetAppointmentBlacklist(info);
        }


        /// <summary>
        /// 用于判从微信预约同步到我们自己的平台
        /// </summary>
        /// <param name="docId">医生ID</param>
        /// <param name="deptId">科室ID</param>
        /// <param name="cycleId">周期ID</param>
        /// <param name="workDate">出诊时间</param>
        /// <returns></returns>
        public string GetRegisterClassIdByDoc(string docId, string deptId, string cycleId, string workDate)
        {
            // Returns the class ID string the helper finds for the doctor, department, cycle and
            // work date.
            PatAppointmentInfoBll bll = new PatAppointmentInfoBll(this.transfer, hisDataObj);
            return bll.GetRegisterClassIdByDoc(docId, deptId, cycleId, workDate);
        }


        /// <summary>
        /// 将预约挂号中转成门诊假收费
        /// </summary>
        /// <param name="ARSregisterId">预约挂号ID</param>
        /// <param name="HISregisterId">HIS挂号ID</param>
        public void InserClinicPay(int ARSregisterId, string HISregisterId)
        {
            // Links the appointment ID (an int) with the HIS register ID (a string) through
            // this.transfer. Committing is left to whoever owns that transfer.
            PatAppointmentInfoBll patApp = new PatAppointmentInfoBll(this.transfer, hisDataObj);
            patApp.InserClinicPay(ARSregisterId, HISregisterId);

        }
    }
}

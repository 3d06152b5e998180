/*
 * Forms the business layer for outpatient appointment records. Nearly every method gets a
 * data-access object, either through GetDALInstance or by building an MSSQL data class with the
 * inherited transfer, and returns what that object gives back. SelectASInfo turns a query-type
 * code and optional filters into SQL condition fragments plus a positional parameter array for the
 * data layer. The two UpdateAppoint overloads run a cancellation-time check and update the record,
 * then reuse SelectASInfo with type "5" to reload the row and text the patient. CheckTodayIsTrue
 * chains date, slot, duplicate and validation checks and reports any failure by exception. All
 * methods share the hisDataObj and transfer held by the base class.
 */
using System;
using System.Data;
using System.Text;
using Model;
using Model.AppointmentRegister;
using IXRANOR;
using ZYARSDAL;
using Common;
using ZYARSDAL.ARS;
using ZYARSDAL.ARS_CONFIG;
using IXRANOR.ARS;
using IXRANOR.WebService;
using ZYHISDAL.Out;
using ZYUtilTools;

namespace IXRANOR
{
    /// <summary>
    /// 预约信息
    /// </summary>
    public class PatAppointmentInfoBll : Common.AbstractBLL
    {
        /// <summary>
        /// Builds the layer from hisDataObj alone; UpdateAppoint uses this form for its helper
        /// instance that reads doctor details.
        /// </summary>
        public PatAppointmentInfoBll(HISDataObj hisDataObj)
            : base(hisDataObj)
        {
        }
        /// <summary>
        /// Also hands a transfer to the base class; the many methods below that pass transfer to
        /// GetDALInstance or to an MSSQL data-class constructor rely on it.
        /// </summary>
        public PatAppointmentInfoBll(ZYUtilTools.ITransfer transfer, ZYUtilTools.HISDataObj hisDataObj)
            : base(transfer,hisDataObj)
        {
        }
        #region 查询预约已被预约数量
        /// <summary>
        /// 出诊表
        /// </summary>
        /// <param name="docId">医生ID</param>
        /// <param name="workTime">出诊时间</param>
        public DataSet SelectRealCountForDoc(string docId, string workTime)
        {
            // Uses the parameterless GetDALInstance form, as CountMax and CheckTodayIsTrue also
            // do, unlike most methods here, which pass transfer.
            IRealAppoint dal = GetDALInstance<IRealAppoint>();
            return dal.SelectRealCountForDoc(docId, workTime);
        }
        #endregion

        public bool InsertPatInfoForUnHasCard(Model.AppointmentRegister.RegisterInfo model)
        {
            // Builds the SQL Server data class for registrations without a card directly, not
            // through GetDALInstance, and returns its insert flag unchanged.
            RegisterWithNoCardDalMssql dalRegisterWithNoCard = new RegisterWithNoCardDalMssql(transfer);
            return dalRegisterWithNoCard.InsertRegisterNoCard(model);
        }

        /// <summary>
        /// 有卡登记人员信息
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        public bool InsertPatInfoForHasCard(Model.AppointmentRegister.RegisterInfo model)
        {
            // Same pattern as the no-card insert, but with the card-holder data class and its
            // InsertPatInfo.
            RegisterWithCardDalMssql dalRegisterWithCard = new RegisterWithCardDalMssql(transfer);
            return dalRegisterWithCard.InsertPatInfo(model);
        }
        #region 插入医生真实的就诊信息
        /// <summary>
        /// 插入医生真实的就诊信息
        /// </summary>
        /// <returns></returns>
        public bool InsertAppointForDoc(Model.AppointmentRegister.RegisterInfo model)
        {
            // Round-trips RegisterTime2 through a seconds-precision string, which drops the
            // sub-second part: 10:15:30.750 becomes 10:15:30. The caller's model object is changed
            // in place before the insert.
            model.RegisterTime2 = Convert.ToDateTime(model.RegisterTime2.ToString("yyyy-MM-dd HH:mm:ss"));
            RealAppointDalMssql dalRealAppoint = new RealAppointDalMssql(transfer);
            // The data class gets hisDataObj before the insert; CheckArsPats sets it the same way.
            dalRealAppoint.HisDataObj = hisDataObj;
            return dalRealAppoint.InsertRealCountForDoc(model);
        }
        #endregion
        #region 查询黑名单禁约时间段
        /// <summary>
        /// 查询黑名单禁约时间段
        /// </summary>
        public DataSet GetAllBlackListLimit()
        {
            // The configuration data class is rebuilt on each call; saveMessage and GetMessage
            // follow the same pattern.
            ArsConfigDALMSSQL dal = new ArsConfigDALMSSQL(transfer);
            return dal.GetAllBlackListLimit();
        }
        #endregion
        #region 添加预约配置信息
        /// <summary>
        /// 添加预约配置信息
        /// </summary>
        public bool saveMessage(string txtMessage)
        {
            ArsConfigDALMSSQL dal = new ArsConfigDALMSSQL(transfer);
            // Returns the data layer's success flag unchanged; txtMessage is neither trimmed nor
            // length-checked here.
            return dal.saveMessage(txtMessage);
        }
        /// <summary>
        /// 获取信息
        /// </summary>
        /// <returns></returns>
        public string GetMessage()
        {
            ArsConfigDALMSSQL dal = new ArsConfigDALMSSQL(transfer);
            return dal.GetMessage();
        }
        #endregion
        #region 预约病人查询信息
        /// <summary>
        /// 查询预约病人信息
        /// </summary>
        /// <param name="typ"></param>
        /// <param name="dt1"></param>
        /// <param name="dt2"></param>
        /// <param name="detpId"></param>
        /// <param name="docId"></param>
        /// <param name="PatName"></param>
        /// <param name="PatCardCode"></param>
        /// <param name="appointmentType"></param>
        /// <param name="Operator"></param>
        /// <returns></returns>
        public DataSet SelectASInfo(string registerId, string idCard, string dt1, string dt2, string detpId, string typ, string timeType, string appointmentTel, string patIdCard, string docId, string appointmentType, string PatName, string PatCardCode, string Operator)
        {
            // Both configuration values fall back to "0" when the stored value is empty. This
            // method only forwards them and never reads their meaning.
            string IsOpenNewMZJH = ConfigARS.GetConfigValueForValue("ConfigContent", "IsOpenNewMZJH");
            IsOpenNewMZJH = (IsOpenNewMZJH != "") ? IsOpenNewMZJH : "0";

            string SQLCONDITION_Clear_Balance = ConfigARS.GetConfigValueForValue("AppointmentConfig", "AppointmentInquiryShowBalance");
            SQLCONDITION_Clear_Balance = SQLCONDITION_Clear_Balance == "" ? "0" : SQLCONDITION_Clear_Balance;
            // Four fragments are built. sqlWhereCondition holds general filters and
            // sqlWhereCondition1 the operator filter. sqlWhereUnion and sqlWhereUnionH carry the
            // same filter against two column sets: APPOINTER_PHONE/OUT_PAT_NAME versus
            // MOBILE/REGISTER_NAME. At most one typ branch runs, so an unknown typ, or a typ whose
            // user condition fails, leaves all four empty.
            IRealAppoint dal = GetDALInstance<IRealAppoint>(transfer);
            string sqlWhereCondition = "";
            string sqlWhereUnion = "";
            string sqlWhereUnionH = "";
            string sqlWhereCondition1 = "";

            #region 我的约诊
            // Own-appointment query, taken only when a logged-in user id is present. timeType "1"
            // filters on REGISTER_TIME2 converted to DATETIME, and any other value filters on
            // APPOINT_TIME. The user id is written into the text, while the other values use @
            // placeholders.
            if (typ == "1" && hisDataObj != null && hisDataObj.UserSysId != "")
            {
                if (timeType == "1")
                {
                    sqlWhereCondition += " AND CONVERT(DATETIME,REGISTER_TIME2)>=@dt1 AND CONVERT(DATETIME,REGISTER_TIME2)<=@dt2";
                }
                else
                {
                    sqlWhereCondition += " AND APPOINT_TIME>=@dt1 AND APPOINT_TIME<=@dt2";
                }
                sqlWhereCondition += " AND B.DOC_ID =" + hisDataObj.UserSysId;
                // appointmentType "-1" leaves out the source filter; the same "-1" convention
                // holds for detpId and docId in the branches below.
                if (appointmentType != "-1")
                {
                    sqlWhereCondition += " AND B.APPOINTMENT_SOURCE =@appointmentType";
                }
            }
            #endregion
            #region 电话查询
            else if (typ == "3" && (hisDataObj == null || hisDataObj.UserSysId == ""))
            {
                // Phone query, only when no user is logged in (hisDataObj null or UserSysId
                // empty). An empty phone becomes "-1", and because the parameter array is built
                // after the branches, "-1" is what gets bound to @appointmentTel. The id number
                // must match as well.
                if (appointmentTel == "")
                {
                    appointmentTel = "-1";
                }
                sqlWhereUnion += " AND A.APPOINTER_PHONE=@appointmentTel AND A.IDNUMBER=@patIdCard";
                sqlWhereUnionH += "  AND A.MOBILE=@appointmentTel AND A.IDNUMBER=@patIdCard";
            }
            #endregion
            #region 身份证查询
            else if (typ == "4" && (hisDataObj == null || hisDataObj.UserSysId == ""))
            {
                // Id-card query. With appointmentTel "-1" only the id number is matched; any other
                // value, including an empty string, also requires the phone column to match.
                if (patIdCard == "")
                {
                    patIdCard = "-1";
                }
                //电话与身份证联合查询
                if (appointmentTel == "-1")
                {
                    sqlWhereUnion += " AND A.IDNUMBER IN (@patIdCard) ";
                    sqlWhereUnionH += " AND A.IDNUMBER IN (@patIdCard)";
                }
                else
                {
                    sqlWhereUnion += " AND A.IDNUMBER IN (@patIdCard) AND  A.APPOINTER_PHONE=@appointmentTel";
                    sqlWhereUnionH += " AND A.IDNUMBER IN (@patIdCard) AND  A.MOBILE=@appointmentTel";
                }
            }
            #endregion
            #region 约诊号查询
            //查询约诊号
            else if (typ == "5" && (hisDataObj == null || hisDataObj.UserSysId == ""))
            {
                // Booking-number query: the register id arrives in patIdCard and is bound to
                // @patIdCard against REGISTER_ID. UpdateAppoint relies on this branch after
                // clearing UserSysId.
                if (patIdCard == "")
                {
                    patIdCard = "-1";
                }
                sqlWhereUnion += " AND A.REGISTER_ID =@patIdCard";
                sqlWhereUnionH += " AND A.REGISTER_ID =@patIdCard";

            }
            #endregion
            #region RIS、LIS预约查询 用挂号ID查询   --查询科室类别，查询对应的查询科室信息类别
            else if (typ == "10")
            {
                // 1=2 makes the first fragment's condition always false. The second fragment
                // matches by register id or id number, excludes invalid rows and orders by
                // REGISTER_TIME2 newest first. It ends with "--", so SQL Server treats any text
                // after it on the same line as a comment. Types 10 and 11 give identical fragments
                // and run whether or not a user is logged in.
                sqlWhereUnion += " AND 1=2 ";
                sqlWhereUnionH += " AND (B.REGISTER_ID =@registerId OR A.IDNUMBER =@idCard) AND B.INVALID=0 ORDER BY CAST(B.REGISTER_TIME2 AS DATETIME) DESC  --";
            }
            else if (typ == "11")
            {
                sqlWhereUnion += " AND 1=2 ";
                sqlWhereUnionH += " AND (B.REGISTER_ID =@registerId OR A.IDNUMBER =@idCard) AND B.INVALID=0 ORDER BY CAST(B.REGISTER_TIME2 AS DATETIME) DESC  --";
            }
            #endregion
            #region 科室查询   --网站 我的预约
            else if (typ == "2")
            {
                // Department query, with no user check. Each filter is added only when its input
                // is not "-1" or not empty. For example, detpId "-1" with docId, PatName and
                // Operator set gives date, doctor, name and operator conditions only. LIKE
                // patterns are bound exactly as the caller passes them.
                if (timeType == "1")
                {
                    sqlWhereCondition += " AND CONVERT(DATETIME,REGISTER_TIME2)>=@dt1 AND CONVERT(DATETIME,REGISTER_TIME2)<=@dt2";
                }
                else
                {
                    sqlWhereCondition += " AND APPOINT_TIME>=@dt1 AND APPOINT_TIME<=@dt2";
                }

                if (detpId != "-1")
                {
                    sqlWhereCondition += " AND D.DEPT_ID=@detpId";
                }
                if (docId != "-1")
                {
                    sqlWhereCondition += " AND C.DOC_ID=@docId";
                }
                if (appointmentType != "-1")
                {
                    sqlWhereCondition += " AND B.APPOINTMENT_SOURCE =@appointmentType";
                }
                if (!string.IsNullOrEmpty(appointmentTel))
                {
                    sqlWhereUnion += " AND  A.APPOINTER_PHONE=@appointmentTel";
                    sqlWhereUnionH += " AND  A.MOBILE=@appointmentTel";
                }

                if (!string.IsNullOrEmpty(patIdCard))
                {
                    sqlWhereCondition += " AND A.IDNUMBER =@patIdCard";
                }

                if (!string.IsNullOrEmpty(PatName))
                {
                    sqlWhereUnion += " AND OUT_PAT_NAME LIKE @PatName";
                    sqlWhereUnionH += " AND REGISTER_NAME LIKE @PatName";
                }
                if (!string.IsNullOrEmpty(PatCardCode))
                {
                    sqlWhereCondition += " AND A.CARD_ID = @PatCardCode";
                }
                if (!string.IsNullOrEmpty(Operator))
                {
                    // The operator filter goes into its own fragment, sqlWhereCondition1, and is
                    // matched with LIKE, so any wildcards must come from the caller.
                    sqlWhereCondition1 += " AND BB.UESR_NAME LIKE @Operator";
                }
                if (appointmentType != "-1")
                {
                    sqlWhereCondition += " AND B.APPOINTMENT_SOURCE =@appointmentType";
                }
            }
            #endregion
            #region 医嘱执行预约，检查预约录入查询
            else if (typ == "12" || typ == "13")
            {
                // Types 12 and 13 apply the same set of filters and column pairs as type 2.
                if (timeType == "1")
                {
                    sqlWhereCondition += " AND CONVERT(DATETIME,REGISTER_TIME2)>=@dt1 AND CONVERT(DATETIME,REGISTER_TIME2)<=@dt2";
                }
                else
                {
                    sqlWhereCondition += " AND APPOINT_TIME>=@dt1 AND APPOINT_TIME<=@dt2";
                }

                if (detpId != "-1")
                {
                    sqlWhereCondition += " AND D.DEPT_ID=@detpId";
                }
                if (docId != "-1")
                {
                    sqlWhereCondition += " AND C.DOC_ID=@docId";
                }
                if (!string.IsNullOrEmpty(appointmentTel))
                {
                    sqlWhereUnion += " AND  A.APPOINTER_PHONE=@appointmentTel";
                    sqlWhereUnionH += " AND  A.MOBILE=@appointmentTel";
                }

                if (!string.IsNullOrEmpty(patIdCard))
                {
                    sqlWhereCondition += " AND A.IDNUMBER =@patIdCard";
                }

                if (!string.IsNullOrEmpty(PatName))
                {
                    sqlWhereUnion += " AND OUT_PAT_NAME LIKE @PatName";
                    sqlWhereUnionH += " AND REGISTER_NAME LIKE @PatName";
                }
                if (!string.IsNullOrEmpty(PatCardCode))
                {
                    sqlWhereCondition += " AND A.CARD_ID = @PatCardCode";
                }
                if (!string.IsNullOrEmpty(Operator))
                {
                    sqlWhereCondition1 += " AND BB.UESR_NAME LIKE @Operator";
                }
                if (appointmentType != "-1")
                {
                    sqlWhereCondition += " AND B.APPOINTMENT_SOURCE =@appointmentType";
                }
            }
            #endregion

            // Values reach the data layer only by their position in this array, so the order is
            // part of the contract with dal.SelectASInfo. Every value is sent, even when no
            // fragment refers to it.
            string[] paramStrsValue = { registerId, idCard, dt1, dt2, detpId, typ, timeType, appointmentTel, patIdCard, docId, appointmentType, PatName, PatCardCode, Operator };
            return dal.SelectASInfo(sqlWhereCondition, sqlWhereUnion, sqlWhereUnionH, sqlWhereCondition1, paramStrsValue, IsOpenNewMZJH, SQLCONDITION_Clear_Balance);
        }
        #endregion
        #region 无卡病人登记查询
        /// <summary>
        /// 查询无卡登记病人信息
        /// </summary>
        /// <param name="registerId"></param>
        /// <param name="identityId"></param>
        /// <returns></returns>
        public DataSet UnCardPatRegister(string registerId, string identityId)
        {
            // Reads hisDataObj.UserSysId, so hisDataObj must be set before calling.
            UserBL userBL = new UserBL(hisDataObj);
            userBL.GetUserFromUserSysId(hisDataObj.UserSysId);
            IRealAppoint dal = GetDALInstance<IRealAppoint>(transfer);
            return dal.UnCardPatSelect(registerId, identityId);
        }

        /// <summary>
        /// 按时间段查询预约信息
        /// </summary>
        /// <param name="dt1"></param>
        /// <param name="dt2"></param>
        /// <returns></returns>
        public DataSet SelectAppointmentByTimes(string dt1, string dt2)
        {
            // The date strings are passed through without parsing or range checks here.
            IRealAppoint dal = GetDALInstance<IRealAppoint>(transfer);
            return dal.SelectAppointmentByTimes(dt1, dt2);
        }

        /// <summary>
        /// 根据身份证号查询登记信息，返回XML串
        /// </summary>
        /// <param name="idNumber">身份证号</param>
        /// <returns></returns>
        public string SelectRegisterInfoByIdNumber(string idNumber)
        {
            // The first table must have the columns IDNUMBER, REGISTER_NAME, SEX, BIRTHDAY,
            // HOME_ADDRESS and MOBILE, or the by-name row lookups below throw.
            IRegisterWithNoCard dal = GetDALInstance<IRegisterWithNoCard>(transfer);
            DataSet ds = dal.SelectRegisterInfoByIdNumber(idNumber);
            StringBuilder xml = new StringBuilder();
            // Each row becomes its own <root> element with no enclosing element. Two or more rows
            // therefore give several top-level elements, and no rows gives an empty string. Values
            // are escaped as XML text.
            foreach (DataRow row in ds.Tables[0].Rows)
            {
                // Each record is prefixed by two spaces, and its six fields come in a fixed order
                // with fixed desc labels and type='text'.
                xml.Append("  <root>");
                xml.Append("<idNumber desc='身份证号' type='text'>").Append(System.Security.SecurityElement.Escape(row["IDNUMBER"].ToString())).Append("</idNumber>");
                xml.Append("<name desc='姓名' type='text'>").Append(System.Security.SecurityElement.Escape(row["REGISTER_NAME"].ToString())).Append("</name>");
                xml.Append("<sex desc='性别' type='text'>").Append(System.Security.SecurityElement.Escape(row["SEX"].ToString())).Append("</sex>");
                xml.Append("<birthday desc='生日' type='text'>").Append(System.Security.SecurityElement.Escape(row["BIRTHDAY"].ToString())).Append("</birthday>");
                xml.Append("<homeAddress desc='家庭地址' type='text'>").Append(System.Security.SecurityElement.Escape(row["HOME_ADDRESS"].ToString())).Append("</homeAddress>");
                xml.Append("<mobile desc='手机号码' type='text'>").Append(System.Security.SecurityElement.Escape(row["MOBILE"].ToString())).Append("</mobile>");
                xml.Append("</root>");
            }
            return xml.ToString();
        }
        #endregion
        #region 修改预约
        /// <summary>
        ///修改预约
        /// </summary>
        /// <param name="registerId"></param>
        /// <param name="type"></param>
        public bool UpdateAppoint(string registerId, string type, ref string errMsg, string dt1, string dt2)
        {
            // Returns false without any update when the cancellation-time check fails, leaving
            // that check's message in errMsg. After a successful update, the result still reflects
            // only dal.UpdateAppoint. A missing reloaded row, doctor row or hospital therefore
            // just skips the text message.
            bool OuPatResult = true;
            IRealAppoint dal = GetDALInstance<IRealAppoint>(transfer);
            WebService.WebSericeForSMS ssm = new WebService.WebSericeForSMS(hisDataObj);
            // Doctor details are read through a separate instance built from hisDataObj only.
            PatAppointmentInfoBll patapp = new PatAppointmentInfoBll(hisDataObj);
            HospitalBL hospitalBL = new HospitalBL(hisDataObj);
            BDataEffectivenessValidationFace bDataEffectiveness = new BDataEffectivenessValidationFace(hisDataObj);
            try
            {
                #region 判断取消时间
                if (!bDataEffectiveness.checkCancelOrderDate(new ARS.FPatInfo(hisDataObj), registerId, ref errMsg))
                {
                    OuPatResult = false;
                    return OuPatResult;
                }
                #endregion

                OuPatResult = dal.UpdateAppoint(registerId, type);
                //修改成功，就发送短信
                if (OuPatResult)
                {
                    string userSysID = hisDataObj.UserSysId;
                    // SelectASInfo's type "5" branch runs only when UserSysId is null or empty, so
                    // the id is cleared for that call and restored afterwards. dt1 and dt2 travel
                    // only in the parameter array, because that branch adds no date condition.
                    hisDataObj.UserSysId = "";
                    DataSet set = SelectASInfo("", "", dt1, dt2, "-1", "5", "", "", registerId, "-1", "-1", "", "", "");
                    hisDataObj.UserSysId = userSysID;
                    if (set != null && set.Tables[0].Rows.Count > 0)
                    {
                        DataRow row = set.Tables[0].Rows[0];
                        DataSet set2 = patapp.GetUserInfo(row["DOC_ID"].ToString());
                        Hospitals HospitalInfo = hospitalBL.GetHospital(row["HOSPITAL_ID"].ToString());
                        if (set2 != null && set2.Tables[0].Rows.Count > 0)
                        {
                            if (HospitalInfo != null)
                            {
                                // Covers both the numeric codes and the Chinese text for sex; any
                                // other value, including empty, gets the combined form of address.
                                string sax = row["SEX"].ToString();
                                if (sax == "1" || sax == "男")
                                {
                                    sax = " 先生";
                                }
                                else if (sax == "2" || sax == "女")
                                {
                                    sax = " 女士";
                                }
                                else
                                {
                                    sax = " 先生/女士";
                                }

                                // The register time is formatted as yyyy/MM/dd HH:mm:ss. The
                                // department name and doctor name from the first doctor row then
                                // follow it with no separators.
                                string registerTime2 = Convert.ToDateTime(row["REGISTER_TIME2"]).ToString("yyyy/MM/dd HH:mm:ss");
                                string MessativeParticiple = "(" + HospitalInfo.HospitalName + ")" + row["REGISTER_NAME"].ToString() + sax + "，您成功取消预约 " + registerTime2 + set2.Tables[0].Rows[0]["DEPT_NAME"] + set2.Tables[0].Rows[0]["UESR_NAME"] + "。";

                                // APPOINTMENT_SOURCE must convert to int. Otherwise the exception
                                // reaches the catch below and is rethrown, even though the record
                                // is already updated.
                                ssm.MessageSend(row["MOBILE"].ToString(), MessativeParticiple, Convert.ToInt32(row["APPOINTMENT_SOURCE"]), "", registerId.ToString());
                            }
                        }
                    }
                }
            }
            catch (Exception)
            {
                // Exceptions are rethrown as they are, so callers see the exception, not a false
                // result.
                OuPatResult = false;
                throw;
            }
            return OuPatResult;
        }
        public bool UpdateAppoint(string isSendMobileSMS, string registerId, string type, ref string errMsg)
        {
            // Same flow as the overload above, with two differences: the reload passes empty
            // dates, and the message is sent only when isSendMobileSMS is "0". The reload and the
            // doctor and hospital lookups run whatever the flag is.
            bool OuPatResult = true;
            IRealAppoint dal = GetDALInstance<IRealAppoint>(transfer);
            WebService.WebSericeForSMS ssm = new WebService.WebSericeForSMS(hisDataObj);
            PatAppointmentInfoBll patapp = new PatAppointmentInfoBll(hisDataObj);
            HospitalBL hospitalBL = new HospitalBL(hisDataObj);
            BDataEffectivenessValidationFace bDataEffectiveness = new BDataEffectivenessValidationFace(hisDataObj);
            try
            {
                #region 判断取消时间
                if (!bDataEffectiveness.checkCancelOrderDate(new ARS.FPatInfo(hisDataObj), registerId, ref errMsg))
                {
                    OuPatResult = false;
                    return OuPatResult;
                }
                #endregion

                OuPatResult = dal.UpdateAppoint(registerId, type);
                //修改成功，就发送短信
                if (OuPatResult)
                {
                    string userSysID = hisDataObj.UserSysId;
                    hisDataObj.UserSysId = "";
                    DataSet set = SelectASInfo("", "", "", "", "-1", "5", "", "", registerId, "-1", "-1", "", "", "");
                    hisDataObj.UserSysId = userSysID;
                    if (set != null && set.Tables[0].Rows.Count > 0)
                    {
                        DataRow row = set.Tables[0].Rows[0];
                        DataSet set2 = patapp.GetUserInfo(row["DOC_ID"].ToString());
                        Hospitals HospitalInfo = hospitalBL.GetHospital(row["HOSPITAL_ID"].ToString());
                        if (isSendMobileSMS == "0")
                        {
                            if (set2 != null && set2.Tables[0].Rows.Count > 0)
                            {
                                if (HospitalInfo != null)
                                {
                                    string sax = row["SEX"].ToString();
                                    if (sax == "1" || sax == "男")
                                    {
                                        sax = " 先生";
                                    }
                                    else if (sax == "2" || sax == "女")
                                    {
                                        sax = " 女士";
                                    }
                                    else
                                    {
                                        sax = " 先生/女士";
                                    }

                                    // REGISTER_TIME2 is written with the value's default ToString,
                                    // so its text depends on the column type and the current
                                    // culture, unlike the fixed format in the other overload.
                                    string registerTime2 = row["REGISTER_TIME2"].ToString();
                                    string MessativeParticiple = "(" + HospitalInfo.HospitalName + ")" + row["REGISTER_NAME"].ToString() + sax + "，您成功取消预约 " + registerTime2 + set2.Tables[0].Rows[0]["DEPT_NAME"] + set2.Tables[0].Rows[0]["UESR_NAME"] + "。";

                                    ssm.MessageSend(row["MOBILE"].ToString(), MessativeParticiple, Convert.ToInt32(row["APPOINTMENT_SOURCE"]), "", registerId.ToString());
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception)
            {
                OuPatResult = false;
                throw;
            }
            return OuPatResult;
        }
        /// <summary>
        /// 修改预约
        /// </summary>
        /// <param name="registerId"></param>
        /// <param name="type"></param>
        /// <returns></returns>
        public bool UpdateAppointForHLHT(string isSendMobileSMS, string registerId, string type, ref string errMsg)
        {
            // Only the cancellation-time check runs. Its result is returned and errMsg carries its
            // message; no update or text message follows in this method.
            bool OuPatResult = true;
            IRealAppoint dal = GetDALInstance<IRealAppoint>(transfer);
            WebService.WebSericeForSMS ssm = new WebService.WebSericeForSMS(hisDataObj);
            PatAppointmentInfoBll patapp = new PatAppointmentInfoBll(hisDataObj);
            HospitalBL hospitalBL = new HospitalBL(hisDataObj);
            BDataEffectivenessValidationFace bDataEffectiveness = new BDataEffectivenessValidationFace(hisDataObj);
            try
            {
                #region 判断取消时间
                if (!bDataEffectiveness.checkCancelOrderDate(new ARS.FPatInfo(hisDataObj), registerId, ref errMsg))
                {
                    OuPatResult = false;
                    return OuPatResult;
                }
                #endregion
            }
            catch (Exception)
            {
                OuPatResult = false;
                throw;
            }
            return OuPatResult;
        }
        #endregion
        #region 查看预约\挂号
        /// <summary>
        /// 饼状图
        /// </summary>
        /// <param name="workTime"></param>
        public DataTable CountMax(string workTime)
        {
            // The second character of workTime picks the half day: "0" keeps times up to and
            // including 12:00, and anything else keeps later times. For example, '09:30' falls in
            // the first set and '14:00' in the second. A workTime shorter than two characters
            // makes Substring throw ArgumentOutOfRangeException.
            ITimeInfo dal = GetDALInstance<ITimeInfo>();
            string sqlWhereCondition = "";
            if (workTime.Substring(1, 1) == "0")
            {
                sqlWhereCondition = " AND TIME_DIAN<='12:00' ";
            }
            else
            {

                sqlWhereCondition = " AND TIME_DIAN>'12:00' ";
            }
            return dal.SelCountByTime(sqlWhereCondition);
        }

        /// <summary>
        /// 获取预约来源
        /// </summary>
        /// <returns></returns>
        public DataSet GetTypeOfAppointment()
        {
            // Reads the data layer's GetAppointmentType, while this class's GetAppointmentType
            // further down reads SelectAppointmentType.
            IRealAppoint dal = GetDALInstance<IRealAppoint>(transfer);
            return dal.GetAppointmentType();
        }
        #endregion

        /// <summary>
        /// Links a no-card registration to cardId through the data layer's UpadateNoCardToCard and
        /// returns its flag.
        /// </summary>
        public bool UpdateNoCardToCard(string registerId, string cardId)
        {
            IRealAppoint dal = GetDALInstance<IRealAppoint>(transfer);
            return dal.UpadateNoCardToCard(registerId, cardId);
        }
        #region 剩余号源
        /// <summary>
        /// 获取医生信息
        /// </summary>
        /// <param name="docId"></param>
        public DataSet GetUserInfo(string docId)
        {
            // UpdateAppoint reads DEPT_NAME and UESR_NAME from the first row returned here.
            IRealAppoint dal = GetDALInstance<IRealAppoint>(transfer);
            return dal.GetUserInfo(docId);
        }
        #endregion
        //获取明日预约的人员信息
        public DataSet GetArsPatsForTomorrow()
        {
            // Takes no date argument, so the caller cannot choose the day.
            IRealAppoint dal = GetDALInstance<IRealAppoint>(transfer);
            return dal.GetArsPatsForTomorrow();
        }
        /// <summary>
        /// 检查是否重复挂号
        /// </summary>
        /// <param name="cardNo"></param>
        /// <param name="patIdcard"></param>
        /// <param name="docId"></param>
        /// <param name="registerTime2"></param>
        /// <returns></returns>
        public DataSet CheckArsPats(string cardNo, string patIdcard, string docId, DateTime registerTime2)
        {
            // Sets HisDataObj on the data object before the check. CheckTodayIsTrue treats any
            // returned row as an existing booking and reads DOC_NAME from the first one.
            IRealAppoint dal = GetDALInstance<IRealAppoint>(transfer);
            dal.HisDataObj = this.hisDataObj;
            return dal.CheckArsPats(cardNo, patIdcard, docId, registerTime2);
        }
        #region 挂号信息查询
        /// <summary>
        /// 根据挂号-窗口录入的时间查询挂号信息
        /// </summary>
        /// <param name="registerType"></param>
        /// <param name="cardID_or_idNumb"></param>
        /// <returns></returns>
        public DataSet GetRegisteredInfoByDateWithNoDeal(string registerType, string cardID_or_idNumb)
        {
            // registerType and cardID_or_idNumb are passed through unchanged.
            IRealAppoint dal = GetDALInstance<IRealAppoint>(transfer);
            return dal.GetRegisteredInfoByDateWithNoDeal(registerType, cardID_or_idNumb);
        }
        /// <summary>
        /// 查询当天已作废预约信息
        /// </summary>
        /// <param name="registerType"></param>
        /// <param name="cardID_or_idNumb"></param>
        /// <param name="limitDate"></param>
        /// <returns></returns>
        public DataSet GetVoidRegisteredInfo(string registerType, string cardID_or_idNumb, string limitDate)
        {
            // limitDate stays a string and is not parsed here.
            IRealAppoint dal = GetDALInstance<IRealAppoint>(transfer);
            return dal.GetVoidRegisteredInfo(registerType, cardID_or_idNumb, limitDate);
        }
        #endregion
        /// <summary>
        /// 检查是否有预约
        /// </summary>
        /// <param name="doctorId"></param>
        /// <param name="dutyDate"></param>
        /// <returns></returns>
        public DataSet CheckArsPats2(string doctorId, string dutyDate, int appointmentType, string deptId)
        {
            IDocInfo dalDocInfo = GetDALInstance<IDocInfo>(transfer);

            // Both configuration values default to "0" when empty. The rows from
            // SelectOutWatchTimes are matched by AUTO_ID in CheckTodayIsTrue.
            string SetAppointmentLimitsByType = ConfigARS.GetConfigValueForValue("WatchSchedultConfig", "SetAppointmentLimitsByType");
            SetAppointmentLimitsByType = string.IsNullOrEmpty(SetAppointmentLimitsByType) ? "0" : SetAppointmentLimitsByType;

            string OnlyDeptTimesDeptIdList = ConfigARS.GetConfigValueForValue("AppointmentTimeLimit", "OnlyDeptTimesDeptIdList");
            OnlyDeptTimesDeptIdList = string.IsNullOrEmpty(OnlyDeptTimesDeptIdList) ? "0" : OnlyDeptTimesDeptIdList;

            //查询医生可预约时间
            DataSet dsDoc = dalDocInfo.SelectOutWatchTimes(doctorId, dutyDate, appointmentType, SetAppointmentLimitsByType, deptId, decimal.MinusOne,OnlyDeptTimesDeptIdList);


            return dsDoc;
        }
        /// <summary>
        /// 查询实际挂号人数
        /// </summary>
        /// <param name="docId"></param>
        /// <param name="deptId"></param>
        /// <param name="AppTime"></param>
        /// <param name="AppTimeing"></param>
        /// <returns></returns>
        public DataSet SelectActualBooking(string docId, string deptId, string AppTime, string AppTimeing)
        {
            // Forwards the four filters unchanged to the doctor-info data layer.
            IDocInfo dalDocInfo = GetDALInstance<IDocInfo>(transfer);
            return dalDocInfo.SelectActualBooking(docId, deptId, AppTime, AppTimeing);
        }
        /// <summary>
        /// 查询门诊专家预约挂号数,用于在线挂号
        /// </summary>
        /// <param name="docId"></param>
        /// <param name="deptId"></param>
        /// <param name="AppTime"></param>
        /// <param name="AppTimeing"></param>
        /// <returns></returns>
        public DataSet SelectDocLimit(string docId, string deptId, string AppTime, string AppTimeing)
        {
            // Same inputs as SelectActualBooking, but read through SelectDocLimit.
            IDocInfo dalDocInfo = GetDALInstance<IDocInfo>(transfer);
            return dalDocInfo.SelectDocLimit(docId, deptId, AppTime, AppTimeing);
        }
        /// <summary>
        /// 判断预约日期、时间点是否有效
        /// </summary>
        public bool CheckTodayIsTrue(string depatmentId, string doctorId, string dutyDate, string myRadioId, string cardNo, string IdCard, string phoneNum, int appointmentType, string deptId, string timeDian, int dateInterval)
        {
            // Returns true or throws: each failed check raises an Exception whose message is the
            // user-facing text, so callers must catch it rather than test the result.
            bool flgtrue = true;
            IRealAppoint dal = GetDALInstance<IRealAppoint>();
            #region 判断时间区间
            // When dateInterval is not -1, dutyDate's date must equal the server's current date
            // plus dateInterval days; dateInterval 2 accepts only the date two days after today.
            // An unparsable dutyDate gets its own message. A dateInterval of -1 skips this check.
            if (dateInterval != -1)
            {
                DateTime inputDate;//传入参数时间
                inputDate = this.hisDataObj.DateTimeNow;
                inputDate = inputDate.AddDays(dateInterval);
                DateTime dateNow = inputDate.Date;// 服务器当前时间
                DateTime dateParms = new DateTime();
                try
                {
                    inputDate = DateTime.Parse(dutyDate);
                    dateParms = inputDate.Date;
                }
                catch (Exception)
                {
                    throw new Exception("您预约的日期存在格式问题，请重新选择预约时间！");
                }
                if (dateNow != dateParms)
                {
                    throw new Exception("非法获取预约日期，请重新选择预约日期！");
                }
            }
            #endregion
            // With no schedule rows, the slot checks are skipped and the duplicate test still
            // runs.
            DataSet dsNew = CheckArsPats2(doctorId, dutyDate, appointmentType, deptId);
            if (dsNew != null && dsNew.Tables[0].Rows.Count > 0)
            {
                // Single quotes in myRadioId are doubled and null becomes empty, so the DataTable
                // filter expression stays well formed.
                DataRow[] drDoc = dsNew.Tables[0].Select(" AUTO_ID='" + (myRadioId ?? "").Replace("'", "''") + "'");
                if (timeDian != "" || drDoc.Length == 0)
                {
                    // A slot id with no matching row is a wrong time point.
                    // The slot's time is stored with seconds, so an input of "08:30" is compared
                    // as "08:30:00".
                    if (drDoc.Length == 0 || drDoc[0]["TIME_DIAN"].ToString() != (timeDian + ":00"))
                    {
                        flgtrue = false;
                        throw new Exception("您预约的时间点有误，请重新选择预约时间！");
                    }
                }

                // Reached only with at least one matching row, because an empty match throws
                // above. A FALG_CAN_APPOINTMENT of "0" is rejected with the occupied-slot message.
                if (drDoc[0]["FALG_CAN_APPOINTMENT"].ToString() == "0")
                {
                    flgtrue = false;
                    throw new Exception("您预约的时间已经被占用，请重新选择预约时间！");
                }
            }

            //判断患者是否已经预约过相同医生信息，如果有则不允许预约
            DataSet ds = CheckArsPats(cardNo, IdCard, doctorId, Convert.ToDateTime(dutyDate));
            // Any returned row means this card or id already has a booking with this doctor on
            // dutyDate. The message shows the date as yyyy-MM-dd and the first row's DOC_NAME.
            if (ds != null && ds.Tables[0].Rows.Count > 0)
            {
                flgtrue = false;
                DateTime dtime = Convert.ToDateTime(dutyDate);
                string regiterDate = dtime.ToString("yyyy-MM-dd");
                string regDocName = ds.Tables[0].Rows[0]["DOC_NAME"].ToString();
                throw new Exception("您已预约过" + regiterDate + " " + regDocName + ",不可多次预约！");
            }
            #region 增加约诊后检查是否有诊间
            // The model carries only the fields the two validations below receive, and
            // RegisterTime2 is parsed again from dutyDate.
            Model.AppointmentRegister.RegisterInfo model = new Model.AppointmentRegister.RegisterInfo();
            model.DocId = doctorId;
            model.DeptId = deptId;
            model.RegisterCardId = cardNo;
            model.IdCard = IdCard;
            model.RegisterTime2 = DateTime.Parse(dutyDate);
            model.TimeDianId = myRadioId;
            model.RegisterMobile = phoneNum;

            string msg = "";
            bool flag = true;
            BDataEffectivenessValidationFace bDataEffectiveness = new BDataEffectivenessValidationFace(hisDataObj);
            // Validation "1" and then "2" run in order and share msg. The first failure throws its
            // message, so "2" runs only after "1" passes.
            flag = bDataEffectiveness.checkDataEffectivenessValidation(new ARS.FPatInfo(hisDataObj), "1", model, ref msg);
            if (!flag)
            {
                throw new Exception(msg);
            }
            flag = bDataEffectiveness.checkDataEffectivenessValidation(new ARS.FPatInfo(hisDataObj), "2", model, ref msg);
            if (!flag)
            {
                throw new Exception(msg);
            }
            #endregion

            return flgtrue;
        }
        /// <summary>
        /// 获取预约来源类型
        /// </summary>
        /// <returns></returns>
        public DataSet GetAppointmentType()
        {
            // Reads SelectAppointmentType, not the GetAppointmentType call used by
            // GetTypeOfAppointment.
            IRealAppoint dal = GetDALInstance<IRealAppoint>(transfer);
            return dal.SelectAppointmentType();
        }
        /// <summary>
        /// 根据医生ＩＤ返回部门信息
        /// </summary>
        /// <param name="docID"></param>
        /// <returns></returns>
        public DataSet GetDeptIDByDocID(string docID)
        {
            // Department rows for docID come straight from the data layer.
            IRealAppoint dal = GetDALInstance<IRealAppoint>(transfer);
            return dal.SelectDeptIDByDocID(docID);
        }

        /// <summary>
        /// 取消时改变预约表中的信息
        /// </summary>
        /// <param name="registerID"></param>
        public void invalidRegisterByRegisterID(string registerID)
        {
            // Returns nothing, so callers get no success flag, and any exception from the data
            // call propagates.
            IRealAppoint dal = GetDALInstance<IRealAppoint>(transfer);
            dal.updateRegisterInvalidByRegisterID(registerID);
        }
        /// <summary>
        /// 根据挂号ＩＤ查询该约诊的信息
        /// </summary>
        /// <param name="registerID"></param>
        /// <returns></returns>
        public DataSet selectRegisterInfoByRegisterID(string registerID)
        {
            IRealAppoint dal = GetDALInstance<IRealAppoint>(transfer);
            return dal.selectRegisterInfoByRegisterID(registerID);
        }

        public DataSet selectDianInfoByDeptID(string deptID)
        {
            IRealAppoint dal = GetDALInstance<IRealAppoint>(transfer);
            return dal.selectDianInfoByDeptID(deptID);
        }

        /// <summary>
        /// Passes the slot id, the DateTime and the doctor id unchanged; interpreting the rows is
        /// left to the caller.
        /// </summary>
        public DataSet CheckTimeDianWhetherUsed(string timeDianID, DateTime registerTime, string doctId)
        {
            IRealAppoint dal = GetDALInstance<IRealAppoint>(transfer);
            return dal.selectTimeDianWhetherUsed(timeDianID, registerTime, doctId);
        }

        /// <summary>
        /// 查自助机预约患者接口
        /// </summary>
        /// <param name="cardId"></param>
        /// <returns></returns>
        public DataSet getInfoByCardId(string cardId)
        {
            IRealAppoint dal = GetDALInstance<IRealAppoint>(transfer);
            return dal.getInfoByCardId(cardId);
        }
        #region 添加患者到OUT_PAT
        public OutPAT GetPatInfoByCardId(string cardId)
        {
            IRealAppoint dal = GetDALInstance<IRealAppoint>(transfer);
            return dal.SelectPatInfoByCardId(cardId);
        }
        #endregion
        /// <summary>
        /// 预约锁
        /// </summary>
        /// <param name="autoId">时间点的主键</param>
        /// <returns>预约信息</returns>
        public AppointmentTime GetAppointmentTimeLock(decimal autoId)
        {
            // The extra braces only form a block; the slot row for autoId is returned as the data
            // layer builds it.
            AppointmentDeptInfoDalMssql dal = new AppointmentDeptInfoDalMssql(transfer);
            {
                return dal.SelectAppointmentTimeLock(autoId);
            }
        }

        /// <summary>
        /// 查询病人基本信息
        /// </summary>
        /// <param name="outPatCode"></param>
        /// <returns></returns>
        public DataSet SelectInfoById(string outPatCode)
        {
            IOutPatDAL dal = GetDALInstance<IOutPatDAL>(transfer);
            return dal.SelectInfoById(outPatCode);
        }

        /// <summary>
        /// 根据UserSysID查询科室信息
        /// </summary>
        /// <param name="UserSysID"></param>
        /// <returns></returns>
        public DataSet SelectDeptNameByUserSysID(string UserSysID)
        {
            IOutPatDAL dal = GetDALInstance<IOutPatDAL>(transfer);
            return dal.SelectDeptNameByUserSysID(UserSysID);
        }

        /// <summary>
        /// 查询同一手机号一天内的预约次数
        /// </summary>
        /// <param name="phoneNum"></param>
        /// <param name="source"></param>
        /// <returns></returns>
        public int checkSamePhoneRegisterCountOneDay(string phoneNum, string source)
        {
            // Returns the data layer's count for phoneNum and source unchanged.
            IRealAppoint dal = GetDALInstance<IRealAppoint>(transfer);
            return dal.selectSamePhoneRegisterCountOneDay(phoneNum, source);
        }

        public DataSet CheckPatCard(string PatCardCode)
        {
            IOutPatDAL dal = GetDALInstance<IOutPatDAL>(transfer);
            return dal.selectPatCardStateAndPatID(PatCardCode);
        }
        #region 根据医生职称来获取挂号费
        /// <summary>
        /// 根据医生职称来获取挂号费
        /// </summary>
        /// <param name="DocSysId"></param>
        /// <returns></returns>
        public DataSet GetRegisterPriceByDocPostTitle(string DocSysId)
        {
            // Price rows for DocSysId come from the out-patient data layer.
            IOutPatDAL IOutPatDAL = GetDALInstance<IOutPatDAL>(transfer);
            return IOutPatDAL.GetRegisterPriceByDocPostTitle(DocSysId);
        }
        #endregion




        #region 添加患者到OUT_PAT
        /// <summary>
        /// 查询OUT_PAT表是否有该病人的信息
        /// </summary>
        public DataSet GetOutPatInfoByCardId(string cardId)
        {
            IOutPatDAL dal = GetDALInstance<IOutPatDAL>(transfer);
            return dal.SelectOutPatInfoByCardId(cardId);
        }

        /// <summary>
        /// 根据OUT_PAT_ID查出病人信息
        /// </summary>
        public Model.OutPAT SelectInfoByOutPatId(decimal outPatId)
        {
            // outPatId is a decimal key passed unchanged to SelectOutPatByOPID, and an OutPAT
            // model comes back.
            IOutPatDAL dal = GetDALInstance<IOutPatDAL>(transfer);
            return dal.SelectOutPatByOPID(outPatId);
        }

        /// <summary>
        /// 根据PATIN_HOS_ID查出病人的姓名
        /// </summary>
        /// <param name="patInHosId"></param>
        /// <returns></returns>
        public DataSet SelectZyPatInfoByPatInHosId(decimal patInHosId)
        {
            IOutPatDAL dal = GetDALInstance<IOutPatDAL>(transfer);
            return dal.SelectZyPatInfoByPatInHosId(patInHosId);
        }

        /// <summary>
        /// 根据住院号查出OUT_PAT表中的对应数据
        /// </summary>
        /// <param name="inPatId"></param>
        /// <returns></returns>
        public OutPAT GetOutPatInfoByInPatId(string inPatId)
        {
            // Returns an OutPAT model rather than a DataSet, as does the out-patient number lookup
            // below.
            IOutPatDAL dal = GetDALInstance<IOutPatDAL>(transfer);
            return dal.SelectOutPatInfoByInPatId(inPatId);
        }

        /// <summary>
        /// 根据门诊号查出OUT_PAT表中的对应数据
        /// </summary>
        /// <param name="outpatId"></param>
        /// <returns></returns>
        public OutPAT GetOutPatInfoByOutPatId(string outpatId)
        {
            IOutPatDAL dal = GetDALInstance<IOutPatDAL>(transfer);
            return dal.SelectOutPatInfoByOuPatId(outpatId);

        }
        #endregion
        #region 根据病历号码查询挂号信息
        /// <summary>
        /// 根据病历号码和就诊卡号查询挂号信息
        /// </summary>
        /// <param name="recordId">病历号码</param>
        /// <param name="PatCardCode">就诊卡号</param>
        /// <returns></returns>
        public string GetRegisterByRecordId(string recordId, string PatCardCode)
        {
            // Returns a string, not a DataSet, from the data layer for both identifiers.
            IRealAppoint dal = GetDALInstance<IRealAppoint>(transfer);
            return dal.GetRegisterByRecordId(recordId,PatCardCode);
        }
        #endregion

        #region 预约数据统计


        /// <summary>
        /// 预约类型统计
        /// </summary>
        /// <param name="startDate"></param>
        /// <param name="endDate"></param>
        /// <param name="deptId"></param>
        /// <returns></returns>
        public DataSet SelectAppointTypeCount(string startDate, string endDate, string deptId,string docId, string hospitalId)
        {
            // The date range, department, doctor and hospital are forwarded, and the date strings
            // are not checked here.
            IOutPatDAL dal = GetDALInstance<IOutPatDAL>(transfer);
            return dal.SelectAppointTypeCount(startDate, endDate, deptId, docId,hospitalId);
        }

        /// <summary>
        /// 爽约统计
        /// </summary>
        /// <param name="startDate"></param>
        /// <param name="endDate"></param>
        /// <param name="deptId"></param>
        /// <returns></returns>
        public DataSet SelectBreakAppointmentCount(string startDate, string endDate, string deptId, string docId)
        {
            // Same range, department and doctor filters as the type count, without a hospital
            // filter.
            IOutPatDAL dal = GetDALInstance<IOutPatDAL>(transfer);
            return dal.SelectBreakAppointmentCount(startDate, endDate, deptId, docId);
        }

        /// <summary>
        /// 预约科室
        /// </summary>
        /// <returns></returns>
        public DataSet GetAppointDept(string hospitalId)
        {
            IOutPatDAL dal = GetDALInstance<IOutPatDAL>(transfer);
            return dal.GetAppointDept(hospitalId);
        }
        /// <summary>
        /// 预约医生
        /// </summary>
        /// <returns></returns>
        public DataSet GetAppointDoc(string hospitalId, string deptId)
        {
            // Narrows by department as well as by hospital, unlike GetAppointDept.
            IOutPatDAL dal = GetDALInstance<IOutPatDAL>(transfer);
            return dal.GetAppointDoc(hospitalId, deptId);
        }
        #endregion
        /// <summary>
        /// 根据挂号ID查询预约信息
        /// </summary>
        /// <param name="registerId">挂号ID</param>
        /// <returns>结果集</returns>
        public DataSet SelectASInfoByRegisterId(string registerId)
        {
            // Builds the register-id condition inline with single quotes doubled, so O'1 becomes
            // 'O''1'. A null or empty id yields 1=2, a condition that is never true.
            IRealAppoint dal = GetDALInstance<IRealAppoint>(transfer);
            string sqlWhereCondition = "";
            if (!string.IsNullOrEmpty(registerId))
            {
                sqlWhereCondition = " AND AA.REGISTER_ID = '" + registerId.Replace("'", "''") + "' ";
            }
            else
            {
                sqlWhereCondition = " AND 1=2 ";
            }
            return dal.SelectASInfoByRegisterId(sqlWhereCondition);
        }
        /// <summary>
        /// 获取预约黑名单信息
        /// </summary>
        /// <param name="info"></param>
        /// <returns></returns>
        public DataSet GetAppointmentBlacklist(RegisterInfo info)
        {
            // The whole RegisterInfo model is passed rather than selected fields.
            IOutPatDAL dal = GetDALInstance<IOutPatDAL>(transfer);
            return dal.GetAppointmentBlacklist(info);
        }
        /// <summary>
        /// 根据医生部门班次信息获取挂号类别ID
        /// </summary>
        /// <param name="docId">医生ID</param>
        /// <param name="deptId">部门ID</param>
        /// <param name="cycleId">班次ID</param>
        /// <param name="workDate">出诊日期</param>
        /// <returns>挂号类别ID</returns>
        public string GetRegisterClassIdByDoc(string docId, string deptId, string cycleId, string workDate)
        {
            // Returns the class id string that the data layer gives for the four inputs.
            IOutPatDAL dal = GetDALInstance<IOutPatDAL>(transfer);
            return dal.GetRegisterClassIdByDoc(docId, deptId, cycleId, workDate);
        }

        /// <summary>
        /// 预约挂号科室统计里面使用，预约挂号没有插入Clinic_Pay表，这里要给ClinicPay插值
        /// </summary>
        /// <param name="ARSregisterId"></param>
        /// <param name="HISregisterId"></param>
        public void InserClinicPay(int ARSregisterId, string HISregisterId)
        {
            // Passes the numeric ARS register id and the HIS register id string to the data layer;
            // nothing is returned.
            IOutPatDAL dal = GetDALInstance<IOutPatDAL>(transfer);
            dal.InserClinicPay(ARSregisterId, HISregisterId);
        }

        public string UpdateClinicPay(string hisRegisterID, string payState)
        {
            // Returns the data layer's string result for the update unchanged.
            IOutPatDAL dal = GetDALInstance<IOutPatDAL>(transfer);
            return dal.UpdateClinicPay(hisRegisterID, payState);
        }
    }
}

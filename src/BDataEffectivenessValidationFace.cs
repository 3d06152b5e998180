/*
 * Runs the rule checks that decide whether a patient may book an appointment or void one, and
 * reports the first broken rule as a message. checkDataEffectivenessValidation loads the patient's
 * registrations and voided registrations through ARS.FPatInfo. It then runs a chain of checks,
 * each gated on flag still being true, so only the first failure sets errMsg; one branch also
 * writes a blacklist entry. checkCancelOrderDate checks whether a registration may be voided and,
 * if so, voids it through the passed-in bll. CheckIsSchedule compares the current time with a
 * configured no-booking window, and CheckIsTrueMessageSend returns its result unchanged.
 */
using System;
using System.Linq;
using System.Data;
using Common;
using ARS = IXRANOR.ARS;
using Model.AppointmentRegister;
using ZYARSDAL;
using ZYUtilTools;
using IXRANOR.ARS;
using Model;
namespace IXRANOR
{
    public class BDataEffectivenessValidationFace : AbstractBLL
    {
        public BDataEffectivenessValidationFace(HISDataObj hisDataObj)
            : base(hisDataObj)
        {
        }

        public BDataEffectivenessValidationFace(ZYUtilTools.ITransfer transfer, HISDataObj hisDataObj)
            : base(transfer, hisDataObj)
        {
        }

        /// <summary>
        /// 同一电话当日预约次数校验
        /// </summary>
        /// <param name="phoneNum"></param>
        /// <param name="source"></param>
        /// <returns></returns>
        public bool checkSamePhoneRegisterCountOneDay(string phoneNum, string source)
        {
            // Starts as true, so the check passes when no limit is configured.
            bool flag = true;
            try
            {
                // An empty count turns the check off; a non-numeric count throws in Int32.Parse
                // and lands in the catch, which returns false.
                string count = ConfigARS.GetConfigValueForValue("SamePhoneRegisterCountOneDay", "count");
                ARS.FPatInfo registerBll = new ARS.FPatInfo(this.transfer, hisDataObj);
                if (count != "")
                {
                    // The limit is inclusive of bookings already made: with count "3" and three
                    // bookings already counted for the phone and source, the method returns false.
                    if (registerBll.checkSamePhoneRegisterCountOneDay(phoneNum, source) >= Int32.Parse(count))
                    {
                        flag = false;
                    }
                }
            }
            catch (Exception ee)
            {
                ErrorLog.AddErrorLog("", ee, "BDataEffectivenessValidationFace");
                // Any failure, including a database or configuration error, blocks the booking
                // rather than letting it through.
                flag = false;
            }

            return flag;
        }

        /// <summary>
        /// 数据有效性验证校验函数
        /// PS:验证如果出现失败的情况，验证功能将失效
        /// </summary>
        /// <param name="bll"></param>
        /// <param name="type"></param>
        /// <param name="info"></param>
        /// <param name="errMsg"></param>
        /// <returns></returns>
        public bool checkDataEffectivenessValidation(ARS.FPatInfo bll, string type, RegisterInfo info, ref string errMsg)
        {
            // Every later check runs only while this is true, so errMsg always holds the first
            // rule that failed.
            bool flag = true;
            // Replaces a missing hisDataObj with one stamped with the current time, so the
            // FPatInfo and BlackListBll instances below get a non-null object; the field stays
            // replaced for later calls on this instance.
            if (hisDataObj == null)
            {
                hisDataObj = new HISDataObj(System.DateTime.Now);
            }
            try
            {
                ARS.FPatInfo registerBll = new ARS.FPatInfo(this.transfer, hisDataObj);
                // MaxCount and DaysSpan are parallel comma lists read by index: [0]
                // same-department limit, [1] distinct-department limit, [2] booking count and day
                // span, [3] no-show threshold and blacklist length in days; an index past the end
                // throws inside that check's own try, which lets the check pass.
                string[] configStrArray = ConfigARS.GetConfigValueForValue("DataEffectivenessValidationCheckConfig", "MaxCount").Split(',');
                string[] DaysSpanStrArray = ConfigARS.GetConfigValueForValue("DataEffectivenessValidationCheckConfig", "DaysSpan").Split(',');
                // BlacklistTimeSet needs at least three entries; fewer throws here and reaches the
                // outer catch, which reports a configuration error and returns false.
                string[] BlacklistTimeSetStrArray = ConfigARS.GetConfigValueForValue("AppointmentTimeLimit", "BlacklistTimeSet").Split(',');
                // Control "1" adds voided registrations to the blacklist count; OverdueChoice is
                // passed to GetVoidRegisteredInfo and shown as a day count in the message;
                // OverdueChoiceNumber is the void threshold, exceeded only when strictly greater.
                string Control = BlacklistTimeSetStrArray[0];
                string OverdueChoice = BlacklistTimeSetStrArray[1];
                string OverdueChoiceNumber = BlacklistTimeSetStrArray[2];

                //查询所有的预约信息（正常预约和作废预约）
                DataTable dtRegisted = new DataTable();
                // Type "1" looks the patient up by register card id and "2" by ID card number; any
                // other value fails with errMsg set, and every later check is skipped.
                switch (type)
                {
                    case "1":
                        dtRegisted = registerBll.GetRegisteredInfoByDateWithNoDeal(type, info.RegisterCardId).Tables[0];
                        break;
                    case "2":
                        dtRegisted = registerBll.GetRegisteredInfoByDateWithNoDeal(type, info.IdCard).Tables[0];
                        break;
                    default:
                        flag = false;
                        errMsg = "有卡？无卡？";
                        break;
                }
                //查询所有的预约作废信息
                ARS.FPatInfo bllVoidRegister = new ARS.FPatInfo(this.transfer, hisDataObj);
                DataTable dtVoidRegister = new DataTable();
                switch (type)
                {
                    case "1":
                        dtVoidRegister = bllVoidRegister.GetVoidRegisteredInfo(type, info.RegisterCardId, OverdueChoice).Tables[0];
                        break;
                    case "2":
                        dtVoidRegister = bllVoidRegister.GetVoidRegisteredInfo(type, info.IdCard, OverdueChoice).Tables[0];
                        break;
                    default:
                        flag = false;
                        errMsg = "有卡？无卡？";
                        break;
                }
                if (flag == true)
                {
                    // Convert.ToInt32 throws on a non-numeric TimeDianId, which reaches the outer
                    // catch; a null result means no time point has that id.
                    AppointmentTime tempAppointmentTime = registerBll.GetAppointmentTimeLock(Convert.ToInt32(info.TimeDianId));
                    if (tempAppointmentTime == null)
                    {
                        errMsg = "该时间点不存在";
                        flag = false;
                    }
                }
                //验证选中的时间点的正确性：时间点是否在预约
                try
                {
                    if (flag == true)
                    {
                        // Any returned row for this time point, visit time and doctor means the
                        // slot is taken.
                        int TimeCount = registerBll.CheckTimeDianWhetherUsed(info.TimeDianId, info.RegisterTime2, info.DocId).Tables[0].Rows.Count;
                        if (TimeCount > 0)
                        {
                            errMsg = "该时间点已被占用";
                            flag = false;
                        }
                    }
                }
                catch (Exception ex)
                {
                    // An exception here leaves flag true, so this check passes.
                    flag = true;
                }
                //黑名单检测
                if (flag == true)
                {
                    try
                    {
                        DataSet ds = registerBll.GetAppointmentBlacklist(info);
                        //排除验证【黑名单记录】中，该用户成功预约的记录
                        string SUCCESSREGISTERID = "";
                        if (flag == true)
                        {
                            //检查黑名单
                            if (ds != null && ds.Tables[0].Rows.Count > 0)
                            {
                                foreach (DataRow dr in ds.Tables[0].Rows)
                                {
                                    // An entry blocks booking only while its END_DATE is still in
                                    // the future and INVALID, read as text, is "False"; the first
                                    // such entry stops the scan.
                                    if (Convert.ToDateTime(dr["END_DATE"]) > DateTime.Now && dr["INVALID"].ToString() == "False")
                                    {
                                        errMsg = "您处于违约状态，在" + dr["END_DATE"].ToString() + "前不能预约！";
                                        flag = false;
                                        break;
                                    }
                                }
                            }

                        }
                        if (flag == true)
                        {
                            if (ds != null && ds.Tables[0].Rows.Count > 0)
                            {
                                foreach (DataRow dr in ds.Tables[0].Rows)
                                {
                                    // Collects the REGISTER_ID values already stored on blacklist
                                    // entries, each of which may itself be a comma list, so
                                    // registrations that already led to a blacklist entry are not
                                    // counted again below.
                                    if (!string.IsNullOrEmpty(dr["REGISTER_ID"].ToString()))
                                    {
                                        SUCCESSREGISTERID = SUCCESSREGISTERID + dr["REGISTER_ID"].ToString() + ",";
                                    }
                                }
                            }
                        }
                        // Drops the trailing comma so the list can be wrapped in commas for an
                        // exact-token search.
                        SUCCESSREGISTERID = SUCCESSREGISTERID.TrimEnd(',');
                        if (flag == true)
                        {

                            int OverdueChoiceCount = 0;
                            int OverdueChoiceNumberCount = 0;

                            string REGISTERID = "";
                            string ENDTIME = "";
                            //检查预约成功并爽约数量
                            foreach (DataRow dr in dtRegisted.Rows)
                            {
                                // Counts a registration as a no-show when it started no more than
                                // DaysSpan[3] days before the requested AppointTime, ended before
                                // now, and its id is not in the exclusion list; wrapping both
                                // sides in commas keeps id 12 from matching inside 112.
                                if (Convert.ToDateTime(dr["REGISTER_DATE_START"]) >= info.AppointTime.AddDays(-int.Parse(DaysSpanStrArray[3])) && Convert.ToDateTime(dr["REGISTER_DATE_END"]) <= DateTime.Now && ("," + SUCCESSREGISTERID + ",").IndexOf("," + dr["REGISTER_ID"].ToString() + ",") < 0)
                                {
                                    OverdueChoiceCount = OverdueChoiceCount + 1;
                                    REGISTERID = REGISTERID + dr["REGISTER_ID"].ToString() + ",";
                                    // ENDTIME takes REGISTER_TIME2 from the first counted row, in
                                    // table order, and becomes the start of the blacklist period.
                                    if (string.IsNullOrEmpty(ENDTIME))
                                    {
                                        ENDTIME = dr["REGISTER_TIME2"].ToString();
                                    }
                                }
                            }
                            //作废数量
                            if (Control == "1")
                            {
                                // Every row returned for voided registrations counts, with no
                                // further date filter here.
                                foreach (DataRow dr in dtVoidRegister.Rows)
                                {
                                    OverdueChoiceNumberCount = OverdueChoiceNumberCount + 1;
                                    REGISTERID = REGISTERID + dr["REGISTER_ID"].ToString() + ",";
                                    if (string.IsNullOrEmpty(ENDTIME))
                                    {
                                        ENDTIME = dr["REGISTER_TIME2"].ToString();
                                    }
                                }
                            }
                            REGISTERID = REGISTERID.TrimEnd(',');
                            // Example: with MaxCount[3] = 3 and OverdueChoiceNumber = 2, three
                            // no-shows trigger the blacklist, and so do three voids, but two voids
                            // do not.
                            if (OverdueChoiceCount >= int.Parse(configStrArray[3]) || OverdueChoiceNumberCount > int.Parse(OverdueChoiceNumber))
                            {
                                BlackListBll blackListBll = new ARS.BlackListBll(hisDataObj);

                                AppointmentBlacklist appointmentBlacklist = new AppointmentBlacklist();
                                appointmentBlacklist.CardId = info.RegisterCardId;
                                appointmentBlacklist.IDNumber = info.IdCard;
                                appointmentBlacklist.Phone = info.RegisterMobile;
                                // The blacklist lasts DaysSpan[3] days from ENDTIME; if ENDTIME is
                                // empty, Convert.ToDateTime throws and the catch below lets the
                                // booking pass.
                                appointmentBlacklist.EndDate = Convert.ToDateTime(ENDTIME).AddDays(int.Parse(DaysSpanStrArray[3]));
                                appointmentBlacklist.RegisterId = REGISTERID;

                                // Validation writes to the blacklist as a side effect, and the
                                // entry's RegisterId keeps these registrations out of future
                                // no-show counts.
                                blackListBll.InsertAppointmentBlacklist(appointmentBlacklist);

                                // When both thresholds are reached, the void message is the one
                                // shown.
                                if (OverdueChoiceNumberCount > int.Parse(OverdueChoiceNumber))
                                {

                                    errMsg = OverdueChoice + "天内作废预约次数超过" + OverdueChoiceNumber + "次者," + DaysSpanStrArray[3] + "天内不能预约";
                                }
                                else
                                {
                                    errMsg = "预约" + configStrArray[3] + "次爽约者，" + DaysSpanStrArray[3] + "天内不能预约";
                                }
                               
                                flag = false;
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        // Any exception in the blacklist block leaves the booking allowed.
                        flag = true;
                    }

                }

                // 查询是否同一病人有该科室的预约信息，进行预约科室的数据有效性验证
                if (flag == true)
                {
                    try
                    {
                        // Counts registrations in the same department whose start-end range covers
                        // the requested visit time; when nothing matches, CopyToDataTable throws
                        // InvalidOperationException and the catch treats it as passing, which is
                        // the zero-count path.
                        int resultForRegisted = dtRegisted.Select().Where(p => p.Field<string>("DEPT_ID") == info.DeptId
                            && p.Field<DateTime>("REGISTER_DATE_START") <= info.RegisterTime2
                            && p.Field<DateTime>("REGISTER_DATE_END") >= info.RegisterTime2).CopyToDataTable().Rows.Count;
                        // Example: with MaxCount[0] = 1, a single existing covering registration
                        // in that department rejects the new one.
                        if (resultForRegisted >= int.Parse(configStrArray[0]))
                        {
                            errMsg = DaysSpanStrArray[0] + "个门诊日，同一科室只能预约" + configStrArray[0] + "个";
                            flag = false;
                        }

                    }
                    catch (Exception ex)
                    {
                        flag = true;
                    }
                }
                #region 验证对于该就诊时间，科室数
                if (flag == true)
                {
                    try
                    {
                        if (flag == true)
                        {
                            // Counts distinct DEPT_ID values among registrations covering the
                            // visit time, whatever department is being requested; Count on an
                            // empty sequence is 0 and does not throw.
                            int resultForRegisteredDept = dtRegisted.Select().Where(p =>
                                p.Field<DateTime>("REGISTER_DATE_START") <= info.RegisterTime2
                                && p.Field<DateTime>("REGISTER_DATE_END") >= info.RegisterTime2).Select(p => p.Field<string>("DEPT_ID")).Distinct().Count();
                            // Example: with MaxCount[1] = 2 and covering registrations in two
                            // departments, the booking is rejected even when its department is one
                            // of those two.
                            if (resultForRegisteredDept >= int.Parse(configStrArray[1]))
                            {
                                errMsg = DaysSpanStrArray[0] + "门诊日，最多只能预约不同的" + configStrArray[1] + "个科室";
                                flag = false;
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        flag = true;
                    }
                }
                #endregion
                #region 验证对于预约日时间跨度

                if (flag == true)
                {
                    try
                    {

                        if (flag == true)
                        {
                            // Counts registrations starting between midnight today and the visit
                            // time plus DaysSpan[2] days; an empty match throws from
                            // CopyToDataTable and the check passes.
                            int resultForDaysSpanStrArray = dtRegisted.Select().Where(p =>
                                p.Field<DateTime>("REGISTER_DATE_START") <= info.RegisterTime2.AddDays(int.Parse(DaysSpanStrArray[2]))
                                && p.Field<DateTime>("REGISTER_DATE_START") >= Convert.ToDateTime(DateTime.Now.ToString("yyyy-MM-dd 00:00:00"))).CopyToDataTable().Rows.Count;
                            if (resultForDaysSpanStrArray >= int.Parse(configStrArray[2]))
                            {
                                errMsg = DaysSpanStrArray[2] + "天的时间跨度内，最多只能预约" + configStrArray[2] + "个";
                                flag = false;
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        flag = true;
                    }
                }
                #endregion
                #region 按时间点就诊时间，判断是否可以预约
                if (flag == true)
                {
                    try
                    {
                        if (flag == true)
                        {
                            // LimitTimeRange is a number of minutes; empty or zero turns this
                            // check off, and a non-numeric value throws and lets the booking pass.
                            string LimitTimeRange = ConfigARS.GetConfigValueForValue("AppointmentTimeLimit", "LimitTimeRange");
                            if (!string.IsNullOrEmpty(LimitTimeRange) && int.Parse(LimitTimeRange) > 0)
                            {
                                foreach (DataRow dr in dtRegisted.Rows)
                                {
                                    // Example: with 30 minutes and an existing visit at 10:00, the
                                    // window is 09:30 to 10:30 inclusive, so a new visit at 10:15
                                    // is rejected.
                                    DateTime begintime = Convert.ToDateTime(dr["REGISTER_TIME2"]).AddMinutes(-int.Parse(LimitTimeRange));
                                    DateTime endtime = Convert.ToDateTime(dr["REGISTER_TIME2"]).AddMinutes(int.Parse(LimitTimeRange));
                                    if (info.RegisterTime2 >= begintime && info.RegisterTime2 <= endtime)
                                    {
                                        errMsg = "您已预约" + dr["REGISTER_TIME2"] + "的医生," + begintime.ToString("yyyy-MM-dd HH:mm:ss") + "至" + endtime.ToString("yyyy-MM-dd HH:mm:ss") + "内无法再预约";
                                        flag = false;
                                        break;
                                    }
                                }
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        flag = true;
                    }
                }
                #endregion
            }
            catch (Exception ex)
            {
                // Reached by failures outside the inner try blocks, such as the lookups, the
                // config splits or the time point conversion.
                errMsg = "预约系统数据有效性验证配置有误";
                flag = false;
            }

            return flag;
        }

        /// <summary>
        /// Returns true only after bll.invalidRegisterByRegisterID has run without throwing,
        /// because each filter below that matches no rows throws from CopyToDataTable and lands in
        /// a catch that returns false.
        /// </summary>
        public bool checkCancelOrderDate(ARS.FPatInfo bll, string registerId, ref string errMsg)
        {
            bool flag = true;

            DataTable dt = bll.GetRegisterInfoByRegisterID(registerId).Tables[0];

            //就诊前即可作废
            string BeforeMedicalCancel = ConfigARS.GetConfigValueForValue("AppointmentConfig", "BeforeMedicalCancel");
            // A missing BeforeMedicalCancel setting is treated as "0", which selects the
            // date-based rules.
            BeforeMedicalCancel = string.IsNullOrEmpty(BeforeMedicalCancel) ? "0" : BeforeMedicalCancel;

            //预约时间
            string[] AppointmentTimeSettingStrArray = ConfigARS.GetConfigValueForValue("AppointmentTimeLimit", "AppointmentTimeDayBeforeLimit").Split(',');
            // [0] = "1" selects a time-point deadline, [1] is the number of days before the visit,
            // and [2] is a clock time; int.Parse runs before any record check and outside any try,
            // so bad config throws out of the method.
            string begintime = AppointmentTimeSettingStrArray[0];
            int day = int.Parse(AppointmentTimeSettingStrArray[1]);
            string endtime = AppointmentTimeSettingStrArray[2];


            #region 验证记录是否存在，对于已经预约过的，是否在预约时间之前

            // The first row's INVALID text "1" means the registration is already void.
            if (dt == null || dt.Rows.Count == 0)
            {
                flag = false;
                errMsg = "没有要取消的预约记录！";
            }
            else if (dt.Rows[0]["INVALID"].ToString() == "1")
            {
                flag = false;
                errMsg = "该预约记录已经作废！";
            }
            else
            {
                //筛选可以作废的预约记录
                int result = 0;
                if (BeforeMedicalCancel == "1")
                {
                    #region 就诊前，都可以作废，但是正在就诊的预约，不能作废
                    try
                    {
                        // Voiding is allowed while the current time is earlier than
                        // REGISTER_TIME2, which is stored as text and parsed, and INVALID is not
                        // 2.
                        result = dt.Select().Where(p => hisDataObj.DateTimeNow < DateTime.Parse(p.Field<string>("REGISTER_TIME2"))&&!(p.Field<int>("INVALID") == 2)).CopyToDataTable().Rows.Count;
                        if (result > 0)
                        {
                            bll.invalidRegisterByRegisterID(registerId);
                            flag = true;
                            errMsg = "";
                        }

                    }
                    catch (Exception ex)
                    {
                        flag = false;
                        errMsg = "已超出预约就诊时间点，不能进行作废处理";
                    }
                    #endregion
                }
                else
                {
                    //如果是当天日期，是否超过就诊时间点，或作废时间点
                    if (DateTime.Parse(dt.Rows[0]["REGISTER_DATE_START"].ToString()).Date == hisDataObj.DateTimeNow.Date)
                    {
                        #region 就诊当天的作废验证

                        try
                        {
                            // On the visit day, voiding needs REGISTER_DATE_START earlier than
                            // APPOINT_TIME and the current time, truncated to whole seconds,
                            // earlier than REGISTER_TIME2; this branch reads DateTime.Now, not
                            // hisDataObj.
                            result = dt.Select().Where(
                                p => p.Field<DateTime>("REGISTER_DATE_START") < DateTime.Parse(p.Field<string>("APPOINT_TIME")) &&
                                    DateTime.Parse(DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss")) < DateTime.Parse(p.Field<string>("REGISTER_TIME2"))).CopyToDataTable().Rows.Count;
                            if (result > 0)
                            {
                                bll.invalidRegisterByRegisterID(registerId);
                                flag = true;
                                errMsg = "";
                            }

                        }
                        catch (Exception ex)
                        {
                            flag = false;
                            errMsg = "已超出预约就诊时间点，不能进行作废处理";
                        }

                        #endregion
                    }
                    else
                    {
                        #region 时间点作废,时间段作废

                        try
                        {
                            // The deadline is the visit date joined with the configured clock
                            // time, minus day days. Example: visit on day D, endtime "17:00:00",
                            // day 1 gives 17:00 on D-1, and voiding must come strictly before
                            // that; the quotes in the format string emit endtime as literal text.
                            if (begintime == "1")
                            {
                                //时间点作废
                                string NewRegisterDate = DateTime.Parse(dt.Rows[0]["REGISTER_TIME2"].ToString()).ToString("yyyy-MM-dd '" + endtime + "'");
                                //预约时间向后移那么日期
                                DateTime AppointmentTimeDayBeforeNew = DateTime.Parse(NewRegisterDate).AddDays(-day);
                                // The predicate ignores the row, so either every row matches or
                                // none does.
                                result = dt.Select().Where(p => DateTime.Parse(DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss")) < AppointmentTimeDayBeforeNew).CopyToDataTable().Rows.Count;
                            }
                            else
                            {
                                // Otherwise voiding is allowed only while the visit start is later
                                // than the current time.
                                result = dt.Select().Where(p => p.Field<DateTime>("REGISTER_DATE_START") > hisDataObj.DateTimeNow).CopyToDataTable().Rows.Count;
                            }
                            if (result > 0)
                            {
                                bll.invalidRegisterByRegisterID(registerId);
                                flag = true;
                                errMsg = "";
                            }

                        }
                        catch (Exception ex)
                        {
                            flag = false;
                            // Also reached when the filter matched nothing, not only on parse
                            // errors.
                            errMsg = "预约已超出作废时间段，不能进行作废处理";
                        }


                        #endregion
                    }
                }
            }

            #endregion

            return flag;
        }

        /// <summary>
        /// Returns CheckIsSchedule's warning text, or "OK" when booking is open.
        /// </summary>
        public string CheckIsTrueMessageSend()
        {
            string strResult = CheckIsSchedule();
            if (!strResult.Equals(@"OK"))
            {
                return strResult;
            }
            else
            {
                return "OK";
            }
        }

        /// <summary>
        /// 检测是否是预约时间
        /// </summary>
        /// <returns>空或者 警告信息</returns>
        public string CheckIsSchedule()
        {
            try
            {
                string strIsOpen = ConfigARS.GetConfigValueForValue("AppointmentTimeLimit", "IsOpen");
                // A missing IsOpen setting turns the window off, so the method returns "OK".
                strIsOpen = strIsOpen != "" ? strIsOpen : "0";
                //预约时间
                string strTimeStart = "00:00:00";
                string strTimeEnd = "06:30:00";

                if (strIsOpen == "1")
                {
                    strTimeStart = ConfigARS.GetConfigValueForValue("AppointmentTimeLimit", "LimitStartTime");
                    strTimeEnd = ConfigARS.GetConfigValueForValue("AppointmentTimeLimit", "LimitEndTime");

                    DateTime dtNow = hisDataObj.DateTimeNow;
                    string strTimeNow = dtNow.ToString("yyyy-MM-dd");
                    // Both limits are combined with today's date from hisDataObj, and both ends
                    // count as closed. Example: with 00:00:00 and 06:30:00, a call at 05:00 gets a
                    // message naming 06:30 today as the release time.
                    DateTime dtStart = Convert.ToDateTime(strTimeNow + " " + strTimeStart);
                    DateTime dtEnd = Convert.ToDateTime(strTimeNow + " " + strTimeEnd);
                    if (dtNow >= dtStart && dtNow <= dtEnd)
                    {
                        return "本日将于 " + dtEnd + " 开始放号！";
                    }
                }
                return "OK";
            }
            catch (Exception ex)
            {
                // Errors are logged and treated as open, so a configuration fault never blocks
                // booking here.
                ErrorLog.AddErrorLog("CheckIsSchedule", ex, GetType().Name);
                return ("OK");
            }
        }
    }
}

/*
 * Builds the HTML rows of an outpatient appointment grid: one column per day and time cycle, one
 * row per doctor. DocScheduleTableCreator takes schedules, cycle definitions, taken time points
 * and blocked patient names from FDocInfo.GetDocAppointInfo. For each doctor, day and cycle it
 * asks FDocInfo.GetLeftTimePoint for the free time points, works out how many slots are left, and
 * writes a cell: bookable, full, expired, stopped or blank. DocFakeTableCreator draws one doctor's
 * row from raw time points without schedule rows. Both return only <tr> markup and share
 * GetDayOfWeekChin for the day headers.
 */
using ZYUtilTools;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Data;
using Common;
using ZYARSDAL;
using Common.WebServiceCall;
using Model;
using Model.AppointmentRegister;
using System.Xml.Xsl;
using ADOFactory;
using System.Data.SqlTypes;


namespace IXRANOR
{
    /// <summary>
    /// 门诊医师预约表 类的摘要说明
    /// </summary>
    public class DocScheduleHis : DocSchedule
    {
        public DocScheduleHis()
        {
        }

        /// <summary>
        /// 门诊预约表头部，共用部分
        /// </summary>
        /// <param name="deptId"></param>
        /// <param name="docId"></param>
        /// <param name="strDate"></param>
        /// <param name="endDate"></param>
        /// <param name="hisDataObj"></param>
        /// <param name="appointmentType"></param>
        /// <returns></returns>
        public string DocScheduleTableCreator(string deptId, string docId, string strDate, string endDate, HISDataObj hisDataObj, int appointmentType)
        {
            DataSet ds = new DataSet();
            StringBuilder sb = new StringBuilder();
            FDocInfo fDocInfo = new FDocInfo(hisDataObj);
            // Passed into the schedule query as a filter; the returned rows are then used as they
            // come.
            string strSetAppointmentLimitsByType = ConfigARS.GetConfigValueForValue("WatchSchedultConfig", "SetAppointmentLimitsByType");
            string strIsOpenOutPatName = ConfigARS.GetConfigValueForValue("AppointmentConfig", "IsOpenOutPatName");
            // A missing or empty setting counts as "0", so blocked patient names are not shown.
            strIsOpenOutPatName = (strIsOpenOutPatName == "") ? "0" : strIsOpenOutPatName;
            #region 获取医师个人预约表信息
            // The code reads five tables from this call: 0 schedule rows, 1 cycle definitions, 2
            // registered time points, 3 appointment-only time points, 4 patients who may not be
            // booked for a doctor, date and cycle.
            ds = fDocInfo.GetDocAppointInfo(deptId, docId, strDate, endDate, appointmentType, strSetAppointmentLimitsByType);
            if (ds.Tables[0].Rows.Count > 0)
            {
                // The rows are sorted by ORDER_NO. Each doctor's label below comes from that
                // doctor's first row in this order.
                DataTable dtDocScheduleTable = ds.Tables[0].Select("", "ORDER_NO ASC").CopyToDataTable();
                DataTable dtDocTimeInfoList = ds.Tables[1];
                DataTable dtTimeDianList = ds.Tables[2];
                DataTable dtTimeDianList1 = ds.Tables[3];
                DataTable dtCyxxList = ds.Tables[4];

                DateTime dtStartDate = Convert.ToDateTime(strDate);
                DateTime dtEndDate = Convert.ToDateTime(endDate);
                TimeSpan ts = dtEndDate.Subtract(dtStartDate);
                // The end date is exclusive. A start on one Monday and an end on the next Monday
                // gives dayCount 7, and the end day gets no column.
                int dayCount = ts.Days;
                int cycleCount = dtDocTimeInfoList.Rows.Count;
                //获取医生

                Dictionary<string, string> dicDocInfo = new Dictionary<string, string>();
                int i = 0;
                int j = 0;
                sb.Append("<tr><td rowspan=2>排名不分先后</td>");
                for (i = 0; i < dayCount; i++)
                {
                    DateTime tempDate = dtStartDate.AddDays(i);
                    string chnString = GetDayOfWeekChin(tempDate.DayOfWeek);
                    sb.Append("<td colspan=" + cycleCount + " >" + tempDate.Month + "月" + tempDate.Day + "日" + chnString + "</td>");
                }
                sb.Append("</tr><tr>");
                for (i = 0; i < dayCount; i++)
                {
                    for (j = 0; j < cycleCount; j++)
                    {
                        sb.Append("<td cycId=" + dtDocTimeInfoList.Rows[j]["CYCLE_ID"] + ">" + dtDocTimeInfoList.Rows[j]["CYCLE_NAME"] + "</td>");
                    }
                }
                sb.Append("</tr>");

                // Like the other settings, an empty value counts as "0".
                string strIsOpenAllDeptSchedul = ConfigARS.GetConfigValueForValue("AppointmentConfig", "IsOpenAllDeptSchedul");
                strIsOpenAllDeptSchedul = (strIsOpenAllDeptSchedul == "") ? "0" : strIsOpenAllDeptSchedul;

                //获取将要出现在预约表上的医生，可能存在个别医生没有排班记录，而且有多天同事出诊的情况
                for (i = 0; i < dtDocScheduleTable.Rows.Count; i++)
                {
                    // Each doctor is added only once, even with many schedule rows in the range,
                    // so each doctor gets exactly one body row.
                    if (!dicDocInfo.ContainsKey(dtDocScheduleTable.Rows[i]["USER_SYS_ID"].ToString()))
                    {
                        // The department-name prefix is used only with the all-department setting
                        // on and deptId "-1", where doctors from several departments share the
                        // table.
                        if (strIsOpenAllDeptSchedul == "1" && deptId == "-1")
                        {
                            dicDocInfo.Add(dtDocScheduleTable.Rows[i]["USER_SYS_ID"].ToString(), dtDocScheduleTable.Rows[i]["DEPT_NAME"].ToString() + " - " + dtDocScheduleTable.Rows[i]["UESR_NAME"].ToString());
                        }
                        else
                        {
                            dicDocInfo.Add(dtDocScheduleTable.Rows[i]["USER_SYS_ID"].ToString(), dtDocScheduleTable.Rows[i]["UESR_NAME"].ToString());
                        }
                    }
                }
                #endregion
                string cyc_And_cycId = "";//当前天的排班时间段周期ID
                string cycStart = "";//当前天的排班时间段开始时间
                string cycEnd = ""; //当前天的排班时间段结束时间
                string cycDate = ""; //当前天的日期
                // leftCount is set again for every scheduled cell before it is used, so nothing
                // carries over between cells.
                int appHosCountTotal = 0;//已预约的总数量，包含挂号，没挂的只包含预约
                int appHosCountByAppints = 0; //未挂号预约的数量
                int leftCount = 0;
                string canNotSendAppointmentString = "";//当日该时段不允许预约的患者姓名集合，如：<span>张三</span><br/><span>李四</span>
                // Indexed by DayOfWeek, where Sunday is 0. Wednesday (3) maps to "3" and Sunday
                // (0) maps to "7", giving Monday-first numbering 1 to 7.
                string[] weekday = { "7", "1", "2", "3", "4", "5", "6" };
                #region 填充表体
                foreach (KeyValuePair<string, string> kv in dicDocInfo)
                {
                    sb.Append("<tr>");
                    sb.Append("<td>" + kv.Value + "</td>");
                    for (i = 0; i < dayCount; i++)
                    {
                        // This "yyyy-MM-dd" form must match how WORK_DATE compares inside the
                        // DataTable.Select filters below.
                        cycDate = dtStartDate.AddDays(i).ToString("yyyy-MM-dd");
                        for (j = 0; j < cycleCount; j++)
                        {
                            cyc_And_cycId = dtDocTimeInfoList.Rows[j]["CYCLE_ID"].ToString();
                            cycStart = dtDocTimeInfoList.Rows[j]["CYCLE_START"].ToString();
                            cycEnd = dtDocTimeInfoList.Rows[j]["CYCLE_END"].ToString();
                            // The cycle's start and end times are joined onto the current day's
                            // date. This gives the inclusive time window used for the time-point
                            // filters.
                            DateTime startCycleDateTime = Convert.ToDateTime(cycDate + " " + cycStart);
                            DateTime endCycleDateTime = Convert.ToDateTime(cycDate + " " + cycEnd);
                            DataRow[] drDocScheduleArr = dtDocScheduleTable.Select("USER_SYS_ID='" + kv.Key + "' AND WORK_DATE = '" + cycDate + "' AND CYCLE_ID = '" + cyc_And_cycId + "'");//时间段上排班信息DataRow
                            // Registered points in the window are counted as taken. This count is
                            // subtracted from the appointment limit further down.
                            DataRow[] drTimeDianHaveRegisterArr = dtTimeDianList.Select("DOC_ID='" + kv.Key + "' AND DATE_TIME >= '" + startCycleDateTime.ToString() + "' AND DATE_TIME <='" + endCycleDateTime.ToString() + "'");//时间段内被挂号的时间点的信息DataRow
                            appHosCountTotal = drTimeDianHaveRegisterArr.Length;
                            // Appointment-only points. Their IDs are passed to GetLeftTimePoint
                            // and written into the cell.
                            DataRow[] drTimeDianHaveOnlyAppointmentArr = dtTimeDianList1.Select("DOC_ID='" + kv.Key + "' AND DATE_TIME >= '" + startCycleDateTime.ToString() + "' AND DATE_TIME <='" + endCycleDateTime.ToString() + "'");//时间段内预约的时间点的信息DataRow
                            DataRow[] drCanNotSendAppointment = dtCyxxList.Select("DOC_ID='" + kv.Key + "' AND WORK_DATE = '" + cycDate + "' AND CYCLE_ID = '" + cyc_And_cycId + "'");//此医师在本时段的不予预约患者姓名列表
                            canNotSendAppointmentString = "";
                            if (drCanNotSendAppointment.Length != 0 && strIsOpenOutPatName == "1")
                            {
                                foreach (DataRow dr in drCanNotSendAppointment)
                                {
                                    // Patient names are HTML-encoded before they go into the
                                    // markup, and each is followed by "<br/>".
                                    canNotSendAppointmentString += "<span>" + System.Web.HttpUtility.HtmlEncode(dr["OUT_PAT_NAME"].ToString()) + "</span><br/>";
                                }
                                // Removes the last "<br/>", which is exactly 5 characters. For
                                // example "<span>A</span><br/><span>B</span><br/>" becomes
                                // "<span>A</span><br/><span>B</span>".
                                canNotSendAppointmentString = canNotSendAppointmentString.Substring(0, canNotSendAppointmentString.Length - 5);
                            }
                            appHosCountByAppints = drTimeDianHaveOnlyAppointmentArr.Length;
                            string timeDianId = "";
                            // The count check keeps Substring from running on an empty string,
                            // which would throw. A list "11,12," is trimmed to "11,12".
                            if (appHosCountTotal > 0)
                            {
                                foreach (DataRow dr in drTimeDianHaveRegisterArr)
                                {
                                    timeDianId += dr["TIME_DIAN_ID"].ToString() + ",";
                                }
                                //去掉最后的，
                                timeDianId = (timeDianId.Substring(0, timeDianId.Length - 1));
                            }
                            string timeDianIdByAppointment = "";
                            if (appHosCountByAppints > 0)
                            {
                                foreach (DataRow dr in drTimeDianHaveOnlyAppointmentArr)
                                {
                                    timeDianIdByAppointment += dr["TIME_DIAN_ID"].ToString() + ",";
                                }
                                timeDianIdByAppointment = (timeDianIdByAppointment.Substring(0, timeDianIdByAppointment.Length - 1));
                            }
                            #region 如果该时段包含排班信息再进行判断一个时间段的状态，否则为空
                            if (drDocScheduleArr.Length != 0)
                            {
                                DataSet dsLeftTimePoint = null;
                                DateTime clinicDateTime = hisDataObj.DateTimeNow;
                                string nowTime = clinicDateTime.Hour + ":" + clinicDateTime.Minute + ":" + clinicDateTime.Second;
                                string currentDocId = kv.Key;
                                string userSysId = "";//最后用来统计剩余号源的完整的登记医师userSysId
                                string deptSysId = "";
                                // With deptId "-1" the department and doctor come from the
                                // schedule row itself. Otherwise they come from the request and
                                // the dictionary key.
                                if (deptId == "-1")
                                {
                                    userSysId = drDocScheduleArr[0]["USER_SYS_ID"].ToString();
                                    deptSysId = drDocScheduleArr[0]["DEPT_ID"].ToString();
                                }
                                else
                                {
                                    userSysId = currentDocId;
                                    deptSysId = deptId;
                                }
                                // Only on the schedule's own day, and only while the current time
                                // is strictly inside the cycle, does the free-slot search start
                                // from now rather than from the cycle start. For a cycle
                                // 08:00–12:00 viewed at 09:30, the search runs from 9:30:0 to
                                // 12:00.
                                if (clinicDateTime.Date == Convert.ToDateTime(drDocScheduleArr[0]["WORK_DATE"]))
                                {
                                    TimeSpan startTS = DateTime.Parse(cycStart).TimeOfDay;
                                    TimeSpan endTS = DateTime.Parse(cycEnd).TimeOfDay; ;
                                    TimeSpan hisTS = DateTime.Parse(nowTime).TimeOfDay;
                                    //排在这里非为提高效率，只为程序思路明解
                                    if (hisTS > startTS && hisTS < endTS)
                                    {
                                        dsLeftTimePoint = fDocInfo.GetLeftTimePoint(timeDianIdByAppointment, "", nowTime, cycEnd, deptSysId, userSysId, drDocScheduleArr[0]["TIME_DIAN_ID_STR"].ToString());
                                    }
                                    else
                                    {
                                        dsLeftTimePoint = fDocInfo.GetLeftTimePoint(timeDianIdByAppointment, "", cycStart, cycEnd, deptSysId, userSysId, drDocScheduleArr[0]["TIME_DIAN_ID_STR"].ToString());

                                    }
                                }
                                else
                                {
                                    dsLeftTimePoint = fDocInfo.GetLeftTimePoint(timeDianIdByAppointment, "", cycStart, cycEnd, deptSysId, userSysId, drDocScheduleArr[0]["TIME_DIAN_ID_STR"].ToString());
                                }
                                // An APPOINTMENT_LIMITS of 0 means no separate limit: the slots
                                // left are the free time points GetLeftTimePoint returns, or 0
                                // when it returns null.
                                if (int.Parse(drDocScheduleArr[0]["APPOINTMENT_LIMITS"].ToString()) == 0)
                                {
                                    if (dsLeftTimePoint != null)
                                    {
                                        leftCount = dsLeftTimePoint.Tables[0].Rows.Count;
                                    }
                                    else
                                    {
                                        leftCount = 0;
                                    }
                                }
                                else
                                {
                                    if (dsLeftTimePoint != null)
                                    {
                                        // With a limit, leftCount is the limit minus registered
                                        // points, capped by the free time points. With limit 20,
                                        // 15 registered and 3 free points, leftCount is 3. With 22
                                        // registered it is -2, and the cell shows 未分配预约号.
                                        leftCount = int.Parse(drDocScheduleArr[0]["APPOINTMENT_LIMITS"].ToString()) - appHosCountTotal;
                                        int count = dsLeftTimePoint.Tables[0].Rows.Count;
                                        if (count < leftCount)
                                        {
                                            leftCount = count;
                                        }
                                    }
                                    else
                                    {
                                        leftCount = 0;
                                    }
                                }

                                // Any WATCH_SCHEDULE value other than "0" writes 停诊 for the cell,
                                // whatever the count.
                                if (drDocScheduleArr[0]["WATCH_SCHEDULE"].ToString() == "0")//如果是出诊
                                {
                                    #region 取消挂号上限的影响
                                    bool isShow = true;

                                    DateTime curDateTime = hisDataObj.DateTimeNow;
                                    // Only the schedule's own day is checked against the clock.
                                    // Once the cycle end has passed the cell shows 已过期. Other days
                                    // in the range stay bookable.
                                    if (curDateTime.Date == Convert.ToDateTime(drDocScheduleArr[0]["WORK_DATE"]))
                                    {
                                        DateTime start = Convert.ToDateTime(curDateTime.ToString("yyyy-MM-dd") + " " + cycStart);
                                        DateTime end = Convert.ToDateTime(curDateTime.ToString("yyyy-MM-dd") + " " + cycEnd);
                                        if (curDateTime < end)    //若当前时间未过时段结束时间
                                        {
                                            isShow = true;
                                        }
                                        else
                                        {
                                            isShow = false;
                                        }
                                    }
                                    #endregion

                                    if (isShow)
                                    {
                                        // A positive count writes a clickable span. Its attributes
                                        // give the date, cycle, times, remaining count, doctor,
                                        // department and time-point IDs that the page reads.
                                        if (leftCount > 0)
                                        {
                                            sb.Append("<td><span ");
                                            sb.Append("workDate='" + dtStartDate.AddDays(i).ToString("MM/dd/yyyy") + "' ");
                                            // Day number plus cycle ID: Wednesday with cycle "2"
                                            // gives "32".
                                            sb.Append("dayOfWeek='" + weekday[Convert.ToInt16(dtStartDate.AddDays(i).DayOfWeek)] + cyc_And_cycId + "' ");
                                            sb.Append("sTime ='" + cycStart + "' ");
                                            sb.Append("eTime ='" + cycEnd + "' ");
                                            sb.Append("cycleId ='" + cyc_And_cycId + "' ");
                                            sb.Append("leftReg='" + leftCount + "' ");
                                            sb.Append("docId='" + kv.Key + "'");
                                            sb.Append("deptId='" + deptId + "'");
                                            sb.Append("timeDianId = '" + timeDianIdByAppointment + "' ");
                                            sb.Append("canAppointmentTimeDianIdStr='" + drDocScheduleArr[0]["TIME_DIAN_ID_STR"].ToString() + "'");
                                            sb.Append(">");
                                            // The image tooltip shows the remaining count.
                                            sb.Append("<img style='cusor:hand' src='../images/预约.jpg' title='剩余号源数：" + leftCount + "个'>");
                                            sb.Append("</span><br/>" + canNotSendAppointmentString + "</td>");
                                        }
                                        else if (leftCount == 0)
                                        {
                                            //当前预约表示资源已完并非本日可预约资源已完，该判断法则与挂号发生重大矛盾
                                            sb.Append("<td><img src='../images/已满.jpg'>");
                                            sb.Append("</span><br/>" + canNotSendAppointmentString + "</td>");
                                        }
                                        else
                                        {
                                            // Reached only with a negative leftCount, from more
                                            // registrations than the limit allows.
                                            sb.Append("<td>未分配预约号</td>");
                                        }
                                    }
                                    else
                                    {
                                        sb.Append("<td>已过期</td>");
                                    }
                                }
                                else
                                {
                                    sb.Append("<td>停诊</td>");
                                }
                            }
                            else
                            {
                                // Days and cycles without a schedule row still get a cell, so
                                // every row has the same number of cells as the header.
                                sb.Append("<td></td>");
                            }
                            #endregion
                        }
                    }
                    sb.Append("</tr>");
                }
                // The tables' contents come back from inside the branch. The return below is
                // reached only when GetDocAppointInfo gave no schedule rows, and sb is still empty
                // then.
                return sb.ToString();
                #endregion
            }
            return sb.ToString();
        }
        /// <summary>
        /// Turns a weekday into the Chinese day label used in the header row. Unknown values fall
        /// back to the Sunday label.
        /// </summary>
        private string GetDayOfWeekChin(DayOfWeek dayOfWeek)
        {
            switch (dayOfWeek)
            {
                case DayOfWeek.Monday:
                    return "星期一";
                case DayOfWeek.Tuesday:
                    return "星期二";
                case DayOfWeek.Wednesday:
                    return "星期三";
                case DayOfWeek.Thursday:
                    return "星期四";
                case DayOfWeek.Friday:
                    return "星期五";
                case DayOfWeek.Saturday:
                    return "星期六";
                case DayOfWeek.Sunday:
                    return "星期天";
                default:
                    return "星期天";
            }
        }
        /// <summary>
        /// Draws a single row for one doctor from the time-point list. It ignores appointment
        /// limits, stop-service flags and expiry, and counts only time points not yet registered.
        /// </summary>
        public string DocFakeTableCreator(string deptId, string docId, string strDate, string endDate, HISDataObj hisDataObj)
        {
            DataSet ds = new DataSet();
            StringBuilder sb = new StringBuilder();
            FDocInfo fDocInfo = new FDocInfo(hisDataObj);
            // This overload's tables, as used here: 0 cycle definitions, 1 registered time points,
            // 2 time points with TIME_DIAN and AUTO_ID.
            ds = fDocInfo.GetDocAppointInfo(deptId, docId, strDate, endDate);
            if (ds.Tables[0].Rows.Count > 0)
            {
                DataTable dtDocTimeInfoList = ds.Tables[0];
                DataTable dtTimeDianList = ds.Tables[1];
                DateTime dtStartDate = Convert.ToDateTime(strDate);
                DateTime dtEndDate = Convert.ToDateTime(endDate);
                TimeSpan ts = dtEndDate.Subtract(dtStartDate);
                int dayCount = ts.Days;
                int cycleCount = dtDocTimeInfoList.Rows.Count;
                Dictionary<string, string> dicDocInfo = new Dictionary<string, string>();
                int i = 0;
                int j = 0;
                // Builds the same two-row header as DocScheduleTableCreator, so both grids line up
                // under the same client code.
                sb.Append("<tr><td rowspan=2>排名不分先后</td>");
                for (i = 0; i < dayCount; i++)
                {
                    DateTime tempDate = dtStartDate.AddDays(i);
                    string chnString = GetDayOfWeekChin(tempDate.DayOfWeek);
                    sb.Append("<td colspan=" + cycleCount + " >" + tempDate.Month + "月" + tempDate.Day + "日" + chnString + "</td>");
                }
                sb.Append("</tr><tr>");
                for (i = 0; i < dayCount; i++)
                {
                    for (j = 0; j < cycleCount; j++)
                    {
                        sb.Append("<td cycId=" + dtDocTimeInfoList.Rows[j]["CYCLE_ID"] + ">" + dtDocTimeInfoList.Rows[j]["CYCLE_NAME"] + "</td>");
                    }
                }
                sb.Append("</tr>");
                #region 填充医生信息
                // The row label and the docId attribute come from the user record for docId, not
                // from the query tables.
                SystemUserBL sysBL = new SystemUserBL(hisDataObj);
                Model.SystemUser user = sysBL.GetSystemUserById(docId);
                string cyc_And_cycId = "";//当前天的排班时间段周期ID
                string cycStart = "";//当前天的排班时间段开始时间
                string cycEnd = ""; //当前天的排班时间段结束时间
                string cycDate = ""; //当前天的日期
                string timeDianId = "";
                string[] weekday = { "7", "1", "2", "3", "4", "5", "6" };
                sb.Append("<tr>");
                sb.Append("<td>" + user.UserName + "</td>");
                for (i = 0; i < dayCount; i++)
                {
                    cycDate = dtStartDate.AddDays(i).ToString("yyyy-MM-dd");
                    for (j = 0; j < cycleCount; j++)
                    {
                        cyc_And_cycId = dtDocTimeInfoList.Rows[j]["CYCLE_ID"].ToString();
                        cycStart = dtDocTimeInfoList.Rows[j]["CYCLE_START"].ToString();
                        cycEnd = dtDocTimeInfoList.Rows[j]["CYCLE_END"].ToString();
                        DateTime startCycleDateTime = Convert.ToDateTime(cycDate + " " + cycStart);
                        DateTime endCycleDateTime = Convert.ToDateTime(cycDate + " " + cycEnd);
                        // Registered points in the cycle window for this date. This filter does
                        // not check the doctor.
                        DataRow[] drArr = dtTimeDianList.Select("DATE_TIME >= '" + startCycleDateTime.ToString() + "' AND DATE_TIME <='" + endCycleDateTime.ToString() + "'");
                        int leftCount = 0;
                        string timeDianIds = "";
                        // A time point counts if its TIME_DIAN falls inside the cycle start and
                        // end, both inclusive, after each is turned into a DateTime by
                        // Convert.ToDateTime.
                        foreach (DataRow dr in ds.Tables[2].Rows)
                        {
                            if (Convert.ToDateTime(dr["TIME_DIAN"].ToString()) >= Convert.ToDateTime(cycStart) && Convert.ToDateTime(dr["TIME_DIAN"].ToString()) <= Convert.ToDateTime(cycEnd))
                            {
                                bool isHaveRegister = false;
                                foreach (DataRow dr1 in drArr)
                                {
                                    // A point is taken when some registered row's TIME_DIAN_ID
                                    // equals its AUTO_ID. Taken points are skipped, and the rest
                                    // are counted and have their IDs collected.
                                    if (dr1["TIME_DIAN_ID"].ToString() == dr["AUTO_ID"].ToString())
                                    {
                                        isHaveRegister = true;
                                        break;
                                    }
                                }
                                if (isHaveRegister) continue;
                                leftCount += 1;
                                timeDianIds += dr["AUTO_ID"].ToString() + ",";

                            }
                        }
                        // Removes the trailing comma: "5,6," becomes "5,6". An empty list stays
                        // empty.
                        timeDianIds = timeDianIds.TrimEnd(',');
                        if (leftCount > 0)
                        {
                            sb.Append("<td><span ");
                            sb.Append("workDate='" + dtStartDate.AddDays(i).ToString("MM/dd/yyyy") + "' ");
                            sb.Append("dayOfWeek='" + weekday[Convert.ToInt16(dtStartDate.AddDays(i).DayOfWeek)] + cyc_And_cycId + "' ");
                            sb.Append("sTime ='" + cycStart + "' ");
                            sb.Append("eTime ='" + cycEnd + "' ");
                            sb.Append("leftReg='" + leftCount + "' ");
                            sb.Append("docId='" + user.UserSysId + "'");
                            sb.Append("deptId='" + deptId + "'");
                            // timeDianId is never set in this method, so this attribute is always
                            // written empty.
                            sb.Append("timeDianId = '" + timeDianId + "' ");
                            sb.Append("canAppointmentTimeDianIdStr='" + timeDianIds + "'");
                            sb.Append(">");
                            sb.Append("<img style='cusor:hand' src='../images/预约.jpg' title='剩余号源数：" + leftCount + "个'>");
                            sb.Append("</span></td>");
                        }
                        else if (leftCount == 0)
                        {
                            //当前预约表示资源已完并非本日可预约资源已完，该判断法则与挂号发生重大矛盾
                            sb.Append("<td><img src='../images/已满.jpg'></td>");
                        }
                        else
                        {
                            sb.Append("<td></td>");
                        }
                    }
                }
                sb.Append("</tr>");
                #endregion

                return sb.ToString();
            }
            // Reached when the first table has no rows, and returns an empty string.
            return sb.ToString();
        }
    }
}

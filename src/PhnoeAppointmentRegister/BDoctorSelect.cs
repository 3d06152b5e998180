/*
 * Serves the AJAX calls of a doctor-selection page, picking a handler from the request's "para"
 * value. The handlers list a department's doctors in the booking window and give one doctor's
 * details with the dates they work. They also give a doctor's time slots on a given day and tell
 * whether that day is still open for booking. Each handler reads its parameters through
 * ZYXmlAjaxGet and queries AppointmentDocInfoBll with the inherited hisDataObj. It then writes a
 * "result" flag plus tables to the response through ZYXmlAjaxSend. The window start depends on the
 * IsCanAppointToday setting: today when allowed, otherwise tomorrow. Exceptions that escape a
 * handler are logged and rethrown as a generic exception.
 */
using System;
using System.Web;
using Common;
using ZYUtilTools;
using System.Web.UI;
using ZYARSDAL;
using System.Data;
using System.Data.OleDb;

namespace IXRANOR.PhnoeAppointmentRegister
{
    public class BDoctorSelect : AbstractBound
    {
        /// <summary>
        /// 构造
        /// </summary>
        /// <param name="page"></param>
        public BDoctorSelect(AbstractSubPage page)
            : base(page)
        {
            // Set before the dispatch, because every handler reads the request and response
            // through these fields.
            this.request = page.Request;
            this.response = page.Response;
            try
            {
                switch (page.Request.Params["para"])
                {
                    case "QueryDoctor":
                        QueryDoctor();
                        break;
                    case "QueryDoctorDetail":
                        SelectDoctorInfoByDocSysId();
                        break;
                    case "QueryOutWatchTimesByDay":
                        QueryOutWatchTimesByDate();
                        break;
                    case "CheckIsCanAppointment":
                        CheckIsCanAppointment();
                        break;
                    default:
                        break;
                }
            }
            catch (Exception ex)
            {
                ZYARSDAL.ErrorLog.AddErrorLog("1", ex, this.GetType().Name);
                // The caller sees only this fixed message; the real exception is only in the log.
                throw new Exception("出现错误");
            }
        }
        private readonly HttpRequest request;
        private readonly HttpResponse response;
        /// <summary>
        /// 查询医生
        /// </summary>
        private void QueryDoctor()
        {
            ZYUtilTools.ZYXmlAjaxGet get = new ZYUtilTools.ZYXmlAjaxGet(request);
            ZYUtilTools.ZYXmlAjaxSend send = new ZYUtilTools.ZYXmlAjaxSend();
            // hisDataObj is inherited. Only this handler creates one when it is null, and the new
            // object stays in the field; the other handlers pass it on as they find it.
            if (hisDataObj == null)
            {
                hisDataObj = new HISDataObj(default(DateTime));
            }
            AppointmentDocInfoBll bll = new AppointmentDocInfoBll(hisDataObj);
            string deptId = get.GetTextValue("deptId");
            string AppointmentTimeLimitStart = ConfigARS.GetConfigValueForValue("AppointmentTimeLimit", "IsCanAppointToday");
            AppointmentTimeLimitStart = AppointmentTimeLimitStart == "" ? "0" : AppointmentTimeLimitStart;
            DateTime currentDate = ConfigARS.GetDateTimeNow();
            DateTime startWatchDate = currentDate.Date;
            // Blank configuration counts as "0", meaning no booking for today, so the window
            // starts tomorrow.
            if (AppointmentTimeLimitStart == "0")
            {
                startWatchDate = startWatchDate.AddDays(1);
            }
            // The end is seven days after the start, matching the window the department list uses.
            DateTime endWatchDate = startWatchDate.AddDays(7);
            string startDate = startWatchDate.ToString("yyyy-MM-dd");
            string endDate = endWatchDate.ToString("yyyy-MM-dd");
            DataSet dsdocinfo = bll.SelectDoctorInfo(deptId, startDate, endDate);
            // The flag only says the dataset came back, not that any doctor row is in it.
            send.AddTextParam("result", dsdocinfo != null ? "1" : "0");
            send.AddCollectParam("DocInfoList", dsdocinfo.Tables[0]);
            send.Send(response);
        }
        /// <summary>
        /// 查询医生信息
        /// </summary>
        private void SelectDoctorInfoByDocSysId()
        {
            ZYUtilTools.ZYXmlAjaxGet get = new ZYUtilTools.ZYXmlAjaxGet(request);
            ZYUtilTools.ZYXmlAjaxSend send = new ZYUtilTools.ZYXmlAjaxSend();
            AppointmentDocInfoBll bll = new AppointmentDocInfoBll(this.hisDataObj);
            string docSysId = get.GetTextValue("docSysId");
            string AppointmentTimeLimitStart = ConfigARS.GetConfigValueForValue("AppointmentTimeLimit", "IsCanAppointToday");
            AppointmentTimeLimitStart = AppointmentTimeLimitStart == "" ? "0" : AppointmentTimeLimitStart;
            DateTime currentDate = ConfigARS.GetDateTimeNow();
            DateTime startWatchDate = currentDate.Date;
            if (AppointmentTimeLimitStart == "0")
            {
                startWatchDate = startWatchDate.AddDays(1);
            }
            // DayNumCanAppointment sets the window length in days and defaults to 7 when blank; a
            // non-numeric value makes Convert.ToInt32 throw, which the constructor catch logs.
            string dayLimitAppointment = ConfigARS.GetConfigValueForValue("AppointmentTimeLimit", "DayNumCanAppointment");
            dayLimitAppointment = dayLimitAppointment == "" ? "7" : dayLimitAppointment;
            // The minus one makes the window inclusive: with 7 days starting Tuesday, the end is
            // the following Monday.
            DateTime endWatchDate = startWatchDate.AddDays(Convert.ToInt32(dayLimitAppointment) - 1);
            string startDate = startWatchDate.ToString("yyyy-MM-dd");
            string endDate = endWatchDate.ToString("yyyy-MM-dd");
            // Doctor details are read without the date window; only the schedule dates below are
            // limited to it.
            DataSet dsdocinfo = bll.SelectDoctorInfoByDocSysId(docSysId);
            DataSet dsOutWatchDate = bll.SelectDoctorOutWatchDate(docSysId, startDate, endDate);
            if (dsOutWatchDate != null)
            {
                // A string column added so each row can carry a short display form of its date.
                dsOutWatchDate.Tables[0].Columns.Add("OUT_WATCH_DAYS");
            }
            foreach (DataRow row in dsOutWatchDate.Tables[0].Rows)
            {
                DateTime workDate = Convert.ToDateTime(row["WORK_DATE"]);
                // MM-dd form: month and day with two digits each and no year.
                row["OUT_WATCH_DAYS"] = workDate.ToString("MM-dd");
            }
            send.AddTextParam("result", dsdocinfo != null ? "1" : "0");
            send.AddCollectParam("DocInfoList", dsdocinfo.Tables[0]);
            // Key spelled "OutWarchList"; the day-slot handler sends under the same name.
            send.AddCollectParam("OutWarchList", dsOutWatchDate.Tables[0]);
            send.Send(response);
        }
        /// <summary>
        /// 查询医生某天的门诊看诊计划
        /// </summary>
        private void QueryOutWatchTimesByDate()
        {
            ZYUtilTools.ZYXmlAjaxGet get = new ZYUtilTools.ZYXmlAjaxGet(request);
            ZYUtilTools.ZYXmlAjaxSend send = new ZYUtilTools.ZYXmlAjaxSend();
            AppointmentDocInfoBll bll = new AppointmentDocInfoBll(this.hisDataObj);
            //是否按分时预约的方式分配
            string isSetAppointmentLimitsByType = ConfigARS.GetConfigValueForValue("WatchSchedultConfig", "SetAppointmentLimitsByType");
            // Blank config counts as "0". Below, modes "2" and "3" build filtered tables, and only
            // "2" sends them.
            isSetAppointmentLimitsByType = string.IsNullOrEmpty(isSetAppointmentLimitsByType) ? "0" : isSetAppointmentLimitsByType;
            // "date" is the day being booked, passed straight to the schedule query.
            string docSysId = get.GetTextValue("docSysId");
            string guahaoDate = get.GetTextValue("date");
            DataSet dsdocinfo = bll.SelectDoctorInfoByDocSysId(docSysId);
            // The department id comes from the doctor's first detail row, so the doctor must
            // exist; a missing row throws and reaches the constructor catch.
            DataSet dsOutWatch = bll.SelectOutWatchTimes(docSysId, guahaoDate, 15, dsdocinfo.Tables[0].Rows[0]["DEPT_ID"].ToString(), -1);
            DataTable timeDt = null;
            DataTable timeDt1 = null;
            if (dsOutWatch != null && dsOutWatch.Tables.Count > 0)
            {
                // Collects quoted AUTO_ID values that later feed an IN filter on the slot table.
                String timeDianIdStr = "";
                //是否按分时预约的方式分配
                if (isSetAppointmentLimitsByType == "2" || isSetAppointmentLimitsByType == "3")
                {
                    //过滤出预约计划的限号
                    if (dsOutWatch.Tables[1] != null && dsOutWatch.Tables[1].Rows.Count > 0)
                    {
                        // Only plan rows with APPOINTMENT_TYPE = -2 are kept.
                        DataRow[] rows1 = dsOutWatch.Tables[1].Select(" APPOINTMENT_TYPE = -2");
                        // CopyToDataTable throws on an empty row array, so with no match an empty
                        // copy of the schema is used instead.
                        timeDt1 = rows1.Length == 0 ? dsOutWatch.Tables[1].Clone() : rows1.CopyToDataTable();
                        timeDt1.Columns.Add("TIME_COUNT", typeof(int));
                        foreach (DataRow dr in timeDt1.Rows)
                        {
                            // TIME_COUNT counts every comma piece, empty ones included. For
                            // example, "12,15," gives 3 pieces and count 3, but adds only '12' and
                            // '15' to the id list.
                            string[] timeDianIdArRes = dr["TIME_DIAN_ID_STR"].ToString().Split(',');
                            dr["TIME_COUNT"] = timeDianIdArRes.Length;
                            foreach (string timeDianIdAr in timeDianIdArRes)
                            {
                                if (!string.IsNullOrEmpty(timeDianIdAr))
                                {
                                    timeDianIdStr = timeDianIdStr + "'" + timeDianIdAr + "',";
                                }
                            }
                        }
                    }
                    // Example: "'12','15'," becomes "'12','15'", ready for the IN list below.
                    timeDianIdStr = timeDianIdStr.TrimEnd(',');
                }

                if (dsOutWatch.Tables[0] != null && dsOutWatch.Tables[0].Rows.Count > 0)
                {
                    // A slot is usable only if its date and time are strictly later than the
                    // current time from ConfigARS.
                    dsOutWatch.Tables[0].Columns.Add("TIME_DIAN_CAN_USE", typeof(bool));
                    DateTime currentDate = ConfigARS.GetDateTimeNow();
                    foreach (DataRow dr in dsOutWatch.Tables[0].Rows)
                    {
                        // The date and slot time are joined with a space and parsed together, so
                        // both columns must form a parseable date-time.
                        string time = dr["WORK_DATE"] + " " + dr["TIME_DIAN"];
                        DateTime aptTime = Convert.ToDateTime(time);
                        if (aptTime > currentDate)
                        {
                            dr["TIME_DIAN_CAN_USE"] = true;
                        }
                        else
                        {
                            dr["TIME_DIAN_CAN_USE"] = false;
                        }
                    }

                    if (isSetAppointmentLimitsByType == "2" || isSetAppointmentLimitsByType == "3")
                    {
                        //过滤出复诊预约的时间
                        if (!string.IsNullOrEmpty(timeDianIdStr))
                        {
                            // Built only when ids were collected above; otherwise timeDt stays
                            // null, and mode "2" then reports result "0".
                            DataRow[] rows = dsOutWatch.Tables[0].Select(" AUTO_ID in (" + timeDianIdStr + ")");
                            timeDt = rows.Length == 0 ? dsOutWatch.Tables[0].Clone() : rows.CopyToDataTable();
                        }
                    }
                }
            }
            // Checked only after the processing above, which already skips a null dataset.
            if (dsOutWatch == null)
            {
                send.AddTextParam("result", "0");
                send.Send(response);
                return;
            }
            // Mode 2 sends only the filtered tables, and result is 1 only when timeDt was built.
            if (isSetAppointmentLimitsByType == "2")
            {
                send.AddTextParam("result", timeDt != null ? "1" : "0");
                if (timeDt != null && timeDt.Rows.Count > 0)
                {
                    send.AddCollectParam("OutWarchList", timeDt);
                }
                else
                {
                    // An empty filtered table is sent as a null text value instead of a
                    // collection.
                    send.AddTextParam("OutWarchList", null);
                }
                if (timeDt1 != null && timeDt1.Rows.Count > 0)
                {
                    send.AddCollectParam("OutWarchList2", timeDt1);
                }
                else
                {
                    send.AddTextParam("OutWarchList2", null);
                }
            }
            else
            {
                // dsOutWatch is non-null here, so result is always 1. Any other mode, including
                // "0", "1" and "3", sends both unfiltered tables.
                send.AddTextParam("result", dsOutWatch != null ? "1" : "0");
                send.AddCollectParam("OutWarchList", dsOutWatch.Tables[0]);
                send.AddCollectParam("OutWarchList2", dsOutWatch.Tables[1]);
            }

            send.Send(response);
        }
        /// <summary>
        /// 查询医生某天的看诊计划是否满号
        /// </summary>
        private void CheckIsCanAppointment()
        {
            ZYUtilTools.ZYXmlAjaxGet get = new ZYUtilTools.ZYXmlAjaxGet(request);
            ZYUtilTools.ZYXmlAjaxSend send = new ZYUtilTools.ZYXmlAjaxSend();
            AppointmentDocInfoBll bll = new AppointmentDocInfoBll(this.hisDataObj);
            string docSysId = get.GetTextValue("docSysId");
            string currentDate = get.GetTextValue("currentDate");
            bool result = false;
            // Reads the booking limit and the current count for the doctor on the given date.
            DataSet ds = bll.CheckIsCanAppointment(docSysId, currentDate);
            if (ds != null && ds.Tables[0].Rows.Count > 0)
            {
                int lmitNum = 0;
                int maxNum = 0;
                lmitNum = Convert.ToInt32(ds.Tables[0].Rows[0]["APPOINTMENT_LIMITS"]);
                maxNum = Convert.ToInt32(ds.Tables[0].Rows[0]["APPOINTMENT_COUNT"]);
                // A limit of 0 means no cap, so booking is allowed. With a positive limit the
                // count must be below it: limit 20 with count 19 gives "1", count 20 gives "0". A
                // negative limit, or no row at all, gives "0".
                if (lmitNum == 0)
                {
                    result = true;
                }
                else if (lmitNum > 0 && maxNum < lmitNum)
                {
                    result = true;
                }
            }
            send.AddTextParam("result", result ? "1" : "0");
            send.Send(response);
        }
    }
}

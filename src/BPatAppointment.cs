/*
 * Dispatches appointment-page AJAX requests: the constructor reads the para request parameter and
 * runs one handler. Each handler parses the posted XML with ZYXmlAjaxGet, queries department,
 * doctor or schedule data through business classes built on the inherited hisDataObj, and writes
 * its answer with ZYXmlAjaxSend. Department lists come from one shared query, which
 * GetAppointDeptByGroup filters by clinic area. GetDocAppoint and GetFakeDocAppointInfo work out a
 * date window and have a DocSchedule build schedule HTML over it. GetTimePoint narrows a time
 * range before asking for the remaining time points. A handler exception is logged and rethrown as
 * a generic error.
 */
using System;
using System.Linq;

using ZYUtilTools;
using Common;
using System.Data;
using System.Web;
using ZYARSDAL;

namespace IXRANOR
{
    public class BPatAppointment : AbstractBound
    {
        #region 输入输出
        /// <summary>
        /// Set from the page in the constructor before dispatch; SelectDeptIdByUserSysId reads
        /// these fields instead of taking parameters, and the handlers that name their parameter
        /// reponse still send through the response field, which holds the same page.Response.
        /// </summary>
        System.Web.HttpRequest request;
        System.Web.HttpResponse response;

        #endregion

        #region 构造器
        /// <summary>
        /// All work happens during construction, so creating the object both parses the request and
        /// writes the reply.
        /// </summary>
        public BPatAppointment(AbstractSubPage page)
            : base(page)
        {
            this.request = page.Request;
            this.response = page.Response;

            try
            {
                // A missing or unrecognised para value matches no case, so this class writes
                // nothing to the response.
                switch (page.Request.Params["para"])
                {
                    case "GetAppointDept":
                        this.GetAppointDept(request, response);
                        break;
                    case "GetAppointDeptByGroup":
                        this.GetAppointDeptByGroup(request, response);
                        break;
                    case "GetAppointDocByDept":
                        this.GetAppointDocByDept(request, response);
                        break;
                    case "GetDocAppointInfo":
                        this.GetDocAppoint(request, response);
                        break;
                    case "GetTimePoint":
                        this.GetTimePoint(request, response);
                        break;
                    case "SelectDeptIdByUserSysId":
                        this.SelectDeptIdByUserSysId();
                        break;
                    case "GetFakeDocAppointInfo":
                        this.GetFakeDocAppointInfo(request, response);
                        break;
                    case "GetDocNameAndRoom":
                        this.GetDocNameAndRoom(request, response);
                        break;
                    default:
                        break;
                }
            }
            catch (Exception e)
            {
                // The real exception goes only to the error log; callers see just the fixed
                // message, so the log is the place to look when a request fails here.
                ErrorLog.AddErrorLog("1", e, GetType().Name);// 如果遇到异常，作一个记录 
                throw new Exception("出现错误");
            }
        }

        /// <summary>
        /// 根据预约操作人SysId 查询出HIS部门Id
        /// </summary>
        private void SelectDeptIdByUserSysId()
        {
            // Reads AppointmentOperator from the posted XML and returns the looked-up department
            // id as the text parameter result.
            ZYUtilTools.ZYXmlAjaxGet zyGet = new ZYUtilTools.ZYXmlAjaxGet(request);
            ZYUtilTools.ZYXmlAjaxSend zySend = new ZYUtilTools.ZYXmlAjaxSend();
            string appointmentOperator = zyGet.GetTextValue("AppointmentOperator");
            AppointmentDeptInfoBll aptDeptInfoBll = new AppointmentDeptInfoBll(hisDataObj);
            string deptId = aptDeptInfoBll.SelectDeptIdByUserSysId(appointmentOperator) ;
            zySend.AddTextParam("result", deptId);
            zySend.Send(response);

        }

        /// <summary>
        /// 查看当前登录医生是否为东院医护人员
        /// </summary>
        /// <param name="DeptID">部门ID</param>
        /// <returns>返回一个值  当为9时为东院  非9时候为本院</returns>
        private int GetCLINC_AREA_IDByDeptID(string DeptID)
        {
            // The area id comes from selectDeptAreaID called with no arguments, the same call
            // GetAppointDeptByGroup makes inline; DeptID is not passed on.
            AppointmentDeptInfoBll aptDeptInfoBll = new AppointmentDeptInfoBll(hisDataObj);
            int clincAreaID = aptDeptInfoBll.selectDeptAreaID();
            return clincAreaID;
        }

        /// <summary>
        /// 获取所有部门
        /// </summary>
        /// <param name="request"></param>
        /// <param name="response"></param>
        private void GetAppointDept(System.Web.HttpRequest request, System.Web.HttpResponse response)
        {
            ZYUtilTools.ZYXmlAjaxGet zyGet = new ZYUtilTools.ZYXmlAjaxGet(request);
            ZYUtilTools.ZYXmlAjaxSend zySend = new ZYUtilTools.ZYXmlAjaxSend();
            // Sends the full department table from GetAllDept, unfiltered, as the DeptInfo
            // collection.
            DataTable allDeptDT = GetAllDept();
            zySend.AddCollectParam("DeptInfo", allDeptDT);
            zySend.Send(response);
        }

        /// <summary>
        /// 根据当前登录人所处区域获取部门
        /// </summary>
        /// <param name="request"></param>
        /// <param name="response"></param>
        private void GetAppointDeptByGroup(System.Web.HttpRequest request, System.Web.HttpResponse response)
        {
            ZYUtilTools.ZYXmlAjaxGet zyGet = new ZYUtilTools.ZYXmlAjaxGet(request);
            ZYUtilTools.ZYXmlAjaxSend zySend = new ZYUtilTools.ZYXmlAjaxSend();
            AppointmentDeptInfoBll aptDeptInfoBll = new AppointmentDeptInfoBll(hisDataObj);
            int clincAreaID = aptDeptInfoBll.selectDeptAreaID();
            // Compares CLINC_AREA_ID with the area id as quoted text; for example area 9 gives the
            // filter CLINC_AREA_ID ='9'.
            DataRow[] dr = GetAllDept().Select("CLINC_AREA_ID ='" + clincAreaID + "'");
            // CopyToDataTable throws on an empty row set, so a one-column table named table stands
            // in when no department matches the area.
            DataTable dt = new DataTable("table");
            dt.Columns.Add(new DataColumn("collect_code", typeof(string)));
            zySend.AddCollectParam("DeptInfo", dr.Count() == 0 ? dt : dr.CopyToDataTable());
            zySend.Send(response);
        }

        /// <summary>
        /// 获取所有部门
        /// </summary>
        /// <returns></returns>
        private DataTable GetAllDept()
        {
            AppointmentDeptInfoBll aptDeptInfoBll = new AppointmentDeptInfoBll(hisDataObj);
            return aptDeptInfoBll.SelectDeptInfo();
        }

        /// <summary>
        /// 显示医生列表信息
        /// </summary>
        /// <param name="request"></param>
        /// <param name="response"></param>
        private void GetAppointDocByDept(System.Web.HttpRequest request, System.Web.HttpResponse response)
        {
            ZYUtilTools.ZYXmlAjaxGet zyGet = new ZYUtilTools.ZYXmlAjaxGet(request);
            ZYUtilTools.ZYXmlAjaxSend zySend = new ZYUtilTools.ZYXmlAjaxSend();
            
            DataSet ds = new DataSet();
            // deptId is passed straight to GetDocInfoByDept, and only the first table of the
            // returned set is sent as docInfo.
            string deptId = zyGet.GetTextValue("deptId");
           
            FDocInfo fDocInfoBll = new FDocInfo(hisDataObj);
            ds = fDocInfoBll.GetDocInfoByDept(deptId);
            zySend.AddCollectParam("docInfo", ds.Tables[0]);
            zySend.Send(response);
        }

        /// <summary>
        /// Builds the doctor schedule HTML for a start date, or refuses the date and tells the
        /// client the earliest allowed day in strDate with result 0.
        /// </summary>
        private void GetDocAppoint(System.Web.HttpRequest request, System.Web.HttpResponse response)
        {
            ZYUtilTools.ZYXmlAjaxGet zyGet = new ZYUtilTools.ZYXmlAjaxGet(request);
            ZYUtilTools.ZYXmlAjaxSend zySend = new ZYUtilTools.ZYXmlAjaxSend();
            string deptId = zyGet.GetTextValue("deptId");
            string docId = zyGet.GetTextValue("docId");
            string planDate = zyGet.GetTextValue("strDate");
            string appointType = zyGet.GetTextValue("appointType");

            // These two checks must run in this order: swapped, an input of 0 would first become 1
            // and then 10. Input 1 becomes 10, input 0 becomes 1, any other value is passed on
            // unchanged and must parse as an integer later.
            if (appointType == "1")    //叫号预约//医生预约1
            {
                appointType = "10";
            }
            if (appointType == "0")
            {
                appointType = "1";
            }

            string type = zyGet.GetTextValue("type");

            string isCanAppointToday = zyGet.GetTextValue("isCanAppointToday");
            // The requested start date; Convert.ToDateTime throws on an unparsable string, which
            // the constructor's catch turns into the generic error.
            DateTime dtime_ = Convert.ToDateTime(planDate);
            DateTime dtime;
            string strNew;
            // Today and tomorrow come from the HIS clock, not the web server clock; dtime is
            // tomorrow at midnight.
            DateTime dtimeToday = hisDataObj.DateTimeNow.Date;
            dtime = dtimeToday.AddDays(1);
            
            strNew = "";
            string strDaBu = ConfigARS.GetConfigValueForValue("AppointmentTimeLimit", "AppointmentDisplayTime");
            // Days of schedule to show after the start date; an empty config value means 6.
            strDaBu = strDaBu == "" ? "6" : strDaBu;

            if (isCanAppointToday == "1")
            {
                // Allows any start from today onward: with today as day D, a request for D gives 1
                // day and passes, D-1 gives 2 and is refused.
                if ((dtime.Subtract(dtime_).TotalDays <= 1))
                {
                    // End date is start plus the display days plus one; with the default 6, a
                    // start on day D ends on D+7.
                    dtimeToday = dtime_.AddDays(System.Convert.ToInt32(strDaBu) + 1);
                    string strTime = dtimeToday.ToString("yyyy-MM-dd");

                    #region  产生医生日程表

                    DocSchedule docSchedule = DocScheduleFactory.GetDocScheduleInstanceByType();
                    strNew = docSchedule.DocScheduleTableCreator(deptId, docId, planDate, strTime, hisDataObj, System.Convert.ToInt32(appointType));
                    zySend.AddTextParam("html", strNew);
                    zySend.AddTextParam("result", "1");

                    zySend.Send(response);
                    #endregion
                }
                else
                {
                    // html is still empty here; strDate carries tomorrow's date as the earliest
                    // day the client may show.
                    zySend.AddTextParam("html", strNew);
                    zySend.AddTextParam("strDate", dtime.ToString("yyyy-MM-dd"));
                    zySend.AddTextParam("result", "0");

                    zySend.Send(response);
                }
            }
            else
            {
                // Without same-day booking the start must be tomorrow or later: tomorrow minus a
                // start of tomorrow gives 0 and passes, a start of today gives 1 and is refused.
                if ((dtime.Subtract(dtime_).TotalDays <= 0))
                {
                    // Here the end is start plus the display days with no extra day, so the
                    // default 6 gives D+6 for a start on D.
                    dtimeToday = dtime_.AddDays(int.Parse(strDaBu));
                    string strTime = dtimeToday.ToString("yyyy-MM-dd");

                    #region  产生医生日程表

                    DocSchedule docSchedule = DocScheduleFactory.GetDocScheduleInstanceByType();
                    strNew = docSchedule.DocScheduleTableCreator(deptId, docId, planDate, strTime, hisDataObj, System.Convert.ToInt32(appointType));

                    zySend.AddTextParam("html", strNew);
                    zySend.AddTextParam("result", "1");

                    zySend.Send(response);
                    #endregion
                }
                else
                {
                    zySend.AddTextParam("html", strNew);
                    zySend.AddTextParam("strDate", dtime.ToString("yyyy-MM-dd"));
                    zySend.AddTextParam("result", "0");

                    zySend.Send(response);
                }
            }


        }

        /// <summary>
        /// Returns the remaining time points for a doctor's session, moving the range start to the
        /// current time when the session is under way today.
        /// </summary>
        private void GetTimePoint(System.Web.HttpRequest request, System.Web.HttpResponse reponse)
        {
            ZYUtilTools.ZYXmlAjaxGet zyGet = new ZYUtilTools.ZYXmlAjaxGet(request);
            ZYUtilTools.ZYXmlAjaxSend zySend = new ZYUtilTools.ZYXmlAjaxSend();
            string timePointStr = zyGet.GetTextValue("timePointStr");
            string leftRegCount = zyGet.GetTextValue("leftRegCount");
            string startTime = zyGet.GetTextValue("strTime");
            string endTime = zyGet.GetTextValue("endTime");
            string deptId = zyGet.GetTextValue("deptId");
            string docId = zyGet.GetTextValue("docId");
            string isCanAppointToday = zyGet.GetTextValue("isCanAppointToday");
            string canAppointmentTimeDianIdStr = zyGet.GetTextValue("canAppointmentTimeDianIdStr");
            string workDate = zyGet.GetTextValue("workDate");

            DataSet ds = new DataSet();
            FDocInfo fDocInfoBll = new FDocInfo(hisDataObj);
            string docNo;
            // A deptId of -1 means the department is unknown to the client, so it is taken from
            // the system user record found by docId.
            if (deptId == "-1")
            {
                SystemUserBL systemUserBll = new SystemUserBL(hisDataObj);
                Model.SystemUser systemUserMod = systemUserBll.GetSystemUserById(docId);
                deptId = systemUserMod.DeptId;
            }

            // 判断是否能预约当天
            if (isCanAppointToday == "1")
            {
                DateTime today = System.DateTime.Now;
                // Uses the web server clock rather than hisDataObj.DateTimeNow, and matches only
                // when workDate parses to midnight of today.
                if (today.Date == DateTime.Parse(workDate))
                {
                    TimeSpan startTimeFormat = DateTime.Parse(startTime).TimeOfDay;
                    TimeSpan endTimeFormat = DateTime.Parse(endTime).TimeOfDay;

                    // Builds the current time of day; the parts are not zero-padded, so 9:05:07
                    // becomes 9:5:7, which DateTime.Parse still reads as 09:05:07.
                    TimeSpan todayTimeFormat = DateTime.Parse(today.Hour + ":" + today.Minute + ":" + today.Second).TimeOfDay;
                    if (todayTimeFormat > startTimeFormat && todayTimeFormat < endTimeFormat)
                    {
                        // Example: session 08:00 to 12:00 viewed at 09:15:30 starts from 9:15:30;
                        // a view at 07:00 or 12:30 leaves startTime as sent.
                        startTime = today.Hour + ":" + today.Minute + ":" + today.Second;
                    }

                }
            }
            docNo = docId;
            // docNo is the same value as docId; the first table returned is sent as
            // timePointCollection.
            ds = fDocInfoBll.GetLeftTimePoint(timePointStr, leftRegCount, startTime, endTime, deptId, docNo, canAppointmentTimeDianIdStr);
            zySend.AddCollectParam("timePointCollection", ds.Tables[0]);

            zySend.Send(response);
        }

        /// <summary>
        /// Like GetDocAppoint but with no date check, no appointment type and a fixed window,
        /// rendered by DocFakeTableCreator.
        /// </summary>
        private void GetFakeDocAppointInfo(System.Web.HttpRequest request, System.Web.HttpResponse reponse)
        {
            ZYUtilTools.ZYXmlAjaxGet zyGet = new ZYUtilTools.ZYXmlAjaxGet(request);
            ZYUtilTools.ZYXmlAjaxSend zySend = new ZYUtilTools.ZYXmlAjaxSend();
            string deptId = zyGet.GetTextValue("deptId");
            string docId = zyGet.GetTextValue("docId");
            string planDate = zyGet.GetTextValue("strDate");

            // 计算结束日期
            string strTime = "";
            DateTime dtime_ = Convert.ToDateTime(planDate);
            string strHtml = "";

            // The window is always seven days after the start date and does not use the
            // AppointmentDisplayTime setting.
            strTime = dtime_.AddDays(7).ToString("yyyy-MM-dd");

            DocSchedule docSchedule = DocScheduleFactory.GetDocScheduleInstanceByType();
            strHtml = docSchedule.DocFakeTableCreator(deptId, docId, planDate, strTime, hisDataObj);

            zySend.AddTextParam("html", strHtml);
            zySend.AddTextParam("result", "1");

            zySend.Send(response);
        }

        /// <summary>
        /// Looks up the doctor's name and room for one work date and cycle and sends the first
        /// result table as DocNameAndRoom.
        /// </summary>
        private void GetDocNameAndRoom(System.Web.HttpRequest request, System.Web.HttpResponse reponse)
        {
            ZYUtilTools.ZYXmlAjaxGet zyGet = new ZYUtilTools.ZYXmlAjaxGet(request);
            ZYUtilTools.ZYXmlAjaxSend zySend = new ZYUtilTools.ZYXmlAjaxSend();
            string docId = zyGet.GetTextValue("docId");
            string workDate = zyGet.GetTextValue("workDate");
            string cycleId = zyGet.GetTextValue("cycleId");

            DataSet ds = new DataSet();
            FDocInfo fDocInfoBll = new FDocInfo(hisDataObj);
            ds = fDocInfoBll.GetDocNameAndRoom(docId, workDate, cycleId);
            zySend.AddCollectParam("DocNameAndRoom", ds.Tables[0]);

            zySend.Send(response);
           
        }
        #endregion
    }
}

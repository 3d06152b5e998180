/*
 * Serves the AJAX calls of an online appointment page. The constructor reads the "para" request
 * value and runs one handler. Each handler reads its inputs through ZYXmlAjaxGet, queries the
 * appointment business objects, builds HTML fragments as strings, and returns them with a "result"
 * flag through ZYXmlAjaxSend. Most handlers share one rule for the first bookable day: the
 * IsCanAppointToday setting, read as "0" when empty, moves the start from today to tomorrow.
 * Booking through AddAppointmentNew needs the session keys "phone" and "checkNum" to have been set
 * by an earlier request.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Data;
using ZYUtilTools;
using Model.AppointmentRegister;

namespace IXRANOR.InternetAppointmentRegister
{
    /// <summary>
    /// Each instance handles exactly one request, entirely inside its constructor. The request and
    /// response are captured first, so the handlers can use them.
    /// </summary>
    public class BPatAppointmentIndex : Common.AbstractBound
    {
        /// <summary>
        /// Holds the same object as page.Request. The handlers receive it as a parameter and also
        /// read it through this field, and both refer to the same request.
        /// </summary>
        private readonly HttpRequest request = null;
        private readonly HttpResponse response = null;

        /// <summary>
        /// All work happens here. An unknown or missing "para" value matches no case, so this class
        /// writes nothing to the response.
        /// </summary>
        public BPatAppointmentIndex(Common.AbstractSubPage page)
            : base(page)
        {
            request = page.Request;
            response = page.Response;

            try
            {
                // HttpRequest.Params merges query string, form, cookie and server values, so
                // "para" may arrive by either GET or POST.
                string param = page.Request.Params["para"];
                switch (param)
                {
                    case "GetAllHospital":
                        this.GetAllHospital(request, response);
                        break;
                    case "QueryDeptClass":
                        this.QueryDeptClass(request, response);
                        break;
                    case "QueryOutWatchByDeptClass":
                        this.QueryOutWatchByDeptClass(request, response);
                        break;
                    case "QueryDoctorInfo":
                        this.QueryDoctorInfo(request, response);
                        break;

                    case "AddAppointmentNew":
                        this.AddAppointmentNew(page);
                        break;
                    case "GetAppointmentDate":
                        this.GetAppointmentDate(request, response);
                        break;
                    case "AddAppointment":
                        this.AddAppointment(page);
                        break;
                    case "GetDocInfosInSameDeptByDeptId":
                        this.GetDocInfosInSameDeptByDeptId(request, response);
                        break;
                }
            }
            catch (Exception ex)
            {
                // This catch is the only error handling for GetDocInfosInSameDeptByDeptId and
                // GetAppointmentDate, which have no try of their own. An exception there is logged
                // with code "1", and this class sends no reply.
                ZYARSDAL.ErrorLog.AddErrorLog("1", ex, this.GetType().Name);
            }
        }
        #region  获取同科室医生信息
        /// <summary>
        /// 获取同科室医生信息
        /// </summary>
        /// <param name="page"></param>
        private void GetDocInfosInSameDeptByDeptId(HttpRequest request, HttpResponse response)
        {
            // Builds a radio-button list of the doctors returned for the department on the start
            // date, five to a table row. It also returns the department id read from the rows.
            ZYXmlAjaxGet xmlGet = new ZYXmlAjaxGet(this.request);
            ZYXmlAjaxSend xmlSend = new ZYXmlAjaxSend();
            string deptId = xmlGet.GetTextValue("deptId");//科室ID
            string outDeptId = "";//外诊科室Id
            string isCanAppointToday = ConfigARS.GetConfigValueForValue("AppointmentTimeLimit", "IsCanAppointToday");
            isCanAppointToday = isCanAppointToday == "" ? "0" : isCanAppointToday;
            // This handler takes the current date from hisDataObj, while the other handlers use
            // ConfigARS.GetDateTimeNow.
            DateTime dtNow = hisDataObj.DateTimeNow.Date;//当前日期
            if (isCanAppointToday == "0")
            {
                dtNow = dtNow.AddDays(1);
            }
            Common.SystemUserBL systemUserbll = new Common.SystemUserBL(hisDataObj);
            DataSet ds = systemUserbll.GetDocInfosInSameDeptByDeptId(deptId, dtNow);

            string tableStr = "<table style='width:100%;'>";
            if (ds != null && ds.Tables.Count > 0)
            {
                if (ds.Tables[0] != null && ds.Tables[0].Rows.Count > 0)
                {
                    int num = 0;
                    foreach (DataRow row in ds.Tables[0].Rows)
                    {
                        // A row opens before items 0, 5, 10 and so on, and closes after items 4,
                        // 9, 14 ((num + 1) % 5 == 0). For example, seven doctors open rows at 0
                        // and 5, but only the first row is closed inside the loop.
                        if (num % 5 == 0)
                        {
                            tableStr = tableStr + "<tr>";
                        }
                        // Only the first doctor is pre-checked, so the page starts with one
                        // selection.
                        if (num == 0)
                        {
                            tableStr = tableStr + "<td><input name='RadioDoc' type='radio' value='" + row["USER_SYS_ID"].ToString() + "' checked='checked' onclick='checkDoc(\"" + row["USER_SYS_ID"].ToString() + "\");' />" + row["UESR_NAME"].ToString() + "(" + row["DEPT_NAME"].ToString() + ")" + "</td>";
                        }
                        else
                        {
                            tableStr = tableStr + "<td><input name='RadioDoc' type='radio' value='" + row["USER_SYS_ID"].ToString() + "' onclick='checkDoc(\"" + row["USER_SYS_ID"].ToString() + "\");' />" + row["UESR_NAME"].ToString() + "(" + row["DEPT_NAME"].ToString() + ")" + "</td>";
                        }
                        if ((num + 1) % 5 == 0)
                        {
                            tableStr = tableStr + "</tr>";
                        }
                        // Overwritten on every row, so the last row's DEPT_ID is what gets sent.
                        // When there are no rows it stays the empty string.
                        outDeptId = row["DEPT_ID"].ToString();
                        num++;
                    }
                    // If the markup ends with "</td>", the last row is still open and gets closed
                    // here. With seven doctors the loop ends after a cell, so "</tr>" is added.
                    // With exactly five or ten doctors it ends with "</tr>" and nothing is added.
                    string result1 = tableStr.Substring(tableStr.Length - 5, 5);
                    if (result1 == "</td>")
                    {
                        tableStr = tableStr + "</tr>";
                    }
                }
            }
            // The table is sent even when no doctors were found, as an empty table.
            tableStr = tableStr + "</table>";
            xmlSend.AddTextParam("result", tableStr);
            xmlSend.AddTextParam("outdeptid", outDeptId);//外诊科室Id
            xmlSend.Send(response);
        }
        #endregion

        #region 获取所有医院信息
        /// <summary>
        /// Returns one clickable div per hospital, plus the first hospital's id as the default
        /// selection.
        /// </summary>
        private void GetAllHospital(HttpRequest request, HttpResponse response)
        {
            ZYXmlAjaxGet xmlGet = new ZYXmlAjaxGet(this.request);
            ZYXmlAjaxSend xmlSend = new ZYXmlAjaxSend();
            AppointmentDeptInfoBll bll = new AppointmentDeptInfoBll(hisDataObj);
            string result = "1";
            string resultDesc = "";
            try
            {
                // When isCound is false, only result "0" is sent, and the hospital markup is left
                // out.
                if (isCound == false)
                {
                    xmlSend.AddTextParam("result", "0");
                    xmlSend.Send(response);
                    return;
                }
                DataSet hospitalDs = bll.GetAllHospital("-1");
                if (hospitalDs == null || hospitalDs.Tables[0].Rows.Count <= 0)
                {
                    xmlSend.AddTextParam("result", "0");
                    xmlSend.Send(response);
                    return;
                }
                // The first row's HOSPITAL_ID is sent as the default hospital before the list is
                // built.
                xmlSend.AddTextParam("hospitalId", hospitalDs.Tables[0].Rows[0]["HOSPITAL_ID"].ToString());
                foreach (DataRow row in hospitalDs.Tables[0].Rows)
                {
                    // Each div carries its id in a hospitalId attribute, so the DoSelHos(this)
                    // click handler can read it from the element.
                    resultDesc += "<div class='spanHosInfo' onclick='DoSelHos(this)' hospitalId = '" + row["HOSPITAL_ID"].ToString() + "'  >";
                    resultDesc += row["HOSPITAL_ALIAS"].ToString();
                    resultDesc += "</div>";
                }
            }
            catch (Exception ex)
            {
                // On an exception, any markup built so far is still sent below, now with result
                // "0".
                result = "0";
                ZYARSDAL.ErrorLog.AddErrorLog("", ex, "BPatAppointmentIndex>GetAllHospital");
            }
            xmlSend.AddTextParam("hospitalHTML", resultDesc);
            xmlSend.AddTextParam("result", result);
            xmlSend.Send(response);
        }
        #endregion

        #region 获取科室分类信息
        /// <summary>
        /// Returns the department classes that have out-watch schedules within the seven days from
        /// the start date. The "tsks" pseudo-class is added first when it qualifies.
        /// </summary>
        private void QueryDeptClass(HttpRequest request, HttpResponse response)
        {
            ZYXmlAjaxGet xmlGet = new ZYXmlAjaxGet(this.request);
            ZYXmlAjaxSend xmlSend = new ZYXmlAjaxSend();
            AppointmentDeptInfoBll bll = new AppointmentDeptInfoBll(hisDataObj);
            string result = "1";

            DataTable deptClassTemp = new DataTable();  //保存科室分类
            try
            {
                string hospitalId = xmlGet.GetTextValue("hospitalId");
                // An empty hospitalId becomes "-1" before it is passed to the business queries.
                hospitalId = hospitalId != "" ? hospitalId : "-1";
                DataSet Outds = bll.SelectDeptInfoByHospitalId(hospitalId, -1, 1);//如果没有外诊的话,那么就不显示特色科室这个科室分类
                DataSet DeptClass = bll.SelectDeptClass(hospitalId);//查询科室分类

                // 不允许预约当日的话,则取明天的,否则取当天
                string isCanAppointToday = ConfigARS.GetConfigValueForValue("AppointmentTimeLimit", "IsCanAppointToday");
                isCanAppointToday = isCanAppointToday == "" ? "0" : isCanAppointToday;
                DateTime dtime = ConfigARS.GetDateTimeNow();
                DateTime dNow = dtime.Date;//当前日期
                if (isCanAppointToday == "0")
                {
                    dNow = dNow.AddDays(1);
                }
                // The window spans seven days from the start date. For example, with today not
                // bookable and today being the 10th, the query runs from the 11th to the 18th.
                DateTime endDate = dNow.AddDays(7);
                string startDateStr = dNow.ToString("yyyy-MM-dd");
                string endDateStr = endDate.ToString("yyyy-MM-dd");

                string[] strDateList = new string[7];//最近七天日期
                for (int i = 0; i < 7; i++)
                {
                    strDateList[i] = dtime.AddDays(i + 1).ToString("yyyy-MM-dd");
                }
                // The same two columns are returned whether the list is full or empty. The client
                // receives it as DeptClassList.
                deptClassTemp.Columns.Add("DEPT_CLASS_ID");
                deptClassTemp.Columns.Add("DEPT_CLASS_NAME");
                // The "tsks" class needs two checks to pass: the department query must return
                // rows, and its own schedule query must return rows too.
                if (Outds != null && Outds.Tables[0].Rows.Count > 0)//特色科室
                {
                    DataSet DsOutWatch = bll.QueryOutWatchByDeptClass(hospitalId, "tsks", startDateStr, endDateStr, "-1");
                    if (DsOutWatch != null && DsOutWatch.Tables[0].Rows.Count > 0)
                    {
                        DataRow rowTemp = deptClassTemp.NewRow();
                        rowTemp["DEPT_CLASS_ID"] = "tsks";
                        rowTemp["DEPT_CLASS_NAME"] = "特色科室";
                        deptClassTemp.Rows.Add(rowTemp);
                    }
                }
                if (DeptClass != null && DeptClass.Tables[0].Rows.Count > 0)//科室分类
                {
                    foreach (DataRow deptClassRow in DeptClass.Tables[0].Rows)
                    {
                        // One schedule query runs per class. A class is listed only if that query
                        // returns at least one row.
                        DataSet ds = bll.QueryOutWatchByDeptClass(hospitalId, deptClassRow["DEPT_CLASS_ID"].ToString(), startDateStr, endDateStr, "-1");
                        if (ds != null && ds.Tables[0].Rows.Count > 0) //判断科室中是否有门诊出诊信息
                        {
                            DataRow rowTemp = deptClassTemp.NewRow();
                            rowTemp["DEPT_CLASS_ID"] = deptClassRow["DEPT_CLASS_ID"].ToString();
                            rowTemp["DEPT_CLASS_NAME"] = deptClassRow["DEPT_CLASS_NAME"].ToString();
                            deptClassTemp.Rows.Add(rowTemp);
                        }
                    }
                }
                // An empty list is reported as result "0", but the empty table is still sent.
                if (deptClassTemp.Rows.Count == 0)
                {
                    result = "0";
                }
            }
            catch (Exception ex)
            {
                result = "0";
                ZYARSDAL.ErrorLog.AddErrorLog("", ex, "BPatAppointmentIndex>QueryDeptClass");
            }
            xmlSend.AddTextParam("result", result);
            xmlSend.AddCollectParam("DeptClassList", deptClassTemp);

            xmlSend.Send(response);
        }
        #endregion

        #region 获取科室分类下的外诊信息
        /// <summary>
        /// Builds a grid with one row for each department and period and one column for each
        /// bookable date. Each cell holds a clickable div for every doctor scheduled there.
        /// </summary>
        private void QueryOutWatchByDeptClass(HttpRequest request, HttpResponse response)
        {
            ZYXmlAjaxGet xmlGet = new ZYXmlAjaxGet(this.request);
            ZYXmlAjaxSend xmlSend = new ZYXmlAjaxSend();
            AppointmentDeptInfoBll bll = new AppointmentDeptInfoBll(hisDataObj);
            string result = "1";
            string dateStr = "";
            string tableHtml = "";
            // The default of seven days is kept unchanged whenever today is not bookable.
            string daysCanAppoint = "7";

            DataSet ds = new DataSet();
            try
            {
                string deptClassId = xmlGet.GetTextValue("deptClassId");//科室分类Id
                string hospitalId = xmlGet.GetTextValue("hospitalId");
                hospitalId = hospitalId != "" ? hospitalId : "-1";
                // 不允许预约当日的话,则取明天的,否则取当天
                string isCanAppointToday = ConfigARS.GetConfigValueForValue("AppointmentTimeLimit", "IsCanAppointToday");
                isCanAppointToday = isCanAppointToday == "" ? "0" : isCanAppointToday;
                DateTime dtime = ConfigARS.GetDateTimeNow();
                DateTime dNow = dtime.Date;//当前日期
                // When today is bookable, DayNumCanAppointment sets the window length: empty
                // becomes 7, and anything above 8 is reset to 7. For example, 8 gives eight
                // columns and 9 gives seven. A non-numeric value throws in Convert.ToInt32 and
                // ends in result "0".
                if (isCanAppointToday == "0")
                {
                    dNow = dNow.AddDays(1);
                }
                else
                {
                    daysCanAppoint = ConfigARS.GetConfigValueForValue("AppointmentTimeLimit", "DayNumCanAppointment");
                    daysCanAppoint = daysCanAppoint == "" ? "7" : daysCanAppoint;
                    if (Convert.ToInt32(daysCanAppoint) > 8)
                    {
                        daysCanAppoint = "7";
                    }
                }
                DateTime endDate = dNow.AddDays(Convert.ToInt32(daysCanAppoint));
                string startDateStr = dNow.ToString("yyyy-MM-dd");
                string endDateStr = endDate.ToString("yyyy-MM-dd");

                // DateDiffNum equals the window length, so strDateList covers the start date and
                // the following days but not endDate. For example, start 11th with 7 days lists
                // 11th to 17th, while the query receives the 18th as its end.
                int DateDiffNum = (endDate - dNow).Days;
                string[] strDateList = new string[DateDiffNum];//可预约日期
                for (int i = 0; i < DateDiffNum; i++)
                {
                    strDateList[i] = dNow.AddDays(i).ToString("yyyy-MM-dd");
                }
                ds = bll.QueryOutWatchByDeptClass(hospitalId, deptClassId, startDateStr, endDateStr, "-1");
                // With no schedule rows, only result "0" is sent, without tableHtml or the list.
                if (ds == null || ds.Tables[0].Rows.Count <= 0)
                {
                    result = "0";
                    xmlSend.AddTextParam("result", result);
                    xmlSend.Send(response);
                    return;
                }
                // The DataSet is read as three tables: 0 holds schedule rows, 1 holds time
                // periods, 2 holds departments.
                DataTable weekTable = ds.Tables[1];  //相对象时间段
                DataTable deptTable = ds.Tables[2];  //科室

                #region 页面显示处理
                tableHtml += "<table cellspacing='0px' style='width:98%;height:100%'>";
                tableHtml += "<thead>";
                // One header cell spans the two label columns (department and period). Each date
                // header below shows the month-day and the weekday name, taken from the current
                // culture.
                tableHtml += "<td colspan='2'>科室</td>";
                for (int i = 0; i < strDateList.Length; i++)//以服务器时间为基准读取数据
                {
                    DateTime dt = Convert.ToDateTime(strDateList[i]);
                    string headDateStr = dt.ToString("MM-dd") + "<br/>" + dt.ToString("dddd");
                    tableHtml += "<td>" + headDateStr + "</td>";
                }
                tableHtml += "</thead>";
                #endregion

                tableHtml += "<tbody>";
                string deptId = "";
                string cycleId = "";
                // Every department is paired with every period, so rows appear even when all their
                // date cells are empty.
                for (int x = 0; x < deptTable.Rows.Count; x++)
                {
                    deptId = deptTable.Rows[x]["DEPT_ID"].ToString();
                    for (int y = 0; y < weekTable.Rows.Count; y++)
                    {
                        tableHtml += "<tr>";
                        cycleId = weekTable.Rows[y]["CYCLE_ID"].ToString();
                        tableHtml += "<td>" + deptTable.Rows[x]["DEPT_NAME"].ToString() + "</td>";
                        tableHtml += "<td>" + weekTable.Rows[y]["CYCLE_NAME"].ToString() + "</td>";
                        for (int z = 0; z < strDateList.Length; z++)
                        {
                            // CYCLE_ID is left unquoted and compared as a number, while DEPT_ID
                            // and WORK_DATE are compared as strings. Matches are ordered by
                            // ORDER_NO.
                            DataRow[] rows = ds.Tables[0].Select(" DEPT_ID = '" + deptId + "' AND CYCLE_ID = " + cycleId + " AND WORK_DATE='" + strDateList[z] + "' ", "ORDER_NO");
                            tableHtml += "<td>";
                            if (rows != null && rows.Length > 0)
                            {
                                #region 生成界面控件
                                // newZ is the day offset from today, passed as the fifth argument
                                // to DoctorSelected. When today is not bookable the list starts
                                // tomorrow, so column 0 becomes 1.
                                int newZ = 0;
                                for (int i = 0; i < rows.Length; i++)
                                {
                                    //不允许预约当日的话,newZ=z+1
                                    if (isCanAppointToday == "0")
                                    {
                                        newZ = z + 1;
                                    }
                                    else
                                    {
                                        newZ = z;
                                    }
                                    tableHtml += "<div onclick=DoctorSelected('" + rows[i]["DOC_SYS_ID"].ToString() + "','" + deptId + "','" + strDateList[z] + "','" + cycleId + "','" + newZ + "') class='docInfo'>";
                                    tableHtml += rows[i]["DOC_NAME"].ToString();
                                    tableHtml += "</div>";
                                }
                                #endregion
                            }
                            tableHtml += "</td>";
                        }
                        tableHtml += "</tr>";
                    }
                }
                tableHtml += "</tbody>";
                tableHtml += "</table>";
            }
            catch (Exception ex)
            {
                result = "0";
                ZYARSDAL.ErrorLog.AddErrorLog("", ex, "BPatAppointmentIndex>QueryOutWatchByDeptClass");
            }
            xmlSend.AddTextParam("result", result);
            // If the try block failed before ds was filled, ds is the empty DataSet and an empty
            // list is sent.
            xmlSend.AddCollectParam("outWatchList", ds.Tables.Count > 0 ? ds.Tables[0] : new DataTable());
            // tableHtml is still the empty string when an exception stopped the build early.
            xmlSend.AddTextParam("tableHtml", tableHtml);
            xmlSend.AddTextParam("DateStr", dateStr);
            xmlSend.Send(response);
        }
        #endregion

        #region 根据医生Id信息
        /// <summary>
        /// 根据医生Id信息
        /// </summary>
        /// <param name="page"></param>
        private void QueryDoctorInfo(HttpRequest request, HttpResponse response)
        {
            // Lists the time points of one doctor on the chosen date, limited to the chosen
            // periods. Each period row shows a remaining-count column and radio buttons for the
            // selectable times.
            ZYXmlAjaxGet xmlGet = new ZYXmlAjaxGet(this.request);
            ZYXmlAjaxSend xmlSend = new ZYXmlAjaxSend();
            AppointmentDocInfoBll bll = new AppointmentDocInfoBll(hisDataObj);
            string result = "1";
            string IsOutOrInHospital = "1";//1门诊 2住院
            string tableHtml = "";
            DataSet docinfodata = new DataSet();
            try
            {
                string docSysId = xmlGet.GetTextValue("docSysId");//医生Id
                string deptId = xmlGet.GetTextValue("deptId");//科室Id
                string datePartStr = xmlGet.GetTextValue("datePartStr");//所选择日期
                string cycleTimeId = xmlGet.GetTextValue("cycleTimeId");//所选择时间段

                string AppointmentType = "";//预约类型
                // AppointmentType is optional. If reading it throws, it stays the empty string and
                // the default seven-day window is used.
                try
                {
                    AppointmentType = xmlGet.GetTextValue("AppointmentType");//预约类型
                }
                catch (Exception ex)
                { }
                // 不允许预约当日的话,则取明天的,否则取当天
                string isCanAppointToday = ConfigARS.GetConfigValueForValue("AppointmentTimeLimit", "IsCanAppointToday");
                isCanAppointToday = isCanAppointToday == "" ? "0" : isCanAppointToday;

                // A positive AppointTodayHourLimit is a lead time in hours for same-day slots,
                // applied further down when a slot's time is compared with now.
                string AppointmentTimeLimit = ConfigARS.GetConfigValueForValue("AppointmentTimeLimit", "AppointTodayHourLimit");
                AppointmentTimeLimit = AppointmentTimeLimit == "" ? "0" : AppointmentTimeLimit;
                //将列表类型预约号额限制，调整为专科类型的预约限额
                //2---字典数值表示启用，根据类型限额数控制
                //3---字典数值表示启用，根据实际预约号额控制
                //其他---字典数值表示不启用
                string SetAppointmentLimitsByType = ConfigARS.GetConfigValueForValue("WatchSchedultConfig", "SetAppointmentLimitsByType");
                SetAppointmentLimitsByType = SetAppointmentLimitsByType == "" ? "0" : SetAppointmentLimitsByType;

                #region 复诊不进行当天不可预约
                //是否启用特定科室进行 复诊预约时区今天的配置 配置科室Id使用,隔开
                string OnlyDeptTimesDeptIdList = ConfigARS.GetConfigValueForValue("AppointmentTimeLimit", "OnlyDeptTimesDeptIdList");
                OnlyDeptTimesDeptIdList = OnlyDeptTimesDeptIdList == "" ? "0" : OnlyDeptTimesDeptIdList;
                bool flagOnlyDeptTimes = false;
                // A department listed here skips the TIME_DIAN_ID_STR filter below. Matching uses
                // exact strings with no trimming, so in the list "12, 15" the id "15" does not
                // match " 15".
                if (OnlyDeptTimesDeptIdList != "0")
                {
                    //特定科室复诊预约可以预约当天
                    string[] onlyDeptTimesArray = OnlyDeptTimesDeptIdList.Split(',');
                    foreach (string strDeptId in onlyDeptTimesArray)
                    {
                        if (deptId == strDeptId)
                        {
                            flagOnlyDeptTimes = true;
                            break;
                        }
                    }
                }
                #endregion

                //预约时间不可用时不显示
                string strIsHideDischargeAppointmentTime = ConfigARS.GetConfigValueForValue("AppointmentConfig", "IsHideDischargeAppointmentTimeDian");
                strIsHideDischargeAppointmentTime = strIsHideDischargeAppointmentTime == "" ? "0" : strIsHideDischargeAppointmentTime;

                DateTime dtime = ConfigARS.GetDateTimeNow();
                DateTime dNow = dtime.Date;//当前日期
                if (isCanAppointToday == "0")
                {
                    dNow = dNow.AddDays(1);
                }
                // Type "99" extends the window to DayNumCanAppointment days with no upper cap. An
                // empty setting gives 7.
                DateTime endDate = dNow.AddDays(7);

                #region 预约,范围默认一周,当预约类型类型为真正意义的特色专科的时候,检测日期使用default.config中的配置
                if (AppointmentType == "99")
                {
                    string DayNumCanAppointment = ConfigARS.GetConfigValueForValue("AppointmentTimeLimit", "DayNumCanAppointment");
                    DayNumCanAppointment = DayNumCanAppointment == "" ? "7" : DayNumCanAppointment;
                    endDate = dNow.AddDays(Convert.ToInt32(DayNumCanAppointment));
                }
                #endregion

                try
                {
                    IsOutOrInHospital = xmlGet.GetTextValue("IsOutOrInHospital");//门诊还是住院
                }
                catch (Exception ex)
                { }

                string startDateStr = dNow.ToString("yyyy-MM-dd");
                string endDateStr = endDate.ToString("yyyy-MM-dd");

                docinfodata = bll.SelectDoctorInfoByDocSysId(docSysId);//获取医生
                DataSet ds = bll.SelectDoctorOutWatchDate(docSysId, startDateStr, endDateStr);
                if (ds != null && ds.Tables.Count > 0 && ds.Tables[0].Rows.Count > 0)
                {
                    // Only schedule rows for the chosen date are kept. Doubling any single quote
                    // keeps the value a single literal inside the filter expression.
                    DataRow[] selectItems = ds.Tables[0].Select("WORK_DATE='" + datePartStr.Replace("'", "''") + "'");
                    // A doctor with no schedule on that date gets result "0" and no table or
                    // doctor data.
                    if (selectItems.Length == 0)
                    {
                        xmlSend.AddTextParam("result", "0");
                        xmlSend.Send(response);
                        return;
                    }
                    // Every selected row has the same WORK_DATE, so taking distinct values yields
                    // one row, and dss holds one DataSet.
                    DataTable dtResult = selectItems.CopyToDataTable<DataRow>().DefaultView.ToTable(true, "WORK_DATE");
                    if (dtResult != null && dtResult.Rows.Count > 0)
                    {
                        DataSet[] dss = new DataSet[dtResult.Rows.Count];
                        // Each id in the period list is re-parsed as an integer before it enters
                        // the IN filter. A non-numeric id throws and ends in result "0".
                        string cycleIdList = ToNumericIdList(cycleTimeId);
                        for (int i = 0; i < dtResult.Rows.Count; i++)
                        {
                            // The doctor's own DEPT_ID from docinfodata is used. If no doctor row
                            // came back, the indexing throws and the reply is result "0".
                            DataSet watchDs = bll.SelectOutWatchTimes(docSysId, dtResult.Rows[i]["WORK_DATE"].ToString(), 5, docinfodata.Tables[0].Rows[0]["DEPT_ID"].ToString(), -1);
                            DataSet dsTimes = new DataSet();
                            // CopyToDataTable throws on an empty sequence. So when the chosen
                            // periods match no rows in either table, the whole request ends in
                            // result "0". Table 0 holds time points and table 1 holds period
                            // summaries.
                            dsTimes.Tables.Add(watchDs.Tables[0].Select("CYCLE_ID in (" + cycleIdList + ")").CopyToDataTable<DataRow>());
                            dsTimes.Tables.Add(watchDs.Tables[1].Select("CYCLE_ID in (" + cycleIdList + ")").CopyToDataTable<DataRow>());
                            dss[i] = dsTimes;
                        }

                        #region 构造预约数据
                        tableHtml += "<table cellspacing='0px' >";
                        tableHtml += "<thead><td class='tdDate' colspan='2' style='width:15%'>日期</td><td style='width:10%'>剩余号源</td><td class='tdTime'>时间</td></thead>";
                        tableHtml += "<tbody>";

                        for (int i = 0; i < dss.Length; i++)
                        {
                            DataSet data = dss[i];
                            DataRow[] drs = null;
                            // In mode "2", only out-watch periods whose APPOINTMENT_TYPE is -2 are
                            // listed. Every other mode lists all out-watch periods.
                            if (SetAppointmentLimitsByType == "2")
                            {
                                drs = data.Tables[1].Select(" IS_OUT_WATCH=1 AND APPOINTMENT_TYPE = -2 ");
                            }
                            else
                            {
                                drs = data.Tables[1].Select(" IS_OUT_WATCH=1 ");
                            }

                            for (int j = 0; j < drs.Length; j++)
                            {
                                string timeIdStr = "";
                                #region 处理时间段指定的情况，防止出现不在此时间段内的时间点被显示
                                string tempCycleId = "";
                                int tempAppointCount = 0;
                                int limitTimesNum = 0;
                                int registeredNum = 0;
                                int isOutWatch = 0;
                                string tempTimeIdStrList = "";
                                // Modes "2" and "3" take the slot count from APPOINTMENT_LIMITS,
                                // so it equals the limit. Only these modes read TIME_DIAN_ID_STR.
                                // Other modes use TIME_COUNT as the slot count.
                                if (SetAppointmentLimitsByType == "2" || SetAppointmentLimitsByType == "3")
                                {
                                    tempCycleId = drs[j]["CYCLE_ID"].ToString();
                                    tempAppointCount = Convert.ToInt32(drs[j]["APPOINTMENT_LIMITS"]);
                                    limitTimesNum = Convert.ToInt32(drs[j]["APPOINTMENT_LIMITS"]);
                                    registeredNum = Convert.ToInt32(drs[j]["REGISTER_COUNT"]);
                                    isOutWatch = Convert.ToInt32(drs[j]["IS_OUT_WATCH"]);
                                    tempTimeIdStrList = drs[j]["TIME_DIAN_ID_STR"].ToString();
                                }
                                else
                                {
                                    tempCycleId = drs[j]["CYCLE_ID"].ToString();
                                    tempAppointCount = Convert.ToInt32(drs[j]["TIME_COUNT"]);
                                    limitTimesNum = Convert.ToInt32(drs[j]["APPOINTMENT_LIMITS"]);
                                    registeredNum = Convert.ToInt32(drs[j]["REGISTER_COUNT"]);
                                    isOutWatch = Convert.ToInt32(drs[j]["IS_OUT_WATCH"]);
                                }

                                int appointCount = 0;
                                //  < 0 不限制
                                int introdayHouNum = (limitTimesNum < 0) ? int.MaxValue : 0;
                                if (!(limitTimesNum < 0))
                                {
                                    // The bookable count is the smaller of the slot count and the
                                    // limit, and a limit of 0 means the slot count alone applies.
                                    // For example, 20 slots with a limit of 15 and 6 registered
                                    // gives appointCount 15 and introdayHouNum 9. A negative limit
                                    // skips this block, so no limit applies and the count is that
                                    // of the times that can be picked.
                                    appointCount = (tempAppointCount >= limitTimesNum && limitTimesNum != 0) ? (limitTimesNum) : (tempAppointCount);
                                    introdayHouNum = (appointCount - registeredNum);
                                }
                                DataRow[] timeRows;
                                if (flagOnlyDeptTimes)
                                {
                                    timeRows = data.Tables[0].Select(" CYCLE_ID=" + drs[j]["CYCLE_ID"] + "", "TIME_DIAN ASC");
                                }
                                else
                                {
                                    // A non-empty TIME_DIAN_ID_STR restricts the listed times to
                                    // those AUTO_IDs, so points outside the period's own set are
                                    // not shown.
                                    if (!string.IsNullOrEmpty(tempTimeIdStrList))
                                    {
                                        string regTimeIdStrList = tempTimeIdStrList.Replace(",", "','");
                                        timeRows = data.Tables[0].Select(" CYCLE_ID=" + drs[j]["CYCLE_ID"] + " AND AUTO_ID IN (" + tempTimeIdStrList + ") ", "TIME_DIAN ASC");
                                    }
                                    else
                                    {
                                        timeRows = data.Tables[0].Select(" CYCLE_ID=" + drs[j]["CYCLE_ID"] + "", "TIME_DIAN ASC");
                                    }
                                }
                                #endregion
                                // A period with no matching time points adds no table row at all.
                                if (timeRows.Length != 0)
                                {
                                    tableHtml += "<tr>";
                                    string datStr = timeRows[0]["WORK_DATE"].ToString();
                                    tableHtml += "<td>" + Convert.ToDateTime(datStr).ToString("MM-dd") + " " + Convert.ToDateTime(datStr).ToString("dddd") + "</td>";
                                    tableHtml += "<td>" + timeRows[0]["CYCLE_NAME"].ToString() + "</td>";
                                    DateTime dtNow = ConfigARS.GetDateTimeNow();

                                    int IsHasDateTimeCanAppoint = 0;
                                    for (int k = 0; k < timeRows.Length; k++)
                                    {
                                        string flag_can_appointment = timeRows[k]["FALG_CAN_APPOINTMENT"].ToString();
                                        string timeDian = timeRows[k]["TIME_DIAN"].ToString();
                                        string autoId = timeRows[k]["AUTO_ID"].ToString();
                                        string flagShow = timeRows[k]["FLAG_SHOW"].ToString();
                                        // A point whose FLAG_SHOW is not "1" is dropped
                                        // completely, whatever the hide setting says.
                                        if (flagShow == "1")
                                        {
                                            // A point is offered only if its flag allows booking
                                            // and the period still has a positive remaining count.
                                            // Otherwise it is shown disabled, or hidden when the
                                            // hide setting is "1".
                                            if (flag_can_appointment == "1" && introdayHouNum > 0)
                                            {
                                                string time = datStr + " " + timeDian;
                                                DateTime t = Convert.ToDateTime(time);
                                                string timekey = Convert.ToDateTime(time).ToString("HH:mm");
                                                string timeId = autoId;
                                                // For a slot dated today, the lead time is
                                                // subtracted before comparing. For example, with a
                                                // limit of 2, a 10:00 slot becomes 08:00, so at
                                                // 08:30 it is shown disabled.
                                                if (Convert.ToInt32(AppointmentTimeLimit) > 0 && t.ToString("yyyy-MM-dd") == hisDataObj.DateTimeNow.ToString("yyyy-MM-dd"))
                                                {
                                                    t = t.AddHours(-Convert.ToInt32(AppointmentTimeLimit));
                                                }
                                                if (t > dtNow)
                                                {
                                                    IsHasDateTimeCanAppoint++;
                                                    timeIdStr += "<span class='SpanTime' onclick='DoRadioClick(this)'>";
                                                    timeIdStr += "<input type='radio'   name='timeId' value='" + timekey + "' timeId='" + timeId + "' dateTime='" + datStr + "' />" + timekey;
                                                    timeIdStr += "</span>";
                                                }
                                                else
                                                {
                                                    //限制时间段不可预约，界面不显示该时间段
                                                    if (strIsHideDischargeAppointmentTime == "1")
                                                    {
                                                        // Skipped points add nothing to the markup and do
                                                        // not count as selectable.
                                                        continue;
                                                    }
                                                    timeIdStr += "<span class='NoSpanTime' readonly='readonly'>";
                                                    timeIdStr += "<input type='radio' disabled='disabled'/>" + Convert.ToDateTime(datStr + " " + timeDian).ToString("HH:mm");
                                                    timeIdStr += "</span>";
                                                }
                                            }
                                            else
                                            {
                                                //限制时间段不可预约，界面不显示该时间段
                                                if (strIsHideDischargeAppointmentTime == "1")
                                                {
                                                    continue;
                                                }
                                                else
                                                {
                                                    timeIdStr += "<span class='NoSpanTime' readonly='readonly'>";
                                                    timeIdStr += "<input type='radio' disabled='disabled'/>" + Convert.ToDateTime(datStr + " " + timeDian).ToString("HH:mm");
                                                    timeIdStr += "</span>";
                                                }
                                            }
                                        }
                                    }
                                    //时间段规定时可预约的数量
                                    if (IsHasDateTimeCanAppoint < introdayHouNum)
                                    {
                                        introdayHouNum = IsHasDateTimeCanAppoint;
                                    }
                                    tableHtml += "<td>" + introdayHouNum.ToString() + "</td>";
                                    tableHtml += "<td>";
                                    tableHtml += timeIdStr;
                                    tableHtml += "</td>";
                                    tableHtml += "</tr>";
                                }
                            }
                        }

                        tableHtml += "</tbody>";
                        tableHtml += "</table>";
                        #endregion
                    }
                }
            }
            catch (Exception ex)
            {
                result = "0";
                ZYARSDAL.ErrorLog.AddErrorLog("", ex, "BPatAppointmentIndex>QueryDoctorInfoNew");
            }
            xmlSend.AddTextParam("result", result);
            // The doctor's first table is sent whenever it exists, even when result is "0".
            xmlSend.AddCollectParam("docInfoList", docinfodata.Tables.Count > 0 ? docinfodata.Tables[0] : new DataTable());
            xmlSend.AddTextParam("tableHtml", tableHtml);
            xmlSend.Send(response);
        }
        #endregion

        /// <summary>
        /// Trims each comma-separated part and turns it into its integer text, so " 1, 02" becomes
        /// "1,2". An empty string or any non-integer part throws FormatException.
        /// </summary>
        private static string ToNumericIdList(string ids)
        {
            string[] parts = ids.Split(',');
            for (int i = 0; i < parts.Length; i++)
            {
                parts[i] = int.Parse(parts[i].Trim()).ToString();
            }
            return string.Join(",", parts);
        }

        #region 网站添加预约信息
        /// <summary>
        /// 网站添加预约信息
        /// </summary>
        /// <param name="page"></param>
        private void AddAppointmentNew(Common.AbstractSubPage page)
        {
            // Books an appointment for the chosen doctor and time slot, but only after the
            // session's stored phone number and check code match what was submitted.
            ZYXmlAjaxGet xmlGet = new ZYXmlAjaxGet(request);
            ZYXmlAjaxSend xmlSend = new ZYXmlAjaxSend();
            PatAppointmentInfoBll bll = new PatAppointmentInfoBll(hisDataObj);
            ARS.FPatInfo FpatInfo = new ARS.FPatInfo(hisDataObj);

            string result = "";

            try
            {
                string DocId = xmlGet.GetTextValue("docId");//模型参数  SYS_ID

                //** 初始化的时候,无法赋予到系统的登录用户信息  设置为用户科室信息  ***//
                if (hisDataObj == null)
                {
                    hisDataObj = new HISDataObj(default(DateTime));
                }
                // The doctor's account must exist and be valid. Its HospitalId is copied onto
                // hisDataObj, so the insert runs under the doctor's hospital.
                Model.SystemUser User = GetSysUser(DocId);
                if (User == null)
                {
                    throw new Exception("获取工作人员系统账号信息模型失败！");
                }
                if (User.IsInvalid)
                {
                    throw new Exception("工作人员系统账号信息已经作废！");
                }
                hisDataObj.HospitalId = User.HospitalId;

                string checkNum = xmlGet.GetTextValue("CheckNum");
                string appointorMobile = xmlGet.GetTextValue("AppointorMobile");//模型参数

                #region 验证码
                // Both session keys must be present. Their absence is reported as "please get a
                // check code". When they are present, the mobile is checked first and then the
                // code, and each mismatch returns result "0" with its own message.
                if (page.Session["phone"] != null && page.Session["checkNum"] != null)
                {
                    if (page.Session["phone"].ToString() != appointorMobile)
                    {
                        xmlSend.AddTextParam("result", "0");
                        xmlSend.AddTextParam("errMsg", "输入手机号有误");
                        xmlSend.Send(response);
                        return;
                    }
                    if (page.Session["checkNum"].ToString() != checkNum)
                    {
                        xmlSend.AddTextParam("result", "0");
                        xmlSend.AddTextParam("errMsg", "输入验证码有误");
                        xmlSend.Send(response);
                        return;
                    }
                }
                else
                {
                    xmlSend.AddTextParam("result", "0");
                    xmlSend.AddTextParam("errMsg", "请获取验证码");
                    xmlSend.Send(response);
                    return;
                }
                #endregion


                RegisterInfo objRegisterInfo = new RegisterInfo();
                objRegisterInfo.RegisterCardId = xmlGet.GetTextValue("cardId");				//cardid
                objRegisterInfo.IdCard = xmlGet.GetTextValue("IdCard");
                objRegisterInfo.DocId = xmlGet.GetTextValue("docId");							//模型参数  SYS_ID
                objRegisterInfo.RegisterTime = "51";//模型默认
                objRegisterInfo.AppointTime = hisDataObj.DateTimeNow;						//模型参数
                objRegisterInfo.AppointorMobile = xmlGet.GetTextValue("AppointorMobile");	//模型参数
                objRegisterInfo.TimeDian = xmlGet.GetTextValue("myTimeForArs");						//模型参数
                objRegisterInfo.TimeDianId = xmlGet.GetTextValue("myRadioId");						//模型参数 auto_id
                // The visit time joins the submitted date text and the slot time, such as a date
                // followed by " 09:30". Text that cannot be parsed throws, and the catch returns
                // the exception message.
                objRegisterInfo.RegisterTime2 = Convert.ToDateTime(xmlGet.GetTextValue("registerDateTime") + " " + objRegisterInfo.TimeDian);//模型参数      2:就诊时间
                objRegisterInfo.RelationShip = "0";//模型默认
                objRegisterInfo.AppointTypeId = Convert.ToInt32(xmlGet.GetTextValue("appointmentTypeId"));
                objRegisterInfo.RegisterAddress = xmlGet.GetTextValue("Address");			//模型参数
                objRegisterInfo.RegisterHomePhone = xmlGet.GetTextValue("HomePhone");			//模型参数
                objRegisterInfo.RegisterMobile = xmlGet.GetTextValue("AppointorMobile");			//模型参数
                objRegisterInfo.RegisterUnit = "";			//模型参数
                objRegisterInfo.RegisterPro = "";			//模型参数
                objRegisterInfo.RegisterBirth = "";		    //模型参数
                objRegisterInfo.AppointmentSource = 5;
                // A missing or non-numeric dateInterval throws here, which also ends in result
                // "0".
                int datenterval = int.Parse(xmlGet.GetTextValue("dateInterval"));
                string reGisterSex = xmlGet.GetTextValue("sex");
                // "男" or "1" becomes "1", "女" or "2" becomes "2", and any other value is stored as
                // the empty string.
                if (reGisterSex == "男" || reGisterSex == "1")
                {
                    objRegisterInfo.RegisterSex = "1";
                }
                else if (reGisterSex == "女" || reGisterSex == "2")
                {
                    objRegisterInfo.RegisterSex = "2";
                }
                else
                {
                    objRegisterInfo.RegisterSex = "";
                }

                objRegisterInfo.RegisterName = xmlGet.GetTextValue("registerName");		//模型参数

                bool isToday = bll.CheckTodayIsTrue("", objRegisterInfo.DocId, objRegisterInfo.RegisterTime2.ToString(), objRegisterInfo.TimeDianId, "", objRegisterInfo.IdCard, objRegisterInfo.RegisterMobile, 5, User.DeptId,objRegisterInfo.TimeDian,datenterval);

                string resultTemp = "";
                // An empty card id takes the no-card insert, and any other value takes the
                // has-card insert. Only the text before the first '|' of the insert's result is
                // returned to the client.
                if (objRegisterInfo.RegisterCardId == "")
                {
                    resultTemp = FpatInfo.InsertPatInfoForUnHasCard(objRegisterInfo, "0", "");
                    xmlSend.AddTextParam("result", resultTemp.Split('|')[0]);
                    xmlSend.Send(response);

                }
                else
                {
                    resultTemp = FpatInfo.InsertPatInfoForHasCard(objRegisterInfo, "0", "");
                    xmlSend.AddTextParam("result", resultTemp.Split('|')[0]);
                    xmlSend.Send(response);
                }
                // 预约成功后将页面的验证码清空
                page.Session["phone"] = null;
                page.Session["checkNum"] = null;
            }
            catch (Exception ex)
            {
                xmlSend.AddTextParam("result", "0");
                xmlSend.AddTextParam("errMsg", ex.Message);
                xmlSend.Send(response);
            }
        }

        #endregion

        #region 发送短信给用户 

        /// <summary>
        /// 发送短信给用户
        /// </summary>
        /// <param name="page"></param>
        private void AddAppointment(Common.AbstractSubPage page)
        {
            // Passes the submitted mobile to the SMS service with fixed empty and -1 arguments.
            // Whenever that call returns, the reply is result "0" with the message "服务器繁忙！". On an
            // exception, the exception's message is returned instead.
            ZYXmlAjaxGet xmlGet = new ZYXmlAjaxGet(this.request);
            ZYXmlAjaxSend xmlSend = new ZYXmlAjaxSend();
            string result = "";
            try
            {
                string AppointorMobile = xmlGet.GetTextValue("AppointorMobile");    //模型参数  手机

                #region 安全短信
                WebService.WebSericeForSMS wsfSMS = new WebService.WebSericeForSMS(hisDataObj);
                wsfSMS.AddSmsMessageSend(AppointorMobile, "", -1, "", "");
                #endregion

                result = "0";
                xmlSend.AddTextParam("result", result);
                xmlSend.AddTextParam("errMsg", "服务器繁忙！");
                xmlSend.Send(response);

            }
            catch (Exception ex)
            {
                xmlSend.AddTextParam("result", "0");
                xmlSend.AddTextParam("errMsg", ex.Message);
                xmlSend.Send(response);
            }
        }

        #endregion

        #region 根据医生Id获取医生
        /// <summary>
        /// 根据医生Id获取医生
        /// </summary>
        /// <param name="systemUserId"></param>
        /// <returns></returns>
        public Model.SystemUser GetSysUser(string systemUserId)
        {
            // Runs against the current hisDataObj. AddAppointmentNew creates one before calling
            // here if none existed.
            Common.SystemUserBL systemBll = new Common.SystemUserBL(hisDataObj);
            Model.SystemUser systemUser = systemBll.GetSystemUserById(systemUserId);

            return systemUser;
        }
        #endregion


        #region 根据医生Id获取出诊日期

        /// <summary>
        /// 根据医生Id获取出诊日期
        /// </summary>
        /// <param name="page"></param>
        private void GetAppointmentDate(HttpRequest request, HttpResponse response)
        {
            // Returns the doctor's distinct work dates in the window as radio buttons, ten to a
            // table row.
            ZYXmlAjaxGet xmlGet = new ZYXmlAjaxGet(request);
            ZYXmlAjaxSend xmlSend = new ZYXmlAjaxSend();
            string AppointmentType = "";//预约类型
            string docSysId = xmlGet.GetTextValue("docSysId");//组件参数 医生Id
            try
            {
                AppointmentType = xmlGet.GetTextValue("AppointmentType");//预约类型
            }
            catch (Exception ex)
            { }


            string IsOutOrInHospital = "1";//1门诊 2住院

            // 不允许预约当日的话,则取明天的,否则取当天
            string isCanAppointToday = ConfigARS.GetConfigValueForValue("AppointmentTimeLimit", "IsCanAppointToday");
            isCanAppointToday = isCanAppointToday == "" ? "0" : isCanAppointToday;
            DateTime dtime = ConfigARS.GetDateTimeNow();
            DateTime dNow = dtime.Date;//当前日期
            if (isCanAppointToday == "0")
            {
                dNow = dNow.AddDays(1);
            }
            // The default window ends seven days after the start date.
            DateTime endDate = dNow.AddDays(7);

            // 预约,范围默认一周,当预约类型类型为真正意义的特色专科的时候,检测日期使用default.config中的配置
            if (AppointmentType == "99")
            {
                string DayNumCanAppointment = ConfigARS.GetConfigValueForValue("AppointmentTimeLimit", "DayNumCanAppointment");
                DayNumCanAppointment = DayNumCanAppointment == "" ? "7" : DayNumCanAppointment;
                // For type "99", the end is start plus N - 1 days, so a setting of 7 ends six days
                // after the start. QueryDoctorInfo uses start plus N instead.
                endDate = dNow.AddDays(Convert.ToInt32(DayNumCanAppointment) - 1);
            }

            try
            {
                IsOutOrInHospital = xmlGet.GetTextValue("IsOutOrInHospital");//门诊还是住院
            }
            catch (Exception ex)
            { }

            string strAddMonth = ConfigARS.GetConfigValueForValue("AppointmentTimeLimit", "InHosAddMonths");
            strAddMonth = strAddMonth == "" ? "0" : strAddMonth;

            // The window is extended by one month only when InHosAddMonths is empty or "0" and
            // IsOutOrInHospital is "2". Any other setting leaves it unchanged.
            if (strAddMonth == "0")
            {
                if (IsOutOrInHospital == "2")
                {
                    endDate = endDate.AddMonths(1);
                }
            }

            string startDateStr = dNow.ToString("yyyy-MM-dd");
            string endDateStr = endDate.ToString("yyyy-MM-dd");


            AppointmentDocInfoBll bll = new AppointmentDocInfoBll(hisDataObj);
            DataSet ds = bll.SelectDoctorOutWatchDate(docSysId, startDateStr, endDateStr);
            string result = "<table>";
            if (ds != null && ds.Tables.Count > 0)
            {
                if (ds.Tables[0] != null && ds.Tables[0].Rows.Count > 0)
                {
                    // 根据datatable 的某一列排序
                    ds.Tables[0].DefaultView.Sort = "WORK_DATE ASC";
                    DataView dtview = ds.Tables[0].DefaultView;
                    DataTable dt = dtview.ToTable(true, "WORK_DATE");
                    int num = 0;
                    foreach (DataRow row in dt.Rows)
                    {
                        // Rows open every ten dates and close after the tenth. For example, 12
                        // dates leave the second row open, and it is closed after the loop.
                        if (num % 10 == 0)
                        {
                            result = result + "<tr>";
                        }
                        if (num == 0)
                        {
                            // Only the earliest date is pre-checked.
                            result = result + "<td><input name='RadioDate' type='radio' value='" + row["WORK_DATE"].ToString() + "' checked='checked' onclick='checkDate(\"" + row["WORK_DATE"].ToString() + "\");' />" + row["WORK_DATE"].ToString() + "</td>";
                        }
                        else
                        {
                            result = result + "<td><input name='RadioDate' type='radio' value='" + row["WORK_DATE"].ToString() + "' onclick='checkDate(\"" + row["WORK_DATE"].ToString() + "\");' />" + row["WORK_DATE"].ToString() + "</td>";
                        }
                        if ((num + 1) % 10 == 0)
                        {
                            result = result + "</tr>";
                        }
                        num++;
                    }
                    string result1 = result.Substring(result.Length - 5, 5);
                    if (result1 == "</td>")
                    {
                        result = result + "</tr>";
                    }
                }
            }
            // A doctor with no dates in the window gets "<table></table>".
            result = result + "</table>";
            xmlSend.AddTextParam("result", result);
            xmlSend.Send(response);
        }
        #endregion
    }
}

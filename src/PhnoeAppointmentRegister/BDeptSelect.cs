/*
 * Answers an AJAX request that asks for a two-level department tree. The first level is department
 * classes and the second is departments, and both are limited to those with outpatient schedules
 * in a seven-day booking window. The constructor keeps the request and response and calls
 * SelectDeptInfo when "para" is "selectDeptInfo". SelectDeptInfo reads the hospital's departments
 * and classes and works out the window from configuration. It then adds a synthetic "tsks" group
 * for specially flagged departments and one group per class, building both levels as hand-written
 * JSON arrays. These go back through ZYXmlAjaxSend with a result flag.
 */
using System;
using System.Text;
using System.Web.UI;
using Common;
using ZYUtilTools;
using System.Web;
using ZYARSDAL;
using System.Data;

namespace IXRANOR.PhnoeAppointmentRegister
{
    public class BDeptSelect : AbstractBound
    {
        /// <summary>
        /// 构造
        /// </summary>
        /// <param name="page"></param>
        public BDeptSelect(AbstractSubPage page)
            : base(page)
        {
            // The fields are set before the dispatch, because SelectDeptInfo reads the request and
            // response only through them.
            this.request = page.Request;
            this.response = page.Response;
            try
            {
                // A missing or unknown "para" falls to default, so nothing is written to the
                // response.
                switch (page.Request.Params["para"])
                {
                    case "selectDeptInfo":
                        SelectDeptInfo();
                        break;
                    default:
                        break;
                }
            }
            catch (Exception ex)
            {
                // The original exception is logged, then replaced by a generic one, so the caller
                // sees only the fixed message.
                ZYARSDAL.ErrorLog.AddErrorLog("1", ex, this.GetType().Name);
                throw new Exception("出现错误");
            }
        }
        private readonly HttpRequest request;
        private readonly HttpResponse response;
        /// <summary>
        /// 查询科室信息
        /// </summary>
        private void SelectDeptInfo()
        {
            ZYUtilTools.ZYXmlAjaxGet get = new ZYUtilTools.ZYXmlAjaxGet(request);
            ZYUtilTools.ZYXmlAjaxSend send = new ZYUtilTools.ZYXmlAjaxSend();
            AppointmentDeptInfoBll bll = new AppointmentDeptInfoBll(this.hisDataObj);
            StringBuilder jsonFirstBuilder = new StringBuilder();
            StringBuilder jsonFirstBuilder2 = new StringBuilder();
            StringBuilder jsonSecondBuilder = new StringBuilder();
            // Stays "0" unless departments are found; in that case both builders stay empty and
            // are sent as empty strings.
            string result = "0";
            try
            {
                string hospitalId = get.GetTextValue("hospitalId");
                hospitalId = hospitalId != "" ? hospitalId : "-1";
                DataSet ds = bll.SelectDeptInfoByHospitalId(hospitalId,-1,-1);
                DataSet dsDeptClassInfo = bll.SelectDeptClass(hospitalId);
                string AppointmentTimeLimitStart = ConfigARS.GetConfigValueForValue("AppointmentTimeLimit", "IsCanAppointToday");
                // Blank configuration counts as "0", which moves the window start from today to
                // tomorrow below.
                AppointmentTimeLimitStart = AppointmentTimeLimitStart == "" ? "0" : AppointmentTimeLimitStart;
                DateTime currentDate = ConfigARS.GetDateTimeNow();
                DateTime startWatchDate = currentDate.Date;
                // With "0" run on a Monday, the window starts Tuesday and endWatchDate is the
                // following Tuesday; with any other value it starts Monday.
                if (AppointmentTimeLimitStart == "0")
                {
                    startWatchDate = startWatchDate.AddDays(1);
                }
                DateTime endWatchDate = startWatchDate.AddDays(7);
                string startDate = startWatchDate.ToString("yyyy-MM-dd");
                string endDate = endWatchDate.ToString("yyyy-MM-dd");
                // Without a department table or rows, result stays "0" and neither array is
                // opened.
                if (ds != null && ds.Tables[0].Rows.Count > 0)
                {
                    DataTable deptInfoTable = ds.Tables[0];
                    jsonFirstBuilder.Append("[");
                    jsonSecondBuilder.Append("[");
                    // Departments with FLAG_SPECIAL = 1 are grouped under the synthetic class id
                    // "tsks" instead of their own class.
                    DataRow[] tsrows = deptInfoTable.Select(" FLAG_SPECIAL = 1 ");
                    if (tsrows != null && tsrows.Length > 0)
                    {
                        // One schedule query for the whole "tsks" group; each flagged department
                        // is then kept only if some schedule row has its DEPT_ID.
                        DataSet dsTsOutWatch = bll.QueryOutWatchByDeptClass(hospitalId, "tsks",startDate,endDate,"-1");
                        if (dsTsOutWatch != null && dsTsOutWatch.Tables[0].Rows.Count > 0)//特色科室有门诊看诊计划
                        {
                            // The group entry is appended once the group has any schedule rows,
                            // before the individual departments are matched.
                            jsonFirstBuilder.Append("{\"id\":\"tsks\",\"name\":\"特色科室\"},");
                            foreach (DataRow row in tsrows)
                            {
                                DataRow[] rows = dsTsOutWatch.Tables[0].Select("DEPT_ID='" + row["DEPT_ID"].ToString() + "'");
                                if (rows == null || rows.Length == 0)
                                {
                                    continue;
                                }
                                // Special departments use "tsks" as both deptClassId and parentid,
                                // so they hang under the synthetic group.
                                jsonSecondBuilder.Append("{\"id\":\"" + row["DEPT_ID"]
                                    + "\",\"deptClassId\":\"tsks\",\"parentid\":\"tsks\",\"name\":\"" + row["DEPT_NAME"] + "\"},");
                            }
                        }

                    }
                    if (dsDeptClassInfo != null && dsDeptClassInfo.Tables[0].Rows.Count > 0)
                    {
                        foreach (DataRow row in dsDeptClassInfo.Tables[0].Rows)
                        {
                            // One schedule query per class; a class with no schedule rows in the
                            // window is dropped along with all its departments.
                            DataSet dsOutWatch = bll.QueryOutWatchByDeptClass(hospitalId, row["DEPT_CLASS_ID"].ToString(), startDate, endDate, "-1");
                            if (dsOutWatch == null || !(dsOutWatch.Tables[0].Rows.Count > 0))//科室类型如果没有门诊看诊计划时不显示该科室以及科室类型
                            {
                                continue;
                            }
                            //第一级科室
                            jsonFirstBuilder.Append("{\"id\":\"" + row["DEPT_CLASS_ID"]
                                    + "\",\"name\":\"" + row["DEPT_CLASS_NAME"] + "\"},");
                            // The departments of this class are picked from the same department
                            // table that was read at the start.
                            DataRow[] jbkRows = deptInfoTable.Select(" DEPT_CLASS_ID =" + row["DEPT_CLASS_ID"] + " ");
                            foreach (DataRow jbrow in jbkRows)
                            {
                                DataRow[] rows = dsOutWatch.Tables[0].Select("DEPT_ID='" + jbrow["DEPT_ID"].ToString() + "'");
                                if (rows == null || rows.Length == 0)
                                {
                                    continue;
                                }
                                // Ordinary departments keep their own class id and PARENT_DEPT_ID
                                // as parentid.
                                jsonSecondBuilder.Append("{\"id\":\"" + jbrow["DEPT_ID"]
                                    + "\",\"deptClassId\":\"" + jbrow["DEPT_CLASS_ID"] + "\", \"parentid\":\"" + jbrow["PARENT_DEPT_ID"] + "\", \"name\":\"" + jbrow["DEPT_NAME"] + "\"},");
                            }
                        }
                    }
                    // Every item above ends with a comma; the last character is cut before the
                    // closing bracket, unless only the opening bracket is there.
                    if (jsonSecondBuilder.Length > 1)
                    {
                        jsonSecondBuilder.Length = jsonSecondBuilder.Length - 1;
                    }
                    jsonSecondBuilder.Append("]");

                    if (jsonFirstBuilder.Length > 1)
                    {
                        jsonFirstBuilder.Length = jsonFirstBuilder.Length - 1;
                    }
                    // Example: "[" plus "{...},{...}," becomes "[{...},{...}]", and a lone "["
                    // becomes "[]".
                    jsonFirstBuilder.Append("]");

                    // Set even when both arrays come out as "[]", as long as the department table
                    // had rows.
                    result = "1";
                    
                }
            }
            catch (Exception ex)
            {
                // Whatever the builders already held when the exception was thrown is still sent
                // below alongside "0".
                result = "0";
                ErrorLog.AddErrorLog("", ex, "BDeptSelect>SelectDeptInfo");
            }
            send.AddTextParam("result", result);
            // The response keys are spelled "firseDept" and "secondeDept" here; changing them
            // changes what the page receives.
            send.AddTextParam("firseDept", jsonFirstBuilder.ToString());
            send.AddTextParam("secondeDept", jsonSecondBuilder.ToString());
            send.Send(response);
        }
    }
}

/*
 * Serves the AJAX calls of the weekly outpatient schedule page: lookups for departments, doctors,
 * time slots and register classes, a week query in two forms, two save paths and a week copy. The
 * constructor dispatches on "para" inside one try block, so an exception from any handler is
 * logged and replaced by a generic one. Handlers read request values through ZYXmlAjaxGet and pass
 * them to FaceOutWatchSchedule or a data-layer class built on the inherited hisDataObj. Each
 * writes one ZYXmlAjaxSend or combo reply. The "New" handlers use OutWatchScheduleNew, keyed by
 * register class and cycle, in place of OutWatchSchedule.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Common;
using ZYHISModel;
using ZYHISModel.OUT;
using ZYHISDAL.DICT;
using System.Data;
using System.Web;
using System.Xml;
using ZYARSDAL;
using ZYUtilTools;
using IXRANOR.COMM;
using IXRANOR.Security;
using ZYHISDAL.Out;

namespace IXRANOR
{
    /// <summary>
    /// 预约周常件设置
    /// </summary>
    public class BOutWatchScheduleSetting : AbstractBound
    {

        public BOutWatchScheduleSetting(AbstractSubPage page)
              : base(page)
        {
            HttpRequest request = page.Request;
            HttpResponse response = page.Response;
            // A missing or unmatched para value falls through the switch and writes no reply.
            try
            {
                switch (page.Request.Params["para"])
                {
                    case "QuerySysTime":
                        QuerySysTime(request, response);
                        break;
                    case "DeptSelect":
                        DeptSelect(request, response);
                        break;
                    case "DocSelect":
                        DocSelect(request, response);
                        break;
                    case "QueryOutWatchScheduleByCompare":
                        QueryOutWatchScheduleByCompare(request, response);
                        break;
                    case "DoSave":
                        DoSave(request, response);
                        break;
                    case "DoSaveNew":
                        DoSaveNew(request, response);
                        break;
                    case "QueryOutWatchScheduleByCompareNew":
                        QueryOutWatchScheduleByCompareNew(request, response);
                        break;
                    case "GetAllTimes":
                        GetAllTimes(request, response);
                        break;
                    case "QueryRegisterClass":
                        QueryRegisterClass(request, response);
                        break;
                    case "DoCopyWeek":
                        DoCopyWeek(request, response);
                        break;
                }
            }
            catch (Exception ex)
            {
                // The caught exception is kept only in the error log under the page name; the
                // rethrown exception carries a fixed message and does not wrap the original, so
                // callers see no detail.
                ZYARSDAL.ErrorLog.AddErrorLog("1", ex, "OutWatchScheduleSetting.aspx");
                throw new Exception("出现错误");
            }
        }

        /// <summary>
        /// 获取系统时间
        /// AJAX可用
        /// </summary>
        public void QuerySysTime(HttpRequest request, HttpResponse response)
        {
            // The time comes from hisDataObj rather than the web server's own clock, and it is
            // sent twice: as a full timestamp and as a date only.
            DateTime sysTime = hisDataObj.DateTimeNow;
            ZYXmlAjaxSend ajaxSend = new ZYXmlAjaxSend();
            ajaxSend.AddTextParam("sysTime", sysTime.ToString("yyyy-MM-dd HH:mm:ss"));
            ajaxSend.AddTextParam("sysDate", sysTime.ToString("yyyy-MM-dd"));
            ajaxSend.Send(response);
        }

        /// <summary>
        /// 科室查询
        /// </summary>
        /// <param name="request"></param>
        /// <param name="response"></param>
        public void DeptSelect(HttpRequest request, HttpResponse response)
        {
            ZYXmlAjaxSend ajaxSend = new ZYXmlAjaxSend();
            AppointmentDeptInfoBll deptBll = new AppointmentDeptInfoBll(hisDataObj);
            DataTable dt = deptBll.SelectDeptInfo();
            // A null table gets an empty reply with no combo data; otherwise the table's DataSet
            // goes to AjaxComboxSender with indexes 0, 1 and 3.
            if (dt != null)
            {
                AjaxComboxSender ajaxCombox = new AjaxComboxSender(dt.DataSet, 0, 1, 3);
                ajaxCombox.Sender.Send(response);
            }
            else
            {
                ajaxSend.Send(response);
            }
        }

        /// <summary>
        /// 医师查询
        /// </summary>
        /// <param name="request"></param>
        /// <param name="response"></param>
        public void DocSelect(HttpRequest request, HttpResponse response)
        {
            ZYXmlAjaxGet ajaxGet = new ZYXmlAjaxGet(request);
            AjaxComboxSender ajaxCombox = null;
            // DeptId is passed as read, with no "-1" mapping like the one in the week queries.
            string deptId = ajaxGet.GetTextValue("DeptId");
            AppointmentDocInfoBll AppointInfo = new AppointmentDocInfoBll(hisDataObj);
            // The returned data set goes straight to AjaxComboxSender with the same indexes 0, 1
            // and 3 as the department list.
            DataSet dsDoc = AppointInfo.SelectDocAppoint(deptId);
            ajaxCombox = new AjaxComboxSender(dsDoc, 0, 1, 3);
            ajaxCombox.Sender.Send(response);
        }

        /// <summary>
        /// 常件与预约周常件核对
        /// </summary>
        /// <param name="request"></param>
        /// <param name="response"></param>
        public void QueryOutWatchScheduleByCompare(HttpRequest request, HttpResponse response)
        {
            // This query reads its values from the request body stream, while DocSelect and
            // QueryRegisterClass build their reader from the request itself.
            ZYXmlAjaxGet ajaxGet = new ZYXmlAjaxGet(request.InputStream);
            ZYXmlAjaxSend ajaxSend = new ZYXmlAjaxSend();
            DateTime beginTime = DateTime.Parse(ajaxGet.GetTextValue("beginTime"));
            // DayOfWeek counts from Sunday as 0, so subtracting it moves the date back to the
            // Sunday of its week; a Wednesday (3) goes back three days. Any time of day in the
            // parsed value is kept.
            int dayOffset = Convert.ToInt32(beginTime.DayOfWeek.ToString("D"));
            beginTime = beginTime.AddDays(-dayOffset);
            // endTime is the following Sunday, seven days on; the reply's endDate subtracts one
            // day so the client sees Sunday through Saturday.
            DateTime endTime = beginTime.AddDays(7);
            string flagDelete = "3";
            string deptId = ajaxGet.GetTextValue("deptId");
            int flagStop = -1;
            int flagBack = -1;
            int flagAppoint = -1;
            string cycleId = "";
            string userSysId = ajaxGet.GetTextValue("userSysId");
            // A "-1" from the client becomes an empty string before the query; all other values
            // pass unchanged.
            if (userSysId == "-1") userSysId = "";
            if (deptId == "-1") deptId = "";
            // timeJson lists the seven dates of the week, Sunday first, as single-quoted
            // yyyy-MM-dd strings inside square brackets, separated by commas.
            string timeJson = "[";
            for (int i = 0; i < 7; i++)
            {
                if (i > 0)
                {
                    timeJson = timeJson + ",";
                }
                timeJson = timeJson + "'" + beginTime.AddDays(i).ToString("yyyy-MM-dd") + "'";
            }
            timeJson = timeJson + "]";
            ajaxSend.AddTextParam("beginDate", beginTime.ToString("yyyy-MM-dd"));
            ajaxSend.AddTextParam("endDate", endTime.AddDays(-1).ToString("yyyy-MM-dd"));
            ajaxSend.AddTextParam("timeJson", timeJson);
            FaceOutWatchSchedule faceSchedule = new FaceOutWatchSchedule(this.hisDataObj);
            // Most filter values are fixed here: null as the first argument, -1 for the three
            // flags, an empty cycle id and "3" as the delete flag. Only the department, the doctor
            // and the week come from the request.
            DataSet queryResult = faceSchedule.GetOutDocWatchScheduleByCompare(null,
                                                                                deptId,
                                                                                userSysId,
                                                                                flagStop,
                                                                                flagBack,
                                                                                flagAppoint,
                                                                                cycleId,
                                                                                beginTime,
                                                                                endTime,
                                                                                flagDelete);
            // An empty or missing result sends result "0" along with the dates; otherwise it sends
            // result "1" and the first table as the list.
            if (queryResult == null || queryResult.Tables[0] == null || queryResult.Tables[0].Rows.Count == 0)
            {
                ajaxSend.AddTextParam("result", "0");
                ajaxSend.Send(response);
            }
            else
            {
                ajaxSend.AddTextParam("result", "1");
                ajaxSend.AddCollectParam("list", queryResult.Tables[0]);
                ajaxSend.Send(response);
            }
        }

        /// <summary>
        /// 常件与预约周常件核对
        /// </summary>
        /// <param name="request"></param>
        /// <param name="response"></param>
        public void QueryOutWatchScheduleByCompareNew(HttpRequest request, HttpResponse response)
        {
            ZYXmlAjaxGet ajaxGet = new ZYXmlAjaxGet(request.InputStream);
            ZYXmlAjaxSend ajaxSend = new ZYXmlAjaxSend();
            // Uses the same week arithmetic and date reply as QueryOutWatchScheduleByCompare. This
            // variant passes a numeric delete flag of -1 and a register class of -1, and it also
            // reports a user count.
            DateTime beginTime = DateTime.Parse(ajaxGet.GetTextValue("beginTime"));
            int dayOffset = Convert.ToInt32(beginTime.DayOfWeek.ToString("D"));
            beginTime = beginTime.AddDays(-dayOffset);
            DateTime endTime = beginTime.AddDays(7);
            decimal flagDelete = -1;
            string deptId = ajaxGet.GetTextValue("deptId");
            int flagStop = -1;
            int flagBack = -1;
            int flagAppoint = -1;
            int registerClassId = -1;
            string cycleId = "";
            string userSysId = ajaxGet.GetTextValue("userSysId");
            if (userSysId == "-1") userSysId = "";
            if (deptId == "-1") deptId = "";
            string timeJson = "[";
            for (int i = 0; i < 7; i++)
            {
                if (i > 0)
                {
                    timeJson = timeJson + ",";
                }
                timeJson = timeJson + "'" + beginTime.AddDays(i).ToString("yyyy-MM-dd") + "'";
            }
            timeJson = timeJson + "]";
            ajaxSend.AddTextParam("beginDate", beginTime.ToString("yyyy-MM-dd"));
            ajaxSend.AddTextParam("endDate", endTime.AddDays(-1).ToString("yyyy-MM-dd"));
            ajaxSend.AddTextParam("timeJson", timeJson);
            FaceOutWatchSchedule faceSchedule = new FaceOutWatchSchedule(this.hisDataObj);
            DataSet queryResult = faceSchedule.GetOutDocWatchScheduleByCompareNew(
                                                                                deptId,
                                                                                userSysId,
                                                                                flagStop,
                                                                                flagBack,
                                                                                flagAppoint,
                                                                                registerClassId,
                                                                                cycleId,
                                                                                beginTime,
                                                                                endTime,
                                                                                flagDelete);
            if (queryResult == null || queryResult.Tables[0] == null || queryResult.Tables[0].Rows.Count == 0)
            {
                ajaxSend.AddTextParam("result", "0");
                ajaxSend.Send(response);
            }
            else
            {
                ajaxSend.AddTextParam("result", "1");
                ajaxSend.AddCollectParam("list", queryResult.Tables[0]);
                // Expects the result to hold a second table whose first row has USERCOUNTS; if it
                // does not, this line throws and the constructor logs the error.
                ajaxSend.AddTextParam("userCount", queryResult.Tables[1].Rows[0]["USERCOUNTS"].ToString());
                ajaxSend.Send(response);
            }
        }

        /// <summary>
        /// 预约周常件保存
        /// </summary>
        /// <param name="request"></param>
        /// <param name="response"></param>
        public void DoSave(HttpRequest request, HttpResponse response)
        {
            bool b = false;
            ZYXmlAjaxGet ajaxGet = new ZYXmlAjaxGet(request.InputStream);
            ZYXmlAjaxSend ajaxSend = new ZYXmlAjaxSend();
            // DocList is a comma list of "key_value" pairs; empty entries are dropped. An entry
            // without '_' makes the Split(...)[1] below throw.
            string[] arr = ajaxGet.GetTextValue("DocList").Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
            DateTime beginDate = Convert.ToDateTime(ajaxGet.GetTextValue("BeginDate"));
            DateTime endDate = Convert.ToDateTime(ajaxGet.GetTextValue("EndDate"));
            string isZero = ajaxGet.GetTextValue("IsZero");
            // WatchList entries are the schedule rows to write, and they are read only when IsZero
            // is not "1".
            XmlNodeList nList = ajaxGet.GetListValueByName("WatchList");
            // An empty DocList gives no entries and the answer 0.
            if (arr == null || arr.Length == 0)
            {
                ajaxSend.AddTextParam("result", "0");
                ajaxSend.Send(response);
            }
            else
            {
                FaceOutWatchSchedule faceSchedule = new FaceOutWatchSchedule(this.hisDataObj);
                Dictionary<string, string> modifyDoc = new Dictionary<string, string>();
                for (int i = 0; i < arr.Length; i++)
                {
                    // A doctor listed twice keeps the last entry.
                    modifyDoc[arr[i].Split('_')[0]] = arr[i].Split('_')[1];
                }
                List<OutWatchSchedule> list = new List<OutWatchSchedule>();
                // When IsZero is "1", SaveWatchSchedule gets a null list and the WatchList is
                // ignored, whatever it holds.
                if (isZero == "1")
                {
                    list = null;
                }
                else
                {
                    // One model is built per WatchList node, in document order.
                    for (int i = 0; i < nList.Count; i++)
                    {
                        // Every child element read below must exist: a missing one makes
                        // SelectSingleNode return null and the InnerText access throws. Text that
                        // is not a number or not a date throws in the conversions.
                        XmlNode node = nList.Item(i);
                        OutWatchSchedule model = new OutWatchSchedule();
                        model.DeptId = node.SelectSingleNode("deptId").InnerText;
                        model.UserSysId = node.SelectSingleNode("userSysId").InnerText;
                        model.WatchScheduleId = Convert.ToDecimal(node.SelectSingleNode("watchScheduleId").InnerText);
                        model.RegisterTypeId = Convert.ToInt32(node.SelectSingleNode("registerType").InnerText);
                        model.RegistrationLimits = Convert.ToInt32(node.SelectSingleNode("registrationLimits").InnerText);
                        model.AppointmentLimits = Convert.ToInt32(node.SelectSingleNode("appointmentLimits").InnerText);
                        model.DayOfWeek = node.SelectSingleNode("dayOfWeek").InnerText;
                        model.TimeDesc = node.SelectSingleNode("timeDesc").InnerText;
                        model.WorkDate = Convert.ToDateTime(node.SelectSingleNode("workDate").InnerText);
                        // The hospital and the creation time come from the server-side hisDataObj,
                        // not from the request.
                        model.HospitalId = this.hisDataObj.HospitalId;
                        model.CreateTime = this.hisDataObj.DateTimeNow;
                        list.Add(model);
                    }
                }
                // The doctor map, the date range and the list (or null) go to the data layer in
                // one call, and its boolean alone decides result "1" or "0".
                b = faceSchedule.SaveWatchSchedule(modifyDoc, beginDate, endDate, list);
                if (!b)
                {
                    ajaxSend.AddTextParam("result", "0");
                    ajaxSend.Send(response);
                }
                else
                {
                    ajaxSend.AddTextParam("result", "1");
                    ajaxSend.Send(response);
                }
            }
        }

        /// <summary>
        /// 周常件复制
        /// </summary>
        /// <param name="request"></param>
        /// <param name="response"></param>
        public void DoCopyWeek(HttpRequest request, HttpResponse response)
        {
            bool b = false;
            ZYXmlAjaxGet ajaxGet = new ZYXmlAjaxGet(request.InputStream);
            ZYXmlAjaxSend ajaxSend = new ZYXmlAjaxSend();
            // DocList is passed through here as one raw string, unlike the save handlers, which
            // split it into a map.
            string userSysIds = ajaxGet.GetTextValue("DocList");
            DateTime beginDate = Convert.ToDateTime(ajaxGet.GetTextValue("BeginDate"));
            DateTime endDate = Convert.ToDateTime(ajaxGet.GetTextValue("EndDate"));
            string deptId = ajaxGet.GetTextValue("DeptId");
            FaceOutWatchSchedule faceSchedule = new FaceOutWatchSchedule(this.hisDataObj);
            // FaceOutWatchSchedule.DoCopyWeek does all the copying for the department, date range
            // and doctors; this method only relays its boolean as result "1" or "0".
            b = faceSchedule.DoCopyWeek(deptId, beginDate, endDate, userSysIds);
            if (!b)
            {
                ajaxSend.AddTextParam("result", "0");
                ajaxSend.Send(response);
            }
            else
            {
                ajaxSend.AddTextParam("result", "1");
                ajaxSend.Send(response);
            }

        }

        /// <summary>
        /// 预约周常件保存
        /// </summary>
        /// <param name="request"></param>
        /// <param name="response"></param>
        public void DoSaveNew(HttpRequest request, HttpResponse response)
        {
            bool b = false;
            ZYXmlAjaxGet ajaxGet = new ZYXmlAjaxGet(request.InputStream);
            ZYXmlAjaxSend ajaxSend = new ZYXmlAjaxSend();
            // DocList is parsed as in DoSave: comma-separated key_value entries, with empty
            // entries dropped and later duplicates overwriting earlier ones. An empty list answers
            // "0" without saving.
            string[] arr = ajaxGet.GetTextValue("DocList").Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
            DateTime beginDate = Convert.ToDateTime(ajaxGet.GetTextValue("BeginDate"));
            DateTime endDate = Convert.ToDateTime(ajaxGet.GetTextValue("EndDate"));
            string isZero = ajaxGet.GetTextValue("IsZero");
            XmlNodeList nList = ajaxGet.GetListValueByName("WatchList");
            if (arr == null || arr.Length == 0)
            {
                ajaxSend.AddTextParam("result", "0");
                ajaxSend.Send(response);
            }
            else
            {
                FaceOutWatchSchedule faceSchedule = new FaceOutWatchSchedule(this.hisDataObj);
                Dictionary<string, string> modifyDoc = new Dictionary<string, string>();
                for (int i = 0; i < arr.Length; i++)
                {
                    modifyDoc[arr[i].Split('_')[0]] = arr[i].Split('_')[1];
                }
                List<OutWatchScheduleNew> list = new List<OutWatchScheduleNew>();
                // As in DoSave, IsZero "1" sends a null list and skips the WatchList.
                if (isZero == "1")
                {
                    list = null;
                }
                else
                {
                    for (int i = 0; i < nList.Count; i++)
                    {
                        XmlNode node = nList.Item(i);
                        OutWatchScheduleNew model = new OutWatchScheduleNew();
                        model.DeptId = node.SelectSingleNode("deptId").InnerText;
                        model.UserSysId = node.SelectSingleNode("userSysId").InnerText;
                        model.WatchScheduleId = Convert.ToDecimal(node.SelectSingleNode("watchScheduleId").InnerText);
                        // This model takes a register class id and a cycle id, where DoSave reads
                        // registerType and timeDesc.
                        model.RegisterClassId = Convert.ToInt32(node.SelectSingleNode("registerClassId").InnerText);
                        model.RegistrationLimits = Convert.ToInt32(node.SelectSingleNode("registrationLimits").InnerText);
                        model.AppointmentLimits = Convert.ToInt32(node.SelectSingleNode("appointmentLimits").InnerText);
                        model.DayOfWeek =  node.SelectSingleNode("dayOfWeek").InnerText;
                        model.CycleId = Convert.ToDecimal(node.SelectSingleNode("cycleId").InnerText);
                        model.WorkDate  = Convert.ToDateTime(node.SelectSingleNode("workDate").InnerText);
                        model.HospitalId = this.hisDataObj.HospitalId;
                        model.CreateTime = this.hisDataObj.DateTimeNow;
                        // TotalLimits is computed rather than read: 20 appointment limits plus 10
                        // registration limits give 30. WatchSchedule is set to 0 on every model
                        // built here.
                        model.TotalLimits = model.AppointmentLimits + model.RegistrationLimits;
                        model.WatchSchedule = 0;
                        list.Add(model);
                    }
                }
                b = faceSchedule.SaveWatchScheduleNew(modifyDoc, beginDate, endDate, list);
                if (!b)
                {
                    ajaxSend.AddTextParam("result", "0");
                    ajaxSend.Send(response);
                }
                else
                {
                    ajaxSend.AddTextParam("result", "1");
                    ajaxSend.Send(response);
                }
            }
        }


        /// <summary>
        /// 获取全部时间点
        /// </summary>
        /// <param name="request"></param>
        /// <param name="response"></param>
        public void GetAllTimes(HttpRequest request, HttpResponse response)
        {
            ZYXmlAjaxSend ajaxSend = new ZYXmlAjaxSend();
            // Reads the same slot source as the time-slot page, but returns a plain id_name text
            // list instead of HTML rows.
            FaceOutWatchSchedule fs = new FaceOutWatchSchedule(this.hisDataObj);
            DataSet ds = fs.GetAllTimes();
            string cycleStr = "";
            if (ds != null && ds.Tables[0].Rows.Count > 0)
            {
                foreach (DataRow dr in ds.Tables[0].Rows)
                {
                    // Only rows whose FLAG_INVALID text is exactly "否" are offered; rows with any
                    // other value are left out.
                    if (dr["FLAG_INVALID"].ToString() == "否")
                    {
                        // Entries are id_name joined by commas, so rows 1 "A" and 2 "B" give
                        // "1_A,2_B," before trimming.
                        cycleStr = cycleStr + dr["CYCLE_ID"].ToString() + "_" + dr["CYCLE_NAME"].ToString() + ",";
                    }
                }
            }
            // Drops the trailing comma; when no rows match, the string stays empty and is sent
            // that way.
            if (cycleStr.Length > 0)
            {
                cycleStr = cycleStr.Substring(0, cycleStr.Length - 1);
            }

            ajaxSend.AddTextParam("cycleNameStr", cycleStr);
            ajaxSend.Send(response);
        }

        /// <summary>
        /// 查询挂号类别
        /// </summary>
        /// <param name="request"></param>
        /// <param name="response"></param>
        public void QueryRegisterClass(HttpRequest request, HttpResponse response)
        {
            ZYXmlAjaxGet ajaxGet = new ZYXmlAjaxGet(request);
            ZYXmlAjaxSend ajaxSend = new ZYXmlAjaxSend();

            // Both data access objects come from ClassBuilder.GetInstance() by interface type,
            // rather than being built on hisDataObj.
            IRegisterClassDAL registerClassDal = ClassBuilder.GetInstance().GetClass<IRegisterClassDAL>();
            IOutDeptSpecialDAL outDeptSpecialDal = ClassBuilder.GetInstance().GetClass<IOutDeptSpecialDAL>();
            StringBuilder sb = new StringBuilder();
            string returnstr = "";

            DataSet registerClassResult = registerClassDal.SelectRegisterClass();
            if (registerClassResult != null && registerClassResult.Tables[0].Rows.Count > 0)
            {
                // Every register class row is listed without filtering, as id_name entries
                // separated by commas.
                foreach (DataRow dr in registerClassResult.Tables[0].Rows)
                {
                    sb.Append(dr["REGISTER_CLASS_ID"].ToString());
                    sb.Append("_");
                    sb.Append(dr["REGISTER_CLASS_NAME"].ToString());
                    sb.Append(",");
                }
            }
            returnstr = sb.ToString();
            // Removes the trailing comma; with no rows, returnstr is sent empty.
            if (returnstr != "")
            {
                returnstr = returnstr.Substring(0, returnstr.Length - 1);
            }
            ajaxSend.AddTextParam("returnstr", returnstr);
            ajaxSend.Send(response);
        }

        #region 科主任诊室权限
        /// <summary>
        /// 科主任诊室权限
        /// </summary>
        /// <param name="pid"></param>
        /// <returns></returns>
        public bool IsHavePrivate(decimal pid)
        {
            bool flag = false;
            PopedomBL popBll = new PopedomBL(this.hisDataObj);
            try
            {
                decimal[] popIds = new decimal[1];
                popIds[0] = pid;
                // Asks about one permission id for the session user; the check passes only when
                // exactly that single id comes back.
                decimal[] popResult = popBll.GettAuthorityByIds(this.hisDataObj.UserSysId, popIds);
                if (popResult.Length == 1 && popResult[0] == pid)
                {
                    flag = true;
                }
            }
            catch
            {
                // Any exception during the lookup, including one from a null result, counts as no
                // permission.
                flag = false;
            }
            return flag;
        }
        #endregion
    }
}

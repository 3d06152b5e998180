/*
 * Serves doctor-scheduling AJAX requests. The constructor reads the "para" request parameter and
 * runs the one matching handler. Each handler reads its inputs through ZYXmlAjaxGet, calls a
 * business-layer class built on the inherited hisDataObj, and writes its answer to the response
 * through ZYXmlAjaxSend. Answers go back as text params, as whole tables through AddCollectParam,
 * or as a bare string. Two handlers turn table rows into HTML option lists. Any exception raised
 * while a handler runs is logged and replaced by a generic one.
 */
using Common;
using Common.DICT;
using Common.WebServiceCall;
using Model;
using Model.AppointmentRegister;
using System;
using System.Data;
using System.Text;
using ZYARSDAL;
using ZYUtilTools;

namespace IXRANOR
{
    public class BDocSet : AbstractBound
    {
        /// <summary>
        /// Captured from the page in the constructor before dispatch, so every handler reads from
        /// and writes to the same request and response pair.
        /// </summary>
        readonly System.Web.HttpRequest request;
        readonly System.Web.HttpResponse response;

        #region -----构造方法-----

        public BDocSet(AbstractSubPage page)
            : base(page)
        {
            #region -----初始化-----
            // These two assignments must stay ahead of the switch, because each handler uses the
            // fields and not the page.
            request = page.Request;
            response = page.Response;

            #endregion

            #region -----业务逻辑-----

            try
            {
                // A missing or unknown para matches no case, so nothing is sent and no error is
                // raised. Matching is case-sensitive: "GetAppointSource" runs a handler, but
                // "getAppointSource" does not.
                switch (page.Request.Params["para"])
                {
                    case "docInsertSet":
                        this.DocInsertSet();
                        break;
                    case "docSelectSet":
                        this.DocSelectSet();
                        break;
                    case "selectDocAppoint":
                        this.SelectDocAppoint();
                        break;
                    case "selectDocAppointByDocId":
                        this.SelectDocAppointByDocId();
                        break;
                    case "getDocId":
                        this.GetDocId();
                        break;
                    case "selectRealCount":
                        this.SelectRealCount();
                        break;
                    case "countMax":
                        this.CountMax();
                        break;
                    case "getAppointType":
                        this.GetAppointType();
                        break;
                    case "GetAppointSource":
                        this.GetAppointSource();
                        break;
                }
            }
            catch (Exception ex)
            {
                // ##### 出错记录日志 #####
                ZYARSDAL.ErrorLog.AddErrorLog("1", ex, this.GetType().Name);

                // The original exception is logged under code "1" with the class name. It is then
                // replaced by a new exception that carries only the fixed message and no inner
                // exception, so callers never see the first error's details.
                throw new Exception("出现错误");
            }
            #endregion
        }
        #endregion

        #region -----相关方法-----

        /// <summary>
        /// 获取预约来源
        /// </summary>
        private void GetAppointSource()
        {
            #region 页面
            ZYXmlAjaxGet ag = new ZYXmlAjaxGet(this.request);
            ZYXmlAjaxSend xs = new ZYXmlAjaxSend();
            #endregion

            #region 业务逻辑
            AppointmentDocInfoBll docInfoBll = new AppointmentDocInfoBll(this.hisDataObj);
            // The first table of the returned DataSet is read. Its columns supply the option
            // values and labels below.
            DataSet ds = docInfoBll.GetAppointSource();
            #endregion

            #region 页面
            StringBuilder sr = new StringBuilder();

            // Each row becomes one option, with APPOINTMENT_TYPE_ID as the value and
            // APPOINTMENT_TYPE_NAME as the text. An empty table yields an empty result string.
            foreach (DataRow dr in ds.Tables[0].Rows)
            {
                // Column values are HTML-encoded, so a quote or angle bracket in a name stays text.
                sr.Append("<option value = '" + System.Web.HttpUtility.HtmlEncode(dr["APPOINTMENT_TYPE_ID"].ToString()) + "'>" + System.Web.HttpUtility.HtmlEncode(dr["APPOINTMENT_TYPE_NAME"].ToString()) + "</option>");
            }
            xs.AddTextParam("result", sr.ToString());
            xs.Send(this.response);
            #endregion
        }

        /// <summary>
        /// 医生日排班
        /// </summary>
        private void DocInsertSet()
        {
            #region 页面
            ZYXmlAjaxGet ag = new ZYXmlAjaxGet(this.request);
            ZYXmlAjaxSend xs = new ZYXmlAjaxSend();
            // All four inputs are forwarded as strings. FDocInfo.DocSet parses count and status
            // with int.Parse, so a non-numeric value throws there and reaches the constructor's
            // catch.
            string docId = ag.GetTextValue("docId");
            string count = ag.GetTextValue("count");
            string status=ag.GetTextValue("status");
            string workTime = ag.GetTextValue("workTime");
            #endregion

            #region 业务逻辑
            FDocInfo fDocInfo = new FDocInfo(this.hisDataObj);
            bool result = fDocInfo.DocSet(docId, count, workTime, status);
            #endregion

            #region 页面
            // The boolean from DocSet is reported as "1" for success or "0" for failure.
            xs.AddTextParam("result", result ? "1" : "0");
            xs.Send(this.response);

            #endregion
        }
        /// <summary>
        /// 查询医生排班
        /// </summary>
        private void DocSelectSet()
        {
            #region 页面
            ZYXmlAjaxGet ag = new ZYXmlAjaxGet(this.request);
            string docId = ag.GetTextValue("docId");
            ZYXmlAjaxSend xs = new ZYXmlAjaxSend();
            #endregion

            #region 业务逻辑
            AppointmentDocSchedulingBll docScheduling = new AppointmentDocSchedulingBll(this.hisDataObj);
            // Only the first table of the returned DataSet is sent, under the name docList.
            DataTable result = docScheduling.SelectDocScheduling(docId).Tables[0];
            #endregion

            #region 页面
            xs.AddCollectParam("docList", result);
            xs.Send(this.response);
            #endregion
        }
        /// <summary>
        /// 根据科室号查询医生
        /// </summary>
        private void SelectDocAppoint()
        {
            #region 页面
            ZYXmlAjaxGet ag = new ZYXmlAjaxGet(this.request);
            string deptId = ag.GetTextValue("deptId");
            ZYXmlAjaxSend xs = new ZYXmlAjaxSend();
            #endregion

            #region 业务逻辑
            AppointmentDocInfoBll docInfo = new AppointmentDocInfoBll(this.hisDataObj);
            // The doctors for the department go back under the same docList name that DocSelectSet
            // uses.
            DataTable result = docInfo.SelectDocAppoint(deptId).Tables[0];
            #endregion

            #region 页面
            xs.AddCollectParam("docList", result);
            xs.Send(this.response);
            #endregion
        }

        /// <summary>
        /// 根据医生号查询医生
        /// </summary>
        private void SelectDocAppointByDocId()
        {
            #region 页面
            ZYXmlAjaxGet ag = new ZYXmlAjaxGet(this.request);
            string docId = ag.GetTextValue("docId");
            ZYXmlAjaxSend xs = new ZYXmlAjaxSend();
            #endregion

            #region 业务逻辑
            AppointmentDocInfoBll docInfo = new AppointmentDocInfoBll(this.hisDataObj);
            // The lookup is by doctor id, but the result uses the same docList name as the
            // department query.
            DataTable result = docInfo.SelectDocAppointByDocId(docId).Tables[0];
            #endregion

            #region 页面
            xs.AddCollectParam("docList", result);
            xs.Send(this.response);
            #endregion
        }
        /// <summary>
        /// 查询医生预约数
        /// </summary>
        private void SelectRealCount()
        {
            #region 页面
            ZYXmlAjaxGet ag = new ZYXmlAjaxGet(this.request);
            string docId = ag.GetTextValue("docId");
            string workTime = ag.GetTextValue("workTime");

            ZYXmlAjaxSend xs = new ZYXmlAjaxSend();
            #endregion

            #region 业务逻辑
            PatAppointmentInfoBll appointment = new PatAppointmentInfoBll(this.hisDataObj);
            // The first table for this doctor and workTime pair is sent as realCount. Both inputs
            // are forwarded without checks.
            DataTable result = appointment.SelectRealCountForDoc(docId, workTime).Tables[0];
            #endregion

            #region 页面
            xs.AddCollectParam("realCount", result);
            xs.Send(this.response);
            #endregion
        }
        /// <summary>
        /// 根据登录帐号查询医生Id
        /// </summary>
        private void GetDocId()
        {
            #region 页面
            ZYXmlAjaxGet ag = new ZYXmlAjaxGet(this.request);
            ZYXmlAjaxSend xs = new ZYXmlAjaxSend();


            #endregion

            #region 业务逻辑
            AppointmentDocInfoBll appointment = new AppointmentDocInfoBll(this.hisDataObj);
            // The id comes from the session's UserSysId and DeptId on hisDataObj, not from request
            // parameters. It is written as a bare string through SendString, not as a named param.
            string result = appointment.GetDocId(hisDataObj.UserSysId ,hisDataObj.DeptId);
            #endregion

            #region 页面
            xs.SendString(result, this.response);
            #endregion
        }
        /// <summary>
        /// 查询时间点最大数
        /// </summary>
        private void CountMax()
        {
            #region 页面
            ZYXmlAjaxGet ag = new ZYXmlAjaxGet(this.request);
            ZYXmlAjaxSend xs = new ZYXmlAjaxSend();
            string workTime = ag.GetTextValue("workTime");
            #endregion

            #region 业务逻辑
            PatAppointmentInfoBll appointment = new PatAppointmentInfoBll(this.hisDataObj);
            // CountMax already returns a DataTable, so no Tables[0] step is needed here. The
            // lookup is keyed only on workTime.
            DataTable result = appointment.CountMax(workTime);
            #endregion

            #region 页面
            xs.AddCollectParam("countMax", result);
            xs.Send(this.response);
            #endregion
        }
        /// <summary>
        /// 查询预约类型
        /// </summary>
        private void GetAppointType()
        {
            #region 页面
            ZYXmlAjaxGet ag = new ZYXmlAjaxGet(this.request);
            ZYXmlAjaxSend xs = new ZYXmlAjaxSend();
            #endregion

            #region 业务逻辑
            PatAppointmentInfoBll appointment = new PatAppointmentInfoBll(this.hisDataObj);
            DataSet ds = appointment.GetTypeOfAppointment();
            #endregion

            #region 页面
            StringBuilder sr = new StringBuilder();

            // Each row becomes one option, with AUTO_ID as the value and APPOINT_TYPE_NAME as the
            // text. The markup pattern matches GetAppointSource.
            foreach (DataRow dr in ds.Tables[0].Rows)
            {
                sr.Append("<option value = '" + dr["AUTO_ID"].ToString() + "'>" + dr["APPOINT_TYPE_NAME"].ToString() + "</option>");
            }
            xs.AddTextParam("result", sr.ToString());
            xs.Send(this.response);
            #endregion
        }
        #endregion
    }
}

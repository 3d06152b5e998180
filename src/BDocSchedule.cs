/*
 * Handles schedule AJAX requests for a page: the constructor reads the request's "para" value and
 * sends it to one of three private handlers. Each handler reads XML AJAX parameters with
 * ZYXmlAjaxGet, calls FDocSchedule with hisDataObj, and writes the reply with ZYXmlAjaxSend. All
 * the work happens while the object is being built, and an unknown para writes nothing.
 */
using System;
using System.Data;
using Common;
using ZYUtilTools;
using ZYARSDAL;
using System.Web;
using ARS = IXRANOR.ARS;

namespace IXRANOR
{
    /// <summary>
    /// 网站数据库访问组件：医生排班
    /// </summary>
    public class BDocSchedule : AbstractBound
    {
        /// <summary>
        /// Kept from the page at construction; the handlers are also given these same objects as
        /// arguments.
        /// </summary>
        private readonly HttpRequest request;
        private readonly HttpResponse response;

        public BDocSchedule(AbstractSubPage page)
            : base(page)
        {
            request = page.Request;
            response = page.Response;

            try
            {
                // HttpRequest.Params merges query string, form, cookie and server variables, so
                // para may arrive by any of these.
                switch (page.Request.Params["para"])
                {
                    case "SaveSchedule":
                        SaveSchedule(request, response);
                        break;
                    case "GetScheduleByDateAndDept":
                        GetScheduleByDateAndDept(request, response);
                        break;
                    case "GetDocListByHosAndDept":
                        GetDocListByHosAndDept(request, response);
                        break;

                }
            }
            catch (Exception ex)
            {
                ErrorLog.AddErrorLog("1", ex, GetType().Name);
                // The logged exception is not attached to the one rethrown, so callers only see
                // this generic message.
                throw new Exception("出现错误");
            }
        }

        /// <summary>
        /// 保存排班信息
        /// </summary>
        /// <param name="request">请求</param>
        /// <param name="response">响应</param>
        private void SaveSchedule(HttpRequest request, HttpResponse response)
        {
            var rx = new ZYXmlAjaxGet(request);
            var sx = new ZYXmlAjaxSend();
            string strDetailStr = rx.GetTextValue("detail");
            string startDate = rx.GetTextValue("startDate");
            string endDate = rx.GetTextValue("endDate");
            string deptStr = rx.GetTextValue("deptStr");

            bool flag = true;
            FDocSchedule bll = new FDocSchedule(this.hisDataObj);
            flag = bll.SaveSchedule(strDetailStr, startDate, endDate, deptStr);

            // The save result goes back as text: "1" for success, "0" otherwise.
            sx.AddTextParam("result", (flag == true) ? "1" : "0");
            sx.Send(response);
        }

        /// <summary>
        /// 根据时间段获取排班信息
        /// </summary>
        /// <param name="request">请求</param>
        /// <param name="response">响应</param>
        private void GetScheduleByDateAndDept(HttpRequest request, HttpResponse response)
        {
            var rx = new ZYXmlAjaxGet(request);
            var sx = new ZYXmlAjaxSend();
            string startDate = rx.GetTextValue("startDate");
            string endDate = rx.GetTextValue("endDate");
            string hosId = rx.GetTextValue("hosId");
            string deptId = rx.GetTextValue("deptId");

            FDocSchedule bll = new FDocSchedule(hisDataObj);

            DataSet ds = bll.GetScheduleByDateAndHosAndDept(startDate, endDate, hosId, deptId);

            // Only the first table of the returned DataSet is sent, under the name "detail".
            sx.AddCollectParam("detail", ds.Tables[0]);
            sx.Send(response);
        }

        /// <summary>
        /// 根据科室信息获取科室下的所有医生基本信息
        /// </summary>
        /// <param name="request">请求</param>
        /// <param name="response">响应</param>
        private void GetDocListByHosAndDept(HttpRequest request, HttpResponse response)
        {
            var rx = new ZYXmlAjaxGet(request);
            var sx = new ZYXmlAjaxSend();
            string deptId = rx.GetTextValue("deptId");

            FDocSchedule bll = new FDocSchedule(hisDataObj);

            // Only deptId is read from the request and passed to the lookup.
            DataSet ds = bll.GetDocInfoByHosAndDept(deptId);

            sx.AddCollectParam("detail", ds.Tables[0]);
            sx.Send(response);
        }



    }
}

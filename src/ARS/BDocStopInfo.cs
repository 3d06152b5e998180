/*
 * Handles the AJAX requests for doctors' clinic stops. The constructor reads the "para" request
 * value and runs one of four private handlers. Each handler reads its inputs through ZYXmlAjaxGet,
 * calls DocStopInfoBll with the inherited hisDataObj, and writes one reply to the response through
 * ZYXmlAjaxSend. The request and response are stored in fields before dispatch because the
 * handlers read only those fields. A "para" value that matches no case sends no reply.
 */
using System;
using System.Data;
using System.Web;

using Common;
using ZYUtilTools;
using ZYUtilTools.JsonTools;
using Model.AppointmentRegister;
using IXRANOR.ARS;
using ZYARSDAL;

namespace IXRANOR.ARS
{
    public class BDocStopInfo : AbstractBound
    {
        private readonly HttpRequest request;
        private readonly HttpResponse response;

        public BDocStopInfo(AbstractSubPage page)
            : base(page)
        {
            request = page.Request;
            response = page.Response;
            try
            {
                // The switch reads page.Request directly, so it works even though the fields were
                // set just before it.
                switch (page.Request.Params["para"])
                {
                    case "insertDocStop":
                        InsertDocStop();
                        break;
                    case "selDocStopNo":
                        SelDocStopNo();
                        break;
                    case "selDocStopInfo"://查询医生停诊信息
                        SelStopInfoByDeptId();
                        break;
                    case "setStateDocStop":
                        SetStateDocStop();
                        break;
                }
            }
            catch (Exception ex)
            {
                ErrorLog.AddErrorLog("1", ex, this.GetType().Name);
                throw new Exception("出现错误");
            }
        }

        /// <summary>
        /// 插入医生停诊信息
        /// </summary>
        private void InsertDocStop()
        {
            ZYXmlAjaxGet ajaxGet = new ZYXmlAjaxGet(request);
            ZYXmlAjaxSend ajaxSend = new ZYXmlAjaxSend();
            DocStopSeeInfo model = new DocStopSeeInfo();
            model.DocId = ajaxGet.GetTextValue("docId");//医生ID
            model.Invalid = 0;
            model.StopAmPm = 0;
            DocStopInfoBll docBll = new DocStopInfoBll(hisDataObj);
            string mydayS = ajaxGet.GetTextValue("stopDate");
            string myTypeS = ajaxGet.GetTextValue("stopType");
            // stopType "0" stops the morning at 08:00 and "1" stops the afternoon at 14:00. Any
            // other value, including empty, stops both halves and writes two rows for the same
            // date.
            if (myTypeS == "0")
            {
                model.StopTime = Convert.ToDateTime(mydayS + " 08:00:00");
            }
            else if (myTypeS == "1")
            {
                model.StopTime = Convert.ToDateTime(mydayS + " 14:00:00");
            }
            else
            {
                model.StopTime = Convert.ToDateTime(mydayS + " 08:00:00");
                // The morning row is inserted first; if it fails, the reply is 0 and the afternoon
                // is not stopped.
                if (!docBll.InsertDocStopInfo(model))
                {
                    ajaxSend.AddTextParam("result", "0");
                    ajaxSend.Send(response);
                    return;
                }
                model.StopTime = Convert.ToDateTime(mydayS + " 14:00:00");
            }
            // In the whole-day case this second insert is the afternoon row, and its result alone
            // decides the reply.
            bool flag = docBll.InsertDocStopInfo(model);
            ajaxSend.AddTextParam("result", flag ? "1" : "0");
            ajaxSend.Send(response);
        }

        /// <summary>
        /// Finds the stops for a doctor at the next occurrence of a weekly slot. The workTime tens
        /// digit is the weekday (1 to 7) and the ones digit is the half day, where 0 means 08:00
        /// and anything above 0 means 14:00.
        /// </summary>
        private void SelDocStopNo()
        {
            ZYXmlAjaxGet ajaxGet = new ZYXmlAjaxGet(request);
            ZYXmlAjaxSend ajaxSend = new ZYXmlAjaxSend();
            DocStopSeeInfo model = new DocStopSeeInfo();
            model.DocId = ajaxGet.GetTextValue("docId");//医生ID
            DocStopInfoBll docBll = new DocStopInfoBll(hisDataObj);
            string myWorkTime=ajaxGet.GetTextValue("workTime");
            int weekNum=Convert.ToInt32( System.DateTime.Now.DayOfWeek);
            System.DateTime dayNum=System.DateTime.Now;
            int workTimeI=Convert.ToInt32(myWorkTime);
            int weekNumI=workTimeI/10;
            int dayNumI=workTimeI%10;
            // DayOfWeek gives Sunday as 0, so it becomes 7 to match the Monday=1 to Sunday=7
            // numbering of workTime.
            if (weekNum == 0)
            { weekNum = weekNum + 7; }
            // A slot on today's weekday or earlier rolls into next week, so today's own weekday
            // lands 7 days ahead. On a Wednesday (3), workTime 21 adds 2+7-3=6 days and gives next
            // Tuesday at 14:00. workTime 50 adds 5-3=2 days and gives Friday at 08:00.
            if (weekNumI <= weekNum)
            {
                dayNum = dayNum.AddDays( weekNumI+7-weekNum);
            }
            else
            {
                dayNum = dayNum.AddDays( weekNumI - weekNum);
            }
            string workT = dayNum.ToString("yyyy-MM-dd");
            if (dayNumI > 0)
            {
                workT = workT + " 14:00:00";
            }
            else
            {
                workT = workT + " 08:00:00";
            }
            DateTime workD = Convert.ToDateTime(workT);
            model.StopTime = workD;
           // Only the first table of the result is sent back, under the name "re".
           DataTable dt= docBll.SelDocStopByDocTime(model).Tables[0];
           ajaxSend.AddCollectParam("re", dt);
            ajaxSend.Send(response);
        }
        /// <summary>
        /// 查询医生停诊信息
        /// </summary>
        private void SelStopInfoByDeptId()
        {
            ZYXmlAjaxGet ajaxGet = new ZYXmlAjaxGet(request);
            ZYXmlAjaxSend ajaxSend = new ZYXmlAjaxSend();
            string deptId = ajaxGet.GetTextValue("deptId");//科室Id
            DocStopInfoBll docStopBLL = new DocStopInfoBll(hisDataObj);
            // The same table is sent twice: whole as "re", and as a JSON string "docList" cut down
            // to the five listed columns. A null table gives a count of 0.
            DataTable dt = docStopBLL.SelStopInfoByDeptId(deptId).Tables[0];
            ajaxSend.AddCollectParam("re", dt);
            int count = dt == null ? 0 : dt.Rows.Count;
            string[] strFilter = { "AUTO_ID", "DOC_ID", "DOC_DESCRIPTION", "DOC_NAME", "STOP_DATE" };
            string strJson = SearchToJson.GetJosnString(count, dt, strFilter);
            ajaxSend.AddTextParam("docList", strJson);
            ajaxSend.Send(response);
        }
        /// <summary>
        /// 设置医生停诊信息
        /// </summary>
        private void SetStateDocStop()
        {
            ZYXmlAjaxGet ajaxGet = new ZYXmlAjaxGet(request);
            ZYXmlAjaxSend ajaxSend = new ZYXmlAjaxSend();
            string autoId = ajaxGet.GetTextValue("autoId");//医生停诊信息Id
            DocStopInfoBll docStopBLL = new DocStopInfoBll(hisDataObj);
            // The state is always set to "1" for the record with the given autoId. The reply is
            // "1" on success and "0" otherwise.
            bool flag = docStopBLL.SetStateForDocStop("1", autoId);
            ajaxSend.AddTextParam("result", flag ? "1" : "0");
            ajaxSend.Send(response);
        }
    }
}

/*
 * Serves the AJAX calls of a page that maintains appointment time slots, each with a name, start,
 * end, invalid flag and remark. The constructor reads the "para" request value and runs at most
 * one handler; a missing or unmatched value writes no reply. Each handler reads its fields from
 * the request and hands them to a FaceOutWatchSchedule built on the inherited hisDataObj. It
 * answers through ZYXmlAjaxSend: a success flag for saves and edits, and HTML table rows for the
 * listing.
 */
using System;
using System.Text;
using Common;
using ZYHISModel.OUT;
using ZYHISDAL.DICT;
using System.Data;
using System.Web;
using ZYARSDAL;
using ZYUtilTools;
using IXRANOR.COMM;
using IXRANOR.Security;

namespace IXRANOR
{
     /// <summary>
    /// 预约时间点
    /// </summary>
    public class BOutScheduleTimeSetting : AbstractBound
    {
        /// <summary>
        /// Kept as fields because the handlers take no parameters, so the constructor must assign
        /// them before it dispatches.
        /// </summary>
        HttpRequest request;
        HttpResponse response;

        public BOutScheduleTimeSetting(AbstractSubPage page)
              : base(page)
        {
            request = page.Request;
            response = page.Response;
            switch (page.Request.Params["para"])
            {
                case "SaveTimes":
                    SaveTimes();
                    break;
                case "GetAllTimes":
                    GetAllTimes();
                    break;
                case "EditTimes":
                    EditTimes();
                    break;
            }
        }

        public void SaveTimes()
        {
            ZYXmlAjaxGet ajaxGet = new ZYXmlAjaxGet(request);
            ZYXmlAjaxSend ajaxSend = new ZYXmlAjaxSend();
            string cycName = ajaxGet.GetTextValue("TimeName");
            string strTimeStart = ajaxGet.GetTextValue("TimeBegin");
            string endTime = ajaxGet.GetTextValue("TimeEnd");
            // Only the exact text "1" sets the flag; any other value, including an empty one,
            // saves it as false.
            bool isflagInvalid = ajaxGet.GetTextValue("flagInvalid") == "1" ? true : false;
            string remark = ajaxGet.GetTextValue("Remark");

            FaceOutWatchSchedule fs = new FaceOutWatchSchedule(this.hisDataObj);
            bool isflag = fs.SaveTimes(cycName, strTimeStart, endTime, isflagInvalid, remark);

            // The data layer's boolean becomes "1" or "0" in the success field, and no other
            // detail is sent back.
            if (isflag)
            {
                ajaxSend.AddTextParam("success", "1");
            }
            else
            {
                ajaxSend.AddTextParam("success", "0");
            }

            ajaxSend.Send(response);
        }

        public void GetAllTimes()
        {
            ZYXmlAjaxSend ajaxSend = new ZYXmlAjaxSend();
            FaceOutWatchSchedule fs = new FaceOutWatchSchedule(this.hisDataObj);
            DataSet ds = fs.GetAllTimes();
            StringBuilder allHtml = new StringBuilder();

            if (ds != null && ds.Tables[0].Rows.Count > 0)
            {
                foreach (DataRow dr in ds.Tables[0].Rows)
                {
                    // Each row's id is the CYCLE_ID, which lets the client handlers pointClick and
                    // EditThisTime tell which slot was clicked or double-clicked; the text fields
                    // are HTML-encoded.
                    allHtml.Append("<tr id='" + HttpUtility.HtmlEncode(dr["CYCLE_ID"].ToString()) + "' onclick='pointClick(this)' ondblclick='EditThisTime(this)'><td>" + HttpUtility.HtmlEncode(dr["CYCLE_NAME"].ToString()));
                    // Start and end are parsed again from their string form and shown as 24-hour
                    // time only, so any date part is dropped; text that does not parse as a date
                    // throws.
                    allHtml.Append("</td><td>" + Convert.ToDateTime(dr["CYCLE_START"].ToString()).ToString("HH:mm:ss"));
                    allHtml.Append("</td><td>" + Convert.ToDateTime(dr["CYCLE_END"].ToString()).ToString("HH:mm:ss"));
                    allHtml.Append("</td><td>" + HttpUtility.HtmlEncode(dr["FLAG_INVALID"].ToString()));
                    allHtml.Append("</td><td>" + HttpUtility.HtmlEncode(dr["REMARK"].ToString()));
                    allHtml.Append("</td></tr>");
                }
            }
            // With no rows, or a null data set, htmlStr is sent as an empty string.
            ajaxSend.AddTextParam("htmlStr", allHtml.ToString());
            ajaxSend.Send(response);
        }

        public void EditTimes()
        {
            ZYXmlAjaxGet ajaxGet = new ZYXmlAjaxGet(request);
            ZYXmlAjaxSend ajaxSend = new ZYXmlAjaxSend();
            // CycleId selects the record to update; text that is not a number throws a
            // FormatException before any data call is made.
            decimal cycleId = Convert.ToDecimal(ajaxGet.GetTextValue("CycleId"));
            string cycName = ajaxGet.GetTextValue("TimeName");
            string strTimeStart = ajaxGet.GetTextValue("TimeBegin");
            string endTime = ajaxGet.GetTextValue("TimeEnd");
            bool isflagInvalid = ajaxGet.GetTextValue("flagInvalid") == "1" ? true : false;
            string remark = ajaxGet.GetTextValue("Remark");


            FaceOutWatchSchedule fs = new FaceOutWatchSchedule(this.hisDataObj);
            bool isflag = fs.EditTimes(cycleId, cycName, strTimeStart, endTime, isflagInvalid, remark);

            if (isflag)
            {
                ajaxSend.AddTextParam("success", "1");
            }
            else
            {
                ajaxSend.AddTextParam("success", "0");
            }

            ajaxSend.Send(response);
        }
    }
}

/*
 * Serves the blacklist screens over XML Ajax. The constructor reads the request's "para" value and
 * runs the one matching handler. That handler reads its fields with ZYXmlAjaxGet, calls
 * BlackListBll with the page's hisDataObj, and writes the reply with ZYXmlAjaxSend. Two kinds of
 * record are handled: general limit entries, returned as HTML table rows or a True/False result,
 * and appointment blacklist entries keyed by ID number, phone and card, returned as JSON, a table,
 * or a "1"/"0" result with a message. Every handler relies on the request and response captured at
 * the start of the constructor.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Data;
using ZYARSDAL;
using ZYUtilTools;
using Common;
using Model.BlackList;
using IXRANOR.ARS;

namespace IXRANOR.BlackList
{
    public class BBlackList : AbstractBound
    {
        /// <summary>
        /// Captured from the page before dispatch; each handler reads its input from this request
        /// and replies through the response field below.
        /// </summary>
        private readonly System.Web.HttpRequest request;
        private readonly System.Web.HttpResponse response;

        public BBlackList(AbstractSubPage page)
            : base(page)
        {
            request = page.Request;
            response = page.Response;
            try
            {
                // A missing or unrecognised "para" value matches no case, so nothing is written to
                // the response and no error is raised.
                switch (page.Request.Params["para"])
                {
                    case "SelectBlackList"://查询黑名单
                        SelectBlackList();
                        break;
                    case "AddBlackList"://增加黑名单
                        AddBlackList();
                        break;
                    case "UpdateBlackList"://修改黑名单
                        UpdateBlackList();
                        break;
                    case "DeleteBlackList"://删除黑名单
                        // DeleteBLackList returns a bool, but the value is not used here; the
                        // client only sees the "result" text the method sends.
                        DeleteBLackList();
                        break;
                    case "InvalidBlackList"://作废黑名单
                        InvalidBlackList();
                        break;
                    case "SelectAppointmentBlacklist":
                        SelectAppointmentBlacklist();
                        break;
                    case "SelectBlacklistById":
                        SelectBlacklistById();
                        break;
                    case "DeleteAppointmentBlacklist":
                        DeleteAppointmentBlacklist();
                        break;
                    case "InsertAppointmentBlacklist":
                        InsertAppointmentBlacklist();
                        break;
                    case "UpdateAppointmentBlacklist":
                        UpdateAppointmentBlacklist();
                        break;
                }

            }
            catch (Exception ex)
            {
                // Any exception that escapes a handler is logged with this class's type name. An
                // example is a FormatException from int.Parse on a blank field. The exception is
                // then replaced by a new one carrying only a fixed message, so the original
                // details survive only in the error log.
                ErrorLog.AddErrorLog("1", ex, this.GetType().Name);
                throw new Exception("出现错误");
            }
        }

        /// <summary>
        /// 查询黑名单
        /// </summary>
        private void SelectBlackList()
        {
            ZYXmlAjaxGet zxag = new ZYXmlAjaxGet(this.request);
            ZYXmlAjaxSend zxas = new ZYXmlAjaxSend();
            IXRANOR.ARS.BlackListBll bll = new IXRANOR.ARS.BlackListBll(this.hisDataObj);
            StringBuilder sb = new StringBuilder();
            try
            {
                DataSet ds;
                // A "flag" of 0 loads every entry, and any other number filters by LimitItem and
                // Invalid. A non-numeric flag throws inside this try, so the client receives an
                // empty htmlStr rather than an error.
                int flag = int.Parse(zxag.GetTextValue("flag"));
                if (flag == 0)
                {
                    ds = bll.SelectBlackList();
                }
                else
                {
                    // The search text is wrapped in percent signs, the wildcard form of a contains
                    // match: "138" becomes "%138%".
                    string limitItem = "%" + zxag.GetTextValue("LimitItem") + "%";
                    int invalid = int.Parse(zxag.GetTextValue("Invalid"));
                    ds = bll.SelBlackListByLimitItemAndInvalid(limitItem, invalid);
                }
                foreach (DataRow dr in ds.Tables[0].Rows)
                {
                    string fontColor = "";
                    // FLAG_INVALID is compared by its string form, so only a value that prints as
                    // "True", as a .NET bool does, counts as voided; voided rows are drawn in red.
                    if (dr["FLAG_INVALID"].ToString() == "True")
                    {
                        fontColor = "red";
                    }
                    // The row id carries AUTO_ID, and so does the void link's value, so the page's
                    // DbClick and InvalidBlackList script functions can tell which entry the
                    // clicked element belongs to.
                    sb.Append("<tr id='" + dr["AUTO_ID"] + "' ondblclick='DbClick(this)' style='color:" + fontColor + "'>");
                    sb.Append("<td>" + System.Web.HttpUtility.HtmlEncode(dr["LIMIT_ITEM"].ToString()) + "</td>");
                    sb.Append("<td>" + dr["CREATE_TIME"] + "</td>");
                    sb.Append("<td>" + System.Web.HttpUtility.HtmlEncode(dr["CREATE_OPERATOR"].ToString()) + "</td>");
                    // Voided rows show their void time, and active rows leave that cell blank.
                    if (dr["FLAG_INVALID"].ToString() == "True")
                    {
                        sb.Append("<td>" + dr["INVALID_TIME"] + "</td>");
                    }
                    else
                    {
                        sb.Append("<td>" + "" + "</td>");
                    }
                    sb.Append("<td>" + System.Web.HttpUtility.HtmlEncode(dr["INVALID_OPERATOR"].ToString()) + "</td>");
                    // The status column shows 是 for voided entries and 否 for active ones.
                    sb.Append("<td>" + (dr["FLAG_INVALID"].ToString()=="True"?"是":"否") + "</td>");
                    // Only active rows get a void link, so a voided entry cannot be voided again
                    // from this table.
                    if (dr["FLAG_INVALID"].ToString() == "True")
                    {
                        sb.Append("<td>" + "" + "</td></tr>");
                    }
                    else
                    {
                        sb.Append("<td><a href='#' value='" + dr["AUTO_ID"] + "' onclick='InvalidBlackList(this)'>作废</a></td></tr>");
                    }
                }
            }
            catch (Exception ex)
            {
                ErrorLog.AddErrorLog("1", ex, GetType().Name);
                // On any failure the rows built so far are discarded, so the client gets an empty
                // htmlStr instead of a partial table.
                sb = new StringBuilder();
            }
            zxas.AddTextParam("htmlStr", sb.ToString());
            zxas.Send(this.response);
        }

        /// <summary>
        /// 增加黑名单
        /// </summary>
        public void AddBlackList()
        {
            ZYXmlAjaxGet zxag = new ZYXmlAjaxGet(this.request);
            ZYXmlAjaxSend zxas = new ZYXmlAjaxSend();
            BlackLists black = new BlackLists();
            // Numeric fields go through int.Parse. A blank or non-numeric LimitType, LimitWay or
            // Invalid throws and ends in the constructor's generic error.
            black.LimitType = int.Parse(zxag.GetTextValue("LimitType"));
            black.LimitItem = zxag.GetTextValue("LimitItem");
            black.LimitWay = int.Parse(zxag.GetTextValue("LimitWay"));
            black.FlagInvalid = int.Parse(zxag.GetTextValue("Invalid"));
            black.CreateOperator = zxag.GetTextValue("CreateOperator");
            black.InvalidOperator = zxag.GetTextValue("InvalidOperator");
            // Both timestamps are set to the current server time, whatever Invalid value was sent.
            black.CreateTime = DateTime.Now;
            black.InvalidTime = DateTime.Now;

            IXRANOR.ARS.BlackListBll bll = new IXRANOR.ARS.BlackListBll(this.hisDataObj);
            bool flag = bll.AddBlackList(black);

            // The result is bool.ToString(), so the client receives "True" or "False".
            zxas.AddTextParam("result", flag.ToString());
            zxas.Send(this.response);
        }

        /// <summary>
        /// 修改黑名单
        /// </summary>
        public void UpdateBlackList()
        {
            ZYXmlAjaxGet zxag = new ZYXmlAjaxGet(this.request);
            ZYXmlAjaxSend zxas = new ZYXmlAjaxSend();
            BlackLists black = new BlackLists();
            // AutoId selects the row to change. A blank or non-numeric value throws a
            // FormatException that reaches the constructor's catch.
            black.AutoId = decimal.Parse(zxag.GetTextValue("AutoId"));
            black.LimitType = int.Parse(zxag.GetTextValue("LimitType"));
            black.LimitItem = zxag.GetTextValue("LimitItem");
            black.LimitWay = int.Parse(zxag.GetTextValue("LimitWay"));
            black.FlagInvalid = int.Parse(zxag.GetTextValue("Invalid"));
            black.CreateOperator = zxag.GetTextValue("CreateOperator");
            black.InvalidOperator = zxag.GetTextValue("InvalidOperator");
            // CreateTime is reset to the current time on every update, as InvalidTime is.
            black.CreateTime = DateTime.Now;
            black.InvalidTime = DateTime.Now;

            IXRANOR.ARS.BlackListBll bll = new IXRANOR.ARS.BlackListBll(this.hisDataObj);
            bool flag = bll.UpdateBlackList(black);
            zxas.AddTextParam("result", flag.ToString());
            zxas.Send(this.response);
        }

        /// <summary>
        /// 删除黑名单
        /// </summary>
        /// <returns></returns>
        public bool DeleteBLackList()
        {
            ZYXmlAjaxGet zxag = new ZYXmlAjaxGet(this.request);
            ZYXmlAjaxSend zxas = new ZYXmlAjaxSend();
            // The id is parsed as int here, while the other handlers parse AutoId as decimal; an
            // id outside int range throws OverflowException.
            int autoId = int.Parse(zxag.GetTextValue("AutoId"));
            IXRANOR.ARS.BlackListBll bll = new IXRANOR.ARS.BlackListBll(this.hisDataObj);
            bool flag = bll.DeleteBLackList(autoId);
            zxas.AddTextParam("result", flag.ToString());
            zxas.Send(this.response);
            return flag;
        }

        /// <summary>
        /// 作废黑名单
        /// </summary>
        public void InvalidBlackList()
        {
            ZYXmlAjaxGet zxag = new ZYXmlAjaxGet(this.request);
            ZYXmlAjaxSend zxas = new ZYXmlAjaxSend();
            // Only AutoId, InvalidOperator and InvalidTime are filled; every other model field
            // keeps its default.
            BlackLists black = new BlackLists();
            black.AutoId = decimal.Parse(zxag.GetTextValue("AutoId"));
            black.InvalidOperator = zxag.GetTextValue("InvalidOperator");
            black.InvalidTime = DateTime.Now;

            IXRANOR.ARS.BlackListBll bll = new IXRANOR.ARS.BlackListBll(this.hisDataObj);
            bool flag = bll.InvalidBlackList(black);
            zxas.AddTextParam("result", flag.ToString());
            zxas.Send(this.response);
        }
        /// <summary>
        /// 根据身份证号码、卡号、手机 查询黑名单
        /// </summary>
        public void SelectAppointmentBlacklist()
        {
            ZYXmlAjaxGet xmlAjaxGet = new ZYXmlAjaxGet(this.request);
            ZYXmlAjaxSend xmlAjaxSend = new ZYXmlAjaxSend();
            BlackListBll blackBll = new BlackListBll(this.hisDataObj);
            string idnumber = xmlAjaxGet.GetTextValue("IDNumber");
            string phone = xmlAjaxGet.GetTextValue("Phone");
            string cardId = xmlAjaxGet.GetTextValue("CardId");
            DataTable dt = blackBll.GetAppointmentBlacklist(idnumber,phone,cardId);
            int totalCount;
            // A null table is reported as a total of zero, so the JSON still carries a count.
            if (dt==null)
                totalCount = 0;
            else
                totalCount = dt.Rows.Count;
            // Only these five columns are copied into the JSON.
            string[] arrFields = new string[]{"AUTO_ID","IDNUMBER","CARD_ID","PHONE","END_DATE"};
            string jsonStr = ZYUtilTools.JsonTools.SearchToJson.GetJosnString(totalCount, dt, arrFields);
            xmlAjaxSend.AddTextParam("List", jsonStr);
            xmlAjaxSend.Send(this.response);
        }
        /// <summary>
        /// 根据Id 查询黑名单
        /// </summary>
        public void SelectBlacklistById()
        {
            ZYXmlAjaxGet xmlAjaxGet = new ZYXmlAjaxGet(this.request);
            ZYXmlAjaxSend xmlAjaxSend = new ZYXmlAjaxSend();
            BlackListBll blackBll = new BlackListBll(this.hisDataObj);
            decimal autoId = decimal.Parse(xmlAjaxGet.GetTextValue("AutoId"));
            DataTable dt = blackBll.GetAppointmentBlacklistById(autoId);
            // The table is sent as a collection parameter, not as the JSON string
            // SelectAppointmentBlacklist builds.
            xmlAjaxSend.AddCollectParam("List", dt);
            xmlAjaxSend.Send(this.response);
        }
        /// <summary>
        /// 更改黑名单状态
        /// </summary>
        private void DeleteAppointmentBlacklist()
        {
            ZYXmlAjaxGet xmlAjaxGet = new ZYXmlAjaxGet(this.request);
            ZYXmlAjaxSend xmlAjaxSend = new ZYXmlAjaxSend();
            decimal autoId = decimal.Parse(xmlAjaxGet.GetTextValue("AutoId"));
            BlackListBll blackBll = new BlackListBll(this.hisDataObj);
            // The entry is voided through InvalidAppointmentBlacklist. The reply is "1" or "0",
            // not the True/False text of the general-entry handlers.
            bool isSuccess = blackBll.InvalidAppointmentBlacklist(autoId);
            xmlAjaxSend.AddTextParam("result", isSuccess ? "1" : "0");
            xmlAjaxSend.Send(this.response);
        }
        /// <summary>
        /// 新增 黑名单检测
        /// </summary>
        private void InsertAppointmentBlacklist()
        {
            ZYXmlAjaxGet xmlAjaxGet = new ZYXmlAjaxGet(this.request);
            ZYXmlAjaxSend xmlAjaxSend = new ZYXmlAjaxSend();
            string idNumber = xmlAjaxGet.GetTextValue("IDNumber");
            string phone = xmlAjaxGet.GetTextValue("Phone");
            string cardId = xmlAjaxGet.GetTextValue("CardId");
            string endDate = xmlAjaxGet.GetTextValue("EndDate");

            Model.AppointmentBlacklist model = new Model.AppointmentBlacklist();
            model.IDNumber = idNumber;
            model.Phone = phone;
            model.CardId = cardId;
            // An empty EndDate means a permanent entry, stored as the first day of the year ten
            // years ahead: a request made in year Y gets the start of year Y+10. A non-empty value
            // goes through Convert.ToDateTime with the server's culture and throws if it cannot be
            // parsed.
            if (!string.IsNullOrEmpty(endDate))//如果前台传的是null 表示永久加入黑名单
            {
                model.EndDate = Convert.ToDateTime(endDate);
            }
            else
            {
                model.EndDate = DateTime.Parse(DateTime.Now.AddYears(10).Year + "-01-01");
            }
            BlackListBll bllBlack = new BlackListBll(this.hisDataObj);
            bool flag = false;
            string messge = "";
            // A false result from CheckBlacklist is treated as "already listed" and the insert is
            // skipped. Only when the check passes is the row inserted.
            flag = bllBlack.CheckBlacklist(model);
            if (!flag)
            {
                messge = "预约黑名单中已存在信息！";
            }
            else
            {
                flag = bllBlack.InsertAppointmentBlacklist(model);
                if (!flag)
                {
                    messge = "保存失败！";
                }
            }

            // The client gets "1" with an empty message on success, or "0" with the duplicate or
            // save-failure text. The message key is spelled "messge" and must be read under that
            // name.
            xmlAjaxSend.AddTextParam("result", flag ? "1" : "0");
            xmlAjaxSend.AddTextParam("messge", messge);
            xmlAjaxSend.Send(this.response);
        }
        /// <summary>
        /// 修改 黑名单检测
        /// </summary>
        private void UpdateAppointmentBlacklist()
        {
            ZYXmlAjaxGet xmlAjaxGet = new ZYXmlAjaxGet(this.request);
            ZYXmlAjaxSend xmlAjaxSend = new ZYXmlAjaxSend();
            string autoId = xmlAjaxGet.GetTextValue("AutoId");
            string idNumber = xmlAjaxGet.GetTextValue("IDNumber");
            string phone = xmlAjaxGet.GetTextValue("Phone");
            string cardId = xmlAjaxGet.GetTextValue("CardId");
            string endDate = xmlAjaxGet.GetTextValue("EndDate");

            Model.AppointmentBlacklist model = new Model.AppointmentBlacklist();
            // AutoId is parsed as decimal and throws on blank or non-numeric input.
            model.AutoId = decimal.Parse(autoId);
            model.IDNumber = idNumber;
            model.Phone = phone;
            model.CardId = cardId;
            if (!string.IsNullOrEmpty(endDate))//如果前台传的是null 表示永久加入黑名单
            {
                model.EndDate = Convert.ToDateTime(endDate);
            }
            else
            {
                model.EndDate = DateTime.Parse(DateTime.Now.AddYears(10).Year+"-01-01");
            }
            BlackListBll bllBlack = new BlackListBll(this.hisDataObj);
            bool flag = false;
            string messge = "";
            // Unlike the insert handler, no CheckBlacklist call comes before the update; the
            // message is set only when the update reports failure.
            flag = bllBlack.UpdateAppointmentBlacklist(model);
            if (!flag)
            {
                messge = "修改失败！";
            }

            xmlAjaxSend.AddTextParam("result", flag ? "1" : "0");
            xmlAjaxSend.AddTextParam("messge", messge);
            xmlAjaxSend.Send(this.response);
        }
    }
}

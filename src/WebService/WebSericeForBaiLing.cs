/*
 * Calls three HTTP services for real-name verification, card-number lookup and appointment
 * prepayment, with addresses read from ARS configuration when the object is built. Each call puts
 * its parameters in the URL query string, sends a POST with an empty JSON-typed body and returns
 * the raw reply text. On any failure the error is logged and the caller receives the fixed JSON
 * string with an empty result array and success false, so callers must check that flag rather than
 * catch exceptions.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using ZYUtilTools;
using System.Web;
using System.Security.Principal;
using ZYARSDAL;
using ZYHISBLLComm.ARS;

namespace IXRANOR.WebService
{
    /// <summary>
    /// 百灵实名认证 调用验证
    /// </summary>
    public class WebSericeForBaiLing : Common.AbstractBLL
    {

        /// <summary>
        /// Both constructors load the three service addresses before any request method can use
        /// them.
        /// </summary>
        public WebSericeForBaiLing(ZYUtilTools.HISDataObj hisDataObj)
            : base(hisDataObj)
        {
            LoadWebSericeURL();
        }
        public WebSericeForBaiLing(ZYUtilTools.ITransfer transfer, ZYUtilTools.HISDataObj hisDataObj)
            : base(transfer, hisDataObj)
        {
            LoadWebSericeURL();
        }

        //百灵实名认证请求地址
        public string WebSericeURLGetPatInfo { get; set; }

        /// <summary>
        /// 百灵获得就诊卡号请求地址
        /// </summary>
        public string WebSericeURLGetPatCard { get; set; }

        /// <summary>
        /// 百灵就诊预付款请求地址
        /// </summary>
        public string WebSericeURLAppRegPay { get; set; }

        private void LoadWebSericeURL()
        {
            // All three come from config; the prepayment address written here is used when its setting is empty.
            WebSericeURLGetPatInfo = ConfigARS.GetConfigValueForValue("AppointmentConfig", "GetPatInfoWebSericeURL");
            WebSericeURLGetPatCard = ConfigARS.GetConfigValueForValue("AppointmentConfig", "GetPatCardWebSericeURL");
            WebSericeURLAppRegPay = ConfigARS.GetConfigValueForValue("AppointmentConfig", "AppRegPayWebSericeURL");
            // Only the prepayment address has a built-in fallback, and only an empty value
            // triggers it; the other two addresses stay empty when unconfigured, and requests to
            // them then fail into the catch.
            if (WebSericeURLAppRegPay == "")
            {
                WebSericeURLAppRegPay = "http://203.0.113.29:8080/imessage/wechat/pay/pay.html";
            }
        }

        /// <summary>
        ///百灵微信接口实名认证
        /// </summary>
        /// usersUserId:  String	请求微信百灵用户表主键
        /// usersUserCode:用户openid	String	请求微信百灵用户表主键
        /// hospitalCode: 医院标识		String	医院标识
        /// <returns>result 数据类型为 List 
        /// 返回成 List 中的 Map集合 字段 login_name 患者卡号  pcard_covert 身份卡号</returns>
        public string GetPatInfo(string userId, string userCode, string hospitalCode)
        {
            // Returned unchanged whenever any step below fails, so the caller always gets a JSON
            // string.
            string strResult = "{\"result\":[],\"success\":false}";
            try
            {
                string RequestXML = "";
                // Example: userId u1, userCode c1 and hospitalCode h1 give
                // ?userId=u1&userCode=c1&hospitalCode=h1, appended to the configured address.
                string strUrlToGet = "?userId=" + userId + "&userCode=" + userCode + "&hospitalCode=" + hospitalCode ?? "";

                System.Net.WebRequest WebRequestData = System.Net.WebRequest.Create(WebSericeURLGetPatInfo + strUrlToGet);
                string method = "POST";
                if (method == "POST")
                {
                    WebRequestData.Method = "POST";
                    WebRequestData.ContentType = "application/json;charset=UTF-8";
                    // Opening and closing the request stream without writing sends a POST with an
                    // empty body; all parameters travel in the URL.
                    System.IO.Stream newStream = WebRequestData.GetRequestStream();
                    newStream.Close();
                }
                else
                {
                    WebRequestData.Method = "GET";
                }

                // GetResponse throws on connection failures and on HTTP error statuses, which
                // lands in the catch and keeps the default result.
                System.Net.WebResponse WebResponseInfo = WebRequestData.GetResponse();
                System.IO.Stream responseStream = WebResponseInfo.GetResponseStream();
                System.IO.StreamReader responseStreamRead = new System.IO.StreamReader(responseStream);
                // The reply is returned as text without parsing; closing the response, its stream
                // and the reader afterwards frees the connection.
                strResult = responseStreamRead.ReadToEnd();
                WebResponseInfo.Close();
                responseStream.Close();
                responseStreamRead.Close();
            }
            catch (Exception err)
            {
                ZYARSDAL.ErrorLog.AddErrorLog("", err, "GetPatInfo");
            }
            return strResult;
        }

        /// <summary>
        ///百灵微信接口获得就诊卡号
        /// </summary>
        /// usersPatientId :  String	请求微信百灵用户表主键
        /// hospitalCode: 医院标识		String	医院标识
        /// <returns>result 数据类型为 String  字段 hisCardno 就诊卡号</returns>
        public string GetPatCard(string usersPatientId, string hospitalCode)
        {
            // Returned unchanged whenever any step below fails.
            string strResult = "{\"result\":[],\"success\":false}";
            try
            {
                string RequestXML = "";
                // Example: usersPatientId p1 and hospitalCode h1 give
                // ?usersPatientId=p1&hospitalCode=h1 after the configured card-lookup address.
                string strUrlToGet = "?usersPatientId=" + usersPatientId + "&hospitalCode=" + hospitalCode ?? "";

                System.Net.WebRequest WebRequestData = System.Net.WebRequest.Create(WebSericeURLGetPatCard + strUrlToGet);
                string method = "POST";
                if (method == "POST")
                {
                    WebRequestData.Method = "POST";
                    WebRequestData.ContentType = "application/json;charset=UTF-8";
                    // As in GetPatInfo, the body stays empty and the parameters go only in the
                    // URL.
                    System.IO.Stream newStream = WebRequestData.GetRequestStream();
                    newStream.Close();
                }
                else
                {
                    WebRequestData.Method = "GET";
                }

                System.Net.WebResponse WebResponseInfo = WebRequestData.GetResponse();
                System.IO.Stream responseStream = WebResponseInfo.GetResponseStream();

                System.IO.StreamReader responseStreamRead = new System.IO.StreamReader(responseStream);
                strResult = responseStreamRead.ReadToEnd();
                WebResponseInfo.Close();
                responseStream.Close();
                responseStreamRead.Close();
            }
            catch (Exception err)
            {
                // The failure is logged under this method's name and the default false-success
                // JSON is returned.
                ZYARSDAL.ErrorLog.AddErrorLog("", err, "GetPatCard");
            }
            return strResult;
        }

        /// <summary>
        ///百灵微信预约挂号就诊预付款
        /// </summary>
        /// hospitalCode: 医院标识标识
        /// OutPatId :  String	HIS系统就诊卡编码
        /// Amount:  String	收费金额 不收费为“0.01”
        /// DocSysId:  String	看病医生编号
        /// DeptId:  String	挂号科室编号
        /// RegisterClassId:  String	医生预约时间点ID
        /// ArsRegisterId:  String	挂号记录编号
        /// RegisterTime:  Datetime	预约就诊时间	
        /// PageUrl :  String	服务端调用javascript的路径和名称（回调函数路径）
        /// <returns>result 数据类型为 String ""成功</returns>
        public string RegisterPayByAppointment(string hospitalCode, string OutPatId, string Amount, string DocSysId, string DeptId, string RegisterClassId, DateTime RegisterTime,
            string ArsRegisterId, string PageUrl)
        {
            // Returned unchanged whenever any step below fails, including a failure to reach the
            // prepayment service.
            string strResult = "{\"result\":[],\"success\":false}";
            try
            {
                string RequestXML = "";

                System.Text.StringBuilder strBuPara = new System.Text.StringBuilder();
                // The payload uses single quotes and keeps a trailing comma before the closing
                // brace. It goes URL-encoded in the JSON query parameter, so the receiving service
                // must accept that form.
                strBuPara.Append("{");
                strBuPara.Append("'hospitalCode':'" + hospitalCode + "',");
                // flag is always yygh for this call, whatever the other arguments.
                strBuPara.Append("'flag':'yygh',");
                strBuPara.Append("'Amount':'" + Amount + "',");
                strBuPara.Append("'OutPatId':'" + OutPatId + "',");
                strBuPara.Append("'DocSysId':'" + DocSysId + "',");
                strBuPara.Append("'DeptId':'" + DeptId + "', ");
                strBuPara.Append("'RegisterClassId':'" + RegisterClassId + "',");
                strBuPara.Append("'ArsRegisterId':'" + ArsRegisterId + "',");
                // HH gives a 24-hour clock, as in the format example beside it.
                strBuPara.Append("'RegisterTime':'" + RegisterTime.ToString("yyyy-MM-dd HH:mm:ss") /*时间格式 2015-10-15 16:20:15 */ + "',");
                strBuPara.Append("'PageUrl':'" + PageUrl + "',");
                strBuPara.Append("}");
                // EscapeDataString percent-encodes the whole payload, so braces, quotes, spaces
                // and colons survive as one JSON query value.
                string strUrlToGet = "?JSON=" + Uri.EscapeDataString(strBuPara.ToString());

                System.Net.WebRequest WebRequestData = System.Net.WebRequest.Create(WebSericeURLAppRegPay + strUrlToGet);
                string method = "POST";
                if (method == "POST")
                {
                    WebRequestData.Method = "POST";
                    WebRequestData.ContentType = "application/json;charset=UTF-8";
                    System.IO.Stream newStream = WebRequestData.GetRequestStream();
                    // Again an empty body; the service reads everything from the JSON query
                    // parameter.
                    newStream.Close();
                }
                else
                {
                    WebRequestData.Method = "GET";
                }

                System.Net.WebResponse WebResponseInfo = WebRequestData.GetResponse();
                System.IO.Stream responseStream = WebResponseInfo.GetResponseStream();

                System.IO.StreamReader responseStreamRead = new System.IO.StreamReader(responseStream);
                strResult = responseStreamRead.ReadToEnd();
                WebResponseInfo.Close();
                responseStream.Close();
                responseStreamRead.Close();
            }
            catch (Exception err)
            {
                // The failure is logged under this method's name and the default false-success
                // JSON is returned.
                ZYARSDAL.ErrorLog.AddErrorLog("", err, "RegisterPayByAppointment");
            }
            return strResult;
        }



    }



}

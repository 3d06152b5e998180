/*
 * Sends SMS messages either to an HTTP SMS service or through a hospital stored procedure, chosen
 * by configuration at send time. MessageSend first writes an audit row via AddSmsMessageSend,
 * which gathers request details, the client IP and a MAC address found by ARP; MessageSendTomorrow
 * skips that row. For the HTTP route the JSON body rides as async state on a BeginInvoke of the
 * Print delegate, and CallbackMethod posts it to the configured address. Errors in the audit and
 * in the callback are logged, not thrown.
 */
using System;
using System.Text;
using ZYUtilTools;
using System.Data;
using System.Web;
using System.Security.Principal;
using System.Runtime.InteropServices;
using ZYARSDAL;
using ZYHISBLLComm.ARS;

namespace IXRANOR.WebService
{
    public class WebSericeForSMS : Common.AbstractBLL
    {
        #region DBImport
        /// <summary>
        /// Iphlpapi.dll发送ARP包
        /// </summary>
        /// <param name="dest"></param>
        /// <param name="host"></param>
        /// <param name="mac"></param>
        /// <param name="length"></param>
        /// <returns></returns>
        [DllImport("Iphlpapi.dll")]
        private static extern int SendARP(Int32 dest, Int32 host, ref Int64 mac, ref Int32 length);
        /// <summary>
        /// Ws2_32dll,ip地址转换 格式转换 *("x.x.x.x")转为Int32型
        /// </summary>
        /// <param name="ip">x.x.x.x格式的ip</param>
        /// <returns></returns>
        [DllImport("Ws2_32.dll")]
        private static extern Int32 inet_addr(string ip);
        #endregion

        public WebSericeForSMS(ZYUtilTools.HISDataObj hisDataObj)
            : base(hisDataObj)
        {
            // Both constructors load the SMS service address, so it is set before any send.
            LoadWebSericeURL();
        }
        public WebSericeForSMS(ZYUtilTools.ITransfer transfer, ZYUtilTools.HISDataObj hisDataObj)
            : base(transfer, hisDataObj)
        {
            LoadWebSericeURL();
        }

        private void LoadWebSericeURL()
        {
            // Every HTTP send made by CallbackMethod goes to this address.
            webPageRequestURL = ConfigARS.GetConfigValueForValue("AppointmentConfig", "SMSWebSericeURLForBL");

        }

        //短信服务请求地址
        public string webPageRequestURL { get; set; }

        /// <summary>
        /// Returns an empty string and ignores Num; it only gives BeginInvoke something to run so
        /// that CallbackMethod fires with the JSON as state.
        /// </summary>
        public string Print(int Num)
        {
            return "";
        }
        /// <summary>
        /// 发送消息的json格式
        /// </summary>
        public string JSON_MessageSend { get; set; }

        /// <summary>
        /// 发送短信消息
        /// </summary>
        /// <param name="telPhone">手机号码</param>
        /// <param name="message">短信内容</param>
        public void MessageSend(string telPhone, string message,  int source, string Memo, string RegisterId)
        {
            #region 写一条短信记录（审计）
            // The audit row is written before routing and before any send result is known;
            // AddSmsMessageSend logs its own errors, so a failed audit does not stop the message.
            AddSmsMessageSend(telPhone, message, source, Memo, RegisterId);
            #endregion

            string IsInHospitalSMSServices = ConfigARS.GetConfigValueForValue("AppointmentConfig", "InHospitalSMSServices");
            // An empty or null setting counts as 0 and selects the HTTP service; any other value
            // selects the stored procedure.
            IsInHospitalSMSServices = (IsInHospitalSMSServices == "" || IsInHospitalSMSServices == null) ? "0" : IsInHospitalSMSServices;
            if (IsInHospitalSMSServices == "0")
            {
                try
                {
                    // The phone number and message are written as JSON strings. The body is handed to
                    // the callback with this call, so overlapping sends on one object each post their own.
                    JSON_MessageSend = "{\"phoneNo\":" + Newtonsoft.Json.JsonConvert.ToString(telPhone) + ",\"message\":" + Newtonsoft.Json.JsonConvert.ToString(message) + "}";
                    PrintDel del = new PrintDel(this.Print);
                    // BeginInvoke returns at once; HTTP failures show up only in the error log,
                    // not to the caller.
                    IAsyncResult objResult = del.BeginInvoke(100, new AsyncCallback(CallbackMethod), JSON_MessageSend);
                }
                catch (Exception e)
                {
                    // Only errors raised while building the JSON or starting the async call reach
                    // here, and they are rethrown with the message alone.
                    throw new Exception(e.Message);
                }
            }
            else
            {
                // The stored procedure name also comes from config; when it is empty, neither
                // route sends anything and no error is raised.
                string SpName = ConfigARS.GetConfigValueForValue("SpExecInHospitalInsertAppointmentSMS", "SPName");
                if (SpName != "")
                {
                    ZYHISBLLComm.ARS.AppointmentBL aptBll = new ZYHISBLLComm.ARS.AppointmentBL(hisDataObj);
                    // Phone number and text are handed to the procedure as given; the JSON body is
                    // not built on this route.
                    aptBll.ExecInHospitalInsertAppointmentSMS(SpName, telPhone, message);
                }
            }
        }

        /// <summary>
        /// 发送明天的取号短信
        /// </summary>
        /// <param name="telPhone"></param>
        /// <param name="message"></param>
        /// <param name="source"></param>
        /// <param name="Memo"></param>
        /// <param name="RegisterId"></param>
        public void MessageSendTomorrow(string telPhone, string message, int source, string Memo, string RegisterId)
        {
            // Same routing and JSON as MessageSend, but no audit row is written for these
            // messages.
            string IsInHospitalSMSServices = ConfigARS.GetConfigValueForValue("AppointmentConfig", "InHospitalSMSServices");
            IsInHospitalSMSServices = (IsInHospitalSMSServices == "" || IsInHospitalSMSServices == null) ? "0" : IsInHospitalSMSServices;
            if (IsInHospitalSMSServices == "0")
            {
                try
                {
                    JSON_MessageSend = "{\"phoneNo\":" + Newtonsoft.Json.JsonConvert.ToString(telPhone) + ",\"message\":" + Newtonsoft.Json.JsonConvert.ToString(message) + "}";
                    PrintDel del = new PrintDel(this.Print);
                    IAsyncResult objResult = del.BeginInvoke(100, new AsyncCallback(CallbackMethod), JSON_MessageSend);
                }
                catch (Exception e)
                {
                    throw new Exception(e.Message);
                }
            }
            else
            {
                string SpName = ConfigARS.GetConfigValueForValue("SpExecInHospitalInsertAppointmentSMS", "SPName");
                if (SpName != "")
                {
                    ZYHISBLLComm.ARS.AppointmentBL aptBll = new ZYHISBLLComm.ARS.AppointmentBL(hisDataObj);
                    aptBll.ExecInHospitalInsertAppointmentSMS(SpName, telPhone, message);
                }
            }
        }
        /// <summary>
        /// Matches Print, so BeginInvoke and EndInvoke on it drive the async send.
        /// </summary>
        public delegate string PrintDel(int Num);

        /// <summary>
        /// Runs on a thread-pool thread after Print finishes; EndInvoke is called to complete the
        /// async call even though its result is not used.
        /// </summary>
        public void CallbackMethod(IAsyncResult ar)
        {
            try
            {
                PrintDel del = (PrintDel)((System.Runtime.Remoting.Messaging.AsyncResult)ar).AsyncDelegate;
                string XMLResult = del.EndInvoke(ar);
                // Uses the JSON of the send call that started this callback.
                byte[] postBytes = System.Text.Encoding.GetEncoding("utf-8").GetBytes((string)ar.AsyncState);

                // The address is read from the object when the callback runs, not when the send
                // was started.
                System.Net.WebRequest WebRequestData = System.Net.WebRequest.Create(webPageRequestURL);
                string method = "POST";
                if (method == "POST")
                {
                    WebRequestData.Method = "POST";
                    WebRequestData.ContentType = "application/json;charset=UTF-8";

                    System.IO.Stream newStream = WebRequestData.GetRequestStream();
                    // Writes the UTF-8 JSON as the body before GetResponse, which is what sends
                    // the request.
                    newStream.Write(postBytes, 0, postBytes.Length);
                    newStream.Close();
                }
                else
                {
                    WebRequestData.Method = "GET";
                }

                //发送请求并获取相应回应数据
                System.Net.WebResponse WebResponseInfo = WebRequestData.GetResponse();
                //直到request.GetResponse()程序才开始向目标网页发送Post请求
                System.IO.StreamReader responseStreamRead = new System.IO.StreamReader(WebResponseInfo.GetResponseStream(), System.Text.Encoding.Default);
                // The reply is read but not used further; closing the response frees the
                // connection.
                string html = responseStreamRead.ReadToEnd();
                WebResponseInfo.Close();
            }
            catch (Exception e)
            {
                // The log entry carries the JSON body, so it holds the phone number and text
                // together with the exception.
                ErrorLog.AddErrorLog("CallbackMethod", (string)ar.AsyncState + "||" + e, GetType().Name);
            }//页面调用其他公用方法时异常不做处理
        }

        /// <summary>
        /// Writes one audit row per message, recording phone, text, source, memo, register id and a
        /// SysMemo string describing the calling request.
        /// </summary>
        public void AddSmsMessageSend(string telPhone, string message, int source, string Memo, string RegisterId)
        {
            try
            {
                // Needs a current HTTP request; outside one this access fails, the catch logs it
                // and no row is written.
                HttpRequest request = HttpContext.Current.Request;
                IPrincipal IP = System.Web.HttpContext.Current.User;
                string strAddMesInsert = "";
                // SysMemo is a run of brace-wrapped fields, for example
                // {HttpMethod:POST}{UserHostName:...}{Url:...}{Name:...}, later followed by
                // HostName, userip and mac_dest.
                strAddMesInsert = strAddMesInsert + "{HttpMethod:" + request.HttpMethod + "}";
                strAddMesInsert = strAddMesInsert + "{UserHostName:" + request.UserHostName + "}";
                strAddMesInsert = strAddMesInsert + "{Url:" + request.Url + "}";
                strAddMesInsert = strAddMesInsert + "{Name:" + IP.Identity.Name + "}";
                string clientHostName = "";
                try
                {
                    strAddMesInsert = strAddMesInsert + "{HostName:" + clientHostName + "}";
                }
                catch (Exception e)
                {
                    strAddMesInsert = strAddMesInsert + "{HostName:未获取到}";
                }
                string userip = request.UserHostAddress;

                //获取客户端的源IP地址
                string userIPs = (request.UserHostAddress).ToString().Trim();
                // inet_addr turns the dotted client address into the 32-bit form SendARP takes.
                Int32 dest = inet_addr(userIPs);
                Int32 host = inet_addr("");
                //开辟一个long型的缓冲区
                Int64 macinfo = new Int64();
                Int32 len = 6;
                //发送ARP包
                int res = SendARP(dest, 0, ref macinfo, ref len);
                // Hex formatting drops leading zeros, hence the padding to 12 digits that follows;
                // a value of 0 becomes 000000000000.
                string macSrc = macinfo.ToString("X");
                if (macSrc == "0")
                {
                    if (userip == "127.0.0.1")
                    {
                    }
                    else
                    {
                    }
                }
                //对截取的MAC地址加前导0
                for (; macSrc.Length < 12; macSrc = macSrc.Insert(0, "0")) ;
                //存储得到的MAC地址,用户处理MAC的格式

                string mac = "";
                // Reads even positions 0 to 10 as byte pairs and puts each in front, which
                // reverses the order of the bytes in the Int64: 5E4D3C2B1A00 becomes
                // 00-1A-2B-3C-4D-5E; a failed lookup gives 00-00-00-00-00-00.
                for (int i = 0; i < 11; i++)
                {
                    if (i % 2 == 0)
                    {
                        if (i == 10)
                        {
                            mac = mac.Insert(0, macSrc.Substring(i, 2));
                        }
                        else
                        {
                            mac = "-" + mac.Insert(0, macSrc.Substring(i, 2));
                        }
                    }
                }

                strAddMesInsert = strAddMesInsert + "{userip:" + userip + "}";
                strAddMesInsert = strAddMesInsert + "{mac_dest:" + mac + "}";
                Model.EVENT.SmsMessageSend modelSend = new Model.EVENT.SmsMessageSend();
                modelSend.TelPhone = telPhone;
                modelSend.SmsMessage = message;
                // The timestamp comes from the HIS clock, not the web server clock.
                modelSend.CreateTime = this.hisDataObj.DateTimeNow;
                modelSend.Source = source;
                modelSend.Ip = request.UserHostAddress;
                modelSend.SysMemo = strAddMesInsert;
                modelSend.Memo = Memo;
                modelSend.RegisterId = RegisterId;
                // The row is inserted through the IRealAppoint data layer obtained for the current
                // transfer.
                ZYARSDAL.ARS.IRealAppoint dal = GetDALInstance<ZYARSDAL.ARS.IRealAppoint>(transfer);
                bool result = dal.InsertSmsMessageSend(modelSend);

            }
            catch (Exception e)
            {
                // Any audit failure is logged here and swallowed, so MessageSend continues to
                // route the message.
                ErrorLog.AddErrorLog("InsertSmsMessageSend", e, GetType().Name);
            }
        }
    }
}

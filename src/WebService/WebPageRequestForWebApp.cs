/*
 * Loads web-app endpoint addresses from ARS configuration when constructed and pushes JSON
 * messages to the push-message address without blocking the caller.
 * SetRequsetJsonToWebAppForOutTriage starts the Print delegate asynchronously with the push
 * address as its argument and the JSON as async state. CallbackMethod then ends that call to get
 * the address back, POSTs the JSON as UTF-8 and reads the reply. Failures on either side are
 * logged rather than thrown. The nested WebPageResponseJson reads single keys out of a JSON reply
 * string.
 */
using System;
using System.Text;
using ZYUtilTools;
using Common;
using ZYARSDAL;
using System.Net;
using System.IO;


namespace IXRANOR.WebService
{
    public class WebPageRequestForWebApp : AbstractBLL
    {
        public WebPageRequestForWebApp(ZYUtilTools.HISDataObj hisDataObj)
            : base(hisDataObj)
        {
            // Both constructors load the addresses the same way, so the properties are filled
            // before any method can run.
            LoadWebPageRequest();
        }
        public WebPageRequestForWebApp(ITransfer transfer, ZYUtilTools.HISDataObj hisDataObj)
            : base(transfer, hisDataObj)
        {
            LoadWebPageRequest();
        }

        /// <summary>
        /// Of the four addresses read here, only PushMessageUrl is used by methods of this class;
        /// the others are exposed as properties for callers.
        /// </summary>
        private void LoadWebPageRequest()
        {
            //代替叫号屏系统请求
            OutCallScreenRequestPageUrl = ConfigARS.GetConfigValueForValue("O2OPcWebAppConfig", "OutCallScreenRequestPageUrl");

            //呼叫挂号人 请求
            MzOrderSignRequestPageUrl = ConfigARS.GetConfigValueForValue("O2OPcWebAppConfig", "MzOrderSignRequestPageUrl");

            //门诊分诊台呼叫挂号人url
            OutTriageRequestPageUrl = ConfigARS.GetConfigValueForValue("O2OPcWebAppConfig", "OutTriageRequestPageUrl");

            //门诊推送网易消息地址
            PushMessageUrl = ConfigARS.GetConfigValueForValue("ExchangeDateWangYi", "pushMessageUrl");
        }

        #region 属性
        /// <summary>
        /// 代替叫号屏系统请求 Url
        /// </summary>
        public string OutCallScreenRequestPageUrl { get; set; }
        /// <summary>
        /// 呼叫挂号人 请求 Url
        /// </summary>
        public string MzOrderSignRequestPageUrl { get; set; }
        /// <summary>
        /// 门诊allin1 系统 请求 Url
        /// </summary>
        public string OutTriageRequestPageUrl { get; set; }

        /// <summary>
        /// 门诊推送网易消息地址
        /// </summary>
        public string PushMessageUrl { set; get; }
        /// <summary>
        /// 门诊推送网易消息
        /// </summary>
        public string PJsonStr { set; get; }
        #endregion


        /// <summary>
        /// Returns its argument unchanged; it exists to be run through PrintDel.BeginInvoke so the
        /// URL comes back to CallbackMethod through EndInvoke.
        /// </summary>
        public string Print(string webUrl)
        {
            return webUrl;
        }
        public delegate string PrintDel(string webUrl);
        /// <summary>
        /// Runs on a thread-pool thread once Print finishes, so nothing it does can report back to
        /// the original caller except through the error log.
        /// </summary>
        public void CallbackMethod(IAsyncResult ar)
        {
            try
            {

                // The delegate comes back through the AsyncResult and must be passed to EndInvoke to
                // finish the async call; AsyncState carries the JSON of this call.
                PrintDel del = (PrintDel)((System.Runtime.Remoting.Messaging.AsyncResult)ar).AsyncDelegate;
                string webUrl = del.EndInvoke(ar);
                //创建要传递的数据
                byte[] postBytes = System.Text.Encoding.GetEncoding("utf-8").GetBytes((string)ar.AsyncState);

                //创建请求
                WebRequest rq = WebRequest.Create(webUrl);
                string method = "POST";
                if (method == "POST")
                {
                    rq.Method = "POST";
                    // The JSON is written as the request body in UTF-8, matching the charset named
                    // in the content type.
                    rq.ContentType = "application/json;charset=UTF-8";
                    //创建输入流
                    using (System.IO.Stream outstream = rq.GetRequestStream())
                    {
                        outstream.Write(postBytes, 0, postBytes.Length);
                    }
                }
                else
                {
                    rq.Method = "GET";
                }

                //发送请求并获取相应回应数据
                using (WebResponse IIs_WebResponse = rq.GetResponse())
                {
                    //直到request.GetResponse()程序才开始向目标网页发送Post请求
                    StreamReader responseStream = new StreamReader(IIs_WebResponse.GetResponseStream(), System.Text.Encoding.Default);
                    // The reply text is read to the end but not used further; reading it completes
                    // the exchange with the server.
                    string html = responseStream.ReadToEnd();
                }
            }
            catch (Exception e)
            { ErrorLog.AddErrorLog("", e, ""); }//页面调用其他公用方法时异常不做处理
        }

        /// <summary>
        /// 门诊处理推送网易的门诊消息
        /// </summary>
        /// <param name="jsonStr"></param>
        public void SetRequsetJsonToWebAppForOutTriage(string jsonStr)
        {
            try
            {
                // PJsonStr keeps the last JSON given, but the callback reads its JSON from the
                // async state, so overlapping calls on one object each post their own body.
                PJsonStr = jsonStr;
                //异步请求进行buffer
                if (PJsonStr != "")
                {
                    // An empty string skips the push; null passes this check and then fails in
                    // GetBytes inside the callback, where it is only logged.
                    PrintDel del = new PrintDel(this.Print);
                    // BeginInvoke returns at once, so the caller gets no result and no error from
                    // the HTTP post.
                    IAsyncResult objResult = del.BeginInvoke(PushMessageUrl, new AsyncCallback(CallbackMethod), PJsonStr);
                }

            }
            catch (Exception err)
            {
                ZYARSDAL.ErrorLog.AddErrorLog("", err, "SetRequsetJsonToWebAppForOutTriage");
            }
        }


        #region 子类
        /// <summary>
        /// 解析  webService请求界面回调json字符串
        /// </summary>
        public class WebPageResponseJson
        {
            /// <summary>
            /// Replaced by the parsed result of revStr each time a lookup runs; the instances made
            /// in the constructor serve only until then.
            /// </summary>
            ZYUtilTools.JSONObject jsonObj;
            ZYUtilTools.JSONArray jsonArr;
            //接收的字符串
            string revStr;
            /// <summary>
            /// Kept private so every instance must be built with the reply string to parse.
            /// </summary>
            private WebPageResponseJson() { }
            public WebPageResponseJson(string receiveStr)
            {
                jsonObj = new ZYUtilTools.JSONObject();
                jsonArr = new ZYUtilTools.JSONArray();
                this.revStr = receiveStr;
            }
            private void GetReceivedJsonObj()
            {
                try
                {
                    jsonObj = JSONConvert.DeserializeObject(revStr);
                }
                catch (Exception e)
                {
                    throw e;
                }
            }
            private void GetReceivedJsonArray()
            {
                try
                {
                    jsonArr = JSONConvert.DeserializeArray(revStr);
                }
                catch (Exception e)
                {
                    throw e;
                }
            }
            /// <summary>
            /// Parses revStr again on every call, so repeated lookups each deserialize the whole
            /// string; a parse failure is rethrown to the caller, and a missing key returns null
            /// rather than throwing.
            /// </summary>
            public object GetValueByKeyFromJsonObj(string key)
            {
                GetReceivedJsonObj();
                if (jsonObj.ContainsKey(key))
                {
                    return jsonObj[key];
                }
                else
                {
                    return null;
                }
            }

        }
        #endregion
    }
}

/*
 * Sends queries to the interoperability platform as small XML documents. Each public method lists
 * its element names and values as alternating pairs. Query builds the XML, reads the target
 * address from configuration on every call, posts it with WebClient and returns the reply text.
 * The Async variants queue Query on the thread pool, drop its reply and write any exception to the
 * error log.
 */
using System;
using System.Net;
using System.Security;
using System.Text;
using System.Threading;
using ZYUtilTools;

namespace Common.WebServiceCall
{
    /// <summary>
    /// 互联互通平台：向配置ARSHuLianHuTongServersConfig/HlHtWebServersUrl的地址POST一条XML查询（&lt;方法名&gt;&lt;参数名&gt;值&lt;/参数名&gt;…&lt;/方法名&gt;），返回平台应答；…Async不等待应答，出错记入错误日志
    /// </summary>
    public class WebServiceForHLHT
    {
        /// <summary>
        /// The context is accepted but not kept.
        /// </summary>
        public WebServiceForHLHT(HISDataObj hisDataObj)
        {
        }

        public string OrganizationDetailQuery(string organizationId, string organizationName, string organizationSummary, string organizationIntroduction)
        {
            return Query("OrganizationDetailQuery", "organizationId", organizationId, "organizationName", organizationName,
                "organizationSummary", organizationSummary, "organizationIntroduction", organizationIntroduction);
        }

        public void OrganizationDetailQueryAsync(string organizationId, string organizationName, string cancelled, string lastUpdateDate)
        {
            // Unlike the synchronous overload, this sends cancelled and lastUpdateDate in place of
            // the summary and introduction elements.
            QueryAsync("OrganizationDetailQuery", "organizationId", organizationId, "organizationName", organizationName, "cancelled", cancelled, "lastUpdateDate", lastUpdateDate);
        }

        public void ProviderDetailsQueryAsync(string providerId, string providerCode, string accountId, string providerName, string cancelled, string lastUpdateDate)
        {
            QueryAsync("ProviderDetailsQuery", "providerId", providerId, "providerCode", providerCode, "accountId", accountId, "providerName", providerName,
                "cancelled", cancelled, "lastUpdateDate", lastUpdateDate);
        }

        public void PatientRegistryFindCandidatesQueryAsync(string patId, string outPatId, string idCard, string cardId)
        {
            QueryAsync("PatientRegistryFindCandidatesQuery", "patId", patId, "outPatId", outPatId, "idCard", idCard, "cardId", cardId);
        }

        private void QueryAsync(string method, params string[] pairs)
        {
            ThreadPool.QueueUserWorkItem(state =>
            {
                try
                {
                    Query(method, pairs);
                }
                catch (Exception ex)
                {
                    // Errors on the pool thread cannot reach the caller, so they are logged with
                    // code "10" and this type's name.
                    ZYARSDAL.ErrorLog.AddErrorLog("10", ex, GetType().FullName);
                }
            });
        }

        private string Query(string method, params string[] pairs)
        {
            StringBuilder xml = new StringBuilder("<" + method + ">");
            // Example: Query("M", "a", "x<y", "b", null) builds <M><a>x&lt;y</a><b></b></M>. A
            // trailing name without a value is dropped, and names are written unescaped.
            for (int i = 0; i + 1 < pairs.Length; i += 2)
            {
                xml.Append("<" + pairs[i] + ">" + SecurityElement.Escape(pairs[i + 1] ?? "") + "</" + pairs[i] + ">");
            }
            xml.Append("</" + method + ">");
            using (WebClient client = new WebClient { Encoding = Encoding.UTF8 })
            {
                client.Headers[HttpRequestHeader.ContentType] = "text/xml; charset=utf-8";
                // UploadString posts by default and throws a WebException on an HTTP error status.
                return client.UploadString(IXRANOR.ConfigARS.GetConfigValueForValue("ARSHuLianHuTongServersConfig", "HlHtWebServersUrl"), xml.ToString());
            }
        }
    }
}

using System;
using System.Net;
using System.Net.Http;
using System.Security;
using System.Text;
using System.Xml.Linq;
using ADOFactory;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace IXRANOR.Tests
{
    /// <summary>
    /// Posts to the started site as the client does, and reaches the freshly loaded database.
    /// </summary>
    public class Site
    {
        public const string Url = "http://127.0.0.1:8080/";
        private readonly HttpClient client = new HttpClient(new HttpClientHandler { CookieContainer = new CookieContainer() });

        /// <summary>Signs in as a system user (the Login.aspx stand-in); the session cookie stays with this client.</summary>
        public Site Login(string userSysId)
        {
            client.GetStringAsync(Url + "Login.aspx?userSysId=" + userSysId).Wait();
            return this;
        }

        /// <summary>GET a page; the reply as text.</summary>
        public string Get(string pageAndQuery)
        {
            return client.GetStringAsync(Url + pageAndQuery).Result;
        }

        /// <summary>POST /Page.aspx?para=… with &lt;root&gt; holding one element per pair (name, value, …); the reply's root.</summary>
        public XElement Post(string page, string para, params string[] pairs)
        {
            return XElement.Parse(PostText(page, para, pairs));
        }

        public string PostText(string page, string para, params string[] pairs)
        {
            StringBuilder inner = new StringBuilder();
            for (int i = 0; i + 1 < pairs.Length; i += 2)
            {
                inner.Append("<" + pairs[i] + ">" + SecurityElement.Escape(pairs[i + 1]) + "</" + pairs[i] + ">");
            }
            return PostXml(page, para, inner.ToString());
        }

        /// <summary>POST with the given XML inside &lt;root&gt;; the reply as text.</summary>
        public string PostXml(string page, string para, string innerXml)
        {
            HttpResponseMessage reply = client.PostAsync(Url + page + "?para=" + para, new StringContent("<root>" + innerXml + "</root>", Encoding.UTF8, "text/xml")).Result;
            return reply.Content.ReadAsStringAsync().Result;
        }

        public static int Sql(string sql, params object[] parameters)
        {
            return new DataBase(null).ExecuteNonQuery(sql, parameters);
        }

        public static object Scalar(string sql, params object[] parameters)
        {
            return new DataBase(null).ExecuteScalar(sql, parameters);
        }

        /// <summary>Sets one setting; disposing puts back what was there before.</summary>
        public static IDisposable Setting(string configName, string nodeName, string value)
        {
            object before = Scalar("SELECT CONFIG_VALUE FROM ARS_CONFIG WHERE CONFIG_NAME=@c AND NODE_NAME=@n", "@c", configName, "@n", nodeName);
            Sql("INSERT INTO ARS_CONFIG VALUES(@c, @n, @v) ON DUPLICATE KEY UPDATE CONFIG_VALUE=@v", "@c", configName, "@n", nodeName, "@v", value);
            return new Restore(() => Sql(before == null ? "DELETE FROM ARS_CONFIG WHERE CONFIG_NAME=@c AND NODE_NAME=@n" : "UPDATE ARS_CONFIG SET CONFIG_VALUE=@v WHERE CONFIG_NAME=@c AND NODE_NAME=@n",
                "@c", configName, "@n", nodeName, "@v", before));
        }

        private class Restore : IDisposable
        {
            private readonly Action undo;

            public Restore(Action undo)
            {
                this.undo = undo;
            }

            public void Dispose()
            {
                undo();
            }
        }
    }
}

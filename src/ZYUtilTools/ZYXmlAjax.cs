/*
 * Handles the XML exchange of the AJAX pages. ZYXmlAjaxGet reads the whole request body once into
 * an XmlDocument and answers lookups by element name. ZYXmlAjaxSend collects text and table
 * parameters in the order they are added. It then writes them as one root document, or writes
 * plain text instead, always as UTF-8.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Text;
using System.Web;
using System.Xml;

namespace ZYUtilTools
{
    /// <summary>
    /// 读取AJAX请求体：&lt;root&gt;&lt;name&gt;value&lt;/name&gt;…&lt;/root&gt;
    /// </summary>
    public class ZYXmlAjaxGet
    {
        private readonly XmlDocument doc = new XmlDocument();

        public ZYXmlAjaxGet(HttpRequest request)
            : this(request.InputStream)
        { }

        public ZYXmlAjaxGet(Stream stream)
        {
            // With no resolver, external entities and DTD references in the body are not fetched.
            doc.XmlResolver = null;
            // Rewinding lets the body be read even if something already consumed the stream. The
            // stream must be seekable, or setting Position throws.
            stream.Position = 0;
            string body = new StreamReader(stream, Encoding.UTF8).ReadToEnd();
            // A blank body leaves the document without a root, so every GetTextValue then throws
            // and every list lookup is empty, instead of LoadXml failing.
            if (body.Trim().Length > 0)
            {
                doc.LoadXml(body);
            }
        }

        /// <summary>取参数的文本值；请求中没有该参数时抛出ArgumentException</summary>
        public string GetTextValue(string name)
        {
            // GetElementsByTagName matches at any depth, and the first match in document order is
            // used.
            XmlNodeList nodes = doc.DocumentElement == null ? null : doc.DocumentElement.GetElementsByTagName(name);
            if (nodes == null || nodes.Count == 0)
            {
                throw new ArgumentException("请求中没有参数" + name);
            }
            // InnerText joins all text below the element, so <a>x<b>y</b></a> gives xy.
            return nodes[0].InnerText;
        }

        /// <summary>取集合参数的各行：&lt;name&gt;&lt;row&gt;…&lt;/row&gt;…&lt;/name&gt;；请求中没有该参数时为空集合</summary>
        public XmlNodeList GetListValueByName(string name)
        {
            // SelectSingleNode reads name as an XPath relative to the root, so only a direct child
            // of root matches here, unlike GetTextValue.
            XmlNode list = doc.DocumentElement == null ? null : doc.DocumentElement.SelectSingleNode(name);
            // A missing parameter gets a fresh, unattached element with no children, so callers
            // can loop without a null check.
            return (list ?? doc.CreateElement(name)).ChildNodes;
        }
    }

    /// <summary>
    /// 写AJAX应答：text/xml，&lt;root&gt;下每个文本参数一个元素，每个集合一个元素，内含每行一个&lt;row&gt;
    /// </summary>
    public class ZYXmlAjaxSend
    {
        /// <summary>
        /// A list rather than a dictionary: adding the same name twice writes two elements, in
        /// insertion order.
        /// </summary>
        private readonly List<KeyValuePair<string, object>> parameters = new List<KeyValuePair<string, object>>();

        public void AddTextParam(string name, string value)
        {
            parameters.Add(new KeyValuePair<string, object>(name, value));
        }

        public void AddCollectParam(string name, DataTable table)
        {
            parameters.Add(new KeyValuePair<string, object>(name, table));
        }

        public void Send(HttpResponse response)
        {
            StringBuilder sb = new StringBuilder();
            // OmitXmlDeclaration keeps the reply free of an xml declaration line. The using block
            // must end before sb is read, since disposing the writer flushes the closing tags.
            using (XmlWriter writer = XmlWriter.Create(sb, new XmlWriterSettings { OmitXmlDeclaration = true }))
            {
                writer.WriteStartElement("root");
                foreach (KeyValuePair<string, object> parameter in parameters)
                {
                    // EncodeLocalName escapes characters not allowed in XML names, e.g. "a b"
                    // becomes a_x0020_b, so any parameter or column name yields a well-formed
                    // element.
                    writer.WriteStartElement(XmlConvert.EncodeLocalName(parameter.Key));
                    DataTable table = parameter.Value as DataTable;
                    if (table == null)
                    {
                        // A null text value is written as an empty element.
                        writer.WriteString((string)parameter.Value ?? "");
                    }
                    else
                    {
                        foreach (DataRow row in table.Rows)
                        {
                            writer.WriteStartElement("row");
                            foreach (DataColumn column in table.Columns)
                            {
                                // Every cell goes out as its ToString text, so DBNull becomes an
                                // empty string and no type or null marker is kept.
                                writer.WriteElementString(XmlConvert.EncodeLocalName(column.ColumnName), row[column].ToString());
                            }
                            writer.WriteEndElement();
                        }
                    }
                    writer.WriteEndElement();
                }
                writer.WriteEndElement();
            }
            Write(response, "text/xml", sb.ToString());
        }

        public void SendString(string text, HttpResponse response)
        {
            Write(response, "text/plain", text);
        }

        private static void Write(HttpResponse response, string contentType, string text)
        {
            // Type and UTF-8 encoding are set before the body is written. The response is not
            // ended here, so later writes by the caller are appended.
            response.ContentType = contentType;
            response.ContentEncoding = Encoding.UTF8;
            response.Write(text);
        }
    }
}

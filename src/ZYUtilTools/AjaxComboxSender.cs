/*
 * Turns the first table of a DataSet into a drop-down reply for ZYXmlAjaxSend.Send, picking three
 * source columns by index.
 */
using System.Data;

namespace ZYUtilTools
{
    /// <summary>
    /// 下拉框数据应答：集合combox，每行value、text、code取自给定序号的列
    /// </summary>
    public class AjaxComboxSender
    {
        public AjaxComboxSender(DataSet ds, int valueColumn, int textColumn, int codeColumn)
        {
            DataTable combox = new DataTable("combox");
            combox.Columns.Add("value");
            combox.Columns.Add("text");
            combox.Columns.Add("code");
            foreach (DataRow row in ds.Tables[0].Rows)
            {
                // An index outside the source table's columns throws for the first row. Tables
                // after the first in the DataSet are ignored.
                combox.Rows.Add(row[valueColumn], row[textColumn], row[codeColumn]);
            }
            Sender = new ZYXmlAjaxSend();
            Sender.AddCollectParam("combox", combox);
        }

        public ZYXmlAjaxSend Sender { get; private set; }
    }
}

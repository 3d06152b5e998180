/*
 * Builds the JSON a search grid reads, keeping exactly the requested columns in every row, as
 * strings.
 */
using System.Collections.Generic;
using System.Data;
using Newtonsoft.Json;

namespace ZYUtilTools.JsonTools
{
    /// <summary>
    /// 查询结果转JSON：{"total":总数,"rows":[{列:值,…}]}，只取给定的列
    /// </summary>
    public class SearchToJson
    {
        public static string GetJosnString(int total, DataTable table, string[] columns)
        {
            List<Dictionary<string, string>> rows = new List<Dictionary<string, string>>();
            // A null table still yields "rows":[] together with the given total.
            if (table != null)
            {
                foreach (DataRow row in table.Rows)
                {
                    Dictionary<string, string> item = new Dictionary<string, string>();
                    foreach (string column in columns)
                    {
                        // A requested column missing from the table becomes an empty string, and
                        // DBNull also becomes empty through ToString. The total is passed through,
                        // not counted, so it can differ from the row count.
                        item[column] = table.Columns.Contains(column) ? row[column].ToString() : "";
                    }
                    rows.Add(item);
                }
            }
            return JsonConvert.SerializeObject(new { total = total, rows = rows });
        }
    }
}

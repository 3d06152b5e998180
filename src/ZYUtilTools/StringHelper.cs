/*
 * Builds a quoted SQL IN-list. Null input gives '', and "a,,b" gives 'a','','b'.
 */
using System.Linq;

namespace ZYUtilTools
{
    /// <summary>
    /// 字符串工具
    /// </summary>
    public class StringHelper
    {
        /// <summary>按分隔符拆开，每项加单引号（内含的单引号成对）后以逗号相连：a,b → 'a','b'</summary>
        public static string GetStrJoinSingleQuotesFromStr(string text, char separator)
        {
            return string.Join(",", (text ?? "").Split(separator).Select(item => "'" + item.Replace("'", "''") + "'"));
        }
    }
}

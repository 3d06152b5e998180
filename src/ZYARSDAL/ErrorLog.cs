/*
 * Writes an error record, with code, text, source and server time, to ERROR_LOG. The Exception
 * overload stores ex.ToString(), so the type, message and stack trace are kept.
 */
using System;
using ADOFactory;

namespace ZYARSDAL
{
    /// <summary>
    /// 错误日志：写入ERROR_LOG表；写日志本身失败时不再抛出
    /// </summary>
    public class ErrorLog
    {
        public static void AddErrorLog(string errorCode, Exception ex, string source)
        {
            // ex must not be null, because ToString runs here, outside the try of the other
            // overload.
            AddErrorLog(errorCode, ex.ToString(), source);
        }

        public static void AddErrorLog(string errorCode, string message, string source)
        {
            // Any failure while writing the log is caught and dropped, so logging never throws to
            // the caller.
            try
            {
                new DataBase(null).ExecuteNonQuery("INSERT INTO ERROR_LOG(ERROR_CODE, MESSAGE, SOURCE, CREATE_TIME) VALUES(@code, @message, @source, NOW())",
                    "@code", errorCode, "@message", message, "@source", source);
            }
            catch (Exception)
            {
            }
        }
    }
}

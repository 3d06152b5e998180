/*
 * Reads and writes ARS_CONFIG rows, each addressed by a CONFIG_NAME plus NODE_NAME pair, and reads
 * the database server clock. saveMessage and GetMessage use the same fixed pair,
 * AppointmentMessage/Message, so the text one stores is what the other returns.
 */
using System;
using System.Data;
using ADOFactory;
using ZYUtilTools;

namespace ZYARSDAL.ARS_CONFIG
{
    /// <summary>
    /// 预约系统配置表ARS_CONFIG与数据库时钟
    /// </summary>
    public class ArsConfigDALMSSQL : DataBase
    {
        /// <summary>
        /// Passes a null transfer to the base; DataBaseInfoDALMSSQL builds this class this way just
        /// to read the clock.
        /// </summary>
        public ArsConfigDALMSSQL()
            : base(null)
        { }

        public ArsConfigDALMSSQL(ITransfer transfer)
            : base(transfer)
        { }

        /// <summary>取配置值；未配置为空串</summary>
        public string GetConfigValueForValue(string configName, string nodeName)
        {
            object value = ExecuteScalar("SELECT CONFIG_VALUE FROM ARS_CONFIG WHERE CONFIG_NAME=@configName AND NODE_NAME=@nodeName",
                "@configName", configName, "@nodeName", nodeName);
            // When ExecuteScalar yields null, because no row matches, the caller gets "" instead
            // of null.
            return value == null ? "" : value.ToString();
        }

        /// <summary>黑名单禁约时间段（配置组BlackListLimit）</summary>
        public DataSet GetAllBlackListLimit()
        {
            return ExecuteDataSet("SELECT NODE_NAME, CONFIG_VALUE FROM ARS_CONFIG WHERE CONFIG_NAME='BlackListLimit' ORDER BY NODE_NAME");
        }

        /// <summary>保存预约提示信息</summary>
        public bool saveMessage(string message)
        {
            // ON DUPLICATE KEY UPDATE turns this into an upsert. When the insert hits an existing
            // unique key, only CONFIG_VALUE is overwritten. The result is true when the
            // affected-row count is above zero.
            return ExecuteNonQuery("INSERT INTO ARS_CONFIG(CONFIG_NAME, NODE_NAME, CONFIG_VALUE) VALUES('AppointmentMessage', 'Message', @message)"
                + " ON DUPLICATE KEY UPDATE CONFIG_VALUE=@message", "@message", message) > 0;
        }

        public string GetMessage()
        {
            return GetConfigValueForValue("AppointmentMessage", "Message");
        }

        public DateTime GetDateTimeNow()
        {
            // The time comes from the database server, not the local machine. The result is cast
            // directly to DateTime.
            return (DateTime)ExecuteScalar("SELECT NOW()");
        }
    }
}

using System;
using ADOFactory;
using ZYUtilTools;

namespace ZYARSDAL.ARS_CONFIG
{
    /// <summary>
    /// 预约系统配置表ARS_CONFIG与数据库时钟
    /// </summary>
    public class ArsConfigDALMSSQL : DataBase
    {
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
            return value == null ? "" : value.ToString();
        }

        public DateTime GetDateTimeNow()
        {
            return (DateTime)ExecuteScalar("SELECT NOW()");
        }
    }
}

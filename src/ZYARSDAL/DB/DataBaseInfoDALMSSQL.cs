/*
 * Returns the database server's current time through a parameterless ArsConfigDALMSSQL.
 */
using System;

namespace ZYARSDAL.DB
{
    /// <summary>
    /// 数据库信息
    /// </summary>
    public class DataBaseInfoDALMSSQL
    {
        /// <summary>数据库时钟</summary>
        public DateTime SelectDataBaseNow()
        {
            return new ARS_CONFIG.ArsConfigDALMSSQL().GetDateTimeNow();
        }
    }
}

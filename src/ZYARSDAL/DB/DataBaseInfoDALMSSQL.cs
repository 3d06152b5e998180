using System;
using ADOFactory;

namespace ZYARSDAL.DB
{
    /// <summary>
    /// 数据库信息
    /// </summary>
    public class DataBaseInfoDALMSSQL : DataBase
    {
        public DataBaseInfoDALMSSQL()
            : base(null)
        { }

        /// <summary>数据库时钟</summary>
        public DateTime SelectDataBaseNow()
        {
            return (DateTime)ExecuteScalar("SELECT NOW()");
        }
    }
}

/*
 * Reads hospitals through IHospitalDAL and maps a row to a Hospitals object.
 */
using System.Data;
using Model;
using ZYARSDAL.COMM;
using ZYUtilTools;

namespace Common
{
    /// <summary>
    /// 医院业务
    /// </summary>
    public class HospitalBL : AbstractBLL
    {
        public HospitalBL(HISDataObj hisDataObj)
            : base(hisDataObj)
        { }

        /// <summary>医院（空为第一所）；没有为null</summary>
        public Hospitals GetHospital(string hospitalId)
        {
            DataTable table = GetHospitalList(hospitalId).Tables[0];
            // Only the first row is used: when several rows come back the rest are ignored, and an
            // empty table gives null.
            return table.Rows.Count == 0 ? null : new Hospitals { HospitalId = table.Rows[0]["HOSPITAL_ID"].ToString(), HospitalName = table.Rows[0]["HOSPITAL_NAME"].ToString() };
        }

        /// <summary>医院列表；空为全部</summary>
        public DataSet GetHospitalList(string hospitalId)
        {
            return GetDALInstance<IHospitalDAL>(transfer).SelectHospital(hospitalId);
        }
    }
}

/*
 * Reads hospital rows, either one hospital by id or all of them, as a DataSet.
 */
using System.Data;
using ADOFactory;
using ZYUtilTools;

namespace ZYARSDAL.COMM
{
    /// <summary>
    /// 医院
    /// </summary>
    public interface IHospitalDAL
    {
        DataSet SelectHospital(string hospitalId);
    }

    public class HospitalDalMssql : DataBase, IHospitalDAL
    {
        public HospitalDalMssql(ITransfer transfer)
            : base(transfer)
        { }

        /// <summary>医院；空为全部</summary>
        public DataSet SelectHospital(string hospitalId)
        {
            // A null or "" hospitalId makes the first condition true and returns every hospital,
            // sorted by ORDER_NO and then HOSPITAL_ID.
            return ExecuteDataSet("SELECT HOSPITAL_ID, HOSPITAL_NAME, HOSPITAL_ALIAS, HOSPITAL_CODE FROM HOSPITAL WHERE IFNULL(@hospitalId, '')='' OR HOSPITAL_ID=@hospitalId ORDER BY ORDER_NO, HOSPITAL_ID",
                "@hospitalId", hospitalId);
        }
    }
}

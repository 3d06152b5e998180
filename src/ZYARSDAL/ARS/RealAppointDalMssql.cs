using System.Data;
using ADOFactory;
using ZYUtilTools;

namespace ZYARSDAL.ARS
{
    public class RealAppointDalMssql : DataBase, IRealAppoint
    {
        public RealAppointDalMssql(ITransfer transfer)
            : base(transfer)
        { }

        /// <summary>医生在该时刻的有效预约数myCount</summary>
        public DataSet CountForDocAndTime(string docId, string dateTime)
        {
            return ExecuteDataSet("SELECT COUNT(*) myCount FROM ARS_APPOINTMENT_REGISTER WHERE DOC_ID=@docId AND REGISTER_TIME2=@dateTime AND INVALID<>1", "@docId", docId, "@dateTime", dateTime);
        }

        /// <summary>医生每日预约上限APPOINTMENT_COUNT（未设为0）</summary>
        public DataSet DocCount(string docId)
        {
            return ExecuteDataSet("SELECT IFNULL((SELECT APPOINTMENT_COUNT FROM APPOINTMENT_DOC_STATUS WHERE DOC_ID=@docId), 0) APPOINTMENT_COUNT", "@docId", docId);
        }
    }
}

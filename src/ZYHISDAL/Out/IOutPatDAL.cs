/*
 * Declares the data access for outpatients and inpatients, registration prices and classes, the
 * appointment blacklist and statistics, department and doctor pick lists, and clinic payment
 * records. OutPatDalMssql implements it, and its methods that return OutPAT give null when nothing
 * matches.
 */
using System.Data;
using Model;
using Model.AppointmentRegister;

namespace ZYHISDAL.Out
{
    /// <summary>
    /// HIS门诊、住院病人，挂号费，预约统计与诊间支付
    /// </summary>
    public interface IOutPatDAL
    {
        DataSet SelectInfoById(string outPatCode);

        OutPAT SelectOutPatByOPID(decimal outPatId);

        OutPAT SelectOutPatInfoByOuPatId(string outPatId);

        OutPAT SelectOutPatInfoByInPatId(string inPatId);

        DataSet SelectOutPatInfoByCardId(string cardId);

        DataSet selectPatCardStateAndPatID(string patCardCode);

        DataSet SelectZyPatInfoByPatInHosId(decimal patInHosId);

        DataSet SelectDeptNameByUserSysID(string userSysId);

        DataSet GetRegisterPriceByDocPostTitle(string docSysId);

        string GetRegisterClassIdByDoc(string docId, string deptId, string cycleId, string workDate);

        DataSet GetAppointmentBlacklist(RegisterInfo info);

        DataSet SelectAppointTypeCount(string startDate, string endDate, string deptId, string docId, string hospitalId);

        DataSet SelectBreakAppointmentCount(string startDate, string endDate, string deptId, string docId);

        DataSet GetAppointDept(string hospitalId);

        DataSet GetAppointDoc(string hospitalId, string deptId);

        /// <summary>
        /// Stores the pair with pay state '0'. UpdateClinicPay later changes that state and maps
        /// the HIS register back to the appointment.
        /// </summary>
        void InserClinicPay(int arsRegisterId, string hisRegisterId);

        string UpdateClinicPay(string hisRegisterId, string payState);
    }
}

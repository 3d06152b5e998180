/*
 * Sets out the doctor-side contract of appointment booking. Flags such as syncHisDocForPTD,
 * isOnlyDeptTimes, setAppointmentLimitsByType and isNew are passed as strings, not bools, and
 * every date is a string. Queries return DataSet and writes return bool, while GetDocIdFromUserId
 * and GetWangYiCodeByHospitalId return a string.
 */
using System.Data;
using Model.AppointmentRegister;

namespace ZYARSDAL.ARS
{
    /// <summary>
    /// 预约医生、医生类别与医生号源
    /// </summary>
    public interface IDocInfo
    {
        bool InsertDocInfo(AppointmentDocInfo model);

        /// <summary>
        /// UpdateDocInfo is overloaded on a model and on a bare docId; UpdateDocInfo2 also takes a
        /// model.
        /// </summary>
        bool UpdateDocInfo(AppointmentDocInfo model);

        bool UpdateDocInfo(string docId);

        bool UpdateDocInfo2(AppointmentDocInfo model);

        bool updateDocInfoById(string docId, string deptId, string tel, string content, string docSummary, int sex, string docClassId);

        DataSet SelectDocInfo(string docId);

        DataSet SelectDocInfoByDeptId(string deptId);

        DataSet SelectDocInfoImg();

        DataSet SelectDocNo(string docId);

        DataSet GetAppointmentDocInfoByDeptId(string deptId);

        DataSet SelectDocAppoint(string deptId);

        DataSet SelectDocAppointByDocId(string docId);

        string GetDocIdFromUserId(string userSysId, string deptId);

        bool SyncHisDoc(string syncHisDocForPTD);

        bool ChangeOrderNo(string docId1, string docId2, string deptId);

        bool ChangeOrderNoOfTop(string docId, string deptId);

        DataSet SelectDocTypeInfo();

        DataSet SelectDocTypeInfo(string docTypeName, string syncHisDocForPTD);

        bool InsertDocTypeInfo(string docTypeName, string code, string fullCode);

        bool UpdateDocTypeInfo(string docClassId, string docTypeName, string code, string fullCode);

        bool DeleteDocTypeInfo(string docTypeId);

        bool ChangeDocTypeOrderNo(string docClassId1, string docClassId2);

        bool GetDocInfoByDocTypeId(string docTypeId);

        DataSet SelectAppointSource();

        string GetWangYiCodeByHospitalId(string hospitalId);

        /// <summary>
        /// Of the two overloads, this one adds the int appointmentType and
        /// setAppointmentLimitsByType to the department, doctor, date range and isOnlyDeptTimes
        /// that both take.
        /// </summary>
        DataSet GetDocAppointSchedule(string deptId, string docId, string strDate, string endDate, int appointmentType, string setAppointmentLimitsByType, string isOnlyDeptTimes);

        DataSet GetDocAppointSchedule(string deptId, string docId, string strDate, string endDate, string isOnlyDeptTimes);

        DataSet GetLeftAppointRegTimePoint(string timePointStr, string leftRegCount, string startTime, string endTime, string deptId, string docId, string timeDianIdStr, string isOnlyDeptTimes);

        DataSet GetDocNameAndRoom(string docId, string workDate, string cycleId, string isNew);

        DataSet SelectDoctorInfo(string deptId, string sDate, string eDate);

        DataSet SelectDoctorInfoByDocSysId(string docSysId);

        DataSet SelectDoctorOutWatchDate(string docSysId, string sDate, string eDate);

        /// <summary>
        /// cycleId is a decimal here but a string in GetDocNameAndRoom.
        /// </summary>
        DataSet SelectOutWatchTimes(string docSysId, string date, int appointmentType, string setAppointmentLimitsByType, string deptId, decimal cycleId, string onlyDeptTimes);

        DataSet CheckIsCanAppointment(string admId, string docSysId, string currentDate);

        DataSet SelectActualBooking(string docId, string deptId, string appTime, string appTimeEnd);

        DataSet SelectDocLimit(string docId, string deptId, string appTime, string appTimeEnd);
    }
}

/*
 * Contract for appointment records, implemented by RealAppointDalMssql. It covers creating and
 * voiding bookings, and finding and counting them by patient, doctor, time point or phone. It also
 * reads lookup tables and patient data used for booking and reminder messages.
 */
using System;
using System.Data;
using Model;
using Model.AppointmentRegister;
using Model.EVENT;
using ZYUtilTools;

namespace ZYARSDAL.ARS
{
    /// <summary>
    /// 预约记录
    /// </summary>
    public interface IRealAppoint
    {
        /// <summary>
        /// RealAppointDalMssql reads its HospitalId when inserting; when the object is null or that
        /// id is empty, the doctor's own hospital is used instead.
        /// </summary>
        HISDataObj HisDataObj { get; set; }

        bool InsertRealCountForDoc(RegisterInfo model);

        /// <summary>
        /// RealAppointDalMssql pairs paramStrsValue by position with fourteen fixed parameter
        /// names, so the array needs at least fourteen entries.
        /// </summary>
        DataSet SelectASInfo(string sqlWhereCondition, string sqlWhereUnion, string sqlWhereUnionH, string sqlWhereCondition1, string[] paramStrsValue, string isOpenNewMZJH, string showBalance);

        DataSet SelectASInfoByRegisterId(string sqlWhereCondition);

        DataSet UnCardPatSelect(string registerId, string identityId);

        DataSet SelectAppointmentByTimes(string dt1, string dt2);

        DataSet SelectRealCountForDoc(string docId, string workTime);

        DataSet CountForDocAndTime(string docId, string dateTime);

        DataSet DocCount(string docId);

        bool UpdateAppoint(string registerId, string type);

        /// <summary>
        /// Returns nothing, unlike UpdateAppoint, so callers cannot tell whether a row changed.
        /// </summary>
        void updateRegisterInvalidByRegisterID(string registerId);

        bool UpadateNoCardToCard(string registerId, string cardId);

        DataSet selectRegisterInfoByRegisterID(string registerId);

        DataSet GetRegisteredInfoByDateWithNoDeal(string registerType, string cardIdOrIdNumber);

        DataSet GetVoidRegisteredInfo(string registerType, string cardIdOrIdNumber, string limitDate);

        DataSet CheckArsPats(string cardNo, string patIdcard, string docId, DateTime registerTime2);

        DataSet selectTimeDianWhetherUsed(string timeDianId, DateTime registerTime, string docId);

        int selectSamePhoneRegisterCountOneDay(string phone, string source);

        string GetRegisterByRecordId(string recordId, string patCardCode);

        DataSet GetArsPatsForTomorrow();

        DataSet GetUserInfo(string docId);

        DataSet SelectDeptIDByDocID(string docId);

        DataSet selectDianInfoByDeptID(string deptId);

        DataSet GetAppointmentType();

        DataSet SelectAppointmentType();

        DataSet getInfoByCardId(string cardId);

        OutPAT SelectPatInfoByCardId(string cardId);

        bool InsertSmsMessageSend(SmsMessageSend model);
    }
}

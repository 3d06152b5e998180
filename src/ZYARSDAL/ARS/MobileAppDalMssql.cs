/*
 * Replaces and reads doctors' schedules in MOBILE_DOC_SCHEDULE for the mobile side. Writing
 * deletes, then inserts. First, rows in the date range are removed for every doctor/department
 * pair; then the given schedule models are inserted one statement at a time. Reading returns a
 * seven-day window, with each row's cycle name taken from OUT_CYCLE.
 */
using System;
using System.Collections.Generic;
using System.Data;
using ADOFactory;
using ZYHISModel;
using ZYUtilTools;

namespace ZYARSDAL.ARS
{
    /// <summary>
    /// 移动端的医生排班
    /// </summary>
    public interface IMobileApp
    {
        bool AddDocScheduleToMobile(Dictionary<string, string> userDic, DateTime beginDate, DateTime endDate, List<OutWatchScheduleNew> modelList);

        DataSet GetDocScheduleOneWeekFromMobile(string hospitalId, string deptId, string docId, string sDate);
    }

    public class MobileAppDalMssql : DataBase, IMobileApp
    {
        public MobileAppDalMssql(ITransfer transfer)
            : base(transfer)
        { }

        /// <summary>替换医生（userDic：医生ID→科室ID）在日期段[beginDate, endDate]内的移动端排班</summary>
        public bool AddDocScheduleToMobile(Dictionary<string, string> userDic, DateTime beginDate, DateTime endDate, List<OutWatchScheduleNew> modelList)
        {
            // A Dictionary holds one department per doctor, so each call clears one department per
            // doctor. Both bounds use .Date, so the time of day is ignored and both end days are
            // included.
            foreach (KeyValuePair<string, string> doc in userDic)
            {
                ExecuteNonQuery("DELETE FROM MOBILE_DOC_SCHEDULE WHERE DOC_ID=@docId AND DEPT_ID=@deptId AND WORK_DATE>=@beginDate AND WORK_DATE<=@endDate",
                    "@docId", doc.Key, "@deptId", doc.Value, "@beginDate", beginDate.Date, "@endDate", endDate.Date);
            }
            // A null modelList is treated as empty, which leaves only the deletes and so clears
            // the range. Every delete runs before any insert, so a model whose doctor/department
            // pair is not in userDic is added beside the rows already there.
            foreach (OutWatchScheduleNew model in modelList ?? new List<OutWatchScheduleNew>())
            {
                // DOC_ID is filled from the model's UserSysId, and WORK_DATE is cut to its date.
                ExecuteNonQuery("INSERT INTO MOBILE_DOC_SCHEDULE(HOSPITAL_ID, DEPT_ID, DOC_ID, WORK_DATE, CYCLE_ID, REGISTER_CLASS_ID, REGISTRATION_LIMITS, APPOINTMENT_LIMITS, TOTAL_LIMITS, WATCH_SCHEDULE, CREATE_TIME)"
                    + " VALUES(@hospitalId, @deptId, @docId, @workDate, @cycleId, @registerClassId, @registrationLimits, @appointmentLimits, @totalLimits, @watchSchedule, NOW())",
                    "@hospitalId", model.HospitalId, "@deptId", model.DeptId, "@docId", model.UserSysId, "@workDate", model.WorkDate.Date, "@cycleId", model.CycleId,
                    "@registerClassId", model.RegisterClassId, "@registrationLimits", model.RegistrationLimits, "@appointmentLimits", model.AppointmentLimits,
                    "@totalLimits", model.TotalLimits, "@watchSchedule", model.WatchSchedule);
            }
            // true is returned whatever the row counts were.
            return true;
        }

        /// <summary>医生在科室从sDate起一周的移动端排班</summary>
        public DataSet GetDocScheduleOneWeekFromMobile(string hospitalId, string deptId, string docId, string sDate)
        {
            // The window is half-open, from the day of sDate up to but not including seven days
            // later, so it covers day D through D+6. Rows with no matching cycle get a null
            // CYCLE_NAME; because MySQL sorts NULL first, they come first in their day.
            return ExecuteDataSet("SELECT M.HOSPITAL_ID, M.DEPT_ID, M.DOC_ID, DATE_FORMAT(M.WORK_DATE, '%Y-%m-%d') WORK_DATE, M.CYCLE_ID, C.CYCLE_NAME, M.REGISTER_CLASS_ID,"
                + " M.REGISTRATION_LIMITS, M.APPOINTMENT_LIMITS, M.TOTAL_LIMITS, M.WATCH_SCHEDULE FROM MOBILE_DOC_SCHEDULE M LEFT JOIN OUT_CYCLE C ON C.CYCLE_ID=M.CYCLE_ID"
                + " WHERE M.HOSPITAL_ID=@hospitalId AND M.DEPT_ID=@deptId AND M.DOC_ID=@docId AND M.WORK_DATE>=DATE(@sDate) AND M.WORK_DATE<DATE_ADD(DATE(@sDate), INTERVAL 7 DAY)"
                + " ORDER BY M.WORK_DATE, C.CYCLE_START", "@hospitalId", hospitalId, "@deptId", deptId, "@docId", docId, "@sDate", sDate);
        }
    }
}

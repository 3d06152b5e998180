/*
 * Reads and writes the department duty roster in APPOINTMENT_DOC_SCHEDULE, and lists a
 * department's active doctors from APPOINTMENT_DOC_INFO so the roster can be built. Every
 * statement goes through the inherited ExecuteNonQuery or ExecuteDataSet, with parameters passed
 * as alternating name and value arguments. The SQL uses MySQL functions such as FIND_IN_SET and
 * DATE_FORMAT.
 */
using System.Data;
using ADOFactory;
using ZYUtilTools;

namespace ZYARSDAL.ARS
{
    public class DocScheduleDalMssql : DataBase, IDocSchedule
    {
        public DocScheduleDalMssql(ITransfer transfer)
            : base(transfer)
        { }

        /// <summary>插入排班行；valuesList为业务层拼好的“( '…',…,GETDATE() ),…”</summary>
        public bool InsertIntoAppointmentDocSchedule(string valuesList)
        {
            // valuesList is appended verbatim after VALUES, so each row tuple must give the ten
            // listed columns in this order; true means at least one row went in.
            return ExecuteNonQuery("INSERT INTO APPOINTMENT_DOC_SCHEDULE(DOC_ID, DOC_STATUS, REG_STAT_ID, RELAY_DOC_ID, TIME_PERIOD, WORK_DATE, HOSPITAL_ID, DEPT_ID, DOC_NAME, CREATE_TIME) VALUES " + valuesList) > 0;
        }

        /// <summary>删除日期段内给定科室（逗号分隔）的排班</summary>
        public bool DeleteAppointmentDocScheduleByDate(string startDate, string endDate, string deptStr)
        {
            // BETWEEN includes both end dates. FIND_IN_SET matches DEPT_ID against whole
            // comma-separated items of deptStr, so "3,7" removes departments 3 and 7 but not 37.
            ExecuteNonQuery("DELETE FROM APPOINTMENT_DOC_SCHEDULE WHERE WORK_DATE BETWEEN @startDate AND @endDate AND FIND_IN_SET(DEPT_ID, @deptStr) > 0",
                "@startDate", startDate, "@endDate", endDate, "@deptStr", deptStr);
            // Returns true without looking at the row count, so deleting nothing still reports
            // success.
            return true;
        }

        public DataSet SearchAppointmentDocScheduleByDateAndDept(string startDate, string endDate, string deptId, string hosId)
        {
            // WORK_DATE comes back as yyyy-MM-dd text, and rows are sorted by day, then period,
            // then doctor.
            return ExecuteDataSet("SELECT DOC_ID, DOC_STATUS, REG_STAT_ID, RELAY_DOC_ID, TIME_PERIOD, DATE_FORMAT(WORK_DATE, '%Y-%m-%d') WORK_DATE, HOSPITAL_ID, DEPT_ID, DOC_NAME FROM APPOINTMENT_DOC_SCHEDULE"
                + " WHERE WORK_DATE BETWEEN @startDate AND @endDate AND DEPT_ID=@deptId AND HOSPITAL_ID=@hosId ORDER BY WORK_DATE, TIME_PERIOD, DOC_ID",
                "@startDate", startDate, "@endDate", endDate, "@deptId", deptId, "@hosId", hosId);
        }

        public DataSet SearchAppointDocInfoByHosAndDept(string deptId)
        {
            // Only doctors with INVALID=0 are listed, ordered by ORDER_NO with DOC_ID breaking
            // ties.
            return ExecuteDataSet("SELECT DOC_ID, DOC_NAME, DEPT_ID FROM APPOINTMENT_DOC_INFO WHERE DEPT_ID=@deptId AND INVALID=0 ORDER BY ORDER_NO, DOC_ID",
                "@deptId", deptId);
        }
    }
}

/*
 * Stores and searches doctors' outpatient schedules in OUT_WATCH_SCHEDULE and maintains the cycles
 * in OUT_CYCLE. All inserts share the Insert column list. The half-day path looks up the cycle by
 * the name in TimeDesc, while the cycle path takes a cycle ID and copies its name into TIME_DESC.
 * New schedule IDs come from the serial generator, both for InsertOutWatchScheduleNew without an
 * ID and for every DoCopyWeek copy. The two searches share the column list and a FROM with date,
 * department and doctor filters.
 */
using System;
using System.Data;
using System.Linq;
using ADOFactory;
using ZYARSDAL.COMM;
using ZYHISModel;
using ZYHISModel.OUT;
using ZYUtilTools;

namespace ZYHISDAL.Out
{
    public class OutWatchScheduleDalMssql : DataBase, IOutWatchScheduleDAL
    {
        /// <summary>
        /// Ends after the column list, so either VALUES or SELECT can follow. The fifteen columns
        /// must match the value order of each caller.
        /// </summary>
        private const string Insert = "INSERT INTO OUT_WATCH_SCHEDULE(WATCH_SCHEDULE_ID, HOSPITAL_ID, DEPT_ID, USER_SYS_ID, REGISTER_TYPE_ID, REGISTER_CLASS_ID, REGISTRATION_LIMITS,"
            + " APPOINTMENT_LIMITS, TOTAL_LIMITS, DAY_OF_WEEK, TIME_DESC, CYCLE_ID, WORK_DATE, WATCH_SCHEDULE, CREATE_TIME) ";
        private const string ScheduleColumns = "W.WATCH_SCHEDULE_ID, W.HOSPITAL_ID, W.DEPT_ID, P.DEPT_NAME, W.USER_SYS_ID, D.DOC_NAME UESR_NAME, W.REGISTER_TYPE_ID, W.REGISTER_CLASS_ID,"
            + " W.REGISTRATION_LIMITS, W.APPOINTMENT_LIMITS, W.TOTAL_LIMITS, W.DAY_OF_WEEK, W.TIME_DESC, W.CYCLE_ID, C.CYCLE_NAME, DATE_FORMAT(W.WORK_DATE, '%Y-%m-%d') WORK_DATE, W.WATCH_SCHEDULE";
        /// <summary>
        /// The date range is half-open, WORK_DATE &gt;= beginTime and &lt; endTime, and an empty or
        /// NULL department or doctor lifts that test. The fragment already holds a WHERE, so
        /// callers append AND clauses.
        /// </summary>
        private const string ScheduleFrom = " FROM OUT_WATCH_SCHEDULE W LEFT JOIN OUT_CYCLE C ON C.CYCLE_ID=W.CYCLE_ID LEFT JOIN APPOINTMENT_DEPT_INFO P ON P.DEPT_ID=W.DEPT_ID"
            + " LEFT JOIN APPOINTMENT_DOC_INFO D ON D.DOC_ID=W.USER_SYS_ID WHERE W.WORK_DATE>=@beginTime AND W.WORK_DATE<@endTime"
            + " AND (IFNULL(@deptId, '')='' OR W.DEPT_ID=@deptId) AND (IFNULL(@userSysId, '')='' OR W.USER_SYS_ID=@userSysId)";

        public OutWatchScheduleDalMssql(ITransfer transfer)
            : base(transfer)
        { }

        /// <summary>按上下午的出诊计划：诊时取与TimeDesc同名的诊时</summary>
        public bool InsertOutWatchSchedule(OutWatchSchedule model)
        {
            // TOTAL_LIMITS is computed as registration plus appointment limits, so 20 and 10 give
            // 30. The cycle is the one whose name equals TimeDesc; LIMIT 1 takes one if names
            // repeat, and the column is NULL if none matches. The class stays NULL and
            // WATCH_SCHEDULE starts at 0.
            return ExecuteNonQuery(Insert + "VALUES(@id, @hospitalId, @deptId, @userSysId, @registerTypeId, NULL, @registrationLimits, @appointmentLimits, @registrationLimits + @appointmentLimits,"
                + " @dayOfWeek, @timeDesc, (SELECT CYCLE_ID FROM OUT_CYCLE WHERE CYCLE_NAME=@timeDesc LIMIT 1), @workDate, 0, @createTime)",
                "@id", model.WatchScheduleId, "@hospitalId", model.HospitalId, "@deptId", model.DeptId, "@userSysId", model.UserSysId, "@registerTypeId", model.RegisterTypeId,
                "@registrationLimits", model.RegistrationLimits, "@appointmentLimits", model.AppointmentLimits, "@dayOfWeek", model.DayOfWeek, "@timeDesc", model.TimeDesc,
                "@workDate", model.WorkDate.Date, "@createTime", model.CreateTime) > 0;
        }

        /// <summary>按诊时的出诊计划；没有计划ID（0）的取新流水号</summary>
        public bool InsertOutWatchScheduleNew(OutWatchScheduleNew model)
        {
            // An ID of 0 or less gets a new serial, and a positive ID is kept as given.
            decimal id = model.WatchScheduleId > 0 ? model.WatchScheduleId : NewId();
            // TIME_DESC is copied from the cycle's name and is NULL if the cycle does not exist.
            // The type ID is NULL, and TotalLimits is stored as given rather than summed.
            return ExecuteNonQuery(Insert + "VALUES(@id, @hospitalId, @deptId, @userSysId, NULL, @registerClassId, @registrationLimits, @appointmentLimits, @totalLimits,"
                + " @dayOfWeek, (SELECT CYCLE_NAME FROM OUT_CYCLE WHERE CYCLE_ID=@cycleId), @cycleId, @workDate, @watchSchedule, @createTime)",
                "@id", id, "@hospitalId", model.HospitalId, "@deptId", model.DeptId, "@userSysId", model.UserSysId, "@registerClassId", model.RegisterClassId,
                "@registrationLimits", model.RegistrationLimits, "@appointmentLimits", model.AppointmentLimits, "@totalLimits", model.TotalLimits, "@dayOfWeek", model.DayOfWeek,
                "@cycleId", model.CycleId, "@workDate", model.WorkDate.Date, "@watchSchedule", model.WatchSchedule, "@createTime", model.CreateTime) > 0;
        }

        public bool UpdateOutWatchSchedule(OutWatchSchedule model)
        {
            // As in the insert, the total is recomputed from the two limits and the cycle is
            // looked up again by TimeDesc. Hospital, class and WATCH_SCHEDULE keep their values.
            return ExecuteNonQuery("UPDATE OUT_WATCH_SCHEDULE SET DEPT_ID=@deptId, USER_SYS_ID=@userSysId, REGISTER_TYPE_ID=@registerTypeId, REGISTRATION_LIMITS=@registrationLimits,"
                + " APPOINTMENT_LIMITS=@appointmentLimits, TOTAL_LIMITS=@registrationLimits + @appointmentLimits, DAY_OF_WEEK=@dayOfWeek, TIME_DESC=@timeDesc,"
                + " CYCLE_ID=(SELECT CYCLE_ID FROM OUT_CYCLE WHERE CYCLE_NAME=@timeDesc LIMIT 1), WORK_DATE=@workDate WHERE WATCH_SCHEDULE_ID=@id",
                "@id", model.WatchScheduleId, "@deptId", model.DeptId, "@userSysId", model.UserSysId, "@registerTypeId", model.RegisterTypeId, "@registrationLimits", model.RegistrationLimits,
                "@appointmentLimits", model.AppointmentLimits, "@dayOfWeek", model.DayOfWeek, "@timeDesc", model.TimeDesc, "@workDate", model.WorkDate.Date) > 0;
        }

        public bool DeleteOutWatchSchedule(decimal watchScheduleId)
        {
            return ExecuteNonQuery("DELETE FROM OUT_WATCH_SCHEDULE WHERE WATCH_SCHEDULE_ID=@id", "@id", watchScheduleId) > 0;
        }

        /// <summary>删除医生在科室日期段[beginDate, endDate]内的出诊计划</summary>
        public bool DeleteOutWatchScheduleByDeptIdUserSysIdWorkDate(string deptId, string userSysId, DateTime beginDate, DateTime endDate)
        {
            // Both dates are cut to whole days and are inclusive. The result is always true, even
            // when no row matched.
            ExecuteNonQuery("DELETE FROM OUT_WATCH_SCHEDULE WHERE DEPT_ID=@deptId AND USER_SYS_ID=@userSysId AND WORK_DATE>=@beginDate AND WORK_DATE<=@endDate",
                "@deptId", deptId, "@userSysId", userSysId, "@beginDate", beginDate.Date, "@endDate", endDate.Date);
            return true;
        }

        public bool DeleteOutWatchScheduleNew(string deptId, string userSysId, DateTime beginDate, DateTime endDate)
        {
            return DeleteOutWatchScheduleByDeptIdUserSysIdWorkDate(deptId, userSysId, beginDate, endDate);
        }

        /// <summary>把科室中医生（DocList，“医生ID”或“医生ID_科室ID”以逗号分隔）日期段[beginDate, endDate]的出诊计划复制到下一周，替换那一周原有的</summary>
        public bool DoCopyWeek(string deptId, DateTime beginDate, DateTime endDate, string docSysIdStr)
        {
            // Keeps only the part before each underscore, so 12_3,15 gives the list 12,15 for
            // FIND_IN_SET.
            string docIds = string.Join(",", docSysIdStr.Split(',').Select(doc => doc.Split('_')[0]));
            // Next week's rows are cleared first so the copy replaces them. Because this delete
            // runs before the source rows are read, the range should span at most seven days;
            // otherwise source rows inside the shifted range are lost.
            ExecuteNonQuery("DELETE FROM OUT_WATCH_SCHEDULE WHERE DEPT_ID=@deptId AND FIND_IN_SET(USER_SYS_ID, @docIds) > 0 AND WORK_DATE>=@beginDate AND WORK_DATE<=@endDate",
                "@deptId", deptId, "@docIds", docIds, "@beginDate", beginDate.Date.AddDays(7), "@endDate", endDate.Date.AddDays(7));
            DataTable week = ExecuteDataSet("SELECT WATCH_SCHEDULE_ID FROM OUT_WATCH_SCHEDULE WHERE DEPT_ID=@deptId AND FIND_IN_SET(USER_SYS_ID, @docIds) > 0 AND WORK_DATE>=@beginDate AND WORK_DATE<=@endDate",
                "@deptId", deptId, "@docIds", docIds, "@beginDate", beginDate.Date, "@endDate", endDate.Date).Tables[0];
            foreach (DataRow row in week.Rows)
            {
                // Each copy gets its own serial from NewId, a date seven days later and a fresh
                // CREATE_TIME. Every other column, WATCH_SCHEDULE included, is copied unchanged.
                ExecuteNonQuery(Insert + "SELECT @id, HOSPITAL_ID, DEPT_ID, USER_SYS_ID, REGISTER_TYPE_ID, REGISTER_CLASS_ID, REGISTRATION_LIMITS, APPOINTMENT_LIMITS, TOTAL_LIMITS,"
                    + " DAY_OF_WEEK, TIME_DESC, CYCLE_ID, DATE_ADD(WORK_DATE, INTERVAL 7 DAY), WATCH_SCHEDULE, NOW() FROM OUT_WATCH_SCHEDULE WHERE WATCH_SCHEDULE_ID=@sourceId",
                    "@id", NewId(), "@sourceId", row["WATCH_SCHEDULE_ID"]);
            }
            // Always returns true, since no row counts are checked.
            return true;
        }

        /// <summary>日期段[beginTime, endTime)内科室、医生（空为不限）的出诊计划</summary>
        public DataSet SelectOutDocWatchScheduleByCompare(string hospitalId, string deptId, string userSysId, int registerType, int registerationLimit, int appointmentLimit, string dayOfWeek, DateTime beginTime, DateTime endTime, string timeDesc)
        {
            // -1 on an integer filter and an empty or NULL day of week mean no restriction. The
            // hospital test treats an empty value the same way.
            return ExecuteDataSet("SELECT " + ScheduleColumns + ScheduleFrom + " AND (IFNULL(@hospitalId, '')='' OR W.HOSPITAL_ID=@hospitalId) AND (@registerType=-1 OR W.REGISTER_TYPE_ID=@registerType)"
                + " AND (@registerationLimit=-1 OR W.REGISTRATION_LIMITS=@registerationLimit) AND (@appointmentLimit=-1 OR W.APPOINTMENT_LIMITS=@appointmentLimit)"
                + " AND (IFNULL(@dayOfWeek, '')='' OR W.DAY_OF_WEEK=@dayOfWeek) ORDER BY W.WORK_DATE, W.CYCLE_ID, D.ORDER_NO",
                "@beginTime", beginTime, "@endTime", endTime, "@deptId", deptId, "@userSysId", userSysId, "@hospitalId", hospitalId, "@registerType", registerType,
                "@registerationLimit", registerationLimit, "@appointmentLimit", appointmentLimit, "@dayOfWeek", dayOfWeek);
        }

        /// <summary>日期段[beginTime, endTime)内科室、医生（空为不限）的出诊计划（表0）与其中的医生数USERCOUNTS（表1）；-1为不限</summary>
        public DataSet GetOutDocWatchScheduleByCompareNew(string deptId, string userSysId, int registerClass, int registerationLimit, int appointmentLimit, int totalLimit, string dayOfWeek, DateTime beginTime, DateTime endTime, decimal cycleId)
        {
            // Both statements append this same filter, so the doctor count in table 1 counts the
            // very rows of table 0. A cycleId of -1 lifts the cycle test.
            const string Filter = " AND (@registerClass=-1 OR W.REGISTER_CLASS_ID=@registerClass) AND (@registerationLimit=-1 OR W.REGISTRATION_LIMITS=@registerationLimit)"
                + " AND (@appointmentLimit=-1 OR W.APPOINTMENT_LIMITS=@appointmentLimit) AND (@totalLimit=-1 OR W.TOTAL_LIMITS=@totalLimit)"
                + " AND (IFNULL(@dayOfWeek, '')='' OR W.DAY_OF_WEEK=@dayOfWeek) AND (@cycleId=-1 OR W.CYCLE_ID=@cycleId)";
            // Table 0 is sorted by date, then cycle start time, then doctor order.
            return ExecuteDataSet("SELECT " + ScheduleColumns + ScheduleFrom + Filter + " ORDER BY W.WORK_DATE, C.CYCLE_START, D.ORDER_NO;"
                + " SELECT COUNT(DISTINCT W.USER_SYS_ID) USERCOUNTS" + ScheduleFrom + Filter,
                "@beginTime", beginTime, "@endTime", endTime, "@deptId", deptId, "@userSysId", userSysId, "@registerClass", registerClass, "@registerationLimit", registerationLimit,
                "@appointmentLimit", appointmentLimit, "@totalLimit", totalLimit, "@dayOfWeek", dayOfWeek, "@cycleId", cycleId);
        }

        public bool InsertTimes(string timeName, string timeBegin, string timeEnd, bool flagInvalid, string remark)
        {
            // flagInvalid is stored as 1 or 0, which SelectAllTimes turns into its yes and no
            // text.
            return ExecuteNonQuery("INSERT INTO OUT_CYCLE(CYCLE_NAME, CYCLE_START, CYCLE_END, FLAG_INVALID, REMARK) VALUES(@name, @begin, @end, @flagInvalid, @remark)",
                "@name", timeName, "@begin", timeBegin, "@end", timeEnd, "@flagInvalid", flagInvalid ? 1 : 0, "@remark", remark) > 0;
        }

        public bool UpdateTimes(decimal cycleId, string timeName, string timeBegin, string timeEnd, bool flagInvalid, string remark)
        {
            return ExecuteNonQuery("UPDATE OUT_CYCLE SET CYCLE_NAME=@name, CYCLE_START=@begin, CYCLE_END=@end, FLAG_INVALID=@flagInvalid, REMARK=@remark WHERE CYCLE_ID=@cycleId",
                "@cycleId", cycleId, "@name", timeName, "@begin", timeBegin, "@end", timeEnd, "@flagInvalid", flagInvalid ? 1 : 0, "@remark", remark) > 0;
        }

        /// <summary>全部诊时；FLAG_INVALID为“是”（停用）或“否”</summary>
        public DataSet SelectAllTimes()
        {
            // Times come back as hh:mm:ss text, sorted by start time with cycle ID breaking ties.
            return ExecuteDataSet("SELECT CYCLE_ID, CYCLE_NAME, TIME_FORMAT(CYCLE_START, '%H:%i:%s') CYCLE_START, TIME_FORMAT(CYCLE_END, '%H:%i:%s') CYCLE_END,"
                + " IF(FLAG_INVALID=1, '是', '否') FLAG_INVALID, REMARK FROM OUT_CYCLE ORDER BY CYCLE_START, CYCLE_ID");
        }

        /// <summary>医生在科室某天某诊时第一个未被预约的时间点ID；没有为空串</summary>
        public string GetThisDocTimeDianId(string docCode, string deptCode, decimal cycleId, string workDate, string isDocNum)
        {
            // The point must belong to the doctor's open schedule (WATCH_SCHEDULE=0) in that cycle
            // on that day, through the shared SchedulePoints join, and must have no booking under
            // ScheduleBookings; the earliest time wins. docCode and deptCode are bound as @docId
            // and @deptId and compared with USER_SYS_ID and DEPT_ID. @onlyDeptTimes comes from the
            // AppointmentTimeLimit/OnlyDeptTimesDeptIdList setting for the shared fragments,
            // because the text written here does not use it.
            object id = ExecuteScalar("SELECT T.AUTO_ID FROM OUT_WATCH_SCHEDULE W JOIN OUT_CYCLE C ON C.CYCLE_ID=W.CYCLE_ID JOIN APPOINTMENT_TIME T ON " + ZYARSDAL.ARS.DocInfoDalMssql.SchedulePoints
                + " WHERE W.USER_SYS_ID=@docId AND W.DEPT_ID=@deptId AND W.CYCLE_ID=@cycleId AND W.WORK_DATE=DATE(@workDate) AND W.WATCH_SCHEDULE=0"
                + " AND NOT EXISTS (SELECT 1 FROM ARS_APPOINTMENT_REGISTER R WHERE " + ZYARSDAL.ARS.DocInfoDalMssql.ScheduleBookings + " AND R.TIME_DIAN_ID=T.AUTO_ID)"
                + " ORDER BY T.TIME_DIAN LIMIT 1",
                "@docId", docCode, "@deptId", deptCode, "@cycleId", cycleId, "@workDate", workDate, "@onlyDeptTimes", IXRANOR.ConfigARS.GetConfigValueForValue("AppointmentTimeLimit", "OnlyDeptTimesDeptIdList"));
            return id == null ? "" : id.ToString();
        }

        private decimal NewId()
        {
            // A fresh generator is built on this instance's Transfer for each ID, keyed by
            // OUT_WATCH_SCHEDULE_ID.
            return new CreateSerialDalMssql(Transfer).GetNewSerial("OUT_WATCH_SCHEDULE_ID");
        }
    }
}

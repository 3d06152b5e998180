/*
 * Writes appointments on the hospital side and finds free time points for them. Each
 * selectTimeDianIdByDeptId overload picks the earliest open, unbooked time point in a time window:
 * one works by department and one by a doctor's schedule. The result fits the timeDianId parameter
 * of InsertRealCountForDoc, which stores the booking with a per-doctor daily order number. Other
 * methods store details of patients without a card, call a configured SMS procedure and map a
 * hospital mark to its ID.
 */
using ADOFactory;
using ZYUtilTools;

namespace ZYHISDAL.ARS
{
    /// <summary>
    /// HIS端的预约：无卡患者、时间点、预约、院内短信
    /// </summary>
    public interface IAppointmentDal
    {
        bool InsertAppointmentNoCard(string appointmentId, string idCard, string name, string sex, string birth, string pro, string address, string unit, string phone, string tel);

        string selectTimeDianIdByDeptId(string deptId, string startTimeDian, string endTimeDian, string date);

        string selectTimeDianIdByDeptId(string docId, string deptId, string startTimeDian, string endTimeDian, string date, string appointmentTypes, string onlyDeptTimesDeptIdList, string appointmentDocTime);

        bool InsertRealCountForDoc(string appointmentId, string idCard, string docId, string appointmentDate, string startTime, string deptId, string appointmentSource, string timeDianId);

        string ExecInHospitalInsertAppointmentSMS(string spName, string telPhone, string message);

        string GetHospitalIdByMark(string hospitalMark);
    }

    public class AppointmentDalMssql : DataBase, IAppointmentDal
    {
        public AppointmentDalMssql(ITransfer transfer)
            : base(transfer)
        { }

        public bool InsertAppointmentNoCard(string appointmentId, string idCard, string name, string sex, string birth, string pro, string address, string unit, string phone, string tel)
        {
            return ExecuteNonQuery("INSERT INTO REGISTER_NO_CARD(REGISTER_ID, IDNUMBER, REGISTER_NAME, SEX, BIRTHDAY, PROVINCE, HOME_ADDRESS, UNIT, MOBILE, HOME_PHONE)"
                + " VALUES(@id, @idCard, @name, @sex, @birth, @pro, @address, @unit, @phone, @tel)",
                "@id", appointmentId, "@idCard", idCard, "@name", name, "@sex", sex, "@birth", birth, "@pro", pro, "@address", address, "@unit", unit, "@phone", phone, "@tel", tel) > 0;
        }

        /// <summary>科室当天时刻段[startTimeDian, endTimeDian)内第一个未被本科室预约占用的开放时间点（只用本科室时间点的科室取本科室的，其他取通用的）；没有为空串</summary>
        public string selectTimeDianIdByDeptId(string deptId, string startTimeDian, string endTimeDian, string date)
        {
            // A department listed in the OnlyDeptTimesDeptIdList setting uses its own points, and
            // other departments use the shared points with DEPT_ID '0'. With the list 5,9,
            // department 9 reads DEPT_ID 9 and department 7 reads '0'. The window is half-open, so
            // 08:00 to 12:00 includes 08:00 and leaves out 12:00. A point counts as taken when
            // this department already has a booking on it that day whose INVALID is not 1.
            object id = ExecuteScalar("SELECT T.AUTO_ID FROM APPOINTMENT_TIME T WHERE T.ON_OR_OFF='1' AND T.DEPT_ID=IF(FIND_IN_SET(@deptId, @onlyDeptTimes) > 0, @deptId, '0')"
                + " AND T.TIME_DIAN>=TIME(@start) AND T.TIME_DIAN<TIME(@end)"
                + " AND NOT EXISTS (SELECT 1 FROM ARS_APPOINTMENT_REGISTER R WHERE R.DEPT_ID=@deptId AND R.TIME_DIAN_ID=T.AUTO_ID AND DATE(R.REGISTER_TIME2)=DATE(@date) AND R.INVALID<>1)"
                + " ORDER BY T.TIME_DIAN LIMIT 1", "@deptId", deptId, "@start", startTimeDian, "@end", endTimeDian, "@date", date,
                "@onlyDeptTimes", IXRANOR.ConfigARS.GetConfigValueForValue("AppointmentTimeLimit", "OnlyDeptTimesDeptIdList"));
            return id == null ? "" : id.ToString();
        }

        /// <summary>医生当天出诊诊时内、时刻段[startTimeDian, endTimeDian)内第一个未被预约的时间点；没有为空串</summary>
        public string selectTimeDianIdByDeptId(string docId, string deptId, string startTimeDian, string endTimeDian, string date, string appointmentTypes, string onlyDeptTimesDeptIdList, string appointmentDocTime)
        {
            // The doctor needs an open schedule (WATCH_SCHEDULE=0) in that department on that day.
            // The SchedulePoints and ScheduleBookings fragments tie points and bookings to that
            // schedule row. @onlyDeptTimes is bound from onlyDeptTimesDeptIdList for those
            // fragments, because the text written here does not use it.
            object id = ExecuteScalar("SELECT T.AUTO_ID FROM OUT_WATCH_SCHEDULE W JOIN OUT_CYCLE C ON C.CYCLE_ID=W.CYCLE_ID JOIN APPOINTMENT_TIME T ON " + ZYARSDAL.ARS.DocInfoDalMssql.SchedulePoints
                + " WHERE W.USER_SYS_ID=@docId AND W.DEPT_ID=@deptId AND W.WORK_DATE=DATE(@date) AND W.WATCH_SCHEDULE=0 AND T.TIME_DIAN>=TIME(@start) AND T.TIME_DIAN<TIME(@end)"
                + " AND NOT EXISTS (SELECT 1 FROM ARS_APPOINTMENT_REGISTER R WHERE " + ZYARSDAL.ARS.DocInfoDalMssql.ScheduleBookings + " AND R.TIME_DIAN_ID=T.AUTO_ID)"
                + " ORDER BY T.TIME_DIAN LIMIT 1", "@docId", docId, "@deptId", deptId, "@start", startTimeDian, "@end", endTimeDian, "@date", date, "@onlyDeptTimes", onlyDeptTimesDeptIdList);
            return id == null ? "" : id.ToString();
        }

        /// <summary>写入一条预约：就诊时刻为appointmentDate与startTime</summary>
        public bool InsertRealCountForDoc(string appointmentId, string idCard, string docId, string appointmentDate, string startTime, string deptId, string appointmentSource, string timeDianId)
        {
            // The aggregate SELECT always yields one row, so exactly one row is inserted even when
            // the doctor has no bookings that day. ORDER_NO is the count of that doctor's rows on
            // that date plus one, invalid rows included, so 3 earlier rows give 4. REGISTER_TIME2
            // joins the date with startTime, for example the date at 08:30. HOSPITAL_ID comes from
            // the department and is NULL when the department is missing.
            return ExecuteNonQuery("INSERT INTO ARS_APPOINTMENT_REGISTER(REGISTER_ID, HOSPITAL_ID, DEPT_ID, DOC_ID, IDNUMBER, TIME_DIAN_ID, TIME_DIAN, REGISTER_TIME2, APPOINT_TIME, APPOINTMENT_SOURCE, INVALID, ORDER_NO)"
                + " SELECT @id, (SELECT HOSPITAL_ID FROM APPOINTMENT_DEPT_INFO WHERE DEPT_ID=@deptId), @deptId, @docId, @idCard, @timeDianId, @startTime, TIMESTAMP(DATE(@date), TIME(@startTime)), NOW(), @source, 0, COUNT(*) + 1"
                + " FROM ARS_APPOINTMENT_REGISTER WHERE DOC_ID=@docId AND DATE(REGISTER_TIME2)=DATE(@date)",
                "@id", appointmentId, "@idCard", idCard, "@docId", docId, "@date", appointmentDate, "@startTime", startTime, "@deptId", deptId, "@source", appointmentSource, "@timeDianId", timeDianId) > 0;
        }

        /// <summary>调用院内短信存储过程（配置中的过程名）写入一条短信</summary>
        public string ExecInHospitalInsertAppointmentSMS(string spName, string telPhone, string message)
        {
            // Backticks in the procedure name are doubled so the name stays one quoted identifier,
            // while the phone and text are bound. The returned string is the affected-row count as
            // text.
            return ExecuteNonQuery("CALL `" + spName.Replace("`", "``") + "`(@tel, @message)", "@tel", telPhone, "@message", message).ToString();
        }

        public string GetHospitalIdByMark(string hospitalMark)
        {
            object id = ExecuteScalar("SELECT HOSPITAL_ID FROM HOSPITAL WHERE HOSPITAL_MARK=@mark", "@mark", hospitalMark);
            // A mark with no matching hospital gives an empty string.
            return id == null ? "" : id.ToString();
        }
    }
}

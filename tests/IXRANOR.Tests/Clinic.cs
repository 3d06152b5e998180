using System;

namespace IXRANOR.Tests
{
    /// <summary>
    /// Rows a booking test stands on: a department that books on its own time points, its doctor (also a
    /// system user), a morning cycle and the doctor's schedule for a day; and bookings made straight in the tables.
    /// </summary>
    public static class Clinic
    {
        /// <summary>Returns the cycle id; the time points are added in the department, the schedule has the given appointment limit.</summary>
        public static string Open(string deptId, string docId, DateTime day, int limit, params string[] points)
        {
            Site.Sql("INSERT IGNORE INTO HOSPITAL(HOSPITAL_ID, HOSPITAL_NAME, HOSPITAL_ALIAS) VALUES('1', '第一医院', '一院')");
            Site.Sql("INSERT INTO APPOINTMENT_DEPT_INFO(DEPT_ID, DEPT_NAME, HOSPITAL_ID, DEPT_ADDRESS, CLINC_AREA_ID) VALUES(@d, @name, '1', @address, 9)",
                "@d", deptId, "@name", "科" + deptId, "@address", "门诊" + deptId + "室");
            Site.Sql("INSERT INTO APPOINTMENT_DOC_INFO(DOC_ID, DOC_NAME, DEPT_ID, INPUT_CODE) VALUES(@doc, @name, @d, 'YS')", "@doc", docId, "@name", "医生" + docId, "@d", deptId);
            Site.Sql("INSERT INTO SYSTEM_USER(USER_SYS_ID, USER_CODE, UESR_NAME, DEPT_ID, HOSPITAL_ID) VALUES(@doc, @doc, @name, @d, '1')", "@doc", docId, "@name", "医生" + docId, "@d", deptId);
            Site.Sql("INSERT INTO ARS_CONFIG VALUES('AppointmentTimeLimit', 'OnlyDeptTimesDeptIdList', @d) ON DUPLICATE KEY UPDATE CONFIG_VALUE=CONCAT(CONFIG_VALUE, ',', @d)", "@d", deptId);
            Site.Sql("INSERT INTO OUT_CYCLE(CYCLE_NAME, CYCLE_START, CYCLE_END) VALUES(@name, '08:00', '12:00')", "@name", "上午" + deptId);
            string cycleId = Site.Scalar("SELECT CYCLE_ID FROM OUT_CYCLE WHERE CYCLE_NAME=@name", "@name", "上午" + deptId).ToString();
            foreach (string point in points)
            {
                Site.Sql("INSERT INTO APPOINTMENT_TIME(TIME_DIAN, DEPT_ID) VALUES(@t, @d)", "@t", point, "@d", deptId);
            }
            Site.Sql("INSERT INTO OUT_WATCH_SCHEDULE(WATCH_SCHEDULE_ID, HOSPITAL_ID, DEPT_ID, USER_SYS_ID, REGISTER_CLASS_ID, APPOINTMENT_LIMITS, TOTAL_LIMITS, CYCLE_ID, WORK_DATE, CREATE_TIME)"
                + " VALUES(@id, '1', @d, @doc, 1, @limit, @limit, @cycle, @day, NOW())", "@id", long.Parse(docId) * 1000 + day.DayOfYear, "@d", deptId, "@doc", docId,
                "@limit", limit, "@cycle", cycleId, "@day", day.Date);
            return cycleId;
        }

        /// <summary>The id of the department's time point at that time.</summary>
        public static string Point(string deptId, string time)
        {
            return Site.Scalar("SELECT AUTO_ID FROM APPOINTMENT_TIME WHERE DEPT_ID=@d AND TIME_DIAN=@t", "@d", deptId, "@t", time).ToString();
        }

        /// <summary>A booking without a card, made straight in the tables.</summary>
        public static void Book(int registerId, string deptId, string docId, DateTime visit, string name, string idNumber, string phone)
        {
            Site.Sql("INSERT INTO ARS_APPOINTMENT_REGISTER(REGISTER_ID, HOSPITAL_ID, DEPT_ID, DOC_ID, IDNUMBER, TIME_DIAN_ID, TIME_DIAN, REGISTER_TIME2, APPOINT_TIME, APPOINTMENT_SOURCE, APPOINTER_PHONE, INVALID, ORDER_NO)"
                + " VALUES(@id, '1', @d, @doc, @idNumber, @point, @time, @visit, NOW(), 1, @phone, 0, 1)", "@id", registerId, "@d", deptId, "@doc", docId, "@idNumber", idNumber,
                "@point", Point(deptId, visit.ToString("HH:mm:ss")), "@time", visit.ToString("HH:mm"), "@visit", visit, "@phone", phone);
            Site.Sql("INSERT INTO REGISTER_NO_CARD(REGISTER_ID, IDNUMBER, REGISTER_NAME, SEX, MOBILE) VALUES(@id, @idNumber, @name, '1', @phone)",
                "@id", registerId, "@idNumber", idNumber, "@name", name, "@phone", phone);
        }
    }
}

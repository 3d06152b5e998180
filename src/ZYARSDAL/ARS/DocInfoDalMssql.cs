/*
 * Reads and writes the appointment system's doctors, doctor categories and lookup values, and runs
 * the schedule and booking queries that show which time points are still free. Every method builds
 * SQL text and passes it to ExecuteNonQuery, ExecuteScalar or ExecuteDataSet inherited from
 * DataBase, followed by alternating parameter names and values. The class keeps no instance state,
 * only constant SQL fragments. Several queries splice in those fragments, so the aliases W, C, T,
 * R, D and P and the parameter @onlyDeptTimes must be present in every query that uses them.
 * Schedule queries join several SELECTs with semicolons and return one DataSet holding several
 * tables.
 */
using System.Data;
using ADOFactory;
using Model.AppointmentRegister;
using ZYUtilTools;

namespace ZYARSDAL.ARS
{
    /// <summary>
    /// Implements IDocInfo over the DataBase helper. The constructor passes the ITransfer on to the
    /// base class.
    /// </summary>
    public class DocInfoDalMssql : DataBase, IDocInfo
    {
        /// <summary>
        /// Column list shared with DocFrom by the doctor-detail queries, so those queries return
        /// the same columns in the same order.
        /// </summary>
        private const string DocColumns = "D.DOC_ID, D.DOC_NAME, D.DEPT_ID, D.INPUT_CODE, P.DEPT_NAME, D.DOC_CLASS_ID, D.SEX, D.TEL, D.CONTENT, D.DOC_DESCRIPTION, D.POST_TITLE_ID, D.IMG_URL, D.ORDER_NO, D.INVALID";
        /// <summary>
        /// The LEFT JOIN keeps doctors whose DEPT_ID has no department row; for them DEPT_NAME
        /// comes back null.
        /// </summary>
        private const string DocFrom = " FROM APPOINTMENT_DOC_INFO D LEFT JOIN APPOINTMENT_DEPT_INFO P ON P.DEPT_ID=D.DEPT_ID";

        /// <summary>出诊计划W（诊时C）可用的时间点T：只用本科室时间点的科室（@onlyDeptTimes）取本科室的，其他取通用的</summary>
        internal const string SchedulePoints = "T.ON_OR_OFF='1' AND T.TIME_DIAN>=C.CYCLE_START AND T.TIME_DIAN<C.CYCLE_END AND T.DOC_ID IN (W.USER_SYS_ID, '0')"
            + " AND T.DEPT_ID=IF(FIND_IN_SET(W.DEPT_ID, IFNULL(@onlyDeptTimes, '')) > 0, W.DEPT_ID, '0')";

        /// <summary>出诊计划W（诊时C）内的有效预约R</summary>
        internal const string ScheduleBookings = "R.DOC_ID=W.USER_SYS_ID AND R.INVALID<>1 AND R.REGISTER_TIME2>=TIMESTAMP(W.WORK_DATE, C.CYCLE_START) AND R.REGISTER_TIME2<TIMESTAMP(W.WORK_DATE, C.CYCLE_END)";

        /// <summary>
        /// Lists the valid clinic sessions ordered by start time, with times formatted as text such
        /// as 08:00:00. The schedule queries use this as one of their tables.
        /// </summary>
        private const string Cycles = "SELECT CYCLE_ID, CYCLE_NAME, TIME_FORMAT(CYCLE_START, '%H:%i:%s') CYCLE_START, TIME_FORMAT(CYCLE_END, '%H:%i:%s') CYCLE_END FROM OUT_CYCLE WHERE FLAG_INVALID=0 ORDER BY CYCLE_START";

        public DocInfoDalMssql(ITransfer transfer)
            : base(transfer)
        { }

        #region 医生
        /// <summary>
        /// ORDER_NO is the largest value in the whole table plus one, not the largest in the
        /// department. For example, if the maximum is 7 the new doctor gets 8, and an empty table
        /// gives 1. The method returns true when the reported row count is positive.
        /// </summary>
        public bool InsertDocInfo(AppointmentDocInfo model)
        {
            return ExecuteNonQuery("INSERT INTO APPOINTMENT_DOC_INFO(DOC_ID, DOC_NAME, DEPT_ID, FULL_CODE, INPUT_CODE, INVALID, ORDER_NO)"
                + " SELECT @docId, @docName, @deptId, @fullCode, @inputCode, @invalid, IFNULL(MAX(ORDER_NO), 0) + 1 FROM APPOINTMENT_DOC_INFO",
                "@docId", model.DocId, "@docName", model.DocName, "@deptId", model.DeptId, "@fullCode", model.FullCode, "@inputCode", model.InputCode, "@invalid", model.Invalid) > 0;
        }

        /// <summary>
        /// Overwrites both FULL_CODE and INPUT_CODE with the model's values, while UpdateDocInfo2
        /// leaves both unchanged.
        /// </summary>
        public bool UpdateDocInfo(AppointmentDocInfo model)
        {
            return ExecuteNonQuery("UPDATE APPOINTMENT_DOC_INFO SET DOC_NAME=@docName, DEPT_ID=@deptId, FULL_CODE=@fullCode, INPUT_CODE=@inputCode, INVALID=@invalid WHERE DOC_ID=@docId",
                "@docId", model.DocId, "@docName", model.DocName, "@deptId", model.DeptId, "@fullCode", model.FullCode, "@inputCode", model.InputCode, "@invalid", model.Invalid) > 0;
        }

        /// <summary>停用医生</summary>
        public bool UpdateDocInfo(string docId)
        {
            // Disables the doctor without deleting the row. Queries that filter on INVALID=0 then
            // leave the doctor out, but SelectDocInfo still finds them.
            return ExecuteNonQuery("UPDATE APPOINTMENT_DOC_INFO SET INVALID=1 WHERE DOC_ID=@docId", "@docId", docId) > 0;
        }

        /// <summary>再次保存已有医生：刷新姓名、科室与状态，保留输入码</summary>
        public bool UpdateDocInfo2(AppointmentDocInfo model)
        {
            return ExecuteNonQuery("UPDATE APPOINTMENT_DOC_INFO SET DOC_NAME=@docName, DEPT_ID=@deptId, INVALID=@invalid WHERE DOC_ID=@docId",
                "@docId", model.DocId, "@docName", model.DocName, "@deptId", model.DeptId, "@invalid", model.Invalid) > 0;
        }

        /// <summary>
        /// Updates the profile fields only. Name, codes, status and ORDER_NO stay as they are.
        /// </summary>
        public bool updateDocInfoById(string docId, string deptId, string tel, string content, string docSummary, int sex, string docClassId)
        {
            return ExecuteNonQuery("UPDATE APPOINTMENT_DOC_INFO SET DEPT_ID=@deptId, TEL=@tel, CONTENT=@content, DOC_DESCRIPTION=@docSummary, SEX=@sex, DOC_CLASS_ID=@docClassId WHERE DOC_ID=@docId",
                "@docId", docId, "@deptId", deptId, "@tel", tel, "@content", content, "@docSummary", docSummary, "@sex", sex, "@docClassId", docClassId) > 0;
        }

        public DataSet SelectDocInfo(string docId)
        {
            return ExecuteDataSet("SELECT " + DocColumns + DocFrom + " WHERE D.DOC_ID=@docId", "@docId", docId);
        }

        public DataSet SelectDocInfoByDeptId(string deptId)
        {
            // Returns only enabled doctors of the department, ordered by ORDER_NO with DOC_ID as
            // the tie-breaker. Other doctor lists use the same ordering.
            return ExecuteDataSet("SELECT " + DocColumns + DocFrom + " WHERE D.DEPT_ID=@deptId AND D.INVALID=0 ORDER BY D.ORDER_NO, D.DOC_ID", "@deptId", deptId);
        }

        public DataSet SelectDocInfoImg()
        {
            // Both a null IMG_URL and an empty one are left out, because IFNULL turns null into an
            // empty string before the comparison.
            return ExecuteDataSet("SELECT DOC_ID, DOC_NAME, IMG_URL FROM APPOINTMENT_DOC_INFO WHERE INVALID=0 AND IFNULL(IMG_URL, '')<>'' ORDER BY ORDER_NO, DOC_ID");
        }

        public DataSet SelectDocNo(string docId)
        {
            return ExecuteDataSet("SELECT DOC_ID, ORDER_NO FROM APPOINTMENT_DOC_INFO WHERE DOC_ID=@docId", "@docId", docId);
        }

        public DataSet GetAppointmentDocInfoByDeptId(string deptId)
        {
            return SelectDocInfoByDeptId(deptId);
        }

        /// <summary>科室可预约医生及其预约状态、每日上限与出诊时间；前四列依次为医生ID、姓名、科室、输入码</summary>
        public DataSet SelectDocAppoint(string deptId)
        {
            return SelectDocAppointWhere("D.DEPT_ID=@id", deptId);
        }

        public DataSet SelectDocAppointByDocId(string docId)
        {
            return SelectDocAppointWhere("D.DOC_ID=@id", docId);
        }

        private DataSet SelectDocAppointWhere(string where, string id)
        {
            return ExecuteDataSet("SELECT D.DOC_ID, D.DOC_NAME, D.DEPT_ID, D.INPUT_CODE, S.STATUS, S.APPOINTMENT_COUNT, G.WORK_TIME"
                + " FROM APPOINTMENT_DOC_INFO D LEFT JOIN APPOINTMENT_DOC_STATUS S ON S.DOC_ID=D.DOC_ID LEFT JOIN APPOINTMENT_DOC_SCHEDULING G ON G.DOC_ID=D.DOC_ID AND G.INVALID=0"
                + " WHERE D.INVALID=0 AND " + where + " ORDER BY D.ORDER_NO, D.DOC_ID", "@id", id);
        }

        /// <summary>登录用户对应的医生ID；不是医生为空串</summary>
        public string GetDocIdFromUserId(string userSysId, string deptId)
        {
            // A doctor is found only when the user's system ID is used directly as DOC_ID. A null
            // or empty deptId skips the department check.
            object docId = ExecuteScalar("SELECT DOC_ID FROM APPOINTMENT_DOC_INFO WHERE DOC_ID=@userSysId AND INVALID=0 AND (IFNULL(@deptId, '')='' OR DEPT_ID=@deptId)",
                "@userSysId", userSysId, "@deptId", deptId);
            // Turns a null scalar (no matching doctor) into an empty string, so callers can test
            // for "" instead of null.
            return docId == null ? "" : docId.ToString();
        }

        /// <summary>把HIS中有职称的在用人员补入预约医生；syncHisDocForPTD为职称ID列表，空或0为全部职称</summary>
        public bool SyncHisDoc(string syncHisDocForPTD)
        {
            // Copies system users who are enabled and have a title. @ptd is a comma-separated list
            // of title IDs for FIND_IN_SET, such as "3,5"; null, empty or "0" accepts every title.
            // NOT EXISTS skips users who are already doctors, so running it again adds no
            // duplicates. New rows get ORDER_NO 0 and so sort ahead of doctors added through
            // InsertDocInfo.
            ExecuteNonQuery("INSERT INTO APPOINTMENT_DOC_INFO(DOC_ID, DOC_NAME, DEPT_ID, POST_TITLE_ID, INVALID, ORDER_NO)"
                + " SELECT U.USER_SYS_ID, U.UESR_NAME, U.DEPT_ID, U.POST_TITLE_ID, 0, 0 FROM SYSTEM_USER U WHERE U.IS_INVALID=0 AND U.POST_TITLE_ID IS NOT NULL"
                + " AND (IFNULL(@ptd, '') IN ('', '0') OR FIND_IN_SET(U.POST_TITLE_ID, @ptd) > 0)"
                + " AND NOT EXISTS (SELECT 1 FROM APPOINTMENT_DOC_INFO D WHERE D.DOC_ID=U.USER_SYS_ID)", "@ptd", syncHisDocForPTD);
            return true;
        }

        public bool ChangeOrderNo(string docId1, string docId2, string deptId)
        {
            return SwapOrderNo("APPOINTMENT_DOC_INFO", "DOC_ID", docId1, docId2);
        }

        /// <summary>医生排到科室最前</summary>
        public bool ChangeOrderNoOfTop(string docId, string deptId)
        {
            // Sets the doctor's ORDER_NO to one below the department minimum. With a minimum of 3
            // the doctor gets 2; a doctor already at the top still moves one lower. If no doctor
            // has that DEPT_ID, MIN is NULL and so is the new ORDER_NO.
            return ExecuteNonQuery("UPDATE APPOINTMENT_DOC_INFO T JOIN (SELECT MIN(ORDER_NO) M FROM APPOINTMENT_DOC_INFO WHERE DEPT_ID=@deptId) X SET T.ORDER_NO=X.M-1 WHERE T.DOC_ID=@docId",
                "@docId", docId, "@deptId", deptId) > 0;
        }
        #endregion

        #region 医生类别与字典
        public DataSet SelectDocTypeInfo()
        {
            return ExecuteDataSet("SELECT DOC_CLASS_ID, DOC_CLASS_NAME, CODE, FULL_CODE, ORDER_NO FROM APPOINTMENT_DOC_CLASS ORDER BY ORDER_NO, DOC_CLASS_ID");
        }

        public DataSet SelectDocTypeInfo(string docTypeName, string syncHisDocForPTD)
        {
            // A null or empty name returns every category, in the same order as the overload
            // without parameters.
            return ExecuteDataSet("SELECT DOC_CLASS_ID, DOC_CLASS_NAME, CODE, FULL_CODE, ORDER_NO FROM APPOINTMENT_DOC_CLASS WHERE IFNULL(@name, '')='' OR DOC_CLASS_NAME=@name ORDER BY ORDER_NO, DOC_CLASS_ID", "@name", docTypeName);
        }

        public bool InsertDocTypeInfo(string docTypeName, string code, string fullCode)
        {
            // The new category gets the table-wide maximum ORDER_NO plus one, or 1 when the table
            // is empty.
            return ExecuteNonQuery("INSERT INTO APPOINTMENT_DOC_CLASS(DOC_CLASS_NAME, CODE, FULL_CODE, ORDER_NO) SELECT @name, @code, @fullCode, IFNULL(MAX(ORDER_NO), 0) + 1 FROM APPOINTMENT_DOC_CLASS",
                "@name", docTypeName, "@code", code, "@fullCode", fullCode) > 0;
        }

        public bool UpdateDocTypeInfo(string docClassId, string docTypeName, string code, string fullCode)
        {
            return ExecuteNonQuery("UPDATE APPOINTMENT_DOC_CLASS SET DOC_CLASS_NAME=@name, CODE=@code, FULL_CODE=@fullCode WHERE DOC_CLASS_ID=@id",
                "@id", docClassId, "@name", docTypeName, "@code", code, "@fullCode", fullCode) > 0;
        }

        public bool DeleteDocTypeInfo(string docTypeId)
        {
            return ExecuteNonQuery("DELETE FROM APPOINTMENT_DOC_CLASS WHERE DOC_CLASS_ID=@id", "@id", docTypeId) > 0;
        }

        public bool ChangeDocTypeOrderNo(string docClassId1, string docClassId2)
        {
            return SwapOrderNo("APPOINTMENT_DOC_CLASS", "DOC_CLASS_ID", docClassId1, docClassId2);
        }

        /// <summary>是否有医生属于该类别</summary>
        public bool GetDocInfoByDocTypeId(string docTypeId)
        {
            // Only enabled doctors count. LIMIT 1 stops at the first match, and a null scalar
            // means no doctor uses the category.
            return ExecuteScalar("SELECT 1 FROM APPOINTMENT_DOC_INFO WHERE DOC_CLASS_ID=@id AND INVALID=0 LIMIT 1", "@id", docTypeId) != null;
        }

        /// <summary>预约渠道</summary>
        public DataSet SelectAppointSource()
        {
            return ExecuteDataSet("SELECT APPOINTMENT_TYPE_ID, APPOINTMENT_TYPE_NAME FROM APPOINTMENT_SOURCE ORDER BY APPOINTMENT_TYPE_ID");
        }

        public string GetWangYiCodeByHospitalId(string hospitalId)
        {
            object code = ExecuteScalar("SELECT WANGYI_CODE FROM HOSPITAL WHERE HOSPITAL_ID=@hospitalId", "@hospitalId", hospitalId);
            return code == null ? "" : code.ToString();
        }
        #endregion

        #region 号源
        /// <summary>
        /// 日期段[strDate, endDate]（按日期，两端都含）内科室（-1为全部）或医生的号源：表0每位医生每天每诊时的出诊计划及其时间点，表1诊时，
        /// 表2与表3时间段内被预约的时间点，表4各诊时已预约的患者姓名
        /// </summary>
        public DataSet GetDocAppointSchedule(string deptId, string docId, string strDate, string endDate, int appointmentType, string setAppointmentLimitsByType, string isOnlyDeptTimes)
        {
            // '-1' as deptId means all departments. docId null, empty or '-1' means all doctors.
            const string Filter = " AND (@deptId='-1' OR W.DEPT_ID=@deptId) AND (IFNULL(@docId, '') IN ('', '-1') OR W.USER_SYS_ID=@docId)";
            // The end date is included by comparing against midnight of the next day. A booking at
            // 23:30 on endDate passes, while one at 00:00 the day after does not.
            const string Bookings = "SELECT R.DOC_ID, R.REGISTER_TIME2 DATE_TIME, R.TIME_DIAN_ID FROM ARS_APPOINTMENT_REGISTER R WHERE R.INVALID<>1 AND R.REGISTER_TIME2>=DATE(@strDate) AND R.REGISTER_TIME2<DATE_ADD(DATE(@endDate), INTERVAL 1 DAY)"
                + " AND (@deptId='-1' OR R.DEPT_ID=@deptId) AND (IFNULL(@docId, '') IN ('', '-1') OR R.DOC_ID=@docId);";
            // Table 0 has one row per schedule entry. TIME_DIAN_ID_STR is the comma-separated
            // AUTO_ID list of the points allowed by SchedulePoints, ordered by time, or '' when
            // there are none. This is the format that GetLeftAppointRegTimePoint reads with
            // FIND_IN_SET. Tables 2 and 3 come from the same Bookings text. Table 4 takes the
            // patient name from REGISTER_NO_CARD first and from REGISTER_BOOK_ARS otherwise.
            return ExecuteDataSet("SELECT D.ORDER_NO, W.USER_SYS_ID, D.DOC_NAME UESR_NAME, P.DEPT_NAME, W.DEPT_ID, DATE_FORMAT(W.WORK_DATE, '%Y-%m-%d') WORK_DATE, W.CYCLE_ID,"
                + " IFNULL((SELECT GROUP_CONCAT(T.AUTO_ID ORDER BY T.TIME_DIAN) FROM APPOINTMENT_TIME T WHERE " + SchedulePoints + "), '') TIME_DIAN_ID_STR, W.APPOINTMENT_LIMITS, W.WATCH_SCHEDULE"
                + " FROM OUT_WATCH_SCHEDULE W JOIN OUT_CYCLE C ON C.CYCLE_ID=W.CYCLE_ID JOIN APPOINTMENT_DOC_INFO D ON D.DOC_ID=W.USER_SYS_ID LEFT JOIN APPOINTMENT_DEPT_INFO P ON P.DEPT_ID=W.DEPT_ID"
                + " WHERE W.WORK_DATE>=DATE(@strDate) AND W.WORK_DATE<=DATE(@endDate)" + Filter + ";"
                + Cycles + ";" + Bookings + Bookings
                + "SELECT R.DOC_ID, DATE_FORMAT(W.WORK_DATE, '%Y-%m-%d') WORK_DATE, W.CYCLE_ID, IFNULL(N.REGISTER_NAME, B.OUT_PAT_NAME) OUT_PAT_NAME"
                + " FROM OUT_WATCH_SCHEDULE W JOIN OUT_CYCLE C ON C.CYCLE_ID=W.CYCLE_ID JOIN ARS_APPOINTMENT_REGISTER R ON " + ScheduleBookings
                + " LEFT JOIN REGISTER_NO_CARD N ON N.REGISTER_ID=R.REGISTER_ID LEFT JOIN REGISTER_BOOK_ARS B ON B.REGISTER_ID=R.REGISTER_ID"
                + " WHERE W.WORK_DATE>=DATE(@strDate) AND W.WORK_DATE<=DATE(@endDate)" + Filter + " ORDER BY R.REGISTER_TIME2",
                "@deptId", deptId, "@docId", docId, "@strDate", strDate, "@endDate", endDate, "@onlyDeptTimes", isOnlyDeptTimes);
        }

        /// <summary>不按出诊计划的号源：表0诊时，表1医生在日期段[strDate, endDate]内被预约的时间点，表2医生在科室可用的时间点</summary>
        public DataSet GetDocAppointSchedule(string deptId, string docId, string strDate, string endDate, string isOnlyDeptTimes)
        {
            // docId has no "all" value here and must name one doctor. Department points are used
            // only when deptId appears in the comma list @onlyDeptTimes; otherwise the general
            // points under DEPT_ID '0' are used.
            return ExecuteDataSet(Cycles + ";"
                + "SELECT R.REGISTER_TIME2 DATE_TIME, R.TIME_DIAN_ID FROM ARS_APPOINTMENT_REGISTER R WHERE R.DOC_ID=@docId AND R.INVALID<>1 AND R.REGISTER_TIME2>=DATE(@strDate) AND R.REGISTER_TIME2<DATE_ADD(DATE(@endDate), INTERVAL 1 DAY);"
                + "SELECT T.AUTO_ID, TIME_FORMAT(T.TIME_DIAN, '%H:%i:%s') TIME_DIAN FROM APPOINTMENT_TIME T WHERE T.ON_OR_OFF='1' AND T.DOC_ID IN (@docId, '0')"
                + " AND T.DEPT_ID=IF(FIND_IN_SET(@deptId, IFNULL(@onlyDeptTimes, '')) > 0, @deptId, '0') ORDER BY T.TIME_DIAN",
                "@deptId", deptId, "@docId", docId, "@strDate", strDate, "@endDate", endDate, "@onlyDeptTimes", isOnlyDeptTimes);
        }

        /// <summary>剩余时间点：timeDianIdStr中、不在timePointStr（已预约）中、时刻在[startTime, endTime)内的</summary>
        public DataSet GetLeftAppointRegTimePoint(string timePointStr, string leftRegCount, string startTime, string endTime, string deptId, string docId, string timeDianIdStr, string isOnlyDeptTimes)
        {
            // A null timePointStr becomes '', so no point is excluded. For example, with
            // timeDianIdStr "4,5,6", timePointStr "5" and the window [08:00:00, 09:00:00), points
            // 4 and 6 are returned if their times fall inside the window.
            return ExecuteDataSet("SELECT AUTO_ID, TIME_FORMAT(TIME_DIAN, '%H:%i:%s') TIME_DIAN FROM APPOINTMENT_TIME WHERE FIND_IN_SET(AUTO_ID, @timeDianIdStr) > 0 AND FIND_IN_SET(AUTO_ID, IFNULL(@timePointStr, ''))=0"
                + " AND TIME_DIAN>=TIME(@startTime) AND TIME_DIAN<TIME(@endTime) ORDER BY TIME_DIAN",
                "@timeDianIdStr", timeDianIdStr, "@timePointStr", timePointStr, "@startTime", startTime, "@endTime", endTime);
        }

        /// <summary>医生某天某诊时的姓名、科室与诊室</summary>
        public DataSet GetDocNameAndRoom(string docId, string workDate, string cycleId, string isNew)
        {
            // The department's DEPT_ADDRESS is returned under the name ROOM_NAME. If the doctor
            // has no schedule row for that date and session, the result is empty.
            return ExecuteDataSet("SELECT D.DOC_NAME, P.DEPT_NAME, P.DEPT_ADDRESS ROOM_NAME FROM OUT_WATCH_SCHEDULE W JOIN APPOINTMENT_DOC_INFO D ON D.DOC_ID=W.USER_SYS_ID"
                + " LEFT JOIN APPOINTMENT_DEPT_INFO P ON P.DEPT_ID=W.DEPT_ID WHERE W.USER_SYS_ID=@docId AND W.WORK_DATE=DATE(@workDate) AND W.CYCLE_ID=@cycleId",
                "@docId", docId, "@workDate", workDate, "@cycleId", cycleId);
        }

        /// <summary>日期段[sDate, eDate]内在科室出诊的医生</summary>
        public DataSet SelectDoctorInfo(string deptId, string sDate, string eDate)
        {
            // WATCH_SCHEDULE=0 marks a schedule entry as attending. SelectOutWatchTimes reports
            // the same entries as IS_OUT_WATCH 1.
            return ExecuteDataSet("SELECT " + DocColumns + DocFrom + " WHERE D.INVALID=0 AND D.DEPT_ID=@deptId AND EXISTS (SELECT 1 FROM OUT_WATCH_SCHEDULE W"
                + " WHERE W.USER_SYS_ID=D.DOC_ID AND W.WATCH_SCHEDULE=0 AND W.WORK_DATE>=DATE(@sDate) AND W.WORK_DATE<=DATE(@eDate)) ORDER BY D.ORDER_NO, D.DOC_ID",
                "@deptId", deptId, "@sDate", sDate, "@eDate", eDate);
        }

        public DataSet SelectDoctorInfoByDocSysId(string docSysId)
        {
            return SelectDocInfo(docSysId);
        }

        /// <summary>医生在日期段[sDate, eDate]内的出诊日期（每个出诊诊时一行）</summary>
        public DataSet SelectDoctorOutWatchDate(string docSysId, string sDate, string eDate)
        {
            return ExecuteDataSet("SELECT DATE_FORMAT(WORK_DATE, '%Y-%m-%d') WORK_DATE, CYCLE_ID FROM OUT_WATCH_SCHEDULE WHERE USER_SYS_ID=@docId AND WATCH_SCHEDULE=0"
                + " AND WORK_DATE>=DATE(@sDate) AND WORK_DATE<=DATE(@eDate) ORDER BY WORK_DATE, CYCLE_ID",
                "@docId", docSysId, "@sDate", sDate, "@eDate", eDate);
        }

        /// <summary>
        /// 医生某天出诊的时间点（表0：FALG_CAN_APPOINTMENT为1可约、0已约）与各诊时的限额、已约数、时间点数和时间点ID列表（表1）；cycleId为-1时全部诊时
        /// </summary>
        public DataSet SelectOutWatchTimes(string docSysId, string date, int appointmentType, string setAppointmentLimitsByType, string deptId, decimal cycleId, string onlyDeptTimes)
        {
            // @cycleId -1 selects all sessions of the day. deptId null, empty or '-1' selects all
            // departments.
            const string Where = " WHERE W.USER_SYS_ID=@docId AND W.WORK_DATE=DATE(@date) AND (IFNULL(@deptId, '') IN ('', '-1') OR W.DEPT_ID=@deptId) AND (@cycleId=-1 OR W.CYCLE_ID=@cycleId)";
            // Table 0 gives one row for each attending schedule entry and each allowed time point.
            // A point is marked '0' when a valid booking inside that session's window already
            // holds it. Table 1 also includes non-attending entries and flags them with
            // IS_OUT_WATCH. Its counts use the same SchedulePoints and ScheduleBookings rules as
            // table 0, so TIME_COUNT matches the number of points in TIME_DIAN_ID_STR.
            return ExecuteDataSet("SELECT T.AUTO_ID, TIME_FORMAT(T.TIME_DIAN, '%H:%i:%s') TIME_DIAN,"
                + " IF(EXISTS (SELECT 1 FROM ARS_APPOINTMENT_REGISTER R WHERE " + ScheduleBookings + " AND R.TIME_DIAN_ID=T.AUTO_ID), '0', '1') FALG_CAN_APPOINTMENT,"
                + " '1' FLAG_SHOW, W.CYCLE_ID, DATE_FORMAT(W.WORK_DATE, '%Y-%m-%d') WORK_DATE, C.CYCLE_NAME"
                + " FROM OUT_WATCH_SCHEDULE W JOIN OUT_CYCLE C ON C.CYCLE_ID=W.CYCLE_ID JOIN APPOINTMENT_TIME T ON " + SchedulePoints + Where + " AND W.WATCH_SCHEDULE=0 ORDER BY T.TIME_DIAN;"
                + "SELECT W.CYCLE_ID, IF(W.WATCH_SCHEDULE=0, 1, 0) IS_OUT_WATCH, -2 APPOINTMENT_TYPE, W.APPOINTMENT_LIMITS,"
                + " (SELECT COUNT(*) FROM ARS_APPOINTMENT_REGISTER R WHERE " + ScheduleBookings + ") REGISTER_COUNT,"
                + " (SELECT COUNT(*) FROM APPOINTMENT_TIME T WHERE " + SchedulePoints + ") TIME_COUNT,"
                + " IFNULL((SELECT GROUP_CONCAT(T.AUTO_ID ORDER BY T.TIME_DIAN) FROM APPOINTMENT_TIME T WHERE " + SchedulePoints + "), '') TIME_DIAN_ID_STR"
                + " FROM OUT_WATCH_SCHEDULE W JOIN OUT_CYCLE C ON C.CYCLE_ID=W.CYCLE_ID" + Where + " ORDER BY C.CYCLE_START",
                "@docId", docSysId, "@date", date, "@deptId", deptId, "@cycleId", cycleId, "@onlyDeptTimes", onlyDeptTimes);
        }

        /// <summary>医生某天出诊的预约限额合计与有效预约数</summary>
        public DataSet CheckIsCanAppointment(string admId, string docSysId, string currentDate)
        {
            // HAVING COUNT(*) > 0 returns no row at all when the doctor has no attending entry
            // that day, instead of a row of zeros. The booking count covers the whole calendar day
            // in every department and every session.
            return ExecuteDataSet("SELECT IFNULL(SUM(APPOINTMENT_LIMITS), 0) APPOINTMENT_LIMITS,"
                + " (SELECT COUNT(*) FROM ARS_APPOINTMENT_REGISTER R WHERE R.DOC_ID=@docId AND R.INVALID<>1 AND DATE(R.REGISTER_TIME2)=DATE(@date)) APPOINTMENT_COUNT"
                + " FROM OUT_WATCH_SCHEDULE WHERE USER_SYS_ID=@docId AND WORK_DATE=DATE(@date) AND WATCH_SCHEDULE=0 HAVING COUNT(*) > 0",
                "@docId", docSysId, "@date", currentDate);
        }

        /// <summary>医生在科室时间段[appTime, appTimeEnd)内的有效预约数</summary>
        public DataSet SelectActualBooking(string docId, string deptId, string appTime, string appTimeEnd)
        {
            // The window is half-open: a booking exactly at appTimeEnd is not counted.
            return ExecuteDataSet("SELECT COUNT(*) ACTUAL_COUNT FROM ARS_APPOINTMENT_REGISTER WHERE DOC_ID=@docId AND DEPT_ID=@deptId AND INVALID<>1 AND REGISTER_TIME2>=@appTime AND REGISTER_TIME2<@appTimeEnd",
                "@docId", docId, "@deptId", deptId, "@appTime", appTime, "@appTimeEnd", appTimeEnd);
        }

        /// <summary>医生在科室时间段[appTime, appTimeEnd)内出诊诊时的预约限额合计</summary>
        public DataSet SelectDocLimit(string docId, string deptId, string appTime, string appTimeEnd)
        {
            // A session counts when it overlaps the window at all, and its whole limit is added.
            // For example, a session from 08:00 to 12:00 checked against [10:00, 11:00) adds its
            // full APPOINTMENT_LIMITS.
            return ExecuteDataSet("SELECT IFNULL(SUM(W.APPOINTMENT_LIMITS), 0) APPOINTMENT_LIMITS FROM OUT_WATCH_SCHEDULE W JOIN OUT_CYCLE C ON C.CYCLE_ID=W.CYCLE_ID"
                + " WHERE W.USER_SYS_ID=@docId AND W.DEPT_ID=@deptId AND W.WATCH_SCHEDULE=0 AND TIMESTAMP(W.WORK_DATE, C.CYCLE_START)<@appTimeEnd AND TIMESTAMP(W.WORK_DATE, C.CYCLE_END)>@appTime",
                "@docId", docId, "@deptId", deptId, "@appTime", appTime, "@appTimeEnd", appTimeEnd);
        }
        #endregion
    }
}

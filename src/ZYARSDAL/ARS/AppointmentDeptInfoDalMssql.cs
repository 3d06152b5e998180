/*
 * Data access for appointments on MariaDB, covering departments, department and doctor classes,
 * hospitals, bookable time points, watch schedules with their booking counts, configuration groups
 * and department message templates. Methods build SQL text and pass values as named parameters to
 * the DataBase helpers, so they run on the transfer unit given at construction or on a connection
 * of their own. Departments are soft-deleted with INVALID=1. A time point whose DEPT_ID or DOC_ID
 * is '0' is shared rather than tied to one department or doctor.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Xml;
using ADOFactory;
using Model;
using Model.AppointmentRegister;
using ZYHISModel;
using ZYUtilTools;

namespace ZYARSDAL.ARS
{
    public class AppointmentDeptInfoDalMssql : DataBase, IDeptInfo
    {
        /// <summary>
        /// Shared column list of the department selects, so all of them return the same columns in
        /// the same order; changing it changes every one.
        /// </summary>
        private const string DeptColumns = "DEPT_ID, DEPT_NAME, HOSPITAL_ID, INPUT_CODE, DEPT_ALIAS_NAME, DEPT_CLASS_ID, PARENT_DEPT_ID, FLAG_SPECIAL, CLINC_AREA_ID, DEPT_ADDRESS, DEPT_DESCRIPTION, TRIAGE_NAME, ORDER_NO, INVALID, DEPT_CODE";
        /// <summary>
        /// TIME_FORMAT turns TIME_DIAN into text such as "08:30:00", which ToTimes copies as is;
        /// ToTimes does not map ON_OR_OFF.
        /// </summary>
        private const string TimeColumns = "AUTO_ID, TIME_FORMAT(TIME_DIAN, '%H:%i:%s') TIME_DIAN, DEPT_ID, DOC_ID, TIME_DESCRIPTION, FIRST_OR_NOT, ON_OR_OFF";

        /// <summary>
        /// No transfer unit: each call opens and closes its own connection.
        /// </summary>
        public AppointmentDeptInfoDalMssql()
            : base(null)
        { }

        public AppointmentDeptInfoDalMssql(ITransfer transfer)
            : base(transfer)
        { }

        #region 科室
        public bool InsertDeptInfo(AppointmentDeptInfo model)
        {
            // ORDER_NO is computed in the same statement as one past the largest in the whole
            // table: with 7 as the maximum the new department gets 8, and an empty table gives 1.
            return ExecuteNonQuery("INSERT INTO APPOINTMENT_DEPT_INFO(DEPT_ID, DEPT_NAME, HOSPITAL_ID, DEPT_CLASS_ID, INVALID, TYPE_ID, ORDER_NO)"
                + " SELECT @deptId, @deptName, @hospitalId, @deptClassId, @invalid, @typeId, IFNULL(MAX(ORDER_NO), 0) + 1 FROM APPOINTMENT_DEPT_INFO",
                "@deptId", model.DeptId, "@deptName", model.DeptName, "@hospitalId", model.HospitalId, "@deptClassId", model.DeptClassId,
                "@invalid", model.Invalid, "@typeId", model.TypeId) > 0;
        }

        /// <summary>已有（含已删除）的科室再次保存：刷新名称与类别并恢复可用</summary>
        public bool UpdateDeptInfoForInsert(AppointmentDeptInfo model)
        {
            // Matches by DEPT_ID only; when no row has that id, nothing is changed or inserted and
            // false comes back.
            return ExecuteNonQuery("UPDATE APPOINTMENT_DEPT_INFO SET DEPT_NAME=@deptName, HOSPITAL_ID=@hospitalId, DEPT_CLASS_ID=@deptClassId, INVALID=@invalid, TYPE_ID=@typeId WHERE DEPT_ID=@deptId",
                "@deptId", model.DeptId, "@deptName", model.DeptName, "@hospitalId", model.HospitalId, "@deptClassId", model.DeptClassId,
                "@invalid", model.Invalid, "@typeId", model.TypeId) > 0;
        }

        public bool DeleteDeptInfo(string deptId)
        {
            // Soft delete: the row stays but drops out of every INVALID=0 select, and
            // UpdateDeptInfoForInsert with Invalid 0 makes it usable again.
            return ExecuteNonQuery("UPDATE APPOINTMENT_DEPT_INFO SET INVALID=1 WHERE DEPT_ID=@deptId", "@deptId", deptId) > 0;
        }

        /// <summary>可用科室；前四列依次为科室ID、名称、医院、输入码</summary>
        public DataSet SelectDeptInfo()
        {
            // Sorted by ORDER_NO, with DEPT_ID breaking ties.
            return ExecuteDataSet("SELECT " + DeptColumns + " FROM APPOINTMENT_DEPT_INFO WHERE INVALID=0 ORDER BY ORDER_NO, DEPT_ID");
        }

        public DataSet SelectDeptInfo(string deptId)
        {
            // Gives an empty table when the department is deleted or unknown.
            return ExecuteDataSet("SELECT " + DeptColumns + " FROM APPOINTMENT_DEPT_INFO WHERE INVALID=0 AND DEPT_ID=@deptId", "@deptId", deptId);
        }

        /// <summary>指定科室，含已删除的</summary>
        public DataSet SelectAllDeptInfo(string deptId)
        {
            // No INVALID filter, so a deleted department is still found here.
            return ExecuteDataSet("SELECT " + DeptColumns + " FROM APPOINTMENT_DEPT_INFO WHERE DEPT_ID=@deptId", "@deptId", deptId);
        }

        /// <summary>医院的可用科室；上级科室、特色科室标志为-1时不限</summary>
        public DataSet SelectDeptInfoByHospitalId(string hospitalId, int parentDeptId, int flagSpecial)
        {
            // -1 turns a filter off: parentDeptId -1 with flagSpecial 1 returns every usable
            // special department of the hospital.
            return ExecuteDataSet("SELECT " + DeptColumns + " FROM APPOINTMENT_DEPT_INFO WHERE INVALID=0 AND HOSPITAL_ID=@hospitalId"
                + " AND (@parentDeptId=-1 OR PARENT_DEPT_ID=@parentDeptId) AND (@flagSpecial=-1 OR FLAG_SPECIAL=@flagSpecial) ORDER BY ORDER_NO, DEPT_ID",
                "@hospitalId", hospitalId, "@parentDeptId", parentDeptId, "@flagSpecial", flagSpecial);
        }

        public DataSet SelectDeptByHosId(string hosId)
        {
            // Smaller column set with the class first, for per-hospital lists.
            return ExecuteDataSet("SELECT DEPT_CLASS_ID, HOSPITAL_ID, DEPT_ID, DEPT_NAME FROM APPOINTMENT_DEPT_INFO WHERE INVALID=0 AND HOSPITAL_ID=@hosId ORDER BY ORDER_NO, DEPT_ID",
                "@hosId", hosId);
        }

        public DataSet SelectDeptInfoList()
        {
            return ExecuteDataSet("SELECT DEPT_ID, DEPT_NAME FROM APPOINTMENT_DEPT_INFO WHERE INVALID=0 ORDER BY ORDER_NO, DEPT_ID");
        }

        /// <summary>平台科室编码对应的科室</summary>
        public DataSet SelectDeptByCode(string deptCode)
        {
            // Also matches deleted departments; DepartmentBL turns an empty result into ",,".
            return ExecuteDataSet("SELECT " + DeptColumns + " FROM APPOINTMENT_DEPT_INFO WHERE DEPT_CODE=@code", "@code", deptCode);
        }

        /// <summary>科室维护列表：全部科室及其类别名称</summary>
        public DataSet selectDept()
        {
            // The LEFT JOIN keeps departments without a class (class name null), and deleted
            // departments are listed too.
            return ExecuteDataSet("SELECT D.DEPT_ID, D.DEPT_NAME, D.DEPT_ALIAS_NAME, D.DEPT_DESCRIPTION, D.TRIAGE_NAME, D.DEPT_CLASS_ID, C.DEPT_CLASS_NAME, D.HOSPITAL_ID, D.ORDER_NO, D.INVALID"
                + " FROM APPOINTMENT_DEPT_INFO D LEFT JOIN APPOINTMENT_DEPT_CLASS C ON C.DEPT_CLASS_ID=D.DEPT_CLASS_ID ORDER BY D.ORDER_NO, D.DEPT_ID");
        }

        /// <summary>当前登录用户所在科室的院区；未登录或无科室为0</summary>
        public int selectDeptAreaID()
        {
            // The user's department is joined to its area; with no context the parameter is null,
            // and no row matches.
            object areaId = ExecuteScalar("SELECT D.CLINC_AREA_ID FROM SYSTEM_USER U JOIN APPOINTMENT_DEPT_INFO D ON D.DEPT_ID=U.DEPT_ID WHERE U.USER_SYS_ID=@userSysId",
                "@userSysId", HisDataObj == null ? null : HisDataObj.UserSysId);
            // No row and a NULL area both arrive as null and give 0.
            return areaId == null ? 0 : Convert.ToInt32(areaId);
        }

        public bool updateDeptInfoById(string deptId, string deptName, string content, string deptType, string triageName, string deptAliasName)
        {
            // Renames and reclassifies by id; hospital, ORDER_NO and INVALID are left as they are.
            return ExecuteNonQuery("UPDATE APPOINTMENT_DEPT_INFO SET DEPT_NAME=@deptName, DEPT_DESCRIPTION=@content, DEPT_CLASS_ID=@deptType, TRIAGE_NAME=@triageName, DEPT_ALIAS_NAME=@deptAliasName WHERE DEPT_ID=@deptId",
                "@deptId", deptId, "@deptName", deptName, "@content", content, "@deptType", deptType, "@triageName", triageName, "@deptAliasName", deptAliasName) > 0;
        }

        public bool ChangeDeptOrderNo(string deptId1, string deptId2)
        {
            // Both departments must exist to get true; SwapOrderNo trades their values in one
            // statement.
            return SwapOrderNo("APPOINTMENT_DEPT_INFO", "DEPT_ID", deptId1, deptId2);
        }

        /// <summary>科室下是否有医生</summary>
        public bool GetDocInfoByDeptId(string deptId)
        {
            // Existence test: LIMIT 1 stops at the first doctor with INVALID=0, and no row gives
            // null, hence false.
            return ExecuteScalar("SELECT 1 FROM APPOINTMENT_DOC_INFO WHERE DEPT_ID=@deptId AND INVALID=0 LIMIT 1", "@deptId", deptId) != null;
        }

        public string GetDeptIdByUserSysId(string userSysId)
        {
            object deptId = ExecuteScalar("SELECT DEPT_ID FROM SYSTEM_USER WHERE USER_SYS_ID=@userSysId", "@userSysId", userSysId);
            // An unknown user, or one whose DEPT_ID is NULL, gives an empty string.
            return deptId == null ? "" : deptId.ToString();
        }

        public string SelectDeptIdByUserSysId(string userSysId)
        {
            // Returns the same as GetDeptIdByUserSysId.
            return GetDeptIdByUserSysId(userSysId);
        }
        #endregion

        #region 科室类别（诊区）
        public DataSet SelectDeptClass(string hospitalId)
        {
            return ExecuteDataSet("SELECT DEPT_CLASS_ID, DEPT_CLASS_NAME, HOSPITAL_ID FROM APPOINTMENT_DEPT_CLASS WHERE HOSPITAL_ID=@hospitalId ORDER BY ORDER_NO, DEPT_CLASS_ID",
                "@hospitalId", hospitalId);
        }

        public DataSet SelectDeptTypeInfo()
        {
            // Classes of every hospital.
            return ExecuteDataSet("SELECT DEPT_CLASS_ID, DEPT_CLASS_NAME, CODE, FULL_CODE, HOSPITAL_ID, ORDER_NO FROM APPOINTMENT_DEPT_CLASS ORDER BY ORDER_NO, DEPT_CLASS_ID");
        }

        public DataSet SelectDeptTypeInfo(string deptTypeName)
        {
            return ExecuteDataSet("SELECT DEPT_CLASS_ID, DEPT_CLASS_NAME, CODE, FULL_CODE, HOSPITAL_ID, ORDER_NO FROM APPOINTMENT_DEPT_CLASS WHERE DEPT_CLASS_NAME=@name",
                "@name", deptTypeName);
        }

        public bool InsertDeptTypeInfo(string deptTypeName, string code, string fullCode)
        {
            // The hospital comes from the request context and is null without it; ORDER_NO is one
            // past the table's largest, as for departments.
            return ExecuteNonQuery("INSERT INTO APPOINTMENT_DEPT_CLASS(DEPT_CLASS_NAME, CODE, FULL_CODE, HOSPITAL_ID, ORDER_NO)"
                + " SELECT @name, @code, @fullCode, @hospitalId, IFNULL(MAX(ORDER_NO), 0) + 1 FROM APPOINTMENT_DEPT_CLASS",
                "@name", deptTypeName, "@code", code, "@fullCode", fullCode, "@hospitalId", HisDataObj == null ? null : HisDataObj.HospitalId) > 0;
        }

        public bool UpdateDeptTypeInfo(string deptTypeId, string deptTypeName, string code, string fullCode)
        {
            // Hospital and ORDER_NO are kept.
            return ExecuteNonQuery("UPDATE APPOINTMENT_DEPT_CLASS SET DEPT_CLASS_NAME=@name, CODE=@code, FULL_CODE=@fullCode WHERE DEPT_CLASS_ID=@id",
                "@id", deptTypeId, "@name", deptTypeName, "@code", code, "@fullCode", fullCode) > 0;
        }

        public bool DeleteDeptTypeInfo(string deptTypeId)
        {
            // Hard delete, unlike departments; GetDpetInfoByDeptTypeId tells whether departments
            // with INVALID=0 still point to the class.
            return ExecuteNonQuery("DELETE FROM APPOINTMENT_DEPT_CLASS WHERE DEPT_CLASS_ID=@id", "@id", deptTypeId) > 0;
        }

        public bool ChangeDeptTypeOrderNo(string deptClassId1, string deptClassId2)
        {
            // Trades ORDER_NO between two classes; both must exist for true.
            return SwapOrderNo("APPOINTMENT_DEPT_CLASS", "DEPT_CLASS_ID", deptClassId1, deptClassId2);
        }

        /// <summary>是否有科室属于该类别</summary>
        public bool GetDpetInfoByDeptTypeId(string deptTypeId)
        {
            // Only departments with INVALID=0 are counted.
            return ExecuteScalar("SELECT 1 FROM APPOINTMENT_DEPT_INFO WHERE DEPT_CLASS_ID=@id AND INVALID=0 LIMIT 1", "@id", deptTypeId) != null;
        }

        public DataSet GetDpetInfoByDeptClassId(string deptClassId)
        {
            return ExecuteDataSet("SELECT " + DeptColumns + " FROM APPOINTMENT_DEPT_INFO WHERE DEPT_CLASS_ID=@id AND INVALID=0 ORDER BY ORDER_NO, DEPT_ID", "@id", deptClassId);
        }

        /// <summary>医生类别</summary>
        public DataSet SelectDocClass(string hospitalId)
        {
            // Classes whose HOSPITAL_ID is null or empty are returned for every hospital.
            return ExecuteDataSet("SELECT DOC_CLASS_ID, DOC_CLASS_NAME FROM APPOINTMENT_DOC_CLASS WHERE HOSPITAL_ID=@hospitalId OR IFNULL(HOSPITAL_ID, '')='' ORDER BY ORDER_NO, DOC_CLASS_ID",
                "@hospitalId", hospitalId);
        }

        /// <summary>医院；-1为全部</summary>
        public DataSet GetAllHospital(string hospitalId)
        {
            // '-1' returns every hospital; any other value returns only the one with that id.
            return ExecuteDataSet("SELECT HOSPITAL_ID, HOSPITAL_NAME, HOSPITAL_ALIAS, HOSPITAL_CODE FROM HOSPITAL WHERE @hospitalId='-1' OR HOSPITAL_ID=@hospitalId ORDER BY ORDER_NO, HOSPITAL_ID",
                "@hospitalId", hospitalId);
        }
        #endregion

        #region 号源时间点
        public bool InsertTime(AppointmentTime model, string strOnOrOff)
        {
            // A null department, doctor or first-visit flag is stored as '0', so a point added
            // without them is shared.
            return ExecuteNonQuery("INSERT INTO APPOINTMENT_TIME(TIME_DIAN, DEPT_ID, DOC_ID, TIME_DESCRIPTION, FIRST_OR_NOT, ON_OR_OFF) VALUES(@timeDian, IFNULL(@deptId, '0'), IFNULL(@docId, '0'), @description, IFNULL(@firstOrNot, '0'), @onOrOff)",
                "@timeDian", model.TimeDian, "@deptId", model.DeptId, "@docId", model.DocId, "@description", model.TimeDescription, "@firstOrNot", model.FirstOrNot, "@onOrOff", strOnOrOff) > 0;
        }

        public AppointmentTime SelectAppointmentTime(decimal autoId)
        {
            // No row gives null through FirstOrDefault.
            return ToTimes(ExecuteDataSet("SELECT " + TimeColumns + " FROM APPOINTMENT_TIME WHERE AUTO_ID=@autoId", "@autoId", autoId)).FirstOrDefault();
        }

        /// <summary>时间点（加锁读，事务结束前其他预约等待）；不存在为null</summary>
        public AppointmentTime SelectAppointmentTimeLock(decimal autoId)
        {
            // FOR UPDATE keeps the row lock only while a transaction is open, as on a transfer
            // unit; on its own connection, autocommit releases the lock when the statement ends.
            return ToTimes(ExecuteDataSet("SELECT " + TimeColumns + " FROM APPOINTMENT_TIME WHERE AUTO_ID=@autoId FOR UPDATE", "@autoId", autoId)).FirstOrDefault();
        }

        /// <summary>医生某天该时刻尚未被预约、且所在诊时未停诊的时间点；没有为null</summary>
        public AppointmentTime GetAppointmentTimeFirst(string userSysId, string dian, string regiserDate)
        {
            // Takes the doctor's schedules on that date that have WATCH_SCHEDULE=0; DATE() drops
            // any time part. It keeps the time point at dian allowed by the joined schedule-point
            // condition, provided no booking of that doctor on that day with INVALID other than 1
            // holds it. When several match, the lowest AUTO_ID wins.
            return ToTimes(ExecuteDataSet("SELECT T.AUTO_ID, TIME_FORMAT(T.TIME_DIAN, '%H:%i:%s') TIME_DIAN, T.DEPT_ID, T.DOC_ID, T.TIME_DESCRIPTION, T.FIRST_OR_NOT, T.ON_OR_OFF"
                + " FROM OUT_WATCH_SCHEDULE W JOIN OUT_CYCLE C ON C.CYCLE_ID=W.CYCLE_ID"
                + " JOIN APPOINTMENT_TIME T ON " + DocInfoDalMssql.SchedulePoints
                + " WHERE W.USER_SYS_ID=@docId AND W.WORK_DATE=DATE(@date) AND W.WATCH_SCHEDULE=0 AND T.TIME_DIAN=@dian"
                + " AND NOT EXISTS (SELECT 1 FROM ARS_APPOINTMENT_REGISTER R WHERE R.DOC_ID=W.USER_SYS_ID AND R.TIME_DIAN_ID=T.AUTO_ID AND DATE(R.REGISTER_TIME2)=W.WORK_DATE AND R.INVALID<>1)"
                + " ORDER BY T.AUTO_ID LIMIT 1",
                "@docId", userSysId, "@date", regiserDate, "@dian", dian,
                "@onlyDeptTimes", IXRANOR.ConfigARS.GetConfigValueForValue("AppointmentTimeLimit", "OnlyDeptTimesDeptIdList"))).FirstOrDefault();
        }

        /// <summary>科室、医生的时间点</summary>
        public DataSet SelectTime(string deptId, string docId)
        {
            // Null ids become '0', so (null, null) returns the shared points.
            return ExecuteDataSet("SELECT " + TimeColumns + " FROM APPOINTMENT_TIME WHERE DEPT_ID=IFNULL(@deptId, '0') AND DOC_ID=IFNULL(@docId, '0') ORDER BY TIME_DIAN",
                "@deptId", deptId, "@docId", docId);
        }

        /// <summary>切换时间点的开关状态</summary>
        public bool UpdateTime(int autoId)
        {
            // Toggles the flag: '1' becomes '0', and anything else, including '0' and NULL,
            // becomes '1'.
            return ExecuteNonQuery("UPDATE APPOINTMENT_TIME SET ON_OR_OFF=IF(ON_OR_OFF='1', '0', '1') WHERE AUTO_ID=@autoId", "@autoId", autoId) > 0;
        }

        public DataSet SelectTimeInfo(string timeId)
        {
            // Same columns as the other time point selects, returned as a DataSet with ON_OR_OFF
            // included.
            return ExecuteDataSet("SELECT " + TimeColumns + " FROM APPOINTMENT_TIME WHERE AUTO_ID=@timeId", "@timeId", timeId);
        }

        public bool updateTimeInfoById(string timeId, string timeDian, string deptId, string content, string firstOrNot, string strOnOrOff)
        {
            // Rewrites every editable column of the point; DOC_ID is left as it is.
            return ExecuteNonQuery("UPDATE APPOINTMENT_TIME SET TIME_DIAN=@timeDian, DEPT_ID=@deptId, TIME_DESCRIPTION=@content, FIRST_OR_NOT=@firstOrNot, ON_OR_OFF=@onOrOff WHERE AUTO_ID=@timeId",
                "@timeId", timeId, "@timeDian", timeDian, "@deptId", deptId, "@content", content, "@firstOrNot", firstOrNot, "@onOrOff", strOnOrOff) > 0;
        }

        public bool updateFirstOrNot(string autoId, string firstOrNot)
        {
            return ExecuteNonQuery("UPDATE APPOINTMENT_TIME SET FIRST_OR_NOT=@firstOrNot WHERE AUTO_ID=@autoId", "@autoId", autoId, "@firstOrNot", firstOrNot) > 0;
        }

        /// <summary>该时刻的时间点是否已有：只用本科室时间点的科室查本科室的，其他查通用的</summary>
        public DataSet checkDian(string timeDian, string deptId, string docId, string onlyDeptTimes)
        {
            // FIND_IN_SET looks deptId up in the comma list. With "3,7", department 7 is checked
            // against its own points and department 5 against the shared '0' ones. A null list
            // counts as not found.
            return ExecuteDataSet("SELECT " + TimeColumns + " FROM APPOINTMENT_TIME WHERE TIME_DIAN=@timeDian AND DEPT_ID=IF(FIND_IN_SET(@deptId, @onlyDeptTimes) > 0, @deptId, '0') AND DOC_ID=IFNULL(@docId, '0')",
                "@timeDian", timeDian, "@deptId", deptId, "@docId", docId, "@onlyDeptTimes", onlyDeptTimes);
        }

        /// <summary>医生所在科室可用的时间点，whereCase为附加条件（如“ AND TIME_DIAN&lt;='12:00:00'”）</summary>
        public DataSet SelectTimeByWorkTime(string whereCase, string docId, string date)
        {
            // Takes switched-on points of this doctor or shared ones, in the shared department or
            // the doctor's own department. whereCase is appended as raw SQL text before ORDER BY,
            // so it must begin with a space and AND.
            return ExecuteDataSet("SELECT " + TimeColumns + " FROM APPOINTMENT_TIME WHERE ON_OR_OFF='1' AND DOC_ID IN (@docId, '0')"
                + " AND DEPT_ID IN ('0', (SELECT DEPT_ID FROM APPOINTMENT_DOC_INFO WHERE DOC_ID=@docId))" + whereCase + " ORDER BY TIME_DIAN",
                "@docId", docId);
        }

        /// <summary>出诊计划尚未被预约的时间点（TIME_DIAN为“HH:mm:ss”）</summary>
        public DataSet SelectAppointTimesCanUse(string watchScheduleId, string onlyDeptTimes)
        {
            // Takes the points the joined schedule-point condition allows for this schedule. It
            // removes those held by a booking that the ScheduleBookings condition ties to the same
            // schedule, and sorts the rest by time.
            return ExecuteDataSet("SELECT T.AUTO_ID, TIME_FORMAT(T.TIME_DIAN, '%H:%i:%s') TIME_DIAN FROM OUT_WATCH_SCHEDULE W JOIN OUT_CYCLE C ON C.CYCLE_ID=W.CYCLE_ID"
                + " JOIN APPOINTMENT_TIME T ON " + DocInfoDalMssql.SchedulePoints + " WHERE W.WATCH_SCHEDULE_ID=@id"
                + " AND NOT EXISTS (SELECT 1 FROM ARS_APPOINTMENT_REGISTER R WHERE " + DocInfoDalMssql.ScheduleBookings + " AND R.TIME_DIAN_ID=T.AUTO_ID) ORDER BY T.TIME_DIAN",
                "@id", watchScheduleId, "@onlyDeptTimes", onlyDeptTimes);
        }

        /// <summary>全部可用时间点：isOnly时取本科室的，否则取通用的</summary>
        public List<AppointmentTime> SelectAllTime(bool isOnly, string deptId)
        {
            // With isOnly false the shared department '0' is read and deptId is ignored; only
            // switched-on points are returned.
            return ToTimes(ExecuteDataSet("SELECT " + TimeColumns + " FROM APPOINTMENT_TIME WHERE ON_OR_OFF='1' AND DEPT_ID=@deptId ORDER BY TIME_DIAN",
                "@deptId", isOnly ? deptId : "0"));
        }

        private static List<AppointmentTime> ToTimes(DataSet ds)
        {
            // Reads Tables[0] by column name; a NULL text column becomes "", and a NULL AUTO_ID
            // throws in Convert.ToDecimal.
            return ds.Tables[0].Rows.Cast<DataRow>().Select(row => new AppointmentTime
            {
                AutoId = Convert.ToDecimal(row["AUTO_ID"]),
                TimeDian = row["TIME_DIAN"].ToString(),
                DeptId = row["DEPT_ID"].ToString(),
                DocId = row["DOC_ID"].ToString(),
                TimeDescription = row["TIME_DESCRIPTION"].ToString(),
                FirstOrNot = row["FIRST_OR_NOT"].ToString()
            }).ToList();
        }
        #endregion

        #region 出诊计划与实时信息
        public List<OutWatchScheduleNew> SelectOutWatch(string deptId, DateTime beginDate, DateTime endDate, string docClassId, string hospitalId)
        {
            // Empty, null or '-1' turns a filter off. Both dates are cut to the day and the end is
            // exclusive: a begin on day 3 at 15:00 and an end on day 5 give work dates 3 and 4.
            // The inner join drops schedules whose doctor has no doctor row.
            DataTable table = ExecuteDataSet("SELECT W.* FROM OUT_WATCH_SCHEDULE W JOIN APPOINTMENT_DOC_INFO D ON D.DOC_ID=W.USER_SYS_ID"
                + " WHERE W.WORK_DATE>=@beginDate AND W.WORK_DATE<@endDate AND (IFNULL(@deptId, '') IN ('', '-1') OR W.DEPT_ID=@deptId)"
                + " AND (IFNULL(@docClassId, '') IN ('', '-1') OR D.DOC_CLASS_ID=@docClassId) AND (IFNULL(@hospitalId, '') IN ('', '-1') OR W.HOSPITAL_ID=@hospitalId)"
                + " ORDER BY W.WORK_DATE, W.CYCLE_ID, D.ORDER_NO",
                "@deptId", deptId, "@beginDate", beginDate.Date, "@endDate", endDate.Date, "@docClassId", docClassId, "@hospitalId", hospitalId).Tables[0];
            // Column names come from W.*, so they must match the schedule table, and NULL in a
            // numeric or date column throws in the Convert calls.
            return table.Rows.Cast<DataRow>().Select(row => new OutWatchScheduleNew
            {
                WatchScheduleId = Convert.ToDecimal(row["WATCH_SCHEDULE_ID"]),
                HospitalId = row["HOSPITAL_ID"].ToString(),
                DeptId = row["DEPT_ID"].ToString(),
                UserSysId = row["USER_SYS_ID"].ToString(),
                RegisterClassId = Convert.ToInt32(row["REGISTER_CLASS_ID"]),
                RegistrationLimits = Convert.ToInt32(row["REGISTRATION_LIMITS"]),
                AppointmentLimits = Convert.ToInt32(row["APPOINTMENT_LIMITS"]),
                TotalLimits = Convert.ToInt32(row["TOTAL_LIMITS"]),
                DayOfWeek = row["DAY_OF_WEEK"].ToString(),
                CycleId = Convert.ToDecimal(row["CYCLE_ID"]),
                WorkDate = Convert.ToDateTime(row["WORK_DATE"]),
                WatchSchedule = Convert.ToInt32(row["WATCH_SCHEDULE"]),
                CreateTime = Convert.ToDateTime(row["CREATE_TIME"])
            }).ToList();
        }

        /// <summary>科室类别下日期段内有出诊的排班（表0）、诊时（表1）与科室（表2）；类别tsks为特色科室，科室-1为不限</summary>
        public DataSet QueryOutWatchByDeptClass(string hospitalId, string deptClassId, string sDate, string eDate, string deptId)
        {
            // Filter shared by the first and third statements. 'tsks' selects special departments
            // instead of a class, and -1 allows any department. Both dates are inclusive, and only
            // departments with INVALID=0 and schedules with WATCH_SCHEDULE=0 pass.
            const string Depts = "FROM OUT_WATCH_SCHEDULE W JOIN APPOINTMENT_DEPT_INFO P ON P.DEPT_ID=W.DEPT_ID AND P.INVALID=0"
                + " WHERE W.HOSPITAL_ID=@hospitalId AND W.WATCH_SCHEDULE=0 AND W.WORK_DATE>=DATE(@sDate) AND W.WORK_DATE<=DATE(@eDate)"
                + " AND IF(@deptClassId='tsks', P.FLAG_SPECIAL=1, P.DEPT_CLASS_ID=@deptClassId) AND (@deptId='-1' OR W.DEPT_ID=@deptId)";
            // Three statements in one batch give the three tables. The first also drops doctors
            // whose INVALID is not 0, and the cycle list ignores every parameter.
            return ExecuteDataSet("SELECT W.DEPT_ID, W.CYCLE_ID, DATE_FORMAT(W.WORK_DATE, '%Y-%m-%d') WORK_DATE, D.ORDER_NO, W.USER_SYS_ID DOC_SYS_ID, D.DOC_NAME"
                + " FROM OUT_WATCH_SCHEDULE W JOIN APPOINTMENT_DOC_INFO D ON D.DOC_ID=W.USER_SYS_ID AND D.INVALID=0 WHERE W.WATCH_SCHEDULE_ID IN (SELECT W.WATCH_SCHEDULE_ID " + Depts + ")"
                + " ORDER BY W.WORK_DATE, W.CYCLE_ID, D.ORDER_NO;"
                + " SELECT CYCLE_ID, CYCLE_NAME FROM OUT_CYCLE WHERE FLAG_INVALID=0 ORDER BY CYCLE_START;"
                + " SELECT DISTINCT P.DEPT_ID, P.DEPT_NAME, P.ORDER_NO " + Depts + " ORDER BY P.ORDER_NO, P.DEPT_ID",
                "@hospitalId", hospitalId, "@deptClassId", deptClassId, "@sDate", sDate, "@eDate", eDate, "@deptId", deptId);
        }

        /// <summary>出诊计划及其医生</summary>
        public DataSet SelectNumbers(string outWatchId)
        {
            // The LEFT JOIN keeps the schedule when its doctor row is missing, with DOC_NAME null.
            return ExecuteDataSet("SELECT W.WATCH_SCHEDULE_ID, W.DEPT_ID, W.USER_SYS_ID, D.DOC_NAME, DATE_FORMAT(W.WORK_DATE, '%Y-%m-%d') WORK_DATE, W.CYCLE_ID, W.APPOINTMENT_LIMITS, W.REGISTRATION_LIMITS, W.TOTAL_LIMITS"
                + " FROM OUT_WATCH_SCHEDULE W LEFT JOIN APPOINTMENT_DOC_INFO D ON D.DOC_ID=W.USER_SYS_ID WHERE W.WATCH_SCHEDULE_ID=@id", "@id", outWatchId);
        }

        /// <summary>日期段内有出诊的科室及其预约限额与已约数</summary>
        public DataSet SelectCanAppointmentDepts(string hospitalId, DateTime date, DateTime dateEnd)
        {
            // For each schedule row, Booked counts its doctor's bookings with INVALID other than 1
            // whose REGISTER_TIME2 lies from that day's CYCLE_START up to, but not including,
            // CYCLE_END. The sums then add rows: limits 20 and 30 with 5 and 8 bookings give 50
            // and 13.
            return ExecuteDataSet("SELECT W.DEPT_ID, P.DEPT_NAME, SUM(W.APPOINTMENT_LIMITS) APPOINTMENT_LIMITS, SUM(" + Booked + ") APPOINTMENT_COUNT"
                + " FROM OUT_WATCH_SCHEDULE W JOIN APPOINTMENT_DEPT_INFO P ON P.DEPT_ID=W.DEPT_ID JOIN OUT_CYCLE C ON C.CYCLE_ID=W.CYCLE_ID"
                + " WHERE W.HOSPITAL_ID=@hospitalId AND W.WATCH_SCHEDULE=0 AND W.WORK_DATE>=DATE(@date) AND W.WORK_DATE<=DATE(@dateEnd) GROUP BY W.DEPT_ID, P.DEPT_NAME ORDER BY W.DEPT_ID",
                "@hospitalId", hospitalId, "@date", date, "@dateEnd", dateEnd);
        }

        /// <summary>日期段内有出诊的医生及其预约限额与已约数</summary>
        public DataSet SelectCanAppointmentDocs(string hospitalId, DateTime date, DateTime dateEnd)
        {
            // Grouped by doctor and department, so a doctor with schedules in two departments
            // gives two rows.
            return ExecuteDataSet("SELECT W.USER_SYS_ID DOC_ID, D.DOC_NAME, W.DEPT_ID, SUM(W.APPOINTMENT_LIMITS) APPOINTMENT_LIMITS, SUM(" + Booked + ") APPOINTMENT_COUNT"
                + " FROM OUT_WATCH_SCHEDULE W JOIN APPOINTMENT_DOC_INFO D ON D.DOC_ID=W.USER_SYS_ID JOIN OUT_CYCLE C ON C.CYCLE_ID=W.CYCLE_ID"
                + " WHERE W.HOSPITAL_ID=@hospitalId AND W.WATCH_SCHEDULE=0 AND W.WORK_DATE>=DATE(@date) AND W.WORK_DATE<=DATE(@dateEnd) GROUP BY W.USER_SYS_ID, D.DOC_NAME, W.DEPT_ID ORDER BY W.USER_SYS_ID",
                "@hospitalId", hospitalId, "@date", date, "@dateEnd", dateEnd);
        }

        /// <summary>出诊计划诊时内的有效预约数</summary>
        private const string Booked = "(SELECT COUNT(*) FROM ARS_APPOINTMENT_REGISTER R WHERE R.DOC_ID=W.USER_SYS_ID AND R.INVALID<>1"
            + " AND R.REGISTER_TIME2>=TIMESTAMP(W.WORK_DATE, C.CYCLE_START) AND R.REGISTER_TIME2<TIMESTAMP(W.WORK_DATE, C.CYCLE_END))";

        /// <summary>预约记录；isAll为false时只取有效的</summary>
        public DataSet SelectAppRecord(string hospitalId, string deptId, string docId, DateTime dateBegin, DateTime dateEnd, bool isAll)
        {
            // @isAll true also returns rows with INVALID=1. dateEnd is exclusive and compared with
            // the full timestamp, and the LEFT JOINs keep bookings whose department or doctor row
            // is missing.
            return ExecuteDataSet("SELECT R.REGISTER_ID, R.DEPT_ID, P.DEPT_NAME, R.DOC_ID, D.DOC_NAME, R.REGISTER_TIME2, R.APPOINT_TIME, R.APPOINTMENT_SOURCE, R.INVALID"
                + " FROM ARS_APPOINTMENT_REGISTER R LEFT JOIN APPOINTMENT_DEPT_INFO P ON P.DEPT_ID=R.DEPT_ID LEFT JOIN APPOINTMENT_DOC_INFO D ON D.DOC_ID=R.DOC_ID"
                + " WHERE R.HOSPITAL_ID=@hospitalId AND (IFNULL(@deptId, '') IN ('', '-1') OR R.DEPT_ID=@deptId) AND (IFNULL(@docId, '') IN ('', '-1') OR R.DOC_ID=@docId)"
                + " AND R.REGISTER_TIME2>=@dateBegin AND R.REGISTER_TIME2<@dateEnd AND (@isAll OR R.INVALID<>1) ORDER BY R.REGISTER_TIME2",
                "@hospitalId", hospitalId, "@deptId", deptId, "@docId", docId, "@dateBegin", dateBegin, "@dateEnd", dateEnd, "@isAll", isAll);
        }

        /// <summary>日期段内每位医生每天每诊时的有效预约数；isOnly时只取该科室</summary>
        public List<AppointmentRegisterRealInfo> SelectAppointmentRegisterRealInfo(string startDate, string endDate, bool isOnly, string deptId)
        {
            // One row per schedule, not summed; endDate is exclusive after DATE(), and when isOnly
            // is false, NOT @isOnly lets every department through.
            DataTable table = ExecuteDataSet("SELECT W.USER_SYS_ID, W.DEPT_ID, DATE_FORMAT(W.WORK_DATE, '%Y-%m-%d') WORK_DATE, W.CYCLE_ID, " + Booked + " REGISTER_COUNT"
                + " FROM OUT_WATCH_SCHEDULE W JOIN OUT_CYCLE C ON C.CYCLE_ID=W.CYCLE_ID WHERE W.WORK_DATE>=DATE(@startDate) AND W.WORK_DATE<DATE(@endDate) AND (NOT @isOnly OR W.DEPT_ID=@deptId)"
                + " ORDER BY W.WORK_DATE, W.CYCLE_ID, W.USER_SYS_ID",
                "@startDate", startDate, "@endDate", endDate, "@isOnly", isOnly, "@deptId", deptId).Tables[0];
            return table.Rows.Cast<DataRow>().Select(row => new AppointmentRegisterRealInfo
            {
                DocId = row["USER_SYS_ID"].ToString(),
                DeptId = row["DEPT_ID"].ToString(),
                WorkDate = row["WORK_DATE"].ToString(),
                CycleId = Convert.ToDecimal(row["CYCLE_ID"]),
                RegisterCount = Convert.ToInt32(row["REGISTER_COUNT"])
            }).ToList();
        }
        #endregion

        #region 配置与科室短信模板
        /// <summary>一组配置：&lt;tableName&gt;下每个节点一个元素</summary>
        public XmlDocument SelectConfig(string tableName, string configName)
        {
            // The root is named after tableName; EncodeLocalName makes any text a legal name, e.g.
            // "A B" becomes "A_x0020_B". With no rows, only the root is left.
            XmlDocument doc = new XmlDocument();
            XmlElement root = doc.CreateElement(XmlConvert.EncodeLocalName(tableName));
            doc.AppendChild(root);
            foreach (DataRow row in ExecuteDataSet("SELECT NODE_NAME, CONFIG_VALUE FROM ARS_CONFIG WHERE CONFIG_NAME=@configName ORDER BY NODE_NAME", "@configName", configName).Tables[0].Rows)
            {
                // AppendChild returns the new child, so the value goes into that element; repeated
                // node names give repeated elements.
                root.AppendChild(doc.CreateElement(XmlConvert.EncodeLocalName(row["NODE_NAME"].ToString()))).InnerText = row["CONFIG_VALUE"].ToString();
            }
            return doc;
        }

        public bool AddMessage(MessageCustomModel model)
        {
            return ExecuteNonQuery("INSERT INTO MESSAGE_CUSTOM(DEPT_ID, CONTENT, INVALID) VALUES(@deptId, @content, @invalid)",
                "@deptId", model.DeptId, "@content", model.Content, "@invalid", model.Invalid) > 0;
        }

        public bool UpdateMessage(MessageCustomModel model)
        {
            // No row for the department gives false; IsHaveContentByDeptId tells whether this or
            // AddMessage applies.
            return ExecuteNonQuery("UPDATE MESSAGE_CUSTOM SET CONTENT=@content, INVALID=@invalid WHERE DEPT_ID=@deptId",
                "@deptId", model.DeptId, "@content", model.Content, "@invalid", model.Invalid) > 0;
        }

        public DataSet SelectMessageByDeptId(string deptId)
        {
            return ExecuteDataSet("SELECT DEPT_ID, CONTENT, INVALID FROM MESSAGE_CUSTOM WHERE DEPT_ID=@deptId", "@deptId", deptId);
        }

        public bool IsHaveContentByDeptId(string deptId)
        {
            // Any row counts, whatever its INVALID value.
            return ExecuteScalar("SELECT 1 FROM MESSAGE_CUSTOM WHERE DEPT_ID=@deptId", "@deptId", deptId) != null;
        }
        #endregion
    }
}

/*
 * Answers queries from the health platform: departments and doctors with open schedules, single
 * schedules, doctor lookup by staff code, today's queue state and a call log. The schedule queries
 * share one SELECT text that each caller finishes with its own WHERE and ORDER BY, so every
 * schedule row has the same columns. The log insert stands apart and stores the platform's input
 * and output as given.
 */
using System;
using System.Data;
using ADOFactory;
using ZYUtilTools;

namespace ZYARSDAL.ServiceForWisdomHealth
{
    /// <summary>
    /// 智慧健康平台接口：平台以科室编码（DEPT_CODE）与医生工号（USER_CODE）指科室、医生
    /// </summary>
    public interface IServiceForWisdomHealthDAL
    {
        DataSet selectDeptInfoWithscheduled();

        DataSet selectDocInfoWithscheduledByDeptId(string deptCode, DateTime startDateTime, DateTime endDateTime);

        DataSet selectDocInfoWithscheduledByWatchSchwduleId(string workshiftId);

        string SelectDocIdByUserSysId(string docCode, string hisDeptId);

        DataSet selectMzQueueByRegsiterId(string idCard);

        string selectMzQueueCurrNo(string deptId, string registerClassId, string docSysId);

        bool InsertServiceLog(string inValue, string outValue, string operId, string methodName, string remark);
    }

    public class ServiceForWisdomHealthDALMSSQL : DataBase, IServiceForWisdomHealthDAL
    {
        /// <summary>出诊计划及其科室、医生、挂号类别；TOTLE为预约限额，LIMIT为剩余数</summary>
        private const string Schedules = "SELECT P.DEPT_CODE, P.DEPT_NAME, P.DEPT_ADDRESS, P.DEPT_DESCRIPTION MEMO, U.USER_CODE, D.DOC_NAME UESR_NAME, D.SEX SEX_ID, T.POST_TITLE_NAME,"
            + " D.DOC_DESCRIPTION, W.REGISTER_CLASS_ID, RC.REGISTER_CLASS_NAME, RC.PRICE_FIRST, W.WATCH_SCHEDULE_ID, DATE_FORMAT(W.WORK_DATE, '%Y-%m-%d') WORK_DATE, W.CYCLE_ID,"
            + " W.APPOINTMENT_LIMITS TOTLE, W.APPOINTMENT_LIMITS - (SELECT COUNT(*) FROM ARS_APPOINTMENT_REGISTER R WHERE " + ARS.DocInfoDalMssql.ScheduleBookings + ") `LIMIT`, W.WATCH_SCHEDULE"
            + " FROM OUT_WATCH_SCHEDULE W JOIN OUT_CYCLE C ON C.CYCLE_ID=W.CYCLE_ID JOIN APPOINTMENT_DEPT_INFO P ON P.DEPT_ID=W.DEPT_ID JOIN APPOINTMENT_DOC_INFO D ON D.DOC_ID=W.USER_SYS_ID"
            + " LEFT JOIN SYSTEM_USER U ON U.USER_SYS_ID=D.DOC_ID LEFT JOIN DICT_POST_TITLE T ON T.POST_TITLE_ID=D.POST_TITLE_ID LEFT JOIN REGISTER_CLASS RC ON RC.REGISTER_CLASS_ID=W.REGISTER_CLASS_ID";

        public ServiceForWisdomHealthDALMSSQL(ITransfer transfer)
            : base(transfer)
        { }

        /// <summary>今天起有出诊的科室</summary>
        public DataSet selectDeptInfoWithscheduled()
        {
            // Lists only valid departments with at least one open schedule (WATCH_SCHEDULE=0)
            // dated today or later. A department whose schedules are all stopped or past drops
            // out.
            return ExecuteDataSet("SELECT P.DEPT_CODE, P.DEPT_NAME, P.DEPT_ADDRESS, P.DEPT_DESCRIPTION MEMO FROM APPOINTMENT_DEPT_INFO P WHERE P.INVALID=0"
                + " AND EXISTS (SELECT 1 FROM OUT_WATCH_SCHEDULE W WHERE W.DEPT_ID=P.DEPT_ID AND W.WATCH_SCHEDULE=0 AND W.WORK_DATE>=CURDATE()) ORDER BY P.ORDER_NO, P.DEPT_ID");
        }

        public DataSet selectDocInfoWithscheduledByDeptId(string deptCode, DateTime startDateTime, DateTime endDateTime)
        {
            // DATE() cuts both bounds to whole days, so the range is inclusive and times of day
            // are ignored. WATCH_SCHEDULE is returned as a column rather than filtered, so stopped
            // schedules also appear.
            return ExecuteDataSet(Schedules + " WHERE P.DEPT_CODE=@deptCode AND W.WORK_DATE>=DATE(@start) AND W.WORK_DATE<=DATE(@end) ORDER BY W.WORK_DATE, C.CYCLE_START, D.ORDER_NO",
                "@deptCode", deptCode, "@start", startDateTime, "@end", endDateTime);
        }

        public DataSet selectDocInfoWithscheduledByWatchSchwduleId(string workshiftId)
        {
            return ExecuteDataSet(Schedules + " WHERE W.WATCH_SCHEDULE_ID=@id", "@id", workshiftId);
        }

        /// <summary>科室中该工号医生的“医生ID,姓名”；没有为“,”</summary>
        public string SelectDocIdByUserSysId(string docCode, string hisDeptId)
        {
            DataTable doc = ExecuteDataSet("SELECT D.DOC_ID, D.DOC_NAME FROM APPOINTMENT_DOC_INFO D JOIN SYSTEM_USER U ON U.USER_SYS_ID=D.DOC_ID WHERE U.USER_CODE=@code AND D.DEPT_ID=@deptId",
                "@code", docCode, "@deptId", hisDeptId).Tables[0];
            // With no match the result is a lone comma, so a caller splitting on the comma gets
            // two empty parts. With several matches only the first row is used.
            return doc.Rows.Count == 0 ? "," : doc.Rows[0]["DOC_ID"] + "," + doc.Rows[0]["DOC_NAME"];
        }

        /// <summary>该身份证号的病人今天在门诊的排队</summary>
        public DataSet selectMzQueueByRegsiterId(string idCard)
        {
            // Rows come in creation order. The shown queue number is ORDER_NO_SHOW, and the
            // doctor's name comes from SYSTEM_USER, which is NULL when no such user exists.
            return ExecuteDataSet("SELECT Q.REGISTER_ID, Q.DEPT_ID, P.DEPT_NAME, U.USER_CODE, U.UESR_NAME, DATE_FORMAT(Q.CREATE_TIME, '%Y-%m-%d %H:%i:%s') CREATE_TIME, Q.ORDER_NO_SHOW,"
                + " Q.CALL_STATUS, Q.REGISTER_CLASS_ID, Q.DOC_SYS_ID FROM MZ_QUEUE Q LEFT JOIN APPOINTMENT_DEPT_INFO P ON P.DEPT_ID=Q.DEPT_ID LEFT JOIN SYSTEM_USER U ON U.USER_SYS_ID=Q.DOC_SYS_ID"
                + " WHERE Q.IDNUMBER=@idCard AND Q.CREATE_TIME>=CURDATE() ORDER BY Q.CREATE_TIME", "@idCard", idCard);
        }

        /// <summary>科室、挂号类别、医生的队列今天已叫到的号；未叫号为空串</summary>
        public string selectMzQueueCurrNo(string deptId, string registerClassId, string docSysId)
        {
            // The current number is the highest shown number among called rows (CALL_STATUS=1)
            // created today. MAX over no rows yields SQL NULL, and both a null result and a DBNull
            // (whose text is empty) end as an empty string.
            object no = ExecuteScalar("SELECT MAX(ORDER_NO_SHOW) FROM MZ_QUEUE WHERE DEPT_ID=@deptId AND REGISTER_CLASS_ID=@classId AND DOC_SYS_ID=@docId AND CALL_STATUS=1 AND CREATE_TIME>=CURDATE()",
                "@deptId", deptId, "@classId", registerClassId, "@docId", docSysId);
            return no == null ? "" : no.ToString();
        }

        public bool InsertServiceLog(string inValue, string outValue, string operId, string methodName, string remark)
        {
            // CREATE_TIME comes from the database clock, not the caller's. The result is true when
            // a row was written.
            return ExecuteNonQuery("INSERT INTO SERVICE_LOG(IN_VALUE, OUT_VALUE, OPER_ID, METHOD_NAME, REMARK, CREATE_TIME) VALUES(@in, @out, @oper, @method, @remark, NOW())",
                "@in", inValue, "@out", outValue, "@oper", operId, "@method", methodName, "@remark", remark) > 0;
        }
    }
}

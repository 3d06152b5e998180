/*
 * Stores and queries appointments in ARS_APPOINTMENT_REGISTER; the patient details sit in
 * REGISTER_NO_CARD or REGISTER_BOOK_ARS under the same REGISTER_ID. One column template is filled
 * once for each patient table, so the two listing halves line up for UNION ALL. Most lookups treat
 * INVALID<>1 as active, and a few require INVALID=0. UpdateAppoint does the voiding and stamps the
 * CANCEL_TIME that GetVoidRegisteredInfo filters on.
 */
using System;
using System.Data;
using System.Linq;
using ADOFactory;
using Model;
using Model.AppointmentRegister;
using Model.EVENT;
using ZYUtilTools;

namespace ZYARSDAL.ARS
{
    public class RealAppointDalMssql : DataBase, IRealAppoint
    {
        /// <summary>预约查询的列；两半（A为无卡或有卡的患者）列序相同，{0}为姓名、{1}手机、{2}住宅电话、{3}住址、{4}单位</summary>
        private const string AppointColumns = "SELECT B.REGISTER_ID, B.ORDER_NO, {0} REGISTER_NAME, C.DOC_NAME, D.DEPT_NAME, DATE_FORMAT(B.APPOINT_TIME, '%Y-%m-%d %H:%i:%s') APPOINT_TIME,"
            + " B.REGISTER_TIME, DATE_FORMAT(B.REGISTER_TIME2, '%Y-%m-%d %H:%i:%s') REGISTER_TIME2, T.APPOINT_TYPE_NAME, D.DEPT_ADDRESS DEPT_DESCRIPTION, {1} MOBILE, {2} HOME_PHONE,"
            + " {3} HOME_ADDRESS, B.INVALID, S.APPOINTMENT_TYPE_NAME, A.IDNUMBER, A.SEX, {4} UNIT, B.DOC_ID, A.CARD_ID, IFNULL(ST.STATUS, 0) DOC_REGISTER_STATUS, RC.PRICE_FIRST,"
            + " B.APPOINTMENT_REASON, BB.UESR_NAME APPOINTMENT_OPERATOR_NAME, B.HOSPITAL_ID, B.APPOINTMENT_SOURCE, B.DEPT_ID";

        /// <summary>
        /// Starts with JOIN, so it must follow a FROM whose alias is A. It ends in WHERE 1=1, so
        /// callers append conditions that each begin with AND. The inner join keeps only patient
        /// rows that have a register row; the LEFT JOINs keep appointments whose doctor,
        /// department, operator, type, source, status or class row is missing.
        /// </summary>
        private const string AppointJoins = " JOIN ARS_APPOINTMENT_REGISTER B ON B.REGISTER_ID=A.REGISTER_ID LEFT JOIN APPOINTMENT_DOC_INFO C ON C.DOC_ID=B.DOC_ID"
            + " LEFT JOIN APPOINTMENT_DEPT_INFO D ON D.DEPT_ID=B.DEPT_ID LEFT JOIN SYSTEM_USER BB ON BB.USER_SYS_ID=B.APPOINTMENT_OPERATOR"
            + " LEFT JOIN APPOINT_TYPE T ON T.AUTO_ID=B.APPOINT_TYPE_ID LEFT JOIN APPOINTMENT_SOURCE S ON S.APPOINTMENT_TYPE_ID=B.APPOINTMENT_SOURCE"
            + " LEFT JOIN APPOINTMENT_DOC_STATUS ST ON ST.DOC_ID=B.DOC_ID LEFT JOIN REGISTER_CLASS RC ON RC.POST_TITLE_ID=C.POST_TITLE_ID WHERE 1=1";

        /// <summary>
        /// Built once, when the type is first used; the no-card table supplies its own name, phone,
        /// address and unit columns.
        /// </summary>
        private static readonly string NoCardHalf = string.Format(AppointColumns, "A.REGISTER_NAME", "A.MOBILE", "A.HOME_PHONE", "A.HOME_ADDRESS", "A.UNIT") + " FROM REGISTER_NO_CARD A" + AppointJoins;

        /// <summary>
        /// The card table fills the phone slot from APPOINTER_PHONE and the home phone, address and
        /// unit slots with empty literals, which keeps column count and order equal to NoCardHalf.
        /// IDNUMBER, SEX and CARD_ID are still read from A, so both patient tables need those
        /// columns.
        /// </summary>
        private static readonly string CardHalf = string.Format(AppointColumns, "A.OUT_PAT_NAME", "A.APPOINTER_PHONE", "''", "''", "''") + " FROM REGISTER_BOOK_ARS A" + AppointJoins;

        /// <summary>预约患者（卡号或身份证号相同）的条件：registerType为1按卡号，2按身份证号；空号码不指任何人</summary>
        private const string PatientWhere = " IF(@registerType='1', CARD_ID, IDNUMBER)=@value AND IFNULL(@value, '')<>''";

        public RealAppointDalMssql(ITransfer transfer)
            : base(transfer)
        { }

        /// <summary>写入预约；就诊序号为医生当天的第几个预约</summary>
        public bool InsertRealCountForDoc(RegisterInfo model)
        {
            // ORDER_NO is the count of this doctor's rows on the same REGISTER_TIME2 day plus one,
            // voided rows included. Example: three earlier rows that day, one of them voided, give
            // 4. With no earlier rows, the ungrouped COUNT still returns one row, so the insert
            // happens with 1. Empty hospital and department ids fall back to the rows keyed by
            // docId. A MinValue AppointTime becomes the local clock, a MinValue AppointTimeEnd
            // becomes NULL, and an empty AppointorMobile gives way to RegisterMobile.
            return ExecuteNonQuery("INSERT INTO ARS_APPOINTMENT_REGISTER(REGISTER_ID, HOSPITAL_ID, DEPT_ID, DOC_ID, OUT_PAT_ID, CARD_ID, IDNUMBER, TIME_DIAN_ID, TIME_DIAN, REGISTER_TIME,"
                + " REGISTER_TIME2, APPOINT_TIME, APPOINT_TIME_END, APPOINT_TYPE_ID, APPOINTMENT_SOURCE, APPOINTER_PHONE, RELATION_SHIP, MZ_OR_ZY, APPOINTMENT_OPERATOR, APPOINTMENT_REASON, INVALID, ORDER_NO)"
                + " SELECT @registerId, IFNULL(NULLIF(@hospitalId, ''), (SELECT HOSPITAL_ID FROM SYSTEM_USER WHERE USER_SYS_ID=@docId)), IFNULL(NULLIF(@deptId, ''), (SELECT DEPT_ID FROM APPOINTMENT_DOC_INFO WHERE DOC_ID=@docId)), @docId, @outPatId, @cardId, @idNumber, @timeDianId, @timeDian, @registerTime, @registerTime2, @appointTime, @appointTimeEnd,"
                + " @appointTypeId, @source, @appointerPhone, @relationShip, @mzOrZy, @operator, @reason, 0, COUNT(*) + 1"
                + " FROM ARS_APPOINTMENT_REGISTER WHERE DOC_ID=@docId AND DATE(REGISTER_TIME2)=DATE(@registerTime2)",
                "@registerId", model.RegisterId, "@hospitalId", HisDataObj == null ? null : HisDataObj.HospitalId, "@deptId", model.DeptId, "@docId", model.DocId,
                "@outPatId", model.OutPatId, "@cardId", model.RegisterCardId, "@idNumber", model.IdCard, "@timeDianId", model.TimeDianId, "@timeDian", model.TimeDian,
                "@registerTime", model.RegisterTime, "@registerTime2", model.RegisterTime2, "@appointTime", model.AppointTime == DateTime.MinValue ? DateTime.Now : model.AppointTime,
                "@appointTimeEnd", model.AppointTimeEnd == DateTime.MinValue ? (object)null : model.AppointTimeEnd, "@appointTypeId", model.AppointTypeId,
                "@source", model.AppointmentSource, "@appointerPhone", string.IsNullOrEmpty(model.AppointorMobile) ? model.RegisterMobile : model.AppointorMobile,
                "@relationShip", model.RelationShip, "@mzOrZy", model.MzOrZyAppointment, "@operator", model.AppointmentOperator, "@reason", model.aptReason) > 0;
        }

        /// <summary>
        /// 预约查询：无卡一半在前、有卡一半在后以UNION ALL相连，写在一行上；条件片段中以“--”结尾的会注释掉其后的内容，只留前一半及其排序
        /// </summary>
        public DataSet SelectASInfo(string sqlWhereCondition, string sqlWhereUnion, string sqlWhereUnionH, string sqlWhereCondition1, string[] paramStrsValue, string isOpenNewMZJH, string showBalance)
        {
            // names and paramStrsValue are paired by index, so entry 8 is the ID-card list that is
            // expanded below.
            string[] names = { "@registerId", "@idCard", "@dt1", "@dt2", "@detpId", "@typ", "@timeType", "@appointmentTel", "@patIdCard", "@docId", "@appointmentType", "@PatName", "@PatCardCode", "@Operator" };
            // “IN (@patIdCard)”取带引号的身份证号列表（'a','b'）：每个号码各成一个参数
            string[] idCards = (paramStrsValue[8] ?? "").Split(',').Select(id => id.Trim().Trim('\'')).ToArray();
            // Example: "'a', 'b'" becomes IN (@patIdCard0, @patIdCard1). A null or empty entry
            // still yields one empty-string parameter, @patIdCard0.
            string idCardList = "IN (" + string.Join(", ", idCards.Select((id, i) => "@patIdCard" + i)) + ")";
            // The common condition goes on both halves; sqlWhereUnionH follows only the no-card
            // half and sqlWhereUnion only the card half, each passed through FromTSql first.
            string condition = FromTSql(sqlWhereCondition + sqlWhereCondition1);
            // Only the exact text IN (@patIdCard) is rewritten; any other spelling leaves
            // @patIdCard bound to the raw entry 8. The pairs are flattened into one name/value
            // array. The ORDER BY covers the whole union and sorts REGISTER_TIME2 as zero-padded
            // text, which gives chronological order.
            return ExecuteDataSet((NoCardHalf + condition + FromTSql(sqlWhereUnionH) + " UNION ALL " + CardHalf + condition + FromTSql(sqlWhereUnion) + " ORDER BY REGISTER_TIME2 DESC").Replace("IN (@patIdCard)", idCardList),
                names.Select((name, i) => new object[] { name, paramStrsValue[i] }).Concat(idCards.Select((id, i) => new object[] { "@patIdCard" + i, id })).SelectMany(pair => pair).ToArray());
        }

        /// <summary>按预约（别名AA）条件查询预约与患者</summary>
        public DataSet SelectASInfoByRegisterId(string sqlWhereCondition)
        {
            // sqlWhereCondition is appended unchanged after WHERE 1=1, so it must start with AND.
            // Name and sex come from the no-card row when there is one, otherwise from the card
            // row.
            return ExecuteDataSet("SELECT AA.REGISTER_ID, IFNULL(N.REGISTER_NAME, K.OUT_PAT_NAME) REGISTER_NAME, AA.IDNUMBER, AA.CARD_ID, IFNULL(N.SEX, K.SEX) SEX, AA.APPOINTER_PHONE MOBILE,"
                + " AA.DEPT_ID, P.DEPT_NAME, AA.DOC_ID, D.DOC_NAME, DATE_FORMAT(AA.REGISTER_TIME2, '%Y-%m-%d %H:%i:%s') REGISTER_TIME2, DATE_FORMAT(AA.APPOINT_TIME, '%Y-%m-%d %H:%i:%s') APPOINT_TIME,"
                + " AA.TIME_DIAN_ID, AA.APPOINTMENT_SOURCE, AA.ORDER_NO, AA.INVALID FROM ARS_APPOINTMENT_REGISTER AA LEFT JOIN REGISTER_NO_CARD N ON N.REGISTER_ID=AA.REGISTER_ID"
                + " LEFT JOIN REGISTER_BOOK_ARS K ON K.REGISTER_ID=AA.REGISTER_ID LEFT JOIN APPOINTMENT_DEPT_INFO P ON P.DEPT_ID=AA.DEPT_ID LEFT JOIN APPOINTMENT_DOC_INFO D ON D.DOC_ID=AA.DOC_ID"
                + " WHERE 1=1" + sqlWhereCondition);
        }

        /// <summary>无卡预约：按预约号或身份证号（-1为不按）</summary>
        public DataSet UnCardPatSelect(string registerId, string identityId)
        {
            // Built on NoCardHalf, so only no-card bookings are searched, and either id matching
            // is enough.
            return ExecuteDataSet(NoCardHalf + " AND (A.REGISTER_ID=@registerId OR A.IDNUMBER=@identityId) ORDER BY REGISTER_TIME2 DESC", "@registerId", registerId, "@identityId", identityId);
        }

        /// <summary>就诊日期段[dt1, dt2]内各科室医生的有效预约数PEN</summary>
        public DataSet SelectAppointmentByTimes(string dt1, string dt2)
        {
            // DATE() strips the time, so dt1 and dt2 are inclusive whole days. INVALID<>1 is not
            // true for NULL, so rows with a NULL INVALID are left out too.
            return ExecuteDataSet("SELECT P.DEPT_NAME, D.DOC_NAME, COUNT(*) PEN FROM ARS_APPOINTMENT_REGISTER R LEFT JOIN APPOINTMENT_DEPT_INFO P ON P.DEPT_ID=R.DEPT_ID"
                + " LEFT JOIN APPOINTMENT_DOC_INFO D ON D.DOC_ID=R.DOC_ID WHERE R.INVALID<>1 AND DATE(R.REGISTER_TIME2)>=DATE(@dt1) AND DATE(R.REGISTER_TIME2)<=DATE(@dt2)"
                + " GROUP BY R.DEPT_ID, P.DEPT_NAME, R.DOC_ID, D.DOC_NAME ORDER BY R.DEPT_ID, R.DOC_ID", "@dt1", dt1, "@dt2", dt2);
        }

        /// <summary>医生该出诊代码（星期与诊时）今后各天的有效预约数</summary>
        public DataSet SelectRealCountForDoc(string docId, string workTime)
        {
            // REGISTER_TIME must equal workTime exactly, and all of today is kept; days without
            // bookings produce no row rather than a zero.
            return ExecuteDataSet("SELECT DATE_FORMAT(REGISTER_TIME2, '%Y-%m-%d') WORK_DATE, COUNT(*) REAL_COUNT FROM ARS_APPOINTMENT_REGISTER WHERE DOC_ID=@docId AND REGISTER_TIME=@workTime"
                + " AND INVALID<>1 AND REGISTER_TIME2>=CURDATE() GROUP BY DATE_FORMAT(REGISTER_TIME2, '%Y-%m-%d') ORDER BY WORK_DATE", "@docId", docId, "@workTime", workTime);
        }

        /// <summary>医生在该时刻的有效预约数myCount</summary>
        public DataSet CountForDocAndTime(string docId, string dateTime)
        {
            // REGISTER_TIME2 must match exactly, so dateTime must carry the same time of day;
            // COUNT always returns one row, which is 0 when there is no match.
            return ExecuteDataSet("SELECT COUNT(*) myCount FROM ARS_APPOINTMENT_REGISTER WHERE DOC_ID=@docId AND REGISTER_TIME2=@dateTime AND INVALID<>1", "@docId", docId, "@dateTime", dateTime);
        }

        /// <summary>医生每日预约上限APPOINTMENT_COUNT（未设为0）</summary>
        public DataSet DocCount(string docId)
        {
            // The outer SELECT always returns one row, so callers can read row 0 without checking
            // for an empty result.
            return ExecuteDataSet("SELECT IFNULL((SELECT APPOINTMENT_COUNT FROM APPOINTMENT_DOC_STATUS WHERE DOC_ID=@docId), 0) APPOINTMENT_COUNT", "@docId", docId);
        }

        /// <summary>改预约状态（1作废）</summary>
        public bool UpdateAppoint(string registerId, string type)
        {
            // CANCEL_TIME is stamped only when type is "1"; any other type, such as "0", changes
            // INVALID and keeps the old CANCEL_TIME.
            return ExecuteNonQuery("UPDATE ARS_APPOINTMENT_REGISTER SET INVALID=@type, CANCEL_TIME=IF(@type='1', NOW(), CANCEL_TIME) WHERE REGISTER_ID=@registerId",
                "@registerId", registerId, "@type", type) > 0;
        }

        public void updateRegisterInvalidByRegisterID(string registerId)
        {
            UpdateAppoint(registerId, "1");
        }

        /// <summary>无卡预约补上卡号</summary>
        public bool UpadateNoCardToCard(string registerId, string cardId)
        {
            // The register row is updated first and its row count is ignored; the result reflects
            // only REGISTER_NO_CARD, so true needs a no-card row with this id.
            ExecuteNonQuery("UPDATE ARS_APPOINTMENT_REGISTER SET CARD_ID=@cardId WHERE REGISTER_ID=@registerId", "@registerId", registerId, "@cardId", cardId);
            return ExecuteNonQuery("UPDATE REGISTER_NO_CARD SET CARD_ID=@cardId WHERE REGISTER_ID=@registerId", "@registerId", registerId, "@cardId", cardId) > 0;
        }

        /// <summary>预约的状态：INVALID（整数）、REGISTER_TIME2与APPOINT_TIME（文字）、REGISTER_DATE_START（就诊日零点）</summary>
        public DataSet selectRegisterInfoByRegisterID(string registerId)
        {
            // REGISTER_DATE_START is a DATETIME at midnight of the visit day, while the other
            // times come back as text.
            return ExecuteDataSet("SELECT REGISTER_ID, INVALID, DATE_FORMAT(REGISTER_TIME2, '%Y-%m-%d %H:%i:%s') REGISTER_TIME2, CAST(DATE(REGISTER_TIME2) AS DATETIME) REGISTER_DATE_START,"
                + " DATE_FORMAT(APPOINT_TIME, '%Y-%m-%d %H:%i:%s') APPOINT_TIME FROM ARS_APPOINTMENT_REGISTER WHERE REGISTER_ID=@registerId", "@registerId", registerId);
        }

        /// <summary>患者未作废、未就诊的预约；REGISTER_DATE_START、REGISTER_DATE_END为就诊日的起止</summary>
        public DataSet GetRegisteredInfoByDateWithNoDeal(string registerType, string cardIdOrIdNumber)
        {
            // Requires INVALID=0 exactly, which is stricter than INVALID<>1. REGISTER_DATE_END is
            // 23:59:59 of the visit day. In PatientWhere, any registerType other than "1" searches
            // IDNUMBER, and an empty value matches nothing.
            return ExecuteDataSet("SELECT REGISTER_ID, DEPT_ID, DATE_FORMAT(REGISTER_TIME2, '%Y-%m-%d %H:%i:%s') REGISTER_TIME2, CAST(DATE(REGISTER_TIME2) AS DATETIME) REGISTER_DATE_START,"
                + " TIMESTAMP(DATE(REGISTER_TIME2), '23:59:59') REGISTER_DATE_END FROM ARS_APPOINTMENT_REGISTER WHERE INVALID=0 AND" + PatientWhere + " ORDER BY REGISTER_TIME2",
                "@registerType", registerType, "@value", cardIdOrIdNumber);
        }

        /// <summary>患者近limitDate天内作废的预约</summary>
        public DataSet GetVoidRegisteredInfo(string registerType, string cardIdOrIdNumber, string limitDate)
        {
            // limitDate is bound as a day count and measured back from the current moment, not
            // from midnight: "7" keeps cancellations made since this clock time seven days ago.
            return ExecuteDataSet("SELECT REGISTER_ID, DATE_FORMAT(REGISTER_TIME2, '%Y-%m-%d %H:%i:%s') REGISTER_TIME2 FROM ARS_APPOINTMENT_REGISTER WHERE INVALID=1 AND" + PatientWhere
                + " AND CANCEL_TIME>=DATE_SUB(NOW(), INTERVAL @days DAY) ORDER BY CANCEL_TIME", "@registerType", registerType, "@value", cardIdOrIdNumber, "@days", limitDate);
        }

        /// <summary>同一患者（卡号或身份证号）当天在该医生的有效预约</summary>
        public DataSet CheckArsPats(string cardNo, string patIdcard, string docId, DateTime registerTime2)
        {
            // Each branch is skipped when its value is empty, so a match by card number or by ID
            // number counts, and with both empty nothing matches. Only the date of registerTime2
            // is compared.
            return ExecuteDataSet("SELECT R.REGISTER_ID, D.DOC_NAME FROM ARS_APPOINTMENT_REGISTER R LEFT JOIN APPOINTMENT_DOC_INFO D ON D.DOC_ID=R.DOC_ID WHERE R.DOC_ID=@docId AND R.INVALID<>1"
                + " AND DATE(R.REGISTER_TIME2)=DATE(@date) AND ((IFNULL(@cardNo, '')<>'' AND R.CARD_ID=@cardNo) OR (IFNULL(@idCard, '')<>'' AND R.IDNUMBER=@idCard))",
                "@docId", docId, "@date", registerTime2, "@cardNo", cardNo, "@idCard", patIdcard);
        }

        /// <summary>医生当天该时间点的有效预约</summary>
        public DataSet selectTimeDianWhetherUsed(string timeDianId, DateTime registerTime, string docId)
        {
            // Only the date of registerTime is used; any returned row means this doctor's time
            // point is already taken that day.
            return ExecuteDataSet("SELECT REGISTER_ID FROM ARS_APPOINTMENT_REGISTER WHERE DOC_ID=@docId AND TIME_DIAN_ID=@timeDianId AND DATE(REGISTER_TIME2)=DATE(@date) AND INVALID<>1",
                "@docId", docId, "@timeDianId", timeDianId, "@date", registerTime);
        }

        /// <summary>该手机号今天（按预约操作时刻）的预约数；source为空时不分渠道</summary>
        public int selectSamePhoneRegisterCountOneDay(string phone, string source)
        {
            // Counts by APPOINT_TIME, the moment of booking, not by visit date.
            return Convert.ToInt32(ExecuteScalar("SELECT COUNT(*) FROM ARS_APPOINTMENT_REGISTER WHERE APPOINTER_PHONE=@phone AND DATE(APPOINT_TIME)=CURDATE() AND INVALID<>1"
                + " AND (IFNULL(@source, '')='' OR APPOINTMENT_SOURCE=@source)", "@phone", phone, "@source", source));
        }

        /// <summary>门诊号或卡号对应病人的有效预约号（逗号分隔）</summary>
        public string GetRegisterByRecordId(string recordId, string patCardCode)
        {
            object ids = ExecuteScalar("SELECT GROUP_CONCAT(R.REGISTER_ID ORDER BY R.REGISTER_ID) FROM ARS_APPOINTMENT_REGISTER R WHERE R.INVALID<>1 AND (R.CARD_ID=@cardId"
                + " OR R.OUT_PAT_ID IN (SELECT OUT_PAT_ID FROM OUT_PAT WHERE OUT_PAT_CODE=@recordId))", "@recordId", recordId, "@cardId", patCardCode);
            // GROUP_CONCAT gives NULL when nothing matches; both a null result and a DBNull, whose
            // ToString is empty, yield "".
            return ids == null ? "" : ids.ToString();
        }

        /// <summary>明天就诊的有效预约及其提醒短信</summary>
        public DataSet GetArsPatsForTomorrow()
        {
            // Takes only INVALID=0 bookings with a phone number whose visit falls on the
            // database's next day. Each part is wrapped in IFNULL because MySQL CONCAT returns
            // NULL if any argument is NULL. The output columns share names with the
            // SMS_MESSAGE_SEND columns that InsertSmsMessageSend writes.
            return ExecuteDataSet("SELECT R.REGISTER_ID, R.APPOINTER_PHONE TEL_PHONE, R.APPOINTMENT_SOURCE, 'RegularSMSending' MEMO,"
                + " CONCAT('(', IFNULL(H.HOSPITAL_NAME, ''), ')', IFNULL(N.REGISTER_NAME, K.OUT_PAT_NAME), '，您预约了', DATE_FORMAT(R.REGISTER_TIME2, '%Y/%m/%d %H:%i'), IFNULL(P.DEPT_NAME, ''),"
                + " IFNULL(D.DOC_NAME, ''), '的号，请按时到', IFNULL(P.DEPT_ADDRESS, IFNULL(P.DEPT_NAME, '')), '就诊。') SMS_MESSAGE"
                + " FROM ARS_APPOINTMENT_REGISTER R LEFT JOIN REGISTER_NO_CARD N ON N.REGISTER_ID=R.REGISTER_ID LEFT JOIN REGISTER_BOOK_ARS K ON K.REGISTER_ID=R.REGISTER_ID"
                + " LEFT JOIN APPOINTMENT_DEPT_INFO P ON P.DEPT_ID=R.DEPT_ID LEFT JOIN APPOINTMENT_DOC_INFO D ON D.DOC_ID=R.DOC_ID LEFT JOIN HOSPITAL H ON H.HOSPITAL_ID=R.HOSPITAL_ID"
                + " WHERE R.INVALID=0 AND DATE(R.REGISTER_TIME2)=DATE_ADD(CURDATE(), INTERVAL 1 DAY) AND IFNULL(R.APPOINTER_PHONE, '')<>'' ORDER BY R.REGISTER_TIME2");
        }

        /// <summary>医生的姓名、科室、科室地址，科室有分诊台时FLAG_TRIAGE为真</summary>
        public DataSet GetUserInfo(string docId)
        {
            // Uses an inner join, so a doctor whose department row is missing returns no row.
            // FLAG_TRIAGE is 1 when TRIAGE_NAME is non-empty and 0 otherwise.
            return ExecuteDataSet("SELECT D.DOC_ID, D.DOC_NAME UESR_NAME, P.DEPT_ID, P.DEPT_NAME, P.DEPT_ADDRESS, IFNULL(P.TRIAGE_NAME, '')<>'' FLAG_TRIAGE"
                + " FROM APPOINTMENT_DOC_INFO D JOIN APPOINTMENT_DEPT_INFO P ON P.DEPT_ID=D.DEPT_ID WHERE D.DOC_ID=@docId", "@docId", docId);
        }

        public DataSet SelectDeptIDByDocID(string docId)
        {
            return ExecuteDataSet("SELECT DEPT_ID FROM APPOINTMENT_DOC_INFO WHERE DOC_ID=@docId", "@docId", docId);
        }

        /// <summary>科室可用的时间点（本科室的与通用的）</summary>
        public DataSet selectDianInfoByDeptID(string deptId)
        {
            // Returns only enabled time points, from the department itself or shared under DEPT_ID
            // '0', sorted by time and formatted as HH:mm:ss.
            return ExecuteDataSet("SELECT AUTO_ID, TIME_FORMAT(TIME_DIAN, '%H:%i:%s') TIME_DIAN, DEPT_ID, TIME_DESCRIPTION FROM APPOINTMENT_TIME WHERE ON_OR_OFF='1' AND DEPT_ID IN (@deptId, '0') ORDER BY TIME_DIAN",
                "@deptId", deptId);
        }

        /// <summary>预约类型</summary>
        public DataSet GetAppointmentType()
        {
            return ExecuteDataSet("SELECT AUTO_ID, APPOINT_TYPE_NAME FROM APPOINT_TYPE ORDER BY AUTO_ID");
        }

        /// <summary>预约渠道</summary>
        public DataSet SelectAppointmentType()
        {
            return ExecuteDataSet("SELECT APPOINTMENT_TYPE_ID, APPOINTMENT_TYPE_NAME FROM APPOINTMENT_SOURCE ORDER BY APPOINTMENT_TYPE_ID");
        }

        public DataSet getInfoByCardId(string cardId)
        {
            // The WHERE is appended directly to OutPatDalMssql.OutPatSelect, so that text must end
            // where a WHERE can follow and must alias the patient table as P.
            return ExecuteDataSet(ZYHISDAL.Out.OutPatDalMssql.OutPatSelect + "WHERE P.CARD_ID=@cardId", "@cardId", cardId);
        }

        public OutPAT SelectPatInfoByCardId(string cardId)
        {
            return ZYHISDAL.Out.OutPatDalMssql.ToOutPat(getInfoByCardId(cardId));
        }

        public bool InsertSmsMessageSend(SmsMessageSend model)
        {
            // CREATE_TIME comes from the model rather than from NOW(), so the caller sets it.
            return ExecuteNonQuery("INSERT INTO SMS_MESSAGE_SEND(TEL_PHONE, SMS_MESSAGE, CREATE_TIME, SOURCE, IP, SYS_MEMO, MEMO, REGISTER_ID) VALUES(@tel, @message, @createTime, @source, @ip, @sysMemo, @memo, @registerId)",
                "@tel", model.TelPhone, "@message", model.SmsMessage, "@createTime", model.CreateTime, "@source", model.Source, "@ip", model.Ip, "@sysMemo", model.SysMemo,
                "@memo", model.Memo, "@registerId", model.RegisterId) > 0;
        }
    }
}

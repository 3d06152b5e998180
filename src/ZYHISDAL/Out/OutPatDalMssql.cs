/*
 * Reads patients, prices and appointment statistics, and records clinic payments, through the
 * inherited query helpers. Patient lookups share the OutPatSelect column list, and those returning
 * OutPAT pass the DataSet to ToOutPat. The statistics queries share CountWhere, so one set of
 * date, department and doctor parameters drives them. Clinic payment is a two-step record:
 * InserClinicPay stores the link with state '0', and UpdateClinicPay later sets the state and
 * returns the appointment ID.
 */
using System;
using System.Data;
using ADOFactory;
using Model;
using Model.AppointmentRegister;
using ZYUtilTools;

namespace ZYHISDAL.Out
{
    public class OutPatDalMssql : DataBase, IOutPatDAL
    {
        /// <summary>门诊病人的列，性别名称取自性别字典</summary>
        internal const string OutPatSelect = "SELECT P.OUT_PAT_ID, P.OUT_PAT_CODE, P.OUT_PAT_NAME, P.PAT_IDCARD, P.SEX, X.SEX_NAME, P.TELPHONE, P.PAT_ACCOUNT_ID, P.OUT_CARD_ID,"
            + " P.CARD_ID, P.CARD_STATUS, P.FLAG_BAILING FROM OUT_PAT P LEFT JOIN DICT_SEX X ON X.SEX_ID=P.SEX ";

        /// <summary>有效预约的统计条件：日期段[startDate, endDate]，科室、医生为%时不限</summary>
        private const string CountWhere = " WHERE DATE(R.REGISTER_TIME2)>=DATE(@startDate) AND DATE(R.REGISTER_TIME2)<=DATE(@endDate) AND R.DEPT_ID LIKE @deptId AND R.DOC_ID LIKE @docId";

        public OutPatDalMssql(ITransfer transfer)
            : base(transfer)
        { }

        /// <summary>第一行门诊病人；没有为null</summary>
        internal static OutPAT ToOutPat(DataSet ds)
        {
            if (ds.Tables[0].Rows.Count == 0)
            {
                return null;
            }
            DataRow row = ds.Tables[0].Rows[0];
            // OUT_PAT_ID must be non-NULL, because converting DBNull to decimal throws. A NULL
            // account or card ID becomes 0. CARD_ID, CARD_STATUS and FLAG_BAILING are selected but
            // not copied.
            return new OutPAT
            {
                OutPatId = Convert.ToDecimal(row["OUT_PAT_ID"]),
                OutPatCode = row["OUT_PAT_CODE"].ToString(),
                PatName = row["OUT_PAT_NAME"].ToString(),
                PatIdcard = row["PAT_IDCARD"].ToString(),
                Sex = row["SEX"].ToString(),
                SexName = row["SEX_NAME"].ToString(),
                Telphone = row["TELPHONE"].ToString(),
                PatAccountId = row["PAT_ACCOUNT_ID"] == DBNull.Value ? 0 : Convert.ToDecimal(row["PAT_ACCOUNT_ID"]),
                OutCardId = row["OUT_CARD_ID"] == DBNull.Value ? 0 : Convert.ToDecimal(row["OUT_CARD_ID"])
            };
        }

        /// <summary>按门诊号</summary>
        public DataSet SelectInfoById(string outPatCode)
        {
            return ExecuteDataSet(OutPatSelect + "WHERE P.OUT_PAT_CODE=@code", "@code", outPatCode);
        }

        public OutPAT SelectOutPatByOPID(decimal outPatId)
        {
            return ToOutPat(ExecuteDataSet(OutPatSelect + "WHERE P.OUT_PAT_ID=@id", "@id", outPatId));
        }

        public OutPAT SelectOutPatInfoByOuPatId(string outPatId)
        {
            // Runs the same query as SelectOutPatByOPID, with the ID bound as a string instead of
            // a decimal.
            return ToOutPat(ExecuteDataSet(OutPatSelect + "WHERE P.OUT_PAT_ID=@id", "@id", outPatId));
        }

        /// <summary>住院号对应的门诊病人</summary>
        public OutPAT SelectOutPatInfoByInPatId(string inPatId)
        {
            // The subquery takes the outpatient ID from IN_PAT. When no such inpatient exists it
            // gives NULL, nothing matches and the result is null.
            return ToOutPat(ExecuteDataSet(OutPatSelect + "WHERE P.OUT_PAT_ID=(SELECT OUT_PAT_ID FROM IN_PAT WHERE IN_PAT_ID=@id)", "@id", inPatId));
        }

        public DataSet SelectOutPatInfoByCardId(string cardId)
        {
            return ExecuteDataSet(OutPatSelect + "WHERE P.CARD_ID=@cardId", "@cardId", cardId);
        }

        /// <summary>卡状态（0未发、1在用、2挂失、3作废）与病人ID</summary>
        public DataSet selectPatCardStateAndPatID(string patCardCode)
        {
            return ExecuteDataSet("SELECT CARD_STATUS, OUT_PAT_ID FROM OUT_PAT WHERE CARD_ID=@cardId", "@cardId", patCardCode);
        }

        public DataSet SelectZyPatInfoByPatInHosId(decimal patInHosId)
        {
            // The LEFT JOIN keeps an inpatient that has no outpatient row, with a NULL card ID and
            // outpatient code. IN_DATE comes back as yyyy-mm-dd text.
            return ExecuteDataSet("SELECT I.PAT_IN_HOS_ID, I.IN_PAT_ID, I.OUT_PAT_ID, I.PAT_NAME, I.DEPT_NAME, DATE_FORMAT(I.IN_DATE, '%Y-%m-%d') IN_DATE, P.CARD_ID, P.OUT_PAT_CODE"
                + " FROM IN_PAT I LEFT JOIN OUT_PAT P ON P.OUT_PAT_ID=I.OUT_PAT_ID WHERE I.PAT_IN_HOS_ID=@id", "@id", patInHosId);
        }

        public DataSet SelectDeptNameByUserSysID(string userSysId)
        {
            // The department is the user's own DEPT_ID, and a user whose department is not in
            // APPOINTMENT_DEPT_INFO gives no rows.
            return ExecuteDataSet("SELECT D.DEPT_ID, D.DEPT_NAME FROM SYSTEM_USER U JOIN APPOINTMENT_DEPT_INFO D ON D.DEPT_ID=U.DEPT_ID WHERE U.USER_SYS_ID=@userSysId", "@userSysId", userSysId);
        }

        /// <summary>医生职称对应的挂号类别与初诊、复诊挂号费</summary>
        public DataSet GetRegisterPriceByDocPostTitle(string docSysId)
        {
            // Classes are matched by the doctor's post title. A title shared by several classes
            // gives several rows, and a doctor with no matching class gives none.
            return ExecuteDataSet("SELECT C.PRICE_FIRST, C.PRICE_SECOND, C.POST_TITLE_ID, C.REGISTER_CLASS_ID, C.REGISTER_CLASS_NAME FROM APPOINTMENT_DOC_INFO D"
                + " JOIN REGISTER_CLASS C ON C.POST_TITLE_ID=D.POST_TITLE_ID WHERE D.DOC_ID=@docId", "@docId", docSysId);
        }

        /// <summary>医生某天某诊时出诊计划的挂号类别；没有为空串</summary>
        public string GetRegisterClassIdByDoc(string docId, string deptId, string cycleId, string workDate)
        {
            object id = ExecuteScalar("SELECT REGISTER_CLASS_ID FROM OUT_WATCH_SCHEDULE WHERE USER_SYS_ID=@docId AND DEPT_ID=@deptId AND CYCLE_ID=@cycleId AND WORK_DATE=DATE(@workDate)",
                "@docId", docId, "@deptId", deptId, "@cycleId", cycleId, "@workDate", workDate);
            return id == null ? "" : id.ToString();
        }

        /// <summary>同一人（卡号、身份证号或手机号相同）的预约挂号黑名单</summary>
        public DataSet GetAppointmentBlacklist(RegisterInfo info)
        {
            // Each test is skipped when its input is NULL or empty, so an empty phone does not
            // match every blacklist row that has an empty phone. One matching field is enough for
            // a row to be returned.
            return ExecuteDataSet("SELECT AUTO_ID, END_DATE, INVALID, REGISTER_ID FROM APPOINTMENT_BLACKLIST WHERE (IFNULL(@cardId, '')<>'' AND CARD_ID=@cardId)"
                + " OR (IFNULL(@idNumber, '')<>'' AND IDNUMBER=@idNumber) OR (IFNULL(@phone, '')<>'' AND PHONE=@phone)",
                "@cardId", info.RegisterCardId, "@idNumber", info.IdCard, "@phone", info.RegisterMobile);
        }

        /// <summary>表0各预约渠道的预约数，表1预约总数REGISTER_COUNT，表2已就诊（分诊）数APPOINTMENT_AFTER</summary>
        public DataSet SelectAppointTypeCount(string startDate, string endDate, string deptId, string docId, string hospitalId)
        {
            // Rows with INVALID=1 are left out of all three counts. A hospitalId of NULL, empty or
            // -1 disables the hospital test.
            const string Where = CountWhere + " AND R.INVALID<>1 AND (IFNULL(@hospitalId, '') IN ('', '-1') OR R.HOSPITAL_ID=@hospitalId)";
            // Three statements in one batch produce the three tables, all with the same
            // parameters. Sources missing from APPOINTMENT_SOURCE still count, with a NULL name.
            // Table 2 adds INVALID=2 to the shared filter, so it is a subset of table 1.
            return ExecuteDataSet("SELECT S.APPOINTMENT_TYPE_NAME, COUNT(*) APPOINT_COUNT FROM ARS_APPOINTMENT_REGISTER R LEFT JOIN APPOINTMENT_SOURCE S ON S.APPOINTMENT_TYPE_ID=R.APPOINTMENT_SOURCE"
                + Where + " GROUP BY R.APPOINTMENT_SOURCE, S.APPOINTMENT_TYPE_NAME ORDER BY R.APPOINTMENT_SOURCE;"
                + " SELECT COUNT(*) REGISTER_COUNT FROM ARS_APPOINTMENT_REGISTER R" + Where + ";"
                + " SELECT COUNT(*) APPOINTMENT_AFTER FROM ARS_APPOINTMENT_REGISTER R" + Where + " AND R.INVALID=2",
                "@startDate", startDate, "@endDate", endDate, "@deptId", deptId, "@docId", docId, "@hospitalId", hospitalId);
        }

        /// <summary>各科室医生的爽约数（就诊时刻已过仍未就诊的有效预约）</summary>
        public DataSet SelectBreakAppointmentCount(string startDate, string endDate, string deptId, string docId)
        {
            // Only INVALID=0 rows whose visit time has already passed are counted, so a booking
            // later today is not yet a missed one.
            return ExecuteDataSet("SELECT P.DEPT_NAME, D.DOC_NAME, COUNT(*) BREAK_COUNT FROM ARS_APPOINTMENT_REGISTER R LEFT JOIN APPOINTMENT_DEPT_INFO P ON P.DEPT_ID=R.DEPT_ID"
                + " LEFT JOIN APPOINTMENT_DOC_INFO D ON D.DOC_ID=R.DOC_ID" + CountWhere + " AND R.INVALID=0 AND R.REGISTER_TIME2<NOW() GROUP BY R.DEPT_ID, P.DEPT_NAME, R.DOC_ID, D.DOC_NAME",
                "@startDate", startDate, "@endDate", endDate, "@deptId", deptId, "@docId", docId);
        }

        public DataSet GetAppointDept(string hospitalId)
        {
            // A hospitalId of NULL, empty or -1 lists the departments of every hospital.
            return ExecuteDataSet("SELECT DEPT_ID, DEPT_NAME, INPUT_CODE FROM APPOINTMENT_DEPT_INFO WHERE INVALID=0 AND (IFNULL(@hospitalId, '') IN ('', '-1') OR HOSPITAL_ID=@hospitalId) ORDER BY ORDER_NO, DEPT_ID",
                "@hospitalId", hospitalId);
        }

        public DataSet GetAppointDoc(string hospitalId, string deptId)
        {
            // deptId follows the same rule. The hospital test applies to the doctor's department
            // through the inner join, so doctors whose department is missing drop out.
            return ExecuteDataSet("SELECT D.DOC_ID, D.DOC_NAME, D.DEPT_ID FROM APPOINTMENT_DOC_INFO D JOIN APPOINTMENT_DEPT_INFO P ON P.DEPT_ID=D.DEPT_ID WHERE D.INVALID=0"
                + " AND (IFNULL(@hospitalId, '') IN ('', '-1') OR P.HOSPITAL_ID=@hospitalId) AND (IFNULL(@deptId, '') IN ('', '-1') OR D.DEPT_ID=@deptId) ORDER BY D.ORDER_NO, D.DOC_ID",
                "@hospitalId", hospitalId, "@deptId", deptId);
        }

        /// <summary>记下预约对应的HIS诊间支付挂号</summary>
        public void InserClinicPay(int arsRegisterId, string hisRegisterId)
        {
            ExecuteNonQuery("INSERT INTO CLINIC_PAY(ARS_REGISTER_ID, HIS_REGISTER_ID, PAY_STATE, CREATE_TIME) VALUES(@arsId, @hisId, '0', NOW())", "@arsId", arsRegisterId, "@hisId", hisRegisterId);
        }

        /// <summary>更新诊间支付状态，返回对应的预约号；没有为空串</summary>
        public string UpdateClinicPay(string hisRegisterId, string payState)
        {
            ExecuteNonQuery("UPDATE CLINIC_PAY SET PAY_STATE=@payState WHERE HIS_REGISTER_ID=@hisId", "@hisId", hisRegisterId, "@payState", payState);
            // The update runs first and the select is separate. So the appointment ID is returned
            // whenever a CLINIC_PAY row exists for the HIS register, whether or not the state
            // changed. With no such row the result is an empty string.
            object id = ExecuteScalar("SELECT ARS_REGISTER_ID FROM CLINIC_PAY WHERE HIS_REGISTER_ID=@hisId", "@hisId", hisRegisterId);
            return id == null ? "" : id.ToString();
        }
    }
}

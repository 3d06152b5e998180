/*
 * Keeps each doctor's visiting times in APPOINTMENT_DOC_SCHEDULING, and each doctor's appointment
 * status and daily cap in APPOINTMENT_DOC_STATUS. The two classes share only the inherited query
 * helpers. SelectDocScheduling reads the status table that DocStatusDalMssql writes, and joins
 * both to APPOINTMENT_DOC_INFO for the doctor's name. A scheduling row is switched off by setting
 * INVALID=1 rather than being deleted, and the scheduling read keeps only INVALID=0 rows.
 */
using System.Data;
using ADOFactory;
using Model.AppointmentRegister;
using ZYUtilTools;

namespace ZYARSDAL.ARS
{
    /// <summary>
    /// 医生日排班（出诊时间）
    /// </summary>
    public interface IDocScheduling
    {
        bool InsertDocScheduling(AppointmentDocScheduling model);

        bool UpdateDocScheduling(AppointmentDocScheduling model);

        bool UpdateDocScheduling(string autoId);

        DataSet SelectDocScheduling(string docId);
    }

    public class DocSchedulingDalMssql : DataBase, IDocScheduling
    {
        public DocSchedulingDalMssql(ITransfer transfer)
            : base(transfer)
        { }

        public bool InsertDocScheduling(AppointmentDocScheduling model)
        {
            return ExecuteNonQuery("INSERT INTO APPOINTMENT_DOC_SCHEDULING(DOC_ID, WORK_TIME, INVALID) VALUES(@docId, @workTime, @invalid)",
                "@docId", model.DocId, "@workTime", model.WorkTime, "@invalid", model.Invalid) > 0;
        }

        /// <summary>设定医生的出诊时间：有排班的更新，没有的新增</summary>
        public bool UpdateDocScheduling(AppointmentDocScheduling model)
        {
            // The update changes every row of the doctor, whatever its INVALID value. Only when no
            // row was affected does the || fall through to InsertDocScheduling, so a doctor with
            // no row gets one.
            return ExecuteNonQuery("UPDATE APPOINTMENT_DOC_SCHEDULING SET WORK_TIME=@workTime, INVALID=@invalid WHERE DOC_ID=@docId",
                "@docId", model.DocId, "@workTime", model.WorkTime, "@invalid", model.Invalid) > 0 || InsertDocScheduling(model);
        }

        /// <summary>停用一条排班</summary>
        public bool UpdateDocScheduling(string autoId)
        {
            // Keyed by AUTO_ID, so it stops a single row; SelectDocScheduling then leaves it out
            // because of its INVALID=0 filter.
            return ExecuteNonQuery("UPDATE APPOINTMENT_DOC_SCHEDULING SET INVALID=1 WHERE AUTO_ID=@autoId", "@autoId", autoId) > 0;
        }

        public DataSet SelectDocScheduling(string docId)
        {
            // The LEFT JOINs keep schedule rows whose doctor has no info row or no status row;
            // DOC_NAME, STATUS and APPOINTMENT_COUNT are then null.
            return ExecuteDataSet("SELECT G.AUTO_ID, G.DOC_ID, D.DOC_NAME, G.WORK_TIME, S.STATUS, S.APPOINTMENT_COUNT FROM APPOINTMENT_DOC_SCHEDULING G"
                + " LEFT JOIN APPOINTMENT_DOC_INFO D ON D.DOC_ID=G.DOC_ID LEFT JOIN APPOINTMENT_DOC_STATUS S ON S.DOC_ID=G.DOC_ID WHERE G.DOC_ID=@docId AND G.INVALID=0", "@docId", docId);
        }
    }

    /// <summary>
    /// 医生预约状态与每日预约上限
    /// </summary>
    public interface IDocStatus
    {
        bool InsertDocStatus(AppointmentDocStatus model);

        bool UpdateDocStatus(AppointmentDocStatus model);

        DataSet SelectDocStatus();
    }

    public class DocStatusDalMssql : DataBase, IDocStatus
    {
        public DocStatusDalMssql(ITransfer transfer)
            : base(transfer)
        { }

        public bool InsertDocStatus(AppointmentDocStatus model)
        {
            return ExecuteNonQuery("INSERT INTO APPOINTMENT_DOC_STATUS(DOC_ID, STATUS, APPOINTMENT_COUNT) VALUES(@docId, @status, @count)",
                "@docId", model.DocId, "@status", model.Status, "@count", model.AppointmentCount) > 0;
        }

        /// <summary>设定医生的状态与上限：没有的新增</summary>
        public bool UpdateDocStatus(AppointmentDocStatus model)
        {
            // Insert and update happen in one statement. When the new row collides with an
            // existing unique key, MySQL overwrites STATUS and APPOINTMENT_COUNT instead, so
            // doctors that already have a row need no separate InsertDocStatus.
            return ExecuteNonQuery("INSERT INTO APPOINTMENT_DOC_STATUS(DOC_ID, STATUS, APPOINTMENT_COUNT) VALUES(@docId, @status, @count)"
                + " ON DUPLICATE KEY UPDATE STATUS=@status, APPOINTMENT_COUNT=@count", "@docId", model.DocId, "@status", model.Status, "@count", model.AppointmentCount) > 0;
        }

        public DataSet SelectDocStatus()
        {
            // Lists every status row, including doctors missing from APPOINTMENT_DOC_INFO (their
            // DOC_NAME is null), ordered by DOC_ID.
            return ExecuteDataSet("SELECT S.DOC_ID, D.DOC_NAME, S.STATUS, S.APPOINTMENT_COUNT FROM APPOINTMENT_DOC_STATUS S LEFT JOIN APPOINTMENT_DOC_INFO D ON D.DOC_ID=S.DOC_ID ORDER BY S.DOC_ID");
        }
    }
}

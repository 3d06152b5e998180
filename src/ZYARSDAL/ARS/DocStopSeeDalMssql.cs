/*
 * Records when a doctor stops seeing patients in DOC_STOP_SEE_INFO and looks up an active stop at
 * a given moment. It also lists a department's upcoming stops and turns a stop on or off through
 * its INVALID flag. Both lookups count only rows with INVALID=0 as active.
 */
using System.Data;
using ADOFactory;
using Model.AppointmentRegister;
using ZYUtilTools;

namespace ZYARSDAL.ARS
{
    /// <summary>
    /// 医生停诊
    /// </summary>
    public interface IDocStopSee
    {
        bool InsertDocStopInfo(DocStopSeeInfo model);

        DataSet SelDocStopByDocTime(DocStopSeeInfo model);

        DataSet SelStopInfoByDeptId(string deptId);

        bool SetStateForDocStop(string state, string autoId);
    }

    public class DocStopSeeDalMssql : DataBase, IDocStopSee
    {
        public DocStopSeeDalMssql(ITransfer transfer)
            : base(transfer)
        { }

        public bool InsertDocStopInfo(DocStopSeeInfo model)
        {
            // CREATE_TIME is taken from the database clock, not from the model.
            return ExecuteNonQuery("INSERT INTO DOC_STOP_SEE_INFO(DOC_ID, STOP_TIME, STOP_AM_PM, INVALID, CREATE_TIME) VALUES(@docId, @stopTime, @stopAmPm, @invalid, NOW())",
                "@docId", model.DocId, "@stopTime", model.StopTime, "@stopAmPm", model.StopAmPm, "@invalid", model.Invalid) > 0;
        }

        /// <summary>医生在该时刻的有效停诊</summary>
        public DataSet SelDocStopByDocTime(DocStopSeeInfo model)
        {
            // STOP_TIME must match exactly; only DocId and StopTime are read from the model, so
            // StopAmPm plays no part in the match.
            return ExecuteDataSet("SELECT AUTO_ID, DOC_ID, STOP_TIME FROM DOC_STOP_SEE_INFO WHERE DOC_ID=@docId AND STOP_TIME=@stopTime AND INVALID=0",
                "@docId", model.DocId, "@stopTime", model.StopTime);
        }

        /// <summary>科室医生今天起的有效停诊</summary>
        public DataSet SelStopInfoByDeptId(string deptId)
        {
            // The inner join drops stops of doctors missing from APPOINTMENT_DOC_INFO.
            // STOP_TIME>=CURDATE() keeps all of today from midnight on, and STOP_DATE is cut to
            // the minute.
            return ExecuteDataSet("SELECT S.AUTO_ID, S.DOC_ID, D.DOC_DESCRIPTION, D.DOC_NAME, DATE_FORMAT(S.STOP_TIME, '%Y-%m-%d %H:%i') STOP_DATE"
                + " FROM DOC_STOP_SEE_INFO S JOIN APPOINTMENT_DOC_INFO D ON D.DOC_ID=S.DOC_ID"
                + " WHERE D.DEPT_ID=@deptId AND S.INVALID=0 AND S.STOP_TIME>=CURDATE() ORDER BY S.STOP_TIME, S.DOC_ID",
                "@deptId", deptId);
        }

        public bool SetStateForDocStop(string state, string autoId)
        {
            // state is written into INVALID: "1" hides the stop from both lookups, and "0" makes
            // it active again.
            return ExecuteNonQuery("UPDATE DOC_STOP_SEE_INFO SET INVALID=@state WHERE AUTO_ID=@autoId", "@state", state, "@autoId", autoId) > 0;
        }
    }
}

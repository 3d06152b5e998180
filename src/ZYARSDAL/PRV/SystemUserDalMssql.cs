/*
 * Reads staff data through the inherited DataBase helpers, using the transfer given to the
 * constructor. One method maps a single user row to a SystemUser by its system ID. The other lists
 * the doctors scheduled in a department from a given day on.
 */
using System;
using System.Data;
using ADOFactory;
using Model;
using ZYUtilTools;

namespace ZYARSDAL.PRV
{
    /// <summary>
    /// 系统用户
    /// </summary>
    public interface ISystemUserDAL
    {
        SystemUser GetSystemUserById(string userSysId);

        DataSet SelectDocInfosInSameDeptByDeptId(string deptId, DateTime date);
    }

    public class SystemUserDalMssql : DataBase, ISystemUserDAL
    {
        public SystemUserDalMssql(ITransfer transfer)
            : base(transfer)
        { }

        /// <summary>按用户系统号取用户；不存在为null</summary>
        public SystemUser GetSystemUserById(string userSysId)
        {
            DataTable table = ExecuteDataSet("SELECT USER_SYS_ID, USER_ID, USER_CODE, UESR_NAME, DEPT_ID, HOSPITAL_ID, IS_INVALID FROM SYSTEM_USER WHERE USER_SYS_ID=@userSysId",
                "@userSysId", userSysId).Tables[0];
            if (table.Rows.Count == 0)
            {
                return null;
            }
            DataRow row = table.Rows[0];
            // Only the first row is mapped. IS_INVALID counts as invalid only when its text is
            // exactly 1, so NULL (empty text) and 0 both give false.
            return new SystemUser
            {
                UserSysId = row["USER_SYS_ID"].ToString(),
                UserId = row["USER_ID"].ToString(),
                UserCode = row["USER_CODE"].ToString(),
                UserName = row["UESR_NAME"].ToString(),
                DeptId = row["DEPT_ID"].ToString(),
                HospitalId = row["HOSPITAL_ID"].ToString(),
                IsInvalid = row["IS_INVALID"].ToString() == "1"
            };
        }

        /// <summary>从date起在该科室有出诊的医生（科室名为其本科室）</summary>
        public DataSet SelectDocInfosInSameDeptByDeptId(string deptId, DateTime date)
        {
            // The department filter applies to the schedule, but the department name comes from
            // the doctor's own DEPT_ID. For example, a doctor of department A scheduled in B
            // appears with A's name. The aliases reuse SYSTEM_USER column names, and date.Date
            // drops the time of day so the whole start day counts.
            return ExecuteDataSet("SELECT D.DOC_ID USER_SYS_ID, D.DOC_NAME UESR_NAME, P.DEPT_NAME, D.DEPT_ID FROM APPOINTMENT_DOC_INFO D LEFT JOIN APPOINTMENT_DEPT_INFO P ON P.DEPT_ID=D.DEPT_ID"
                + " WHERE D.INVALID=0 AND EXISTS (SELECT 1 FROM OUT_WATCH_SCHEDULE W WHERE W.USER_SYS_ID=D.DOC_ID AND W.DEPT_ID=@deptId AND W.WATCH_SCHEDULE=0 AND W.WORK_DATE>=@date)"
                + " ORDER BY D.ORDER_NO, D.DOC_ID", "@deptId", deptId, "@date", date.Date);
        }
    }
}

/*
 * Department queries for the platform interface, answered through the IDeptInfo data access class
 * on the held transfer unit.
 */
using System.Data;
using ZYARSDAL.ARS;
using ZYUtilTools;

namespace Common.DEPT
{
    /// <summary>
    /// 科室业务（平台接口用）
    /// </summary>
    public class DepartmentBL : AbstractBLL
    {
        public DepartmentBL(HISDataObj hisDataObj)
            : base(hisDataObj)
        { }

        /// <summary>科室编码对应的“科室ID,名称,地址”</summary>
        public string GetDeptNameByCode(string deptCode)
        {
            DataTable dept = GetDALInstance<IDeptInfo>(transfer).SelectDeptByCode(deptCode).Tables[0];
            // No matching row gives ",,"; otherwise the first row is joined, e.g.
            // "12,Cardiology,Floor 2".
            return dept.Rows.Count == 0 ? ",," : dept.Rows[0]["DEPT_ID"] + "," + dept.Rows[0]["DEPT_NAME"] + "," + dept.Rows[0]["DEPT_ADDRESS"];
        }

        /// <summary>出诊计划尚可预约的时间点</summary>
        public DataSet GetAppointTimesCanUse(string workShiftId)
        {
            // The department list that uses only its own time points is read from configuration on
            // each call.
            return GetDALInstance<IDeptInfo>(transfer).SelectAppointTimesCanUse(workShiftId, IXRANOR.ConfigARS.GetConfigValueForValue("AppointmentTimeLimit", "OnlyDeptTimesDeptIdList"));
        }
    }
}

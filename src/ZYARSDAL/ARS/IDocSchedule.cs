/*
 * Contract for the department duty roster, implemented by DocScheduleDalMssql: a raw multi-row
 * insert, a date-range delete by department list, and two lookups.
 */
using System.Data;

namespace ZYARSDAL.ARS
{
    /// <summary>
    /// 科室医生排班（值班表）
    /// </summary>
    public interface IDocSchedule
    {
        bool InsertIntoAppointmentDocSchedule(string valuesList);

        bool DeleteAppointmentDocScheduleByDate(string startDate, string endDate, string deptStr);

        DataSet SearchAppointmentDocScheduleByDateAndDept(string startDate, string endDate, string deptId, string hosId);

        DataSet SearchAppointDocInfoByHosAndDept(string deptId);
    }
}

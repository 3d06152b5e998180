/*
 * Declares the watch schedule operations: add and modify a schedule model, remove by id or by
 * department, user and date range, and query a DataSet by comparing schedule attributes. The three
 * write operations report success as a bool.
 */
using System;
using System.Data;
using ZYHISModel.OUT;

namespace IXRANOR.COMM
{
   public interface IOutWatchScheduleBL
    {
        /// <summary>
        /// 增加当前出诊计划
        /// </summary>
        bool AddOutWatchSchedule(OutWatchSchedule model);
        /// <summary>
        /// 修改当前出诊计划
        /// </summary>
        bool ModifyOutWatchSchedule(OutWatchSchedule model);
        /// <summary>
        /// 依据出诊计划Id 删除出诊计划
        /// </summary>
        bool RemoveOutWatchSchedule(decimal watchScheduleId);
        /// <summary>
        /// 依据科室、人员和日期范围删除出诊计划
        /// </summary>
        bool RemoveOutWatchScheduleByDeptIdUserSysIdWorkDate(string deptId,string userSysId,DateTime beginDate,DateTime endDate);
        /// <summary>
        /// Takes each compared attribute as a separate argument and returns a DataSet; how each
        /// argument is matched is up to the implementation.
        /// </summary>
        DataSet GetOutDocWatchScheduleByCompare(string  hospitalId,
            string deptId,
            string  userSysId,
            int  registerType,
            int  registerationLimit,
            int  appointmentLimit,
            string  dayOfWeek,
            DateTime  beginTime,
            DateTime endTime,
            string  timeDesc);
    }
}

/*
 * Declares the schedule store: inserts by half-day name or by cycle, updates, deletes by ID or by
 * department, doctor and date range, copying a week forward, filtered searches, and upkeep of the
 * cycles (time periods). It also holds an empty department interface and a class that only passes
 * its transfer to the base.
 */
using System;
using System.Data;
using ZYHISModel;
using ZYHISModel.OUT;

namespace ZYHISDAL.Out
{
    /// <summary>
    /// 医生出诊计划与诊时
    /// </summary>
    public interface IOutWatchScheduleDAL
    {
        bool InsertOutWatchSchedule(OutWatchSchedule model);

        bool InsertOutWatchScheduleNew(OutWatchScheduleNew model);

        bool UpdateOutWatchSchedule(OutWatchSchedule model);

        bool DeleteOutWatchSchedule(decimal watchScheduleId);

        bool DeleteOutWatchScheduleByDeptIdUserSysIdWorkDate(string deptId, string userSysId, DateTime beginDate, DateTime endDate);

        bool DeleteOutWatchScheduleNew(string deptId, string userSysId, DateTime beginDate, DateTime endDate);

        /// <summary>
        /// OutWatchScheduleDalMssql implements this by clearing the following week's rows for the
        /// same doctors first, then copying each source row seven days ahead.
        /// </summary>
        bool DoCopyWeek(string deptId, DateTime beginDate, DateTime endDate, string docSysIdStr);

        /// <summary>
        /// In OutWatchScheduleDalMssql, -1 on an integer filter and an empty value on a text filter
        /// mean no restriction.
        /// </summary>
        DataSet SelectOutDocWatchScheduleByCompare(string hospitalId, string deptId, string userSysId, int registerType, int registerationLimit, int appointmentLimit, string dayOfWeek, DateTime beginTime, DateTime endTime, string timeDesc);

        DataSet GetOutDocWatchScheduleByCompareNew(string deptId, string userSysId, int registerClass, int registerationLimit, int appointmentLimit, int totalLimit, string dayOfWeek, DateTime beginTime, DateTime endTime, decimal cycleId);

        bool InsertTimes(string timeName, string timeBegin, string timeEnd, bool flagInvalid, string remark);

        bool UpdateTimes(decimal cycleId, string timeName, string timeBegin, string timeEnd, bool flagInvalid, string remark);

        DataSet SelectAllTimes();

        string GetThisDocTimeDianId(string docCode, string deptCode, decimal cycleId, string workDate, string isDocNum);
    }

    /// <summary>
    /// 特色科室（取得实例即可，页面未调用其成员）
    /// </summary>
    public interface IOutDeptSpecialDAL
    {
    }

    public class OutDeptSpecialDalMssql : ADOFactory.DataBase, IOutDeptSpecialDAL
    {
        public OutDeptSpecialDalMssql(ZYUtilTools.ITransfer transfer)
            : base(transfer)
        { }
    }
}

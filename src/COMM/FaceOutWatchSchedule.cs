/*
 * Exposes outpatient doctor watch-schedule operations, mostly by creating an OutWatchScheduleBL on
 * the shared hisDataObj and returning its result directly. The two save methods do more: each
 * replaces a date range of schedules for a set of doctors inside one fresh Transfer. They first
 * remove each doctor's existing rows and then add the new models, rolling the transfer back on the
 * first failure. SaveWatchSchedule finishes with TryCommitTran, whereas SaveWatchScheduleNew
 * finishes with ExecuteAll and rolls back if that reports failure.
 */
using System;
using System.Collections.Generic;

using System.Data;
using ZYUtilTools;
using ZYHISDAL.Out;

namespace IXRANOR.COMM
{
    public class FaceOutWatchSchedule : Common.AbstractBLL
    {
        public FaceOutWatchSchedule(HISDataObj hisDataObj)
            : base(hisDataObj) { }

        public FaceOutWatchSchedule(ITransfer transfer, HISDataObj hisDataObj)
            : base(transfer, hisDataObj) { }


        /// <summary>
        /// Each pass-through method builds a new OutWatchScheduleBL from hisDataObj alone, not from
        /// this object's transfer field.
        /// </summary>
        public bool AddOutWatchSchedule(ZYHISModel.OUT.OutWatchSchedule model) {
            OutWatchScheduleBL bl = new OutWatchScheduleBL(this.hisDataObj);
            return bl.AddOutWatchSchedule(model);
        }

        public bool ModifyOutWatchSchedule(ZYHISModel.OUT.OutWatchSchedule model)
        {
            OutWatchScheduleBL bl = new OutWatchScheduleBL(this.hisDataObj);
            return bl.ModifyOutWatchSchedule(model);
        }

        public bool RemoveOutWatchSchedule(decimal watchScheduleId)
        {
            OutWatchScheduleBL bl = new OutWatchScheduleBL(this.hisDataObj);
            return bl.RemoveOutWatchSchedule(watchScheduleId);
        }

        public bool RemoveOutWatchScheduleByDeptIdUserSysIdWorkDate(string deptId, string userSysId,DateTime beginDate,DateTime endDate)
        {
            OutWatchScheduleBL bl = new OutWatchScheduleBL(this.hisDataObj);
            return bl.RemoveOutWatchScheduleByDeptIdUserSysIdWorkDate(deptId, userSysId, beginDate, endDate);
        }


        public DataSet GetOutDocWatchScheduleByCompare(string hospitalId, string deptId, string userSysId,
            int registerType,int registerationLimit,int appointmentLimit,string dayOfWeek,DateTime beginTime,DateTime endTime,string timeDesc)
        {
            OutWatchScheduleBL bl = new OutWatchScheduleBL(this.hisDataObj);
            return bl.GetOutDocWatchScheduleByCompare(hospitalId, deptId, userSysId, registerType, registerationLimit, appointmentLimit, dayOfWeek, beginTime, endTime, timeDesc);
        }

        public DataSet GetOutDocWatchScheduleByCompareNew(string deptId, string userSysId,
            int registerClass, int registerationLimit, int appointmentLimit, int totalLimit, string dayOfWeek, DateTime beginTime, DateTime endTime, decimal cycleId)
        {
            OutWatchScheduleBL bl = new OutWatchScheduleBL(this.hisDataObj);
            return bl.GetOutDocWatchScheduleByCompareNew(deptId, userSysId, registerClass, registerationLimit, appointmentLimit, totalLimit, dayOfWeek, beginTime, endTime, cycleId);
        }

        /// <summary>
        /// 问题单:897现场问题，预约上限后存储记录不刷新
        /// </summary>
        /// <param name="userDic"></param>
        /// <param name="beginDate"></param>
        /// <param name="endDate"></param>
        /// <param name="modelList"></param>
        /// <returns></returns>
        public bool SaveWatchSchedule(Dictionary<string, string> userDic, DateTime beginDate, DateTime endDate, List<ZYHISModel.OUT.OutWatchSchedule> modelList)
        {
            bool flag = true;
            // A new Transfer replaces the inherited transfer field. The BL built on it does its
            // removes and inserts through that same transfer, so RollbackTran can undo all of
            // them.
            transfer = new Transfer();
            OutWatchScheduleBL bll = new OutWatchScheduleBL(this.transfer, this.hisDataObj);
           
            // userDic maps a doctor's user system id (the key) to a department id (the value), as
            // the argument order of the remove call shows. An empty dictionary removes nothing.
            foreach (string key in userDic.Keys)
            {
                flag = bll.RemoveOutWatchScheduleByDeptIdUserSysIdWorkDate(userDic[key], key, beginDate, endDate);
                if (!flag)
                {
                    // The first failed remove rolls back and stops the loop, and the method then
                    // returns false without attempting any insert.
                    transfer.RollbackTran();
                    break;
                }
            }
            if (!flag)
            {
                return false;
            }

            // A null modelList skips inserting, so the call only clears the date range for the
            // listed doctors before committing.
            if (modelList != null)
            {
                for (int i = 0; i < modelList.Count; i++)
                {
                    flag = bll.AddOutWatchSchedule(modelList[i]);
                    if (!flag)
                    {
                        transfer.RollbackTran();
                        break;
                    }
                }
                if (!flag)
                {
                    return false;
                }
            }
            // This point is reached only when every remove and insert reported success, so flag is
            // true here.
            transfer.TryCommitTran();
            return flag;
        }

        public bool DoCopyWeek(string DeptId,DateTime beginDate,DateTime endDate, string DocSysIdStr)
        {
            OutWatchScheduleBL outBL = new OutWatchScheduleBL(hisDataObj);
            return outBL.DoCopyWeek(DeptId, beginDate, endDate, DocSysIdStr);
        }

        public bool SaveWatchScheduleNew(Dictionary<string, string> userDic, DateTime beginDate, DateTime endDate, List<ZYHISModel.OutWatchScheduleNew> modelList)
        {
            // Follows the same remove-then-insert sequence as SaveWatchSchedule, using the New
            // remove and insert calls. It returns false straight after rolling back on the first
            // failure.
            bool flag = true;
            transfer = new Transfer();
            OutWatchScheduleBL bll = new OutWatchScheduleBL(this.transfer, this.hisDataObj);
            IXRANOR.ARS.MobileAppBll mabll = new ARS.MobileAppBll(this.transfer, this.hisDataObj);

            foreach (string key in userDic.Keys)
            {
                flag = bll.RemoveOutWatchScheduleNew(userDic[key], key, beginDate, endDate);
                if (!flag)
                {
                    transfer.RollbackTran();
                    return false;
                }
            }
            if (!flag)
            {
                return false;
            }

            if (modelList != null)
            {
                for (int i = 0; i < modelList.Count; i++)
                {
                    flag = bll.AddOutWatchScheduleNew(modelList[i]);
                    if (!flag)
                    {
                        transfer.RollbackTran();
                        return false;
                    }
                }
                if (!flag)
                {
                    return false;
                }
            }
            // The final step is ExecuteAll on the transfer rather than TryCommitTran. If it
            // reports failure, the transfer is rolled back and false is returned.
            if (!transfer.ExecuteAll())
            {
                transfer.RollbackTran();
                return false;
            }
            else
            {
                return true;
            }
        }

        public bool SaveTimes(string TimeName, string TimeBegin, string TimeEnd, bool flagInvalid, string Remark)
        {
            OutWatchScheduleBL outBL = new OutWatchScheduleBL(hisDataObj);
            return outBL.SaveTimes(TimeName, TimeBegin, TimeEnd, flagInvalid, Remark);
        }

        public bool EditTimes(decimal CycleId, string TimeName, string TimeBegin, string TimeEnd, bool flagInvalid, string Remark)
        {
            OutWatchScheduleBL outBL = new OutWatchScheduleBL(hisDataObj);
            return outBL.EditTimes(CycleId,TimeName, TimeBegin, TimeEnd, flagInvalid, Remark);
        }

        public DataSet GetAllTimes()
        {
            OutWatchScheduleBL outBL = new OutWatchScheduleBL(hisDataObj);
            return outBL.GetAllTimes();
        }

        /// <summary>
        /// 得到医生在某科室在某诊时的诊次id  
        /// </summary>
        /// <param name="docCode"></param>
        /// <param name="deptCode"></param>
        /// <param name="cycleId"></param>
        /// <param name="workDate"></param>
        /// <returns></returns>
        public String GetThisDocTimeDianId(string docCode, string deptCode, decimal cycleId, string workDate)
        {
            // The result also depends on a configuration value that OutWatchScheduleBL reads on
            // each call.
            OutWatchScheduleBL outBL = new OutWatchScheduleBL(hisDataObj);
            return outBL.GetThisDocTimeDianId(docCode, deptCode, cycleId, workDate);
        }

    }
}

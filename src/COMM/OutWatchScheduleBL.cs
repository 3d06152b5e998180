/*
 * Business layer for outpatient watch schedules and for the named time periods they use. Each
 * method resolves an IOutWatchScheduleDAL through GetDALInstance, passing this object's transfer,
 * and forwards its arguments. When the object is built with a shared ITransfer, as
 * FaceOutWatchSchedule does for its save methods, all its DAL calls go through that transfer and
 * can be rolled back together. Only two methods add logic: AddOutWatchSchedule assigns a new
 * serial id before inserting, and GetThisDocTimeDianId adds a configuration value to the DAL
 * query.
 */
using System;
using System.Data;

using ZYHISDAL.Out;
using ZYARSDAL;
using ZYHISModel.OUT;
using ZYARSDAL.COMM;
using ZYUtilTools;
using Common;
using ZYHISDAL;
using ZYARSDAL.PRV;
using ZYHISModel;

namespace IXRANOR.COMM
{
    public class OutWatchScheduleBL : AbstractBLL, IOutWatchScheduleBL
    {
        /// <summary>
        /// 新增医生排班
        /// </summary>
        /// <param name="model"></param>
        /// <returns>是否成功</returns>
        public bool AddOutWatchSchedule(ZYHISModel.OUT.OutWatchSchedule model)
        {
            // The serial generator is obtained through the same transfer as the insert DAL.
            IOutWatchScheduleDAL dal = this.GetDALInstance<IOutWatchScheduleDAL>(this.transfer);
            ICreateSerial serialDAL = this.GetDALInstance<ICreateSerial>(this.transfer);
            // Any WatchScheduleId already on the model is overwritten with a fresh value from the
            // "OUT_WATCH_SCHEDULE_ID" serial, so callers need not supply one.
            model.WatchScheduleId = serialDAL.GetNewSerial("OUT_WATCH_SCHEDULE_ID");

            return dal.InsertOutWatchSchedule(model);
        }
        /// <summary>
        /// 问题单:897现场问题，预约上限后存储记录不刷新
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        public bool AddOutWatchScheduleNew(ZYHISModel.OutWatchScheduleNew model)
        {
            // No id is assigned here, unlike AddOutWatchSchedule; the model is inserted as given.
            IOutWatchScheduleDAL dal = this.GetDALInstance<IOutWatchScheduleDAL>(this.transfer);            
            return dal.InsertOutWatchScheduleNew(model);
        }

        /// <summary>
        /// 修改医生排班
        /// </summary>
        /// <param name="model"></param>
        /// <returns>是否成功</returns>
        public bool ModifyOutWatchSchedule(ZYHISModel.OUT.OutWatchSchedule model)
        {
            IOutWatchScheduleDAL dal = this.GetDALInstance<IOutWatchScheduleDAL>(this.transfer);
            return dal.UpdateOutWatchSchedule(model);
        }

        /// <summary>
        /// 删除医生排班
        /// </summary>
        /// <param name="watchScheduleId"></param>
        /// <returns>是否成功</returns>
        public bool RemoveOutWatchSchedule(decimal watchScheduleId)
        {
            IOutWatchScheduleDAL dal = this.GetDALInstance<IOutWatchScheduleDAL>(this.transfer);
            return dal.DeleteOutWatchSchedule(watchScheduleId);
        }

        /// <summary>
        /// 根据医生科室、医生身份ID、起始时间、结束时间
        /// 删除医生排班
        /// </summary>
        /// <param name="deptId"></param>
        /// <param name="userSysId"></param>
        /// <param name="beginDate"></param>
        /// <param name="endDate"></param>
        /// <returns></returns>
        public bool RemoveOutWatchScheduleByDeptIdUserSysIdWorkDate(string deptId, string userSysId, DateTime beginDate, DateTime endDate)
        {
            // FaceOutWatchSchedule.SaveWatchSchedule calls this once per doctor to clear the date
            // range before adding the new rows.
            IOutWatchScheduleDAL dal = this.GetDALInstance<IOutWatchScheduleDAL>(this.transfer);
            return dal.DeleteOutWatchScheduleByDeptIdUserSysIdWorkDate(deptId, userSysId, beginDate, endDate);
        }

        public bool RemoveOutWatchScheduleNew(string deptId, string userSysId, DateTime beginDate, DateTime endDate)
        {
            IOutWatchScheduleDAL dal = this.GetDALInstance<IOutWatchScheduleDAL>(this.transfer);
            // This is the remove step used by SaveWatchScheduleNew, paired with
            // AddOutWatchScheduleNew in the same transfer.
            return dal.DeleteOutWatchScheduleNew(deptId, userSysId, beginDate, endDate);
        }

        /// <summary>
        /// 医生排班复制到一周
        /// </summary>
        /// <param name="DeptId"></param>
        /// <param name="beginDate"></param>
        /// <param name="endDate"></param>
        /// <param name="DocSysIdStr"></param>
        /// <returns></returns>
        public bool DoCopyWeek(string DeptId, DateTime beginDate, DateTime endDate, string DocSysIdStr)
        {
            // DocSysIdStr is forwarded as a single string; this method does not split it into
            // doctors.
            IOutWatchScheduleDAL dal = this.GetDALInstance<IOutWatchScheduleDAL>(this.transfer);
            return dal.DoCopyWeek(DeptId, beginDate, endDate, DocSysIdStr);
        }

        /// <summary>
        /// 根据医生、医生科室、起始时间、结束时间查询医生排班
        /// </summary>
        /// <param name="hospitalId">医院ID</param>
        /// <param name="deptId">科室ID</param>
        /// <param name="userSysId">医生身份ID</param>
        /// <param name="registerType">挂号类型0普通号，1专家号</param>
        /// <param name="registerationLimit">挂号限额</param>
        /// <param name="appointmentLimit">预约限额</param>
        /// <param name="dayOfWeek"></param>
        /// <param name="beginTime">起始时间</param>
        /// <param name="endTime">终止时间</param>
        /// <param name="timeDesc"></param>
        /// <returns></returns>
        public DataSet GetOutDocWatchScheduleByCompare(string hospitalId, string deptId, string userSysId,
            int registerType, int registerationLimit, int appointmentLimit, string dayOfWeek,
            DateTime beginTime, DateTime endTime, string timeDesc)
        {
            // Returns the DAL's DataSet unchanged; every comparison value is passed straight
            // through.
            IOutWatchScheduleDAL dal = this.GetDALInstance<IOutWatchScheduleDAL>(this.transfer);
            return dal.SelectOutDocWatchScheduleByCompare(hospitalId, deptId, userSysId, registerType,
                registerationLimit, appointmentLimit, dayOfWeek, beginTime, endTime, timeDesc);
        }
        /// <summary>
        /// 问题单:897现场问题，预约上限后存储记录不刷新
        /// </summary>
        /// <param name="deptId"></param>
        /// <param name="userSysId"></param>
        /// <param name="registerClass"></param>
        /// <param name="registerationLimit"></param>
        /// <param name="appointmentLimit"></param>
        /// <param name="totalLimit"></param>
        /// <param name="dayOfWeek"></param>
        /// <param name="beginTime"></param>
        /// <param name="endTime"></param>
        /// <param name="cycleId"></param>
        /// <returns></returns>
        public DataSet GetOutDocWatchScheduleByCompareNew(string deptId, string userSysId,
            int registerClass, int registerationLimit, int appointmentLimit, int totalLimit, string dayOfWeek,
            DateTime beginTime, DateTime endTime, decimal cycleId)
        {
            IOutWatchScheduleDAL dal = this.GetDALInstance<IOutWatchScheduleDAL>(this.transfer);
            return dal.GetOutDocWatchScheduleByCompareNew(deptId, userSysId,
                registerClass, registerationLimit, appointmentLimit, totalLimit, dayOfWeek,
                beginTime, endTime, cycleId);
        }


        public bool SaveTimes(string TimeName, string TimeBegin,string TimeEnd, bool flagInvalid, string Remark)
        {
            // The time bounds arrive as strings and are forwarded unparsed. EditTimes below
            // identifies the period to change by CycleId.
            IOutWatchScheduleDAL dal = this.GetDALInstance<IOutWatchScheduleDAL>(this.transfer);
            return dal.InsertTimes(TimeName, TimeBegin, TimeEnd, flagInvalid, Remark);
        }

        public bool EditTimes(decimal CycleId, string TimeName, string TimeBegin, string TimeEnd, bool flagInvalid, string Remark)
        {
            IOutWatchScheduleDAL dal = this.GetDALInstance<IOutWatchScheduleDAL>(this.transfer);
            return dal.UpdateTimes(CycleId,TimeName, TimeBegin, TimeEnd, flagInvalid, Remark);
        }
        
        public DataSet GetAllTimes()
        {
            IOutWatchScheduleDAL dal = this.GetDALInstance<IOutWatchScheduleDAL>(this.transfer);
            // Returns every time period as the DAL's DataSet, with no filtering here.
            return dal.SelectAllTimes();
        }

        public string GetThisDocTimeDianId(string docCode, string deptCode, decimal cycleId, string workDate)
        {
            IOutWatchScheduleDAL dal = this.GetDALInstance<IOutWatchScheduleDAL>(this.transfer);
            // The "SetAppointmentLimitsByType" value from the "WatchSchedultConfig" section is
            // read on every call and passed as isDocNum. The DAL query can therefore change with
            // configuration while callers pass the same four arguments.
            string isDocNum = ConfigARS.GetConfigValueForValue("WatchSchedultConfig", "SetAppointmentLimitsByType");
            return dal.GetThisDocTimeDianId(docCode, deptCode, cycleId, workDate, isDocNum);
        }

        /// <summary>
        /// Without a transfer argument, DAL instances are resolved with whatever transfer the base
        /// constructor leaves in place.
        /// </summary>
        public OutWatchScheduleBL(HISDataObj hisDataObj)
            : base(hisDataObj)
        {
        }

        public OutWatchScheduleBL(ITransfer transfer, HISDataObj hisDataObj)
            : base(transfer, hisDataObj)
        {
            // The transfer goes to the base constructor and is also assigned to the Transfer
            // property.
            this.Transfer = transfer;
        }
    }
}

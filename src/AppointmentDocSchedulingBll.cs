/*
 * Doctor appointment time-point records are inserted, updated and queried through this thin layer
 * over the IDocScheduling data-access interface. Each method resolves a fresh IDocScheduling
 * through the inherited GetDALInstance with the inherited transfer member and returns the DAL's
 * answer unchanged. The class keeps no state of its own.
 */
using System;
using System.Data;
using ZYARSDAL.ARS;
using Model.AppointmentRegister;
using ZYUtilTools;
using Common;
using System.Xml.Serialization;
namespace IXRANOR
{
    /// <summary>
    /// 针对“AppointmentDocScheduling”的BLL类
    ///</summary>
    public class AppointmentDocSchedulingBll : AbstractBLL
    {

        /// <summary>
        /// 构造函数
        /// <param name="hisDataObj">HIS数据对象</param>
        /// </summary>
        public AppointmentDocSchedulingBll(HISDataObj hisDataObj) : base(hisDataObj)
        { }

        /// <summary>
        /// 构造函数
        /// <param name="transfer">传输对象</param>
        /// <param name="hisDataObj">HIS数据对象</param>
        /// </summary>
        public AppointmentDocSchedulingBll(ITransfer transfer, HISDataObj hisDataObj)
            : base(transfer, hisDataObj)
        { }

        /// <summary>				
        /// 插入医生挂号预约时间点信息				
        /// </summary>				
        public Boolean InsertDocScheduling(AppointmentDocScheduling model)
        {
            // The model goes straight to the DAL; no field is checked or filled in here.
            var dal = GetDALInstance<IDocScheduling>(transfer);
            return dal.InsertDocScheduling(model);
        }

        /// <summary>				
        /// 更新医生挂号预约时间点信息				
        /// </summary>				
        public Boolean UpdateDocScheduling(AppointmentDocScheduling model)
        {
            var dal = GetDALInstance<IDocScheduling>(transfer);
            return dal.UpdateDocScheduling(model);
        }

        /// <summary>				
        /// 更新医生挂号预约时间点信息				
        /// </summary>				
        public Boolean UpdateDocScheduling(string autoId)
        {
            // This overload passes only autoId, so which columns change for that row is decided by
            // the DAL.
            var dal = GetDALInstance<IDocScheduling>(transfer);
            return dal.UpdateDocScheduling(autoId);
        }

        /// <summary>				
        /// 查询医生挂号预约时间点信息				
        /// </summary>				
        public DataSet SelectDocScheduling(string docId)
        {
            // Returns the full DataSet for docId rather than its first table.
            var dal = GetDALInstance<IDocScheduling>(transfer);
            return dal.SelectDocScheduling(docId);
        }


    }

}

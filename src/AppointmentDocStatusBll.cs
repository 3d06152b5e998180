/*
 * Doctor status records are inserted, updated and listed through the IDocStatus data-access
 * interface. Each of the three methods resolves a fresh DAL instance through the inherited
 * GetDALInstance and forwards to the DAL method of the same name, with no other logic.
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
    /// 针对“AppointmentDocStatus”的BLL类
    ///</summary>
    public class AppointmentDocStatusBll : AbstractBLL
    {

        /// <summary>
        /// 构造函数
        /// <param name="hisDataObj">HIS数据对象</param>
        /// </summary>
        public AppointmentDocStatusBll(HISDataObj hisDataObj) : base(hisDataObj)
        { }

        /// <summary>
        /// 构造函数
        /// <param name="transfer">传输对象</param>
        /// <param name="hisDataObj">HIS数据对象</param>
        /// </summary>
        public AppointmentDocStatusBll(ITransfer transfer, HISDataObj hisDataObj)
            : base(transfer, hisDataObj)
        { }

        /// <summary>				
        /// 插入医生状态信息				
        /// </summary>				
        public Boolean InsertDocStatus(AppointmentDocStatus model)
        {
            // Returns the DAL's success flag; the model is not checked in this method.
            var dal = GetDALInstance<IDocStatus>(transfer);
            return dal.InsertDocStatus(model);
        }

        /// <summary>				
        /// 更新医生状态信息				
        /// </summary>				
        public Boolean UpdateDocStatus(AppointmentDocStatus model)
        {
            var dal = GetDALInstance<IDocStatus>(transfer);
            return dal.UpdateDocStatus(model);
        }

        /// <summary>				
        /// 查询医生状态信息				
        /// </summary>				
        public DataSet SelectDocStatus()
        {
            var dal = GetDALInstance<IDocStatus>(transfer);
            // Takes no filter and returns the DAL's whole DataSet.
            return dal.SelectDocStatus();
        }
    }

}

/*
 * Blacklist business layer. Each method gets an IBlackListDAL through GetDALInstance with the
 * inherited transfer and forwards its arguments unchanged. One group covers the general blacklist,
 * which is filtered by limit item and validity flag. The other group covers the
 * appointment-registration blacklist, which is looked up by ID number, phone or card and changed
 * by AutoId. Some methods unwrap the DAL's DataSet to its first table, and CheckBlacklist turns a
 * lookup into a yes/no answer.
 */
using System.Data;

using Common;
using ZYUtilTools;

using ZYARSDAL.BlackList;

using Model.BlackList;
using Model;


namespace IXRANOR.ARS
{
    public class BlackListBll : AbstractBLL
    {
        /// <summary>
        /// This constructor passes no transfer to the base. The second constructor hands one in,
        /// and every method then uses it for its DAL instance.
        /// </summary>
        public BlackListBll(HISDataObj hisDataObj)
            : base(hisDataObj)
        { }

        public BlackListBll(ITransfer transfer, HISDataObj hisDataObj)
            :base(transfer,hisDataObj)
        {}

        public DataSet SelectBlackList()
        {
            IBlackListDAL dal = GetDALInstance<IBlackListDAL>(transfer);
            return dal.SelectBlackList();
        }

        public bool AddBlackList(BlackLists model)
        {
            IBlackListDAL dal = GetDALInstance<IBlackListDAL>(transfer);
            return dal.AddBlackList(model);
        }

        public bool UpdateBlackList(BlackLists model)
        {
            IBlackListDAL dal = GetDALInstance<IBlackListDAL>(transfer);
            return dal.UpdateBlackList(model);
        }

        public bool DeleteBLackList(int autoId)
        {
            IBlackListDAL dal = base.GetDALInstance<IBlackListDAL>(transfer);
            return dal.DeleteBLackList(autoId);
        }

        public bool InvalidBlackList(BlackLists model)
        {
            IBlackListDAL dal = base.GetDALInstance<IBlackListDAL>(transfer);
            return dal.InvalidBlackList(model);
        }

        /// <summary>
        /// 查询 黑名单
        /// </summary>
        /// <param name="limitItem"></param>
        /// <param name="invalid"></param>
        /// <returns></returns>
        public DataSet SelBlackListByLimitItemAndInvalid(string limitItem, int invalid)
        {
            IBlackListDAL dal = base.GetDALInstance<IBlackListDAL>(transfer);
            return dal.SelBlackListByLimitItemAndInvalid(limitItem, invalid);
        }

        #region 预约挂号黑名单关系

        /// <summary>
        /// 查询黑名单
        /// </summary>
        /// <param name="IDNumber"></param>
        /// <param name="Phone"></param>
        /// <param name="CardId"></param>
        /// <returns></returns>
        public DataTable GetAppointmentBlacklist(string IDNumber, string Phone, string CardId)
        {
            IBlackListDAL dal = base.GetDALInstance<IBlackListDAL>(transfer);
            return dal.GetAppointmentBlacklist(IDNumber, Phone, CardId).Tables[0];
        }

        /// <summary>
        /// 通过AutoID获得一条黑名单信息
        /// </summary>
        /// <param name="AutoId"></param>
        /// <returns></returns>
        public DataTable GetAppointmentBlacklistById(decimal AutoId)
        {
            IBlackListDAL dal = base.GetDALInstance<IBlackListDAL>(transfer);
            return dal.GetAppointmentBlacklistById(AutoId).Tables[0];
        }

        /// <summary>
        /// 通过AutoID删除一条黑名单信息
        /// </summary>
        /// <param name="AutoId"></param>
        /// <returns></returns>
        public bool InvalidAppointmentBlacklist(decimal AutoId)
        {
            IBlackListDAL dal = base.GetDALInstance<IBlackListDAL>(transfer);
            return dal.InvalidAppointmentBlacklist(AutoId);
        }

        /// <summary>
        /// 检查是否存在挂号黑名单并且无效
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        public bool CheckBlacklist(AppointmentBlacklist model)
        {
            IBlackListDAL dal = base.GetDALInstance<IBlackListDAL>(transfer);
            DataSet ds = dal.GetAppointmentBlacklistByInfo(model);
            if (ds != null && ds.Tables[0].Rows.Count > 0)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// 插入一条挂号黑名单
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        public bool InsertAppointmentBlacklist(AppointmentBlacklist model)
        {
            IBlackListDAL dal = GetDALInstance<IBlackListDAL>(transfer);
            return dal.InsertAppointmentBlacklist(model);
        }

        #endregion
        #region 根据类型和身份证/手机号编辑一条数据

        /// <summary>
        /// Internal, so it can only be called from this assembly. It forwards the model to the
        /// DAL's update unchanged.
        /// </summary>
        internal bool UpdateAppointmentBlacklist(AppointmentBlacklist model)
        {
            IBlackListDAL dal = GetDALInstance<IBlackListDAL>(transfer);
            return dal.UpdateAppointmentBlacklist(model);
        }
        #endregion
    }
}

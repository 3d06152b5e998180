/*
 * Reads system users and scheduled doctors through ISystemUserDAL. Both methods use the
 * parameterless GetDALInstance, so they run on their own connection even when a transfer unit is
 * set.
 */
using System;
using System.Data;
using Model;
using ZYARSDAL.PRV;
using ZYUtilTools;

namespace Common
{
    /// <summary>
    /// 系统用户业务
    /// </summary>
    public interface ISystemUserBL
    {
        SystemUser GetSystemUserById(string userSysId);
    }

    /// <summary>
    /// 系统用户业务
    /// </summary>
    public class SystemUserBL : AbstractBLL, ISystemUserBL
    {
        public SystemUserBL(HISDataObj hisDataObj)
            : base(hisDataObj)
        { }

        public SystemUser GetSystemUserById(string userSysId)
        {
            return GetDALInstance<ISystemUserDAL>().GetSystemUserById(userSysId);
        }

        /// <summary>从date起在该科室有出诊的医生</summary>
        public DataSet GetDocInfosInSameDeptByDeptId(string deptId, DateTime date)
        {
            return GetDALInstance<ISystemUserDAL>().SelectDocInfosInSameDeptByDeptId(deptId, date);
        }
    }
}

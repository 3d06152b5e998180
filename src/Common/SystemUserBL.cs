using Model;
using ZYARSDAL.PRV;
using ZYUtilTools;

namespace Common
{
    /// <summary>
    /// 系统用户业务
    /// </summary>
    public class SystemUserBL : AbstractBLL
    {
        public SystemUserBL(HISDataObj hisDataObj)
            : base(hisDataObj)
        { }

        public SystemUser GetSystemUserById(string userSysId)
        {
            return GetDALInstance<ISystemUserDAL>().GetSystemUserById(userSysId);
        }
    }
}

/*
 * Looks up a user by system id through ISystemUserDAL on its own connection, ignoring any transfer
 * unit.
 */
using Model;
using ZYARSDAL.PRV;
using ZYUtilTools;

namespace Common
{
    /// <summary>
    /// 登录用户
    /// </summary>
    public class UserBL : AbstractBLL
    {
        public UserBL(HISDataObj hisDataObj)
            : base(hisDataObj)
        { }

        public SystemUser GetUserFromUserSysId(string userSysId)
        {
            return GetDALInstance<ISystemUserDAL>().GetSystemUserById(userSysId);
        }
    }
}

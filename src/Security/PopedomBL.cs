/*
 * Checks which of the given permission ids a user holds, through IPopedomDAL on its own
 * connection.
 */
using Common;
using ZYARSDAL.PRV;
using ZYUtilTools;

namespace IXRANOR.Security
{
    /// <summary>
    /// 权限业务
    /// </summary>
    public class PopedomBL : AbstractBLL
    {
        public PopedomBL(HISDataObj hisDataObj)
            : base(hisDataObj)
        { }

        /// <summary>给定权限中用户拥有的</summary>
        public decimal[] GettAuthorityByIds(string userSysId, decimal[] popedomIds)
        {
            return GetDALInstance<IPopedomDAL>().SelectAuthorityByIds(userSysId, popedomIds);
        }
    }
}

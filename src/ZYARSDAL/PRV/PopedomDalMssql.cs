/*
 * Checks a set of permission ids against USER_POPEDOM and returns only the ones the given user
 * holds.
 */
using System;
using System.Data;
using System.Linq;
using ADOFactory;
using ZYUtilTools;

namespace ZYARSDAL.PRV
{
    /// <summary>
    /// 用户权限
    /// </summary>
    public interface IPopedomDAL
    {
        decimal[] SelectAuthorityByIds(string userSysId, decimal[] popedomIds);
    }

    public class PopedomDalMssql : DataBase, IPopedomDAL
    {
        public PopedomDalMssql(ITransfer transfer)
            : base(transfer)
        { }

        /// <summary>给定权限中用户拥有的</summary>
        public decimal[] SelectAuthorityByIds(string userSysId, decimal[] popedomIds)
        {
            // The ids are joined into a comma list such as "1,2,5", and FIND_IN_SET tests each
            // POPEDOM_ID against it. For example, if the user holds 2 and 7, asking for [1,2,5]
            // gives [2]. An empty array becomes "", which matches nothing, so the result is empty.
            // The result is sorted ascending.
            return ExecuteDataSet("SELECT POPEDOM_ID FROM USER_POPEDOM WHERE USER_SYS_ID=@userSysId AND FIND_IN_SET(POPEDOM_ID, @ids) > 0 ORDER BY POPEDOM_ID",
                "@userSysId", userSysId, "@ids", string.Join(",", popedomIds)).Tables[0].Rows.Cast<DataRow>().Select(row => Convert.ToDecimal(row["POPEDOM_ID"])).ToArray();
        }
    }
}

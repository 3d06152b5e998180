/*
 * Gives a dictionary data access object for one dictionary type. It is built directly with the
 * held transfer unit rather than through ClassBuilder, so no request context is attached.
 */
using ZYARSDAL.DICT;
using ZYUtilTools;

namespace Common
{
    /// <summary>
    /// HIS字典业务
    /// </summary>
    public class DictBLL : AbstractBLL
    {
        public DictBLL(HISDataObj hisDataObj)
            : base(hisDataObj)
        { }

        public IDictDAL GetDict(HisDictType dictType)
        {
            return new DictDalMssql(transfer, dictType);
        }
    }
}

/*
 * Hands out business serial numbers through ICreateSerial, optionally on a caller's transfer unit
 * so the call runs on that unit's command.
 */
using ZYARSDAL.COMM;
using ZYUtilTools;

namespace Common
{
    /// <summary>
    /// 业务编号
    /// </summary>
    public class GetIdBLL : AbstractBLL
    {
        public GetIdBLL(HISDataObj hisDataObj)
            : base(hisDataObj)
        { }

        public GetIdBLL(ITransfer transfer, HISDataObj hisDataObj)
            : base(transfer, hisDataObj)
        { }

        /// <summary>该类编号（如REGISTER_ID）的下一个值</summary>
        public string GetIdByTypeForAppoint(string idType)
        {
            return GetDALInstance<ICreateSerial>(transfer).GetNewSerial(idType).ToString();
        }
    }
}

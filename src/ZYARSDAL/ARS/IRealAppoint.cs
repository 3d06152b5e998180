using System.Data;
using ZYUtilTools;

namespace ZYARSDAL.ARS
{
    /// <summary>
    /// 预约记录
    /// </summary>
    public interface IRealAppoint
    {
        HISDataObj HisDataObj { get; set; }

        DataSet CountForDocAndTime(string docId, string dateTime);

        DataSet DocCount(string docId);
    }
}

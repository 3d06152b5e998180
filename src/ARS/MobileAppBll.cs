/*
 * Mobile-side schedule operations. Each method forwards its arguments unchanged to an IMobileApp.
 * Unlike the blacklist and doctor-stop classes, it calls GetDALInstance without passing transfer.
 */
using System;
using System.Collections.Generic;
using System.Data;

using ZYUtilTools;

using Common;

using ZYARSDAL.ARS;

using ZYHISModel;

namespace IXRANOR.ARS
{
    /// <summary>
    /// 移动端接口BLL
    /// </summary>
    public class MobileAppBll :AbstractBLL
    {
        public MobileAppBll(HISDataObj hisDataObj)
            : base(hisDataObj) { }

        public MobileAppBll(ITransfer transfer, HISDataObj hisDataObj)
            : base(transfer, hisDataObj) { }

        /// <summary>
        /// Sends the schedule list for the beginDate to endDate range, along with the user
        /// dictionary, and returns the DAL's success flag.
        /// </summary>
        public bool AddDocScheduleToMobile(Dictionary<string, string> userDic, DateTime beginDate, DateTime endDate, List<ZYHISModel.OutWatchScheduleNew> modelList)
        {
            IMobileApp dal = GetDALInstance<IMobileApp>();
            return dal.AddDocScheduleToMobile(userDic, beginDate, endDate, modelList);
        }

        public DataSet GetDocScheduleOneWeekFromMobile(string hospitalId, string deptId, string docId, string sDate)
        {
            IMobileApp dal = GetDALInstance<IMobileApp>();
            return dal.GetDocScheduleOneWeekFromMobile(hospitalId, deptId, docId,sDate);
        }
    }
}

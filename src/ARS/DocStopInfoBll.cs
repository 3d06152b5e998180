/*
 * Business layer for doctors' clinic stops. Each of its four methods gets an IDocStopSee through
 * GetDALInstance with the inherited transfer and returns the DAL's result unchanged. BDocStopInfo
 * creates it with only hisDataObj.
 */
using System.Data;

using Model;
using Common;
using ZYUtilTools;

using ZYARSDAL.ARS;
using ZYARSDAL;

namespace IXRANOR.ARS
{
    public class DocStopInfoBll : AbstractBLL
    {
        public DocStopInfoBll(HISDataObj hisDataObj)
            : base(hisDataObj)
        { }

        public DocStopInfoBll(ITransfer transfer, HISDataObj hisDataObj)
            : base(transfer, hisDataObj) { }

        public bool InsertDocStopInfo(Model.AppointmentRegister.DocStopSeeInfo model)
        {
            IDocStopSee dal = GetDALInstance<IDocStopSee>(transfer);
            return dal.InsertDocStopInfo(model);
        }

        public DataSet SelDocStopByDocTime(Model.AppointmentRegister.DocStopSeeInfo model)
        {
            IDocStopSee dal = GetDALInstance<IDocStopSee>(transfer);
            return dal.SelDocStopByDocTime(model);
        }

        public DataSet SelStopInfoByDeptId(string deptId)
        {
            IDocStopSee dal = GetDALInstance<IDocStopSee>(transfer);
            return dal.SelStopInfoByDeptId(deptId);
        }

        /// <summary>
        /// myState is forwarded as given. BDocStopInfo always passes "1".
        /// </summary>
        public bool SetStateForDocStop(string myState,string autoId)
        {
            IDocStopSee dal = GetDALInstance<IDocStopSee>(transfer);
            return dal.SetStateForDocStop(myState, autoId);
        }
    }
}

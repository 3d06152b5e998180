/*
 * Doctor records, doctor types and appointment schedule queries are served here as a thin business
 * layer over the IDocInfo data-access interface. Every method asks the inherited GetDALInstance
 * for an IDocInfo bound to the inherited transfer member, forwards its arguments and returns the
 * DAL's result. A few methods add one step. Several return only the first DataTable of the
 * DataSet, and the schedule, slot and room queries read settings from ConfigARS on each call and
 * append them to the DAL arguments. The class declares no fields, so its methods do not depend on
 * the order they are called in.
 */
using System;
using System.Data;
using ZYARSDAL.ARS;
using Model.AppointmentRegister;
using ZYUtilTools;
using Common;
using System.Xml.Serialization;
namespace IXRANOR
{
    /// <summary>
    /// 针对“AppointmentDocInfo”的BLL类
    ///</summary>
    public class AppointmentDocInfoBll : AbstractBLL
    {

        /// <summary>
        /// 构造函数
        /// <param name="hisDataObj">HIS数据对象</param>
        /// </summary>
        public AppointmentDocInfoBll(HISDataObj hisDataObj) : base(hisDataObj)
        { }

        /// <summary>
        /// 构造函数
        /// <param name="transfer">传输对象</param>
        /// <param name="hisDataObj">HIS数据对象</param>
        /// </summary>
        public AppointmentDocInfoBll(ITransfer transfer, HISDataObj hisDataObj)
            : base(transfer, hisDataObj)
        { }

        /// <summary>				
        /// 插入医生信息				
        /// </summary>				
        public Boolean InsertDocInfo(AppointmentDocInfo model)
        {
            // bRet starts as true but is always replaced by the DAL's answer before returning, so
            // the initial value never reaches the caller.
            bool bRet = true;

            // A new IDocInfo is resolved on each call rather than kept in a field.
            var dal = GetDALInstance<IDocInfo>(transfer);
            bRet = dal.InsertDocInfo(model);
            

            return bRet;
        }

        /// <summary>				
        /// 更新医生信息				
        /// </summary>				
        public Boolean UpdateDocInfo(AppointmentDocInfo model)
        {
            var dal = GetDALInstance<IDocInfo>(transfer);
            // The DAL's flag is returned as is; the model is not checked in this method.
            return dal.UpdateDocInfo(model);
        }

        /// <summary>				
        /// 更新医生信息				
        /// </summary>				
        public bool UpdateDocInfo(string docId)
        {
            var dal = GetDALInstance<IDocInfo>(transfer);
            // This overload passes only the doctor id, so what changes for that id is decided by
            // the DAL.
            return dal.UpdateDocInfo(docId);
        }




        /// <summary>				
        /// 更新医生信息				
        /// </summary>				
        public Boolean UpdateDocInfo2(AppointmentDocInfo model)
        {
            var dal = GetDALInstance<IDocInfo>(transfer);
            // Calls the DAL's separate UpdateDocInfo2, not the UpdateDocInfo that takes the same
            // model type.
            return dal.UpdateDocInfo2(model);
        }

        /// <summary>				
        /// 根据科室ID查询医生信息				
        /// </summary>				
        public DataTable SelectDocInfoByDeptId(string deptId)
        {
            var dal = GetDALInstance<IDocInfo>(transfer);
            // Only the first table of the returned DataSet is kept; a DataSet with no tables would
            // make Tables[0] throw IndexOutOfRangeException.
            return dal.SelectDocInfoByDeptId(deptId).Tables[0];
        }

        /// <summary>				
        /// 查询医生Img信息				
        /// </summary>				
        public DataTable SelectDocInfoImg()
        {
            var dal = GetDALInstance<IDocInfo>(transfer);
            // Same first-table rule as the department lookup above.
            return dal.SelectDocInfoImg().Tables[0];
        }
        /// <summary>				
        /// 根据医生ID查询医生信息				
        /// </summary>				
        public DataSet SelectDocInfo(string docId)
        {
            var dal = GetDALInstance<IDocInfo>(transfer);
            // Unlike the department lookup, the whole DataSet is returned, so callers pick the
            // table themselves.
            return dal.SelectDocInfo(docId);
        }

        /// <summary>				
        /// 查询医生类型信息				
        /// </summary>				
        public DataTable SelectDocTypeInfo()
        {
            var dal = GetDALInstance<IDocInfo>(transfer);
            // Parameterless overload; the overload further down that takes a type name and
            // SyncHisDocForPTD also keeps only the first table.
            return dal.SelectDocTypeInfo().Tables[0];
        }
        /// <summary>				
        /// 改变医生类型的排序号				
        /// </summary>				
        public bool ChangeDocTypeOrderNo(string docClassId1, string docClassId2)
        {
            var dal = GetDALInstance<IDocInfo>(transfer);
            // Both type ids go to the DAL as given; any change to their order numbers is made
            // there.
            return dal.ChangeDocTypeOrderNo(docClassId1, docClassId2);
        }

        /// <summary>				
        /// 通过医生类型ID获取医生信息				
        /// </summary>				
        public bool GetDocInfoByDocTypeId(string docTypeId)
        {
            var dal = GetDALInstance<IDocInfo>(transfer);
            // Only the DAL's bool for this type id comes back, not any doctor rows.
            return dal.GetDocInfoByDocTypeId(docTypeId);
        }

        /// <summary>				
        /// 通过医生类型ID删除医生类型信息				
        /// </summary>				
        public bool DeleteDocTypeInfo(string docTypeId)
        {
            var dal = GetDALInstance<IDocInfo>(transfer);
            return dal.DeleteDocTypeInfo(docTypeId);
        }

        /// <summary>				
        /// 获取可预约医生				
        /// </summary>				
        public DataSet SelectDocAppoint(string deptId)
        {
            var dal = GetDALInstance<IDocInfo>(transfer);
            return dal.SelectDocAppoint(deptId);
        }

        /// <summary>				
        /// 插入新的医生类型				
        /// </summary>				
        public bool InsertDocTypeInfo(string docTypeName, string code, string fullCode)
        {
            var dal = GetDALInstance<IDocInfo>(transfer);
            // No id is passed in, only the name and the two codes, in this order.
            return dal.InsertDocTypeInfo(docTypeName, code, fullCode);
        }

        /// <summary>				
        /// 更新医生类型				
        /// </summary>				
        public bool UpdateDocTypeInfo(string docClassId, string docTypeName,string code,string fullCode)
        {
            var dal = GetDALInstance<IDocInfo>(transfer);
            // docClassId selects the type; the other three values follow the same order as in
            // InsertDocTypeInfo.
            return dal.UpdateDocTypeInfo(docClassId, docTypeName,code,fullCode);
        }

            /// <summary>				
        /// 通过医生ID获取可预约信息				
        /// </summary>				
        public DataSet SelectDocAppointByDocId(string docId)
        {
            var dal = GetDALInstance<IDocInfo>(transfer);
            return dal.SelectDocAppointByDocId(docId);
        }

        /// <summary>				
        /// 根据UserId、科室Id返回docId
        /// </summary>			
        public string GetDocId(string userSysId, string deptId)
        {
            var dal = GetDALInstance<IDocInfo>(transfer);
            // Delegates to GetDocIdFromUserId, passing both the user system id and the department
            // id.
            return dal.GetDocIdFromUserId(userSysId, deptId);
        }

        /// <summary>				
        /// 根据医生类型名称查询医生类型信息				
        /// </summary>				
        public DataTable SelectDocTypeInfo(string docTypeName, string SyncHisDocForPTD)
        {
            var dal = GetDALInstance<IDocInfo>(transfer);
            // SyncHisDocForPTD is forwarded unchanged alongside the type name, and only the first
            // table is returned.
            return dal.SelectDocTypeInfo(docTypeName, SyncHisDocForPTD).Tables[0];
        }

        /// <summary>				
        /// 通过医生ID得到医生编号
        /// </summary>				
        public DataSet SelectDocNo(string  docId)
        {
            var dal = GetDALInstance<IDocInfo>(transfer);
            return dal.SelectDocNo(docId);
        }

        /// <summary>				
        /// 根据科室ID查询相应医生信息
        /// </summary>				
        public DataSet GetDocInfoByDeptId(string  deptId)
        {
            var dal = GetDALInstance<IDocInfo>(transfer);
            // Calls GetAppointmentDocInfoByDeptId, a different DAL method from the one behind
            // SelectDocInfoByDeptId, and returns the full DataSet.
            return dal.GetAppointmentDocInfoByDeptId(deptId);
        }

        /// <summary>				
        /// 获取当前科室或医生号源信息
        /// </summary>				
        public DataSet GetDocAppointInfo(string deptId, string docId, string strDate,  string endDate ,int appointmentType ,string setAppointmentLimitsByType)
        {
           // OnlyDeptTimesDeptIdList is read from the AppointmentTimeLimit section on every call
           // rather than cached in this class, and the string reaches the DAL unparsed.
           string isOnlyDeptTimes = ConfigARS.GetConfigValueForValue("AppointmentTimeLimit", "OnlyDeptTimesDeptIdList");
            var dal = GetDALInstance<IDocInfo>(transfer);
            // appointmentType and setAppointmentLimitsByType come from the caller here, whereas
            // SelectOutWatchTimes reads the limits setting itself.
            return dal.GetDocAppointSchedule(deptId, docId, strDate, endDate,appointmentType,
                setAppointmentLimitsByType,isOnlyDeptTimes); 
        }

        /// <summary>				
        /// 获取当前号源剩余时间段
        /// </summary>				
        public DataSet GetLeftTimePoint(string timePointStr, string  leftRegCount,string startTime,string endTime, string deptId, string  DocId,string timeDianIdStr)
        {
            // Same setting as in GetDocAppointInfo, appended as the last DAL argument.
            string isOnlyDeptTimes = ConfigARS.GetConfigValueForValue("AppointmentTimeLimit", "OnlyDeptTimesDeptIdList");
            var dal = GetDALInstance<IDocInfo>(transfer);
            // timePointStr, leftRegCount and timeDianIdStr stay strings; they are not split or
            // parsed in this method.
            return dal.GetLeftAppointRegTimePoint(timePointStr, leftRegCount, startTime, endTime, deptId, DocId,timeDianIdStr,
                 isOnlyDeptTimes); 
            
        }
     

        /// <summary>				
        /// 查询医生信息				
        /// </summary>				
        public DataSet SelectDoctorInfo(string deptId, string sDate, string eDate)
        {

            var dal = GetDALInstance<IDocInfo>(transfer);
            return dal.SelectDoctorInfo(deptId, sDate, eDate);
        }

        /// <summary>				
        /// 根据DocId查询医生名称				
        /// </summary>				
        public DataSet SelectDoctorInfoByDocSysId(string docSysId)
        {

            var dal = GetDALInstance<IDocInfo>(transfer);
            return dal.SelectDoctorInfoByDocSysId(docSysId);
        }

        /// <summary>				
        /// 查询医生出诊时间				
        /// </summary>				
        public DataSet SelectDoctorOutWatchDate(string docSysId, string sDate, string eDate)
        {

            var dal = GetDALInstance<IDocInfo>(transfer);
            // sDate and eDate are forwarded as strings with no parsing or range check in this
            // method.
            return dal.SelectDoctorOutWatchDate(docSysId, sDate, eDate);
        }


        /// <summary>				
        /// 查询医生剩余预约时间				
        /// </summary>				
        public DataSet SelectOutWatchTimes(string docSysId, string date,int appointmentType,string deptId,decimal cycleId=-1)
        {
        //SetAppointmentLimitsByType 获取预约限制
            string setAppointmentLimitsByType = ConfigARS.GetConfigValueForValue("WatchSchedultConfig", "SetAppointmentLimitsByType");

            // Two settings are read here: the limits setting from WatchSchedultConfig just above
            // and this department-time list from AppointmentTimeLimit.
            string onlyDeptTimes = ConfigARS.GetConfigValueForValue("AppointmentTimeLimit", "OnlyDeptTimesDeptIdList");


            var dal = GetDALInstance<IDocInfo>(transfer);
            // The DAL's argument order differs from this signature, with
            // setAppointmentLimitsByType before deptId and onlyDeptTimes last. When cycleId is
            // omitted, -1 is forwarded as given.
            return dal.SelectOutWatchTimes(docSysId, date,appointmentType, setAppointmentLimitsByType, deptId,cycleId, onlyDeptTimes);

        }

        /// <summary>				
        /// 判断医生是否可以预约挂号
        /// </summary>				
        public DataSet CheckIsCanAppointment(string docSysId, string currentDate)
        {
            // admID is fixed to an empty string, so only docSysId and currentDate vary between
            // calls.
            string admID ="";
            var dal = GetDALInstance<IDocInfo>(transfer);
            return dal.CheckIsCanAppointment(admID,docSysId, currentDate);
        }

        /// <summary>				
        /// 通过医生ID更新医生信息				
        /// </summary>		
        public bool updateDocInfoById(string docId, string deptId, string tel, string content, string docSummary, int sex, string docClassId)
        {
            var dal = GetDALInstance<IDocInfo>(transfer);
            // All seven values go to the DAL in the same order; sex is the only non-string one.
            return dal.updateDocInfoById(docId, deptId, tel, content, docSummary,sex, docClassId);
        }

        /// <summary>
        /// 同步His医生信息
        /// </summary>
        /// <returns></returns>
        public bool SyncHisDoc(String SyncHisDocForPTD)
        {
            var dal = GetDALInstance<IDocInfo>(transfer);
            return dal.SyncHisDoc(SyncHisDocForPTD);
        }

        /// <summary>
        /// Two doctor ids and the department id go to the DAL's ChangeOrderNo, and any reordering
        /// is done there.
        /// </summary>
        public bool ChangeOrderNo(string docId1, string docId2 ,string deptId )
        {
            var dal = GetDALInstance<IDocInfo>(transfer);
            return dal.ChangeOrderNo(docId1, docId2, deptId);
        }

        /// <summary>
        /// 获取预约渠道
        /// </summary>
        /// <returns></returns>
        public DataSet GetAppointSource()
        {
            var dal = GetDALInstance<IDocInfo>(transfer);
            // Calls the DAL's SelectAppointSource with no filter and returns the whole DataSet.
            return dal.SelectAppointSource();
        }

        /// <summary>
        /// Takes one doctor id and a department, unlike ChangeOrderNo, which takes a pair.
        /// </summary>
        public bool ChangeOrderNoOfTop(string docId, string deptId)
        {
            var dal = GetDALInstance<IDocInfo>(transfer);
            return dal.ChangeOrderNoOfTop(docId, deptId);
        }

        /// <summary>
        /// 获取网易医院编码
        /// </summary>
        /// <returns></returns>
        public string GetWangYiCodeByHospitalId(string hospitalId)
        {
            var dal = GetDALInstance<IDocInfo>(transfer);
            // The DAL's string is returned without a check for null or empty.
            return dal.GetWangYiCodeByHospitalId(hospitalId);
        }

        /// 获取当前科室或医生号源信息
        public DataSet GetDocAppointInfo(string deptId, string docId, string strDate, string endDate)
        {
            // This shorter overload adds only the department-time setting and calls the DAL's
            // five-argument GetDocAppointSchedule, leaving out the appointment type and limits.
            string isOnlyDeptTimes = ConfigARS.GetConfigValueForValue("AppointmentTimeLimit", "OnlyDeptTimesDeptIdList");
            var dal = GetDALInstance<IDocInfo>(transfer);
            return dal.GetDocAppointSchedule(deptId, docId, strDate, endDate,isOnlyDeptTimes);
        }
        ///<summary>
        /// 取医生和诊室
        /// </summary>
        public DataSet GetDocNameAndRoom(string docId, string workDate, string cycleId)
        {
            
            var dal = GetDALInstance<IDocInfo>(transfer);
            // cycleId stays a string here, unlike the decimal cycleId of SelectOutWatchTimes. The
            // setting is read on every call and passed as the fourth argument.
            string isNew = ConfigARS.GetConfigValueForValue("ConfigContent", "IsOpenNewMZJH");//是否开启新 门诊计划 存储过程
            return dal.GetDocNameAndRoom(docId, workDate ,cycleId,isNew);
        }

    }

}

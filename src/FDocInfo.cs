/*
 * Doctor business operations called from the page layer. DocInfo and DocSet each group several
 * writes on one new ZYUtilTools.Transfer. They roll that transfer back on any false result or
 * exception, and otherwise return the outcome of ExecuteAll. DocInfo updates an existing doctor or
 * inserts a new one. After an insert, when the IsOpen setting is "1", it also queries provider and
 * organization details through WebServiceForHLHT. InsertDocTypeInfo updates or inserts a doctor
 * class by name, and the remaining methods forward their arguments to an AppointmentDocInfoBll
 * built without a transfer.
 */
using Common;
using Common.DICT;
using Common.WebServiceCall;
using Model;
using Model.AppointmentRegister;
using System;
using System.Data;

namespace IXRANOR
{
    public class FDocInfo : AbstractBLL
    {
        /// <summary>
        /// Builds a fresh HISDataObj stamped with DateTime.Now instead of using this.hisDataObj,
        /// then looks the user up by id. DocInfo uses the returned user's UserId as the account id.
        /// </summary>
        public SystemUser GetSysUser(string systemUserId)
        {
            SystemUserBL systemUserBL = new SystemUserBL(new ZYUtilTools.HISDataObj(DateTime.Now));
            SystemUser systemUserModel = systemUserBL.GetSystemUserById(systemUserId);
            return systemUserModel;
        }


        public FDocInfo(ZYUtilTools.HISDataObj hisDataObj)
            : base(hisDataObj)
        {

        }

        /// <summary>
        /// This constructor hands an outside transfer to the base class. DocInfo and DocSet still
        /// create and use their own transfers.
        /// </summary>
        public FDocInfo(ZYUtilTools.ITransfer transfer, ZYUtilTools.HISDataObj hisDataObj)
            : base(transfer, hisDataObj)
        {

        }

        #region 插入医生信息
        /// <summary>
        /// 插入或更新医生信息
        /// </summary>
        /// <param name="model">医生信息</param>
        /// <returns></returns>
        public bool DocInfo(AppointmentDocInfo model)
        {
            string isWebServer = "";
            //判断是否启用WebService，取得配置文件
            isWebServer = ConfigARS.GetConfigValueForValue("ARSHuLianHuTongServersConfig", "IsOpen");
            // An empty config value counts as "0". Only the exact string "1" enables the web
            // service calls after an insert.
            isWebServer = isWebServer == "" ? "0" : isWebServer;

            GetIdBLL getId = new GetIdBLL(this.hisDataObj);

            // The three BLLs are given this same transfer, so RollbackTran and ExecuteAll below
            // act on the one object they all hold.
            ZYUtilTools.ITransfer transfer = new ZYUtilTools.Transfer();
            AppointmentDocInfoBll appointmentDocInfo = new AppointmentDocInfoBll(transfer, this.hisDataObj);
            AppointmentDocSchedulingBll appointmentDocScheduling = new AppointmentDocSchedulingBll(transfer, this.hisDataObj);
            AppointmentDocStatusBll appointmentDocStatus = new AppointmentDocStatusBll(transfer, this.hisDataObj);

            AppointmentDocScheduling scheduling = new AppointmentDocScheduling();
            AppointmentDocStatus status = new AppointmentDocStatus();

            // The input code is taken from the name's pinyin initials; no full code is computed.
            string[] CodeName = PYUtil.GetCodeByString(model.DocName);
            model.FullCode = "";
            model.InputCode = CodeName[0];
            model.Invalid = 0;
            scheduling.DocId = model.DocId;
            scheduling.WorkTime = "";
            scheduling.Invalid = 0;

            status.DocId = model.DocId;
            status.Status = 0;

            bool result = true;
            // The count of existing rows for the doctor id chooses the path. With one matching
            // row, the record is updated through UpdateDocInfo2; with zero rows, it is inserted.
            int docRowCount = appointmentDocInfo.SelectDocNo(model.DocId.ToString()).Tables[0].Rows.Count;

            if (docRowCount > 0)
            {
                // This update call sits outside the try below. An exception here goes straight to
                // the caller without the logging and rollback that the insert branch gets.
                result = appointmentDocInfo.UpdateDocInfo2(model);
                if (!result)
                {
                    transfer.RollbackTran();
                    return false;
                }
            }
            else
            {
                #region 新增医生

                try
                {
                    if (!appointmentDocInfo.InsertDocInfo(model))
                    {
                        transfer.RollbackTran();
                        return false;
                    }
                    // Reached only after a successful insert, never on the update path.
                    if (isWebServer == "1" && result)
                    {
                        #region 平台参数
                        try
                        {
                            //医生
                            SystemUser systemUserModel = GetSysUser(model.DocId);

                            // Of the query arguments, only accountId, providerName and
                            // organizationId carry values; the rest are sent empty. If GetSysUser
                            // returns null, reading UserId throws, and that exception is rethrown
                            // into the outer catch.
                            string providerId = "";
                            string providerCode = "";
                            string accountId = systemUserModel.UserId;
                            string providerName = model.DocName;
                            string organizationId = model.DeptId;
                            string organizationName = "";
                            string cancelled = "";
                            string lastUpdateDate = "";

                            WebServiceForHLHT web = new WebServiceForHLHT(this.hisDataObj);
                            web.ProviderDetailsQueryAsync(providerId, providerCode, accountId, providerName, cancelled, lastUpdateDate);
                            web.OrganizationDetailQueryAsync(organizationId, organizationName, cancelled, lastUpdateDate);

                        }
                        catch (Exception)
                        {
                            // Rethrows unchanged, so logging and rollback are handled once, by the
                            // outer catch.
                            throw;

                        }

                        #endregion
                    }
                }
                catch (Exception ex)
                {
                    // The error is logged with code "10" and the full type name. Failures from the
                    // web service calls also end up here and trigger the rollback.
                    ZYARSDAL.ErrorLog.AddErrorLog("10", ex, this.GetType().FullName);
                    // ##### 回滚 #####
                    transfer.RollbackTran();
                    // ##### 抛出异常 #####
                    throw ex;
                }

                #endregion

            }

            // Both branches reach this line when nothing failed. The method then returns true only
            // if ExecuteAll reports success.
            result = transfer.ExecuteAll();

            return result;
        }
        #endregion

        #region 医生预约排班
        /// <summary>
        /// 医生预约排班
        /// </summary>
        /// <param name="docId">医生编号</param>
        /// <param name="count">每日预约上限数</param>
        /// <param name="workTime">工作时间</param>
        /// <param name="status">是否正在出诊</param>
        /// <returns></returns>
        public bool DocSet(string docId, string count, string workTime, string status)
        {
            #region 实例化实体

            AppointmentDocScheduling scheduling = new AppointmentDocScheduling();
            AppointmentDocStatus docstatus = new AppointmentDocStatus();
            //启用事务处理多表问题
            ZYUtilTools.ITransfer transfer = new ZYUtilTools.Transfer();
            AppointmentDocSchedulingBll appointmentDocScheduling = new AppointmentDocSchedulingBll(transfer, this.hisDataObj);
            AppointmentDocStatusBll appointmentDocStatus = new AppointmentDocStatusBll(transfer, this.hisDataObj);
            #endregion

            #region 为实体属性赋值
            // int.Parse runs before the try. An empty or non-numeric status or count therefore
            // throws FormatException with no logging or rollback here. For example, count "20"
            // becomes AppointmentCount 20, and "" throws.
            docstatus.DocId = docId;
            docstatus.Status = int.Parse(status);
            docstatus.AppointmentCount = int.Parse(count);

            scheduling.DocId = docId;
            scheduling.Invalid = 0;
            // workTime is stored exactly as given, with no format check.
            scheduling.WorkTime = workTime; 
            #endregion

            #region 其他

            bool result = true;

            try
            {
                // Scheduling is updated first. If it returns false, the status update is never
                // attempted; a false from either step rolls back and returns false.
                if (!appointmentDocScheduling.UpdateDocScheduling(scheduling))
                {
                    transfer.RollbackTran();
                    return false;
                }
                // 跟新医生状态
                if (!appointmentDocStatus.UpdateDocStatus(docstatus))
                {
                    transfer.RollbackTran();
                    return false;
                }


            }
            catch (Exception ex)
            {
                ZYARSDAL.ErrorLog.AddErrorLog("10", ex, this.GetType().FullName);

                transfer.RollbackTran();
                throw ex;
            }

            // Reached only when both updates returned true, so this call alone decides the final
            // result.
            result = transfer.ExecuteAll();
            #endregion

            return result;
        }
        #endregion

        #region 增加医生类别
        /// <summary>
        /// 增加医生类别
        /// </summary>
        /// <param name="docTypeName">医生类别名称</param>
        /// <param name="code">编码</param>
        /// <param name="fullCode">全拼编码</param>
        /// <returns></returns>
        public bool InsertDocTypeInfo(string docTypeName, string code, string fullCode)
        {
            #region 实例化实体
            AppointmentDocInfoBll appointDoc = new AppointmentDocInfoBll(this.hisDataObj);
            // Existing class rows are looked up by name, with "0" as the second argument. The rows
            // found decide between update and insert below.
            DataTable dtDocType = appointDoc.SelectDocTypeInfo(docTypeName, "0");


            #endregion

            #region 其他
            bool result = true;
            try
            {
                // If the lookup returns null, result stays true and nothing is written. A true
                // return therefore does not prove that a row was stored.
                if (dtDocType != null)
                {
                    if (dtDocType.Rows.Count > 0)
                    {
                        // For a name that already exists, only the first matching row's
                        // DOC_CLASS_ID is updated, even when several rows match. The new code and
                        // fullCode are passed along with the name.
                        result = appointDoc.UpdateDocTypeInfo(dtDocType.Rows[0]["DOC_CLASS_ID"].ToString(), docTypeName, code, fullCode);
                    }
                    else
                    {
                        result = appointDoc.InsertDocTypeInfo(docTypeName, code, fullCode);
                    }
                }
            }
            catch (Exception ex)
            {

                // Any exception is logged and becomes false.
                ZYARSDAL.ErrorLog.AddErrorLog("10", ex, this.GetType().FullName);
                return false;
            }

            return result;
            #endregion
        }
        #endregion

        #region 查询某科室的医生列表
        /// <summary>
        /// 查询某科室的医生列表
        /// </summary>
        /// <param name="deptId">科室Id号</param>
        /// <returns></returns>
        public DataSet GetDocInfoByDept(string deptId)
        {
            #region 查询
            // Plain pass-through: the department's doctor DataSet is returned unchanged.
            AppointmentDocInfoBll bll = new AppointmentDocInfoBll(this.hisDataObj);
            return bll.GetDocInfoByDeptId(deptId);
            #endregion
        }
        #endregion

        #region 查询医生预约(排班)信息
        /// <summary>
        /// 查询医生预约(排班)信息
        /// </summary>
        /// <param name="strDate">预约开始日期</param>
        /// <param name="endDate">预约结束日期</param>
        /// <returns></returns>
        public DataSet GetDocAppointInfo(string deptId, string docId, string strDate, string endDate, int appointmentType, string setAppointmentLimitsByType)
        {

            // This overload also forwards appointmentType and setAppointmentLimitsByType. The
            // four-argument overload further down omits them.
            AppointmentDocInfoBll bll = new AppointmentDocInfoBll(this.hisDataObj);
            return bll.GetDocAppointInfo(deptId, docId, strDate, endDate, appointmentType, setAppointmentLimitsByType);
        }
        /// <summary>
        /// Forwards all seven arguments unchanged to the BLL method of the same name and returns
        /// its DataSet.
        /// </summary>
        public DataSet GetLeftTimePoint(string timePointStr, string leftRegCount, string startTime, string endTime, string deptId, string DocId, string timeDianIdStr)
        {
            AppointmentDocInfoBll bll = new AppointmentDocInfoBll(this.hisDataObj);
            return bll.GetLeftTimePoint(timePointStr, leftRegCount, startTime, endTime, deptId, DocId, timeDianIdStr);

        }
        #endregion

        #region 更新医生信息
        /// <summary>
        /// 更新医生信息
        /// </summary>
        /// <param name="docId">医生编码</param>
        /// <param name="deptId">科室Id</param>
        /// <param name="tel">联系电话</param>
        /// <param name="content">医生简介</param>
        /// <param name="docSummary">医生简历</param>
        /// <returns></returns>
        public bool updateDocInfoById(string docId, string deptId, string tel, string content, string docSummary, int sex, string docClassId)
        {
            // Forwards every field as given; sex is the only integer argument. The BLL's boolean
            // is returned directly.
            AppointmentDocInfoBll bll = new AppointmentDocInfoBll(this.hisDataObj);
            return bll.updateDocInfoById(docId, deptId, tel, content, docSummary, sex, docClassId);
        }
        #endregion

        #region 同步医生信息
        /// <summary>
        /// 同步医生信息
        /// </summary>
        /// <param name="SyncHisDocForPTD">同步哪些医生的串</param>
        /// <returns></returns>
        public bool SyncHisDoc(string SyncHisDocForPTD)
        {
            // The doctor list string is passed through unchanged, and the BLL's result is returned
            // directly.
            AppointmentDocInfoBll bll = new AppointmentDocInfoBll(this.hisDataObj);
            return bll.SyncHisDoc(SyncHisDocForPTD);
        }
        #endregion

        #region 改变医生排班排训Id
        /// <summary>
        /// 改变医生排班排训Id
        /// </summary>
        /// <param name="docId1">医生一Id</param>
        /// <param name="docId2">医生二Id</param>
        /// <param name="deptId">科室Id</param>
        /// <returns></returns>
        public bool ChangeOrderNo(string docId1, string docId2, string deptId)
        {
            // Both doctor ids and the department id are forwarded unchanged. The reordering itself
            // happens in the BLL.
            AppointmentDocInfoBll bll = new AppointmentDocInfoBll(this.hisDataObj);
            return bll.ChangeOrderNo(docId1, docId2, deptId);
        }

        /// <summary>
        /// 改变医生排班排训Id
        /// </summary>
        /// <param name="docId">医生Id</param>
        /// <param name="deptId">科室Id</param>
        /// <returns></returns>
        public bool ChangeOrderNoOfTop(string docId, string deptId)
        {
            // Forwards a single doctor id and department id to ChangeOrderNoOfTop and returns its
            // boolean.
            AppointmentDocInfoBll bll = new AppointmentDocInfoBll(this.hisDataObj);
            return bll.ChangeOrderNoOfTop(docId, deptId);
        }
        #endregion

        #region 通过医院Id得到WangYiCode
        /// <summary>
        /// 通过医院Id得到WangYiCode
        /// </summary>
        /// <param name="hospitalId">医院Id</param>
        /// <returns>WangYiCode</returns>
        internal string GetWangYiCodeByHospitalId(string hospitalId)
        {
            // Declared internal, so only code in the same assembly can call it. The lookup itself
            // is done by the BLL.
            AppointmentDocInfoBll bll = new AppointmentDocInfoBll(this.hisDataObj);
            return bll.GetWangYiCodeByHospitalId(hospitalId);
        }
        #endregion

        #region 查询某科室的医生信息
        /// <summary>
        /// 查询某科室的医生信息
        /// </summary>
        /// <param name="strDate">预约开始日期</param>
        /// <param name="endDate">预约结束日期</param>
        /// <returns></returns>
        public DataSet GetDocAppointInfo(string deptId, string docId, string strDate, string endDate)
        {

            // This overload takes only the department, doctor and date range, without the
            // appointment-type arguments of the earlier overload.
            AppointmentDocInfoBll bll = new AppointmentDocInfoBll(this.hisDataObj);
            return bll.GetDocAppointInfo(deptId, docId, strDate, endDate);
        }
        #endregion

        #region 查询医生名称和诊室号
        /// <summary>
        /// 查询医生名称和诊室号
        /// </summary>
        /// <param name="docId">医生号</param>
        /// <param name="workDate">预约日期</param>
        /// <param name="cycleId">时间点Id</param>
        /// <returns></returns>
        public DataSet GetDocNameAndRoom(string docId, string workDate, string cycleId)
        {
            // docId, workDate and cycleId go to the BLL unchanged, and its DataSet is returned as
            // is.
            AppointmentDocInfoBll bll = new AppointmentDocInfoBll(this.hisDataObj);
            return bll.GetDocNameAndRoom(docId, workDate, cycleId);

        }
        #endregion
    }
}

/*
 * Business layer for department records, built on AbstractBLL with an optional shared transfer.
 * InsertDeptInfo runs its own transaction: it updates an existing department or inserts a new one,
 * may call the interconnect web service, then commits with ExecuteAll or rolls back.
 * InsertDeptTypeInfo does the same update-or-insert for department categories, but without a
 * transfer. The other methods pass straight through to AppointmentDeptInfoBll using the instance's
 * transfer.
 */
using System;
using ZYUtilTools;
using Common;
using Model;
using ZYARSDAL;
using System.Data;
using ADOFactory;
using System.Data.SqlClient;
using Common.WebServiceCall;
namespace IXRANOR
{
    public class FDeptInfo : AbstractBLL
    {
        public FDeptInfo(HISDataObj hisDataObj)
            : base(hisDataObj)
        { }

        public FDeptInfo(ZYUtilTools.ITransfer transfer, HISDataObj hisDataObj)
           : base(transfer, hisDataObj)
        { }

        /// <summary>
        /// 插入科室信息表 和联合互通任务调用
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>  
        public bool InsertDeptInfo(Model.AppointmentRegister.AppointmentDeptInfo model)
        {
            #region 联合互通改造需要
            // The interconnect call below runs only when this setting is "1". Empty counts as "0".
            string contactCloudLogo = "";
            contactCloudLogo = ConfigARS.GetConfigValueForValue("ARSHuLianHuTongServersConfig", "IsOpen");
            contactCloudLogo = (contactCloudLogo == "") ? "0" : contactCloudLogo;
            #endregion
            // A new transfer is used here, not this.transfer, so this method commits or rolls back
            // its own work apart from other callers.
            ZYUtilTools.ITransfer transfer = new Transfer();
            AppointmentDeptInfoBll app = new AppointmentDeptInfoBll(transfer, hisDataObj);
            // Existing rows for this DeptId decide between update and insert, so saving the same
            // department twice updates rather than duplicates.
            DataSet ds = app.SelectAllDeptInfo(model.DeptId.ToString());
            bool isSecSuc = true;
            try
            {
                // When ds is null nothing is written, isSecSuc stays true, and ExecuteAll still
                // runs below.
                if (ds != null)
                {
                    if (ds.Tables[0].Rows.Count > 0)
                    {
                        isSecSuc = app.UpdateDeptInfoForInsert(model);
                    }
                    else
                    {
                        isSecSuc = app.InsertDeptInfo(model);
                    }
                    #region 联合互通改造需要
                    // The interconnect service is called only after a successful update or insert.
                    // It receives the department ID and name with an empty summary and
                    // introduction.
                    if (contactCloudLogo == "1" & isSecSuc)
                    {
                        try
                        {
                            string registerId = "";//记录新生成易联经挂号ID
                            string operatorId = "";//记录操作医生ID
                            string operatorPass = hisDataObj.UserSysId;//操作医生系统ID
                            string operatorIp = ""; //记录操作医生IP
                            string deptId = model.DeptId;//科室ID
                            string deptName = model.DeptName;//科室名称、
                            string deptSummary = "";//科室简介
                            string deptIntroduction = "";//科室介绍
                            Common.WebServiceCall.WebServiceForHLHT wsForHLHT = new Common.WebServiceCall.WebServiceForHLHT(hisDataObj);
                            wsForHLHT.OrganizationDetailQuery(deptId, deptName, deptSummary, deptIntroduction);
                        }
                        catch (Exception ex)
                        {
                            // Rethrowing sends a service failure to the outer catch. That rolls
                            // back the department write and returns false.
                            throw;
                        }
                    }
                    #endregion
                }

            }
            catch (Exception ex)
            {
                transfer.RollbackTran();
                return false;
            }
            // The result is true only when both the write and ExecuteAll succeed. Every other path
            // calls RollbackTran first.
            if (isSecSuc)
            {
                if (transfer.ExecuteAll())
                {
                    return true;
                }
                else
                {
                    transfer.RollbackTran();
                    return false;
                }
            }
            else
            {
                transfer.RollbackTran();
                return false;
            }
        }

        /// <summary>
        /// 查询所有科室信息
        /// </summary>
        /// <returns></returns>  
        public DataSet selectDept()
        {
            // Pass-through methods like this one share this.transfer, so the caller's transfer
            // decides when work is committed.
            AppointmentDeptInfoBll bll = new AppointmentDeptInfoBll(this.transfer, hisDataObj);
            return bll.selectDept();
        }
        /// <summary>
        /// 修改科室信息
        /// </summary>
        /// <param name="deptId"></param>
        /// <param name="deptName"></param>
        /// <param name="content"></param>
        /// <param name="deptType"></param>
        /// <param name="TriageName"></param>
        /// <param name="deptAliasName"></param>
        public bool updateDeptInfoById(string deptId, string deptName, string content, string deptType, string TriageName, string deptAliasName)
        {
            AppointmentDeptInfoBll bll = new AppointmentDeptInfoBll(this.transfer, hisDataObj);
            return bll.updateDeptInfoById(deptId, deptName, content, deptType, TriageName, deptAliasName);
        }

        /// <summary>
        /// 查询号时间点
        /// </summary>
        /// <param name="timeId"></param>
        /// <returns></returns>
        public DataSet SelectTimeInfo(string timeId)
        {
            AppointmentDeptInfoBll bll = new AppointmentDeptInfoBll(this.transfer, hisDataObj);
            return bll.SelectTimeInfo(timeId);
        }

        /// <summary>
        /// 修改时间点1
        /// </summary>
        /// <param name="timeId"></param>
        /// <param name="timeDian"></param>
        /// <param name="deptId"></param>
        /// <param name="content"></param>
        /// <param name="firstOrNot"></param>
        /// <param name="strOnOrOff"></param>
        public bool updateTimeInfoById(string timeId, string timeDian, string deptId, string content, string firstOrNot, string strOnOrOff)
        {
            AppointmentDeptInfoBll bll = new AppointmentDeptInfoBll(this.transfer, hisDataObj);
            return bll.updateTimeInfoById(timeId, timeDian, deptId, content, firstOrNot, strOnOrOff);
        }

        /// <summary>
        /// 检查时间点1
        /// </summary>
        /// <param name="timeDian"></param>
        /// <param name="deptId"></param>
        /// <param name="docId"></param>
        /// <returns></returns>
        public DataSet checkDian(string timeDian, string deptId, string docId)
        {
            AppointmentDeptInfoBll bll = new AppointmentDeptInfoBll(this.transfer, hisDataObj);
            return bll.checkDian(timeDian, deptId, docId);
        }

        /// <summary>
        /// 修改最顶或者最底的记录
        /// </summary>
        /// <param name="autoId"></param>
        /// <param name="firstOrNot"></param>
        public bool updateFirstOrNot(string autoId, string firstOrNot)
        {
            AppointmentDeptInfoBll bll = new AppointmentDeptInfoBll(this.transfer, hisDataObj);
            return bll.updateFirstOrNot(autoId, firstOrNot);
        }

        /// <summary>
        /// 插入或更新科室大类数据
        /// </summary>
        /// <param name="deptTypeName"></param>
        /// <param name="code"></param>
        /// <param name="fullCode"></param>
        /// <returns></returns>
        public bool InsertDeptTypeInfo(string deptTypeName, string code, string fullCode)
        {
            // This bll has no transfer, so the update or insert below does not take part in any
            // shared commit.
            AppointmentDeptInfoBll bll = new AppointmentDeptInfoBll(hisDataObj);
            DataTable dt = bll.SelectDeptTypeInfo(deptTypeName);
            bool b = true;
            try
            {
                // A null table returns true without writing. Otherwise the first row's
                // DEPT_CLASS_ID is updated if the name already exists, or a new category is
                // inserted.
                if (dt != null)
                {
                    if (dt.Rows.Count > 0)
                    {
                        b = bll.UpdateDeptTypeInfo(dt.Rows[0]["DEPT_CLASS_ID"].ToString(), deptTypeName, code, fullCode);
                    }
                    else
                    {
                        b = bll.InsertDeptTypeInfo(deptTypeName, code, fullCode);
                    }
                }
            }
            catch (Exception ex)
            {
                // Any exception from the lookup or write becomes false.
                return false;
            }
            return b;
        }

    }
}

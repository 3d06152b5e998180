/*
 * Serves an outpatient scheduling and appointment interface that takes XML in and gives XML out.
 * Each public entry point loads an /interface/args request into an XmlDocument and reads its
 * fields. It then queries or updates through IServiceForWisdomHealthDAL or other business classes,
 * and builds the reply by hand as a string with an <interface> root that opens with code and
 * message. Before returning, it records the request and reply through AddErrorLog. The schedule
 * queries share two DataSet helpers and then narrow their first table in memory with
 * DataTable.Select. Any failure to read or parse input is rethrown as an exception whose message
 * starts with 输入参数错误！, and such paths return before the logging step runs.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using System.Text;
using System.Xml;
using System.Security;

namespace IXRANOR.ServiceForWisdomHealth
{
    /// <summary>
    /// 获取智慧健康接口
    /// </summary>
    public class ServiceForWisdomHealthBL : Common.AbstractBLL
    {
        #region 构造函数
        /// <summary>
        /// Both constructors only forward their arguments to Common.AbstractBLL. The second also
        /// passes an ITransfer, which the GetDALInstance calls below receive through this.transfer.
        /// </summary>
        public ServiceForWisdomHealthBL(ZYUtilTools.HISDataObj hisDataObj)
            : base(hisDataObj)
        { }

        public ServiceForWisdomHealthBL(ZYUtilTools.ITransfer transfer, ZYUtilTools.HISDataObj hisDataObj)
            : base(transfer, hisDataObj)
        {

        }
        #endregion

        #region 根据科室Id，获取出诊信息
        /// <summary>
        /// 根据科室Id，获取出诊信息
        /// </summary>
        private DataSet getDocInfoWithscheduledByDeptId(string departmentCode, DateTime startDateTime, DateTime endDateTime)
        {
            //查询出诊医生信息
            ZYARSDAL.ServiceForWisdomHealth.IServiceForWisdomHealthDAL dalFlow = base.GetDALInstance<ZYARSDAL.ServiceForWisdomHealth.IServiceForWisdomHealthDAL>(this.transfer);
            // Private helper for getDocInfoWithscheduledByDeptId and
            // getDocInfoWithscheduledByDeptIdAndDocId. It fetches a new DAL instance on every call
            // and passes the department code and both date bounds straight through. The caller
            // must check the result for null or empty tables.
            DataSet ds = dalFlow.selectDocInfoWithscheduledByDeptId(departmentCode, startDateTime, endDateTime);
            return ds;
        }

        #endregion

        #region 根据排班ID，获取出诊信息
        /// <summary>
        /// 根据排班ID，获取出诊信息
        /// </summary>
        /// <param name="workshiftID">排班ID</param>
        public DataSet getDocInfoWithscheduledByWatchSchwduleId(string workshiftID)
        {
            //查询出诊医生信息
            ZYARSDAL.ServiceForWisdomHealth.IServiceForWisdomHealthDAL dalFlow = base.GetDALInstance<ZYARSDAL.ServiceForWisdomHealth.IServiceForWisdomHealthDAL>(this.transfer);
            // Used by getDocTimeDianInfoCanUseDetails to load the rows of a single schedule. As
            // with the department helper, the DataSet comes back unchecked.
            DataSet ds = dalFlow.selectDocInfoWithscheduledByWatchSchwduleId(workshiftID);
            return ds;
        }
        #endregion

        #region 获取排班科室列表信息
        /// <summary>
        /// 获取排班科室列表信息
        /// </summary>
        public string getDeptInfoWithscheduled(string inValue)
        {
            //函数返回值
            StringBuilder outValue = new StringBuilder();
            //注册科室业务类
            ZYARSDAL.ServiceForWisdomHealth.IServiceForWisdomHealthDAL dalFlow = base.GetDALInstance<ZYARSDAL.ServiceForWisdomHealth.IServiceForWisdomHealthDAL>(this.transfer);
            //查询科室记录
            DataSet ds = dalFlow.selectDeptInfoWithscheduled();
            #region 返回的业务
            // The header and code 0 are written before any rows are read. A null DataSet, an empty
            // table or zero rows therefore still gives a success reply with an empty
            // <scheduleList/>. Encoding.UTF8.BodyName yields "utf-8" for the declaration.
            outValue.Append("<?xml version=\"1.0\" encoding=\"" + Encoding.UTF8.BodyName + "\" ?>");
            outValue.Append("<interface>");
            outValue.Append("<code>0</code><message>成功</message>");
            outValue.Append("<scheduleList>");
            if (ds != null && ds.Tables.Count > 0)
            {
                if (ds.Tables[0] != null && ds.Tables[0].Rows.Count > 0)
                {

                    

                    //循环查询出的科室
                    foreach (DataRow row in ds.Tables[0].Rows)
                    {
                        // Code columns such as DEPT_CODE are written as they come. The free-text
                        // columns go through SecurityElement.Escape, which turns <, >, &, " and '
                        // into XML entities, so a name like "A&B" becomes "A&amp;B".
                        outValue.Append("<schedule>");
                        outValue.Append("<departmentCode>");
                        outValue.Append(row["DEPT_CODE"].ToString());
                        outValue.Append("</departmentCode>");
                        outValue.Append("<departmentName>");
                        outValue.Append(SecurityElement.Escape(row["DEPT_NAME"].ToString()));
                        outValue.Append("</departmentName>");
                        outValue.Append("<departmentLocation>");
                        outValue.Append(SecurityElement.Escape(row["DEPT_ADDRESS"].ToString()));
                        outValue.Append("</departmentLocation>");
                        outValue.Append("<memo>");
                        outValue.Append(SecurityElement.Escape(row["MEMO"].ToString()));
                        outValue.Append("</memo>");
                        outValue.Append("</schedule>");
                    }               
                }
            }
            outValue.Append("</scheduleList>");
            outValue.Append("</interface>"); 
            #endregion

            //添加错误日志
            AddErrorLog(inValue, outValue.ToString(), "", "getDeptInfoWithscheduled", "100101获取排班科室");

            return outValue.ToString();
        }
        #endregion       

        #region 根据科室Id，获取出诊信息
        /// <summary>
        /// 根据科室Id，获取出诊信息
        /// </summary>
        public string getDocInfoWithscheduledByDeptId(string inValue)
        {
            //函数返回值
            StringBuilder outValue = new StringBuilder();
            //科室Id
            string deptId = "";            
            //开始时间
            DateTime startDateTime = new DateTime();
            //结束时间
            DateTime endDateTime = new DateTime();

            // Setting XmlResolver to null means LoadXml does not fetch external DTDs or entities
            // named in the request.
            XmlDocument xmlDoc = new XmlDocument();
            xmlDoc.XmlResolver = null;
            DataSet ds;
            try
            {
                // SelectSingleNode returns null when an element is missing, so reading .InnerText
                // then throws a NullReferenceException. Convert.ToDateTime throws a
                // FormatException on text it cannot parse for the current culture. Both land in
                // the catch below.
                xmlDoc.LoadXml(inValue);
                deptId = xmlDoc.SelectSingleNode("/interface/args/departmentCode").InnerText;
                startDateTime = Convert.ToDateTime(xmlDoc.SelectSingleNode("/interface/args/startDateTime").InnerText);
                endDateTime = Convert.ToDateTime(xmlDoc.SelectSingleNode("/interface/args/endDateTime").InnerText);
            }
            catch (Exception ex)
            {
                // Only the message text of the original exception is kept. Its type and stack are
                // not passed on as an inner exception.
                throw new Exception("输入参数错误！" + ex.Message);
            }

            // This resolves to the private three-argument overload, not to this public method.
            ds = getDocInfoWithscheduledByDeptId(deptId, startDateTime, endDateTime);

            #region 返回结果集
            outValue.Append("<?xml version=\"1.0\" encoding=\"" + Encoding.UTF8.BodyName + "\" ?>");
            outValue.Append("<interface>");
            outValue.Append("<code>0</code><message>成功</message>");
            outValue.Append("<scheduleList>");
            if (ds != null && ds.Tables.Count > 0)
            {
                if (ds.Tables[0] != null && ds.Tables[0].Rows.Count > 0)
                {

                    //循环查询出的排班
                    foreach (DataRow row in ds.Tables[0].Rows)
                    {
                        // The department part of each <schedule> matches getDeptInfoWithscheduled.
                        // The doctor and shift fields that follow come from the same row, so each
                        // row is one doctor's shift.
                        outValue.Append("<schedule>");
                        outValue.Append("<departmentCode>");
                        outValue.Append(row["DEPT_CODE"].ToString());
                        outValue.Append("</departmentCode>");
                        outValue.Append("<departmentName>");
                        outValue.Append(SecurityElement.Escape(row["DEPT_NAME"].ToString()));
                        outValue.Append("</departmentName>");
                        outValue.Append("<departmentLocation>");
                        outValue.Append(SecurityElement.Escape(row["DEPT_ADDRESS"].ToString()));
                        outValue.Append("</departmentLocation>");
                        outValue.Append("<memo>");
                        outValue.Append(SecurityElement.Escape(row["MEMO"].ToString()));
                        outValue.Append("</memo>");
                        #region 排班信息

                        outValue.Append("<doctorCode>");
                        outValue.Append(row["USER_CODE"].ToString());
                        outValue.Append("</doctorCode>");
                        outValue.Append("<doctorName>");
                        // The column name UESR_NAME is read exactly as spelled; renaming it here
                        // alone would make the row indexer throw.
                        outValue.Append(SecurityElement.Escape(row["UESR_NAME"].ToString()));
                        outValue.Append("</doctorName>");
                        outValue.Append("<doctorSex>");
                        outValue.Append(row["SEX_ID"].ToString());
                        outValue.Append("</doctorSex>");
                        outValue.Append("<doctorTitle>");
                        outValue.Append(SecurityElement.Escape(row["POST_TITLE_NAME"].ToString()));
                        outValue.Append("</doctorTitle>");
                        outValue.Append("<doctorIntroduction>");
                        outValue.Append(SecurityElement.Escape(row["DOC_DESCRIPTION"].ToString()));
                        outValue.Append("</doctorIntroduction>");
                        outValue.Append("<isExpert>");
                        // isExpert is always empty, and fee and workshiftStatusName are always the
                        // literal "0", whatever the row holds.
                        outValue.Append("");
                        outValue.Append("</isExpert>");                        
                        outValue.Append("<registerType>");
                        outValue.Append(row["REGISTER_CLASS_ID"].ToString());
                        outValue.Append("</registerType>");
                        outValue.Append("<registerTypeName>");
                        outValue.Append(SecurityElement.Escape(row["REGISTER_CLASS_NAME"].ToString()));
                        outValue.Append("</registerTypeName>");
                        outValue.Append("<registerFee>");
                        outValue.Append(row["PRICE_FIRST"].ToString());
                        outValue.Append("</registerFee>");
                        outValue.Append("<fee>");
                        outValue.Append("0");
                        outValue.Append("</fee>");
                        outValue.Append("<workshiftID>");
                        outValue.Append(row["WATCH_SCHEDULE_ID"].ToString());
                        outValue.Append("</workshiftID>");
                        outValue.Append("<workshiftDate>");
                        outValue.Append(row["WORK_DATE"].ToString());
                        outValue.Append("</workshiftDate>");
                        outValue.Append("<workshiftClass>");
                        outValue.Append(row["CYCLE_ID"].ToString());
                        outValue.Append("</workshiftClass>");
                        outValue.Append("<numTotal>");
                        // numTotal comes from the TOTLE column and numRemain from LIMIT. The
                        // values are passed through as text, with no arithmetic.
                        outValue.Append(row["TOTLE"].ToString());
                        outValue.Append("</numTotal>");
                        outValue.Append("<numRemain>");
                        outValue.Append(row["LIMIT"].ToString());
                        outValue.Append("</numRemain>");
                        outValue.Append("<workshiftStatus>");
                        outValue.Append(row["WATCH_SCHEDULE"].ToString());
                        outValue.Append("</workshiftStatus>");
                        outValue.Append("<workshiftStatusName>");
                        outValue.Append("0");
                        outValue.Append("</workshiftStatusName>");
                        #endregion
                        outValue.Append("</schedule>");
                    }
                }
            }
            outValue.Append("</scheduleList>");
            outValue.Append("</interface>"); 
            #endregion

            //添加错误日志
            AddErrorLog(inValue, outValue.ToString(), "", "getDocInfoWithscheduledByDeptId", "100102获取科室排班医生");

            return outValue.ToString();
        }
        #endregion

        #region 根据科室Id和doctorId，获取出诊信息
        /// <summary>
        /// 根据科室Id和doctorId，获取出诊信息
        /// </summary>
        public string getDocInfoWithscheduledByDeptIdAndDocId(string inValue)
        {
            //函数返回值
            StringBuilder outValue = new StringBuilder();            
            //科室Id
            string deptId = "";
            //医生Id           
            string doctorId = "";            
            //开始时间
            DateTime startDateTime = new DateTime();
            //结束时间
            DateTime endDateTime = new DateTime();

            #region 解析
            XmlDocument xmlDoc = new XmlDocument();
            xmlDoc.XmlResolver = null;
            DataSet ds;
            try
            {
                xmlDoc.LoadXml(inValue);
                deptId = xmlDoc.SelectSingleNode("/interface/args/departmentCode").InnerText;
                doctorId = xmlDoc.SelectSingleNode("/interface/args/doctorCode").InnerText;
                startDateTime = Convert.ToDateTime(xmlDoc.SelectSingleNode("/interface/args/startDateTime").InnerText);
                endDateTime = Convert.ToDateTime(xmlDoc.SelectSingleNode("/interface/args/endDateTime").InnerText);
            }
            catch (Exception ex)
            {
                throw new Exception("输入参数错误！" + ex.Message);
            }
            #endregion

            // The whole department schedule for the date range is loaded, and the doctor filter is
            // then applied in memory rather than in the query.
            ds = getDocInfoWithscheduledByDeptId(deptId, startDateTime,endDateTime);

            DataTable dt = null;
            if (ds != null && ds.Tables.Count > 0)
            {
                if (ds.Tables[0] != null && ds.Tables[0].Rows.Count > 0)
                {
                    // Single quotes are doubled to keep the code inside the Select string literal.
                    // For example, a doctorCode of O'N becomes USER_CODE ='O''N'.
                    DataRow[] drNew = ds.Tables[0].Select("USER_CODE ='" + doctorId.Replace("'", "''") + "'");
                    if (drNew.Count() > 0)
                    {
                        // CopyToDataTable throws an InvalidOperationException on an empty row set,
                        // so the Count check is needed. When nothing matches, dt stays null and
                        // the reply has an empty scheduleList.
                        dt = drNew.CopyToDataTable();
                    }
                }
            }

            #region 返回结果集
            outValue.Append("<?xml version=\"1.0\" encoding=\"" + Encoding.UTF8.BodyName + "\" ?>");
            outValue.Append("<interface>");
            outValue.Append("<code>0</code><message>成功</message>");
            outValue.Append("<scheduleList>");
            // The rows here hold the same columns as the department query, so this block emits the
            // same <schedule> layout as getDocInfoWithscheduledByDeptId, limited to one doctor.
            if (dt != null && dt.Rows.Count > 0)
            {

                //循环查询出的排班
                foreach (DataRow row in dt.Rows)
                {
                    outValue.Append("<schedule>");
                    outValue.Append("<departmentCode>");
                    outValue.Append(row["DEPT_CODE"].ToString());
                    outValue.Append("</departmentCode>");
                    outValue.Append("<departmentName>");
                    outValue.Append(SecurityElement.Escape(row["DEPT_NAME"].ToString()));
                    outValue.Append("</departmentName>");
                    outValue.Append("<departmentLocation>");
                    outValue.Append(SecurityElement.Escape(row["DEPT_ADDRESS"].ToString()));
                    outValue.Append("</departmentLocation>");
                    outValue.Append("<memo>");
                    outValue.Append(SecurityElement.Escape(row["MEMO"].ToString()));
                    outValue.Append("</memo>");
                    #region 排班信息
                    outValue.Append("<doctorCode>");
                    outValue.Append(row["USER_CODE"].ToString());
                    outValue.Append("</doctorCode>");
                    outValue.Append("<doctorName>");
                    outValue.Append(SecurityElement.Escape(row["UESR_NAME"].ToString()));
                    outValue.Append("</doctorName>");
                    outValue.Append("<doctorSex>");
                    outValue.Append(row["SEX_ID"].ToString());
                    outValue.Append("</doctorSex>");
                    outValue.Append("<doctorTitle>");
                    outValue.Append(SecurityElement.Escape(row["POST_TITLE_NAME"].ToString()));
                    outValue.Append("</doctorTitle>");
                    outValue.Append("<doctorIntroduction>");
                    outValue.Append(SecurityElement.Escape(row["DOC_DESCRIPTION"].ToString()));
                    outValue.Append("</doctorIntroduction>");
                    outValue.Append("<isExpert>");
                    outValue.Append("");
                    outValue.Append("</isExpert>");                    
                    outValue.Append("<registerType>");
                    outValue.Append(row["REGISTER_CLASS_ID"].ToString());
                    outValue.Append("</registerType>");
                    outValue.Append("<registerTypeName>");
                    outValue.Append(SecurityElement.Escape(row["REGISTER_CLASS_NAME"].ToString()));
                    outValue.Append("</registerTypeName>");
                    outValue.Append("<registerFee>");
                    outValue.Append(row["PRICE_FIRST"].ToString());
                    outValue.Append("</registerFee>");
                    outValue.Append("<fee>");
                    outValue.Append("0");
                    outValue.Append("</fee>");
                    outValue.Append("<workshiftID>");
                    outValue.Append(row["WATCH_SCHEDULE_ID"].ToString());
                    outValue.Append("</workshiftID>");
                    outValue.Append("<workshiftDate>");
                    outValue.Append(row["WORK_DATE"].ToString());
                    outValue.Append("</workshiftDate>");
                    outValue.Append("<workshiftClass>");
                    outValue.Append(row["CYCLE_ID"].ToString());
                    outValue.Append("</workshiftClass>");
                    outValue.Append("<numTotal>");
                    outValue.Append(row["TOTLE"].ToString());
                    outValue.Append("</numTotal>");
                    outValue.Append("<numRemain>");
                    outValue.Append(row["LIMIT"].ToString());
                    outValue.Append("</numRemain>");
                    outValue.Append("<workshiftStatus>");
                    outValue.Append(row["WATCH_SCHEDULE"].ToString());
                    outValue.Append("</workshiftStatus>");
                    outValue.Append("<workshiftStatusName>");
                    outValue.Append("0");
                    outValue.Append("</workshiftStatusName>");
                    #endregion
                    outValue.Append("</schedule>");
                }
            }
            outValue.Append("</scheduleList>");
            outValue.Append("</interface>");
            #endregion

            //添加错误日志
            AddErrorLog(inValue, outValue.ToString(), "", "getDocInfoWithscheduledByDeptIdAndDocId", "100103获取医生排班信息");

            return outValue.ToString();
        }
        #endregion

        #region 预约
        /// <summary>
        /// 预约
        /// </summary>
        public string appointment(string inValue)
        {
            //函数返回值
            StringBuilder outValue = new StringBuilder();
            XmlDocument xmlDoc = new XmlDocument();
            xmlDoc.XmlResolver = null;
            string inputValue = "";
            // patInfo collects everything the registration call at the end needs: card, identity
            // and contact data, the resolved HIS department and doctor, the register type and
            // source, and the appointment time.
            Model.AppointmentRegister.RegisterInfo patInfo = new Model.AppointmentRegister.RegisterInfo();
            string hospitalCode = "";
            string hospitalName = "";
            string deptCode = "";
            string deptName = "";
            string deptLocation = "";
            string docCode = "";
            string docName = "";
            string isExpert = "";
            string feeDes = "";
            string workshiftID = "";
            string workshiftDate = "";
            string workshiftClass = "";
            string timePointID = "";            
            string visitSeriesNum = "";
            string syntDepartmentId = "";
            string syntDoctorId = "";

            #region 解析患者入参
            try
            {
                // Everything from here through the time-slot lookup runs inside one try. Any
                // missing node, bad number, short split or lookup failure is reported as an
                // input-parameter error.
                xmlDoc.LoadXml(inValue);

                hospitalCode = xmlDoc.SelectSingleNode("/interface/args/hospitalCode").InnerText;

                Common.HospitalBL hosBll = new Common.HospitalBL(this.hisDataObj);
                // All hospitals are loaded with an empty filter and matched in memory, and the
                // first matching row supplies the name. An unknown hospitalCode is not an error;
                // it just leaves hospitalName empty in the reply.
                DataSet dsHos = hosBll.GetHospitalList("");
                if (dsHos != null && dsHos.Tables.Count > 0)
                {
                    if (dsHos.Tables[0] != null && dsHos.Tables[0].Rows.Count > 0)
                    {
                        DataRow[] rHos = dsHos.Tables[0].Select("HOSPITAL_CODE = '" + hospitalCode.Replace("'", "''") + "'");
                        if (rHos.Count() > 0)
                        {                            
                            hospitalName = rHos[0]["HOSPITAL_NAME"].ToString();
                        }
                    }
                }

                //就诊卡号
                patInfo.RegisterCardId = xmlDoc.SelectSingleNode("/interface/args/accountId").InnerText;
                //身份证号
                patInfo.IdCard = xmlDoc.SelectSingleNode("/interface/args/identityCardNum").InnerText;
                //真时姓名
                patInfo.RegisterName = xmlDoc.SelectSingleNode("/interface/args/name").InnerText;
                //性别             
                patInfo.RegisterSex = (xmlDoc.SelectSingleNode("/interface/args/sex").InnerText == "男") ? "1" : "0";
                //出生日期
                patInfo.RegisterBirth = xmlDoc.SelectSingleNode("/interface/args/birthDate").InnerText;
                //联系电话
                patInfo.RegisterHomePhone = xmlDoc.SelectSingleNode("/interface/args/PhoneNum").InnerText;
                //手机
                patInfo.AppointorMobile = xmlDoc.SelectSingleNode("/interface/args/MobilePhoneNum").InnerText;
                //联系地址
                patInfo.RegisterAddress = xmlDoc.SelectSingleNode("/interface/args/Address").InnerText;
                //科室信息
                deptCode = xmlDoc.SelectSingleNode("/interface/args/departmentCode").InnerText;
                //医生信息
                docCode = xmlDoc.SelectSingleNode("/interface/args/doctorCode").InnerText;
                //根据平台科室ID获取 HIS科室ID
                Common.DEPT.DepartmentBL bllDeptment = new Common.DEPT.DepartmentBL(this.hisDataObj);
                // GetDeptNameByCode must return at least three comma-separated parts: the HIS
                // department id, the name and the location. With fewer parts, the index access
                // throws and is reported as an input error.
                string deptInfo = bllDeptment.GetDeptNameByCode(deptCode);
                syntDepartmentId = deptInfo.Split(',')[0];
                deptName = deptInfo.Split(',')[1];
                deptLocation = deptInfo.Split(',')[2];
                //根据平台医生ID获取 HIS医生ID
                ZYARSDAL.ServiceForWisdomHealth.IServiceForWisdomHealthDAL wisDAL = base.GetDALInstance<ZYARSDAL.ServiceForWisdomHealth.IServiceForWisdomHealthDAL>();
                // The platform doctor code is resolved within the HIS department found above. The
                // reply must hold at least the HIS doctor id and the name, separated by a comma.
                // This GetDALInstance call is the only one in the file made without this.transfer.
                string docInfo = wisDAL.SelectDocIdByUserSysId(docCode, syntDepartmentId);
                syntDoctorId = docInfo.Split(',')[0];
                docName = docInfo.Split(',')[1];

                patInfo.DeptId = syntDepartmentId;
                patInfo.DocId = syntDoctorId;

                timePointID = xmlDoc.SelectSingleNode("/interface/args/timePointID").InnerText;                
                AppointmentDeptInfoBll bllApptDeptInfo = new AppointmentDeptInfoBll(this.hisDataObj);
                // The time is resolved in two steps. First, the requested timePointID (which must
                // parse as a decimal) gives the slot's TimeDian. Then GetAppointmentTimeFirst
                // looks for this doctor's first slot at that TimeDian on the requested
                // registDateTime, and its result replaces appTime.
                Model.AppointmentRegister.AppointmentTime appTime = bllApptDeptInfo.GetAppointmentTime(Convert.ToDecimal(timePointID));
                appTime = bllApptDeptInfo.GetAppointmentTimeFirst(syntDoctorId, appTime.TimeDian, xmlDoc.SelectSingleNode("/interface/args/registDateTime").InnerText);
                if (appTime == null)
                {
                    // This throw sits inside the try, so the caller sees it as
                    // 输入参数错误！号源已无，请选择其他时间！.
                    throw new Exception("号源已无，请选择其他时间！");
                }

                // int.Parse throws on empty or non-numeric registerType or registerFrom, and the
                // catch reports it as an input error.
                patInfo.AppointTypeId = int.Parse(xmlDoc.SelectSingleNode("/interface/args/registerType").InnerText);
                // The date is taken from registDateTime and the clock time from the resolved slot.
                // For example, a TimeDian of 09:16:00 gives that day at 09:16:00, and the next
                // line stores RegisterTime as "09-16-00", with hyphens rather than colons.
                patInfo.RegisterTime2 = DateTime.Parse(DateTime.Parse(xmlDoc.SelectSingleNode("/interface/args/registDateTime").InnerText).ToString("yyyy-MM-dd") + " " + appTime.TimeDian);
                patInfo.RegisterTime = patInfo.RegisterTime2.ToString("HH-mm-ss");
                patInfo.AppointmentSource = int.Parse(xmlDoc.SelectSingleNode("/interface/args/registerFrom").InnerText);
                //挂号费 
                feeDes = xmlDoc.SelectSingleNode("/interface/args/fee").InnerText;
                //排班ID
                workshiftID = xmlDoc.SelectSingleNode("/interface/args/workshiftID").InnerText;
                //出诊日期
                workshiftDate = xmlDoc.SelectSingleNode("/interface/args/workshiftDate").InnerText;
                //班次
                workshiftClass = xmlDoc.SelectSingleNode("/interface/args/workshiftClass").InnerText;               
                //就诊序号
                visitSeriesNum = xmlDoc.SelectSingleNode("/interface/args/visitSeriesNum").InnerText;
                // TimeDianId comes from the slot that GetAppointmentTimeFirst chose. That slot may
                // not be the one whose id the request sent, and the reply still echoes the
                // request's timePointID.
                patInfo.TimeDianId = appTime.AutoId.ToString();
            }
            catch (Exception ex)
            {
                throw new Exception("输入参数错误！" + ex.Message);
            }
            #endregion

            IXRANOR.ARS.FPatInfo bll = new IXRANOR.ARS.FPatInfo(this.hisDataObj);

            #region 登记 或 修改数据
            // A non-empty accountId selects the card-holder registration path, and an empty one
            // selects the path without a card. Both paths receive the same patInfo and the same
            // two trailing arguments.
            if (patInfo.RegisterCardId != "")//如果传递了卡号
            {
                //挂号
                inputValue = bll.InsertPatInfoForHasCard(patInfo, "0", "");
            }
            else//如果没有传递卡号
            {
                //挂号
                inputValue = bll.InsertPatInfoForUnHasCard(patInfo, "0", "");
            }
            // The registration result must be exactly two parts split by '|', with a first part
            // other than "0". For example, "1|12345" passes and returns 12345 as
            // hisRegisterSeriesNum, while "0|x" or text with no '|' throws 预约失败！. That exception
            // carries no prefix and skips the log.
            string[] arr = inputValue.Split('|');
            if (arr.Length != 2 || arr[0] == "0")
            {
                throw new Exception("预约失败！");
            }            
            #endregion

            #region 返回的业务
            outValue.Append("<?xml version=\"1.0\" encoding=\"" + Encoding.UTF8.BodyName + "\" ?>");
            outValue.Append("<interface>");
            outValue.Append("<code>0</code><message>成功</message>");
            // Code fields are echoed from the request as received, while the names looked up from
            // the database are escaped. registerType is written from the parsed integer, so any
            // leading zeros in the request are lost.
            outValue.Append("<hospitalCode>").Append(hospitalCode).Append("</hospitalCode>");
            outValue.Append("<hospitalName>").Append(SecurityElement.Escape(hospitalName)).Append("</hospitalName>");
            outValue.Append("<departmentCode>").Append(deptCode).Append("</departmentCode>");
            outValue.Append("<departmentName>").Append(SecurityElement.Escape(deptName)).Append("</departmentName>");
            outValue.Append("<departmentLocation>").Append(SecurityElement.Escape(deptLocation)).Append("</departmentLocation>");
            outValue.Append("<doctorCode>").Append(docCode).Append("</doctorCode>");
            outValue.Append("<doctorName>").Append(SecurityElement.Escape(docName)).Append("</doctorName>");
            outValue.Append("<isExpert>").Append(isExpert).Append("</isExpert>");
            outValue.Append("<registerType>").Append(patInfo.AppointTypeId).Append("</registerType>");
            outValue.Append("<registerFee>").Append(feeDes).Append("</registerFee>");
            outValue.Append("<workshiftDate>").Append(workshiftDate).Append("</workshiftDate>");
            outValue.Append("<workshiftClass>").Append(workshiftClass).Append("</workshiftClass>");
            outValue.Append("<timePointID>").Append(timePointID).Append("</timePointID>");
            outValue.Append("<visitSeriesNum>").Append(visitSeriesNum).Append("</visitSeriesNum>");
            // timePointDesc and the planned visit start and end are always empty in this reply;
            // isExpert above also stays empty because nothing assigns it.
            outValue.Append("<timePointDesc>").Append("").Append("</timePointDesc>");
            outValue.Append("<PlanVisitTimeStart>").Append("").Append("</PlanVisitTimeStart>");
            outValue.Append("<PlanVisitTimeEnd>").Append("").Append("</PlanVisitTimeEnd>");
            outValue.Append("<hisRegisterSeriesNum>").Append(arr[1]).Append("</hisRegisterSeriesNum>");            
            outValue.Append("</interface>");            
            #endregion
            //添加错误日志
            AddErrorLog(inValue, outValue.ToString(), "", "appointment", "100105预约");

            return outValue.ToString();
        }
        #endregion        

        #region 获取医生的可用预约时间段
        /// <summary>
        /// 获取医生的可用预约时间段
        /// </summary>
        public string getDocTimeDianInfoCanUseDetails(string inValue)
        {
            StringBuilder outValue = new StringBuilder();

            //科室Id
            string deptId = "";
            //医生Id
            string docId = "";
            //出诊记录ID
            string workShiftId = "";

            #region 解析入参           
            XmlDocument xmlDoc = new XmlDocument();
            xmlDoc.XmlResolver = null;
            DataSet ds;            
            try
            {
                xmlDoc.LoadXml(inValue);
                deptId = xmlDoc.SelectSingleNode("/interface/args/departmentCode").InnerText;
                docId = xmlDoc.SelectSingleNode("/interface/args/doctorCode").InnerText;
                workShiftId = xmlDoc.SelectSingleNode("/interface/args/workshiftID").InnerText;
            }
            catch (Exception ex)
            {
                throw new Exception("输入参数错误！" + ex.Message);
            }
            #endregion

            ds = getDocInfoWithscheduledByWatchSchwduleId(workShiftId);

            DataTable dt = null;
            if (ds != null && ds.Tables.Count > 0)
            {
                if (ds.Tables[0] != null && ds.Tables[0].Rows.Count > 0)
                {
                    // The department filter is always applied. A doctorCode of "0" drops the
                    // doctor filter, so every doctor's rows in that schedule for the department
                    // are kept.
                    string selectStr = "DEPT_CODE='" + deptId.Replace("'", "''") + "'";
                    if (docId != "0")
                    {
                        selectStr += " AND USER_CODE ='" + docId.Replace("'", "''") + "'";
                    }
                    DataRow[] drNew = ds.Tables[0].Select(selectStr);
                    if (drNew.Count() > 0)
                    {
                        // As in the doctor query, the Count check avoids the exception
                        // CopyToDataTable raises on no rows. A null dt makes the reply carry
                        // neither schedules nor a timePointList.
                        dt = drNew.CopyToDataTable();
                    }
                }
            }

            #region 返回结果集
            outValue.Append("<?xml version=\"1.0\" encoding=\"" + Encoding.UTF8.BodyName + "\" ?>");
            outValue.Append("<interface>");
            outValue.Append("<code>0</code><message>成功</message>");            

            // systemDate is the anchor for building slots. It stays at the current time for
            // today's schedule, and below it is moved to the work date when the schedule is for
            // another day.
            DateTime systemDate = DateTime.Now;
            DataTable dtTimeTotal = new DataTable();
            dtTimeTotal.Columns.Add("beginTime");
            dtTimeTotal.Columns.Add("endTime");
            dtTimeTotal.Columns.Add("timePointID");
            int minute = systemDate.Minute;
            int hour = systemDate.Hour;            

            // The current minute is rounded up to the start of the next quarter hour plus one
            // minute. For example, :10 becomes :16, :30 becomes :31 and :45 becomes :46, while :50
            // becomes :01 of the next hour.
            if (minute <= 15) minute = 16;
            else if (minute <= 30) minute = 31;
            else if (minute <= 45) minute = 46;
            else minute = 1;

            // The text "yyyy-MM-dd HH:" plus the minute, such as "… 10:1", parses as 10:01. The
            // hour is added only in the :01 case, so 10:50 gives 11:01. At 23:50 this reaches
            // 00:01 the next day, and the slot loop below then adds nothing for a same-day
            // schedule.
            DateTime bTime = DateTime.Parse(systemDate.ToString("yyyy-MM-dd HH:") + minute.ToString()).AddHours(minute == 1 ? 1 : 0);
            DateTime eTime = bTime.AddMinutes(15);
            if (dt != null && dt.Rows.Count > 0)
            {
                #region 上下午
                // Only the first row's WORK_DATE is compared with today. When it differs, slots
                // start at 00:01 on that work date instead of at the rounded current time.
                if (DateTime.Parse(dt.Rows[0]["WORK_DATE"].ToString()).ToString("yyyy-MM-dd") != systemDate.ToString("yyyy-MM-dd") )
                {
                    bTime = DateTime.Parse(DateTime.Parse(dt.Rows[0]["WORK_DATE"].ToString()).ToString("yyyy-MM-dd") + " 00:01");
                    eTime = bTime.AddMinutes(15);
                    systemDate = bTime;
                }

                // Slots are 15 minutes long and are generated until the start time crosses into
                // the next day. Each end is shown one minute early, so the slots read 09:16–09:30,
                // 09:31–09:45 and so on. A full day from 00:01 gives 96 slots, the last being
                // 23:46–00:00.
                while (bTime.ToString("yyyy-MM-dd") == systemDate.ToString("yyyy-MM-dd"))
                {
                    // The "-1" in timePointID is only a placeholder in this table. The IDs written
                    // to the reply come from the matching availability rows instead.
                    dtTimeTotal.Rows.Add(new string[] { bTime.ToString("HH:mm"), eTime.AddMinutes(-1).ToString("HH:mm"), "-1" });
                    bTime = eTime;
                    eTime = bTime.AddMinutes(15);
                } 
                #endregion

                //循环排班数据                  
                foreach (DataRow row in dt.Rows)
                {
                    // One <schedule> element is written per filtered row, in the same layout as
                    // the other schedule queries, before the time-point list.
                    outValue.Append("<schedule>");
                    outValue.Append("<departmentCode>");
                    outValue.Append(row["DEPT_CODE"].ToString());
                    outValue.Append("</departmentCode>");
                    outValue.Append("<departmentName>");
                    outValue.Append(SecurityElement.Escape(row["DEPT_NAME"].ToString()));
                    outValue.Append("</departmentName>");
                    outValue.Append("<departmentLocation>");
                    outValue.Append(SecurityElement.Escape(row["DEPT_ADDRESS"].ToString()));
                    outValue.Append("</departmentLocation>");
                    outValue.Append("<memo>");
                    outValue.Append(SecurityElement.Escape(row["MEMO"].ToString()));
                    outValue.Append("</memo>");
                    #region 排班信息
                    outValue.Append("<doctorCode>");
                    outValue.Append(row["USER_CODE"].ToString());
                    outValue.Append("</doctorCode>");
                    outValue.Append("<doctorName>");
                    outValue.Append(SecurityElement.Escape(row["UESR_NAME"].ToString()));
                    outValue.Append("</doctorName>");
                    outValue.Append("<doctorSex>");
                    outValue.Append(row["SEX_ID"].ToString());
                    outValue.Append("</doctorSex>");
                    outValue.Append("<doctorTitle>");
                    outValue.Append(SecurityElement.Escape(row["POST_TITLE_NAME"].ToString()));
                    outValue.Append("</doctorTitle>");
                    outValue.Append("<doctorIntroduction>");
                    outValue.Append(SecurityElement.Escape(row["DOC_DESCRIPTION"].ToString()));
                    outValue.Append("</doctorIntroduction>");
                    outValue.Append("<isExpert>");
                    outValue.Append("");
                    outValue.Append("</isExpert>");                    
                    outValue.Append("<registerType>");
                    outValue.Append(row["REGISTER_CLASS_ID"].ToString());
                    outValue.Append("</registerType>");
                    outValue.Append("<registerTypeName>");
                    outValue.Append(SecurityElement.Escape(row["REGISTER_CLASS_NAME"].ToString()));
                    outValue.Append("</registerTypeName>");
                    outValue.Append("<registerFee>");
                    outValue.Append(row["PRICE_FIRST"].ToString());
                    outValue.Append("</registerFee>");
                    outValue.Append("<fee>");
                    outValue.Append("0");
                    outValue.Append("</fee>");
                    outValue.Append("<workshiftID>");
                    outValue.Append(row["WATCH_SCHEDULE_ID"].ToString());
                    outValue.Append("</workshiftID>");
                    outValue.Append("<workshiftDate>");
                    outValue.Append(row["WORK_DATE"].ToString());
                    outValue.Append("</workshiftDate>");
                    outValue.Append("<workshiftClass>");
                    outValue.Append(row["CYCLE_ID"].ToString());
                    outValue.Append("</workshiftClass>");
                    outValue.Append("<numTotal>");
                    outValue.Append(row["TOTLE"].ToString());
                    outValue.Append("</numTotal>");
                    outValue.Append("<numRemain>");
                    outValue.Append(row["LIMIT"].ToString());
                    outValue.Append("</numRemain>");
                    outValue.Append("<workshiftStatus>");
                    outValue.Append(row["WATCH_SCHEDULE"].ToString());
                    outValue.Append("</workshiftStatus>");
                    outValue.Append("<workshiftStatusName>");
                    outValue.Append("0");
                    outValue.Append("</workshiftStatusName>");
                    #endregion
                    outValue.Append("</schedule>");
                }

                //循环时间段 查询号源
                outValue.Append("<timePointList>");
                // The department object is built with systemDate, which is the work date at 00:01
                // when the schedule is not for today, or else the current time.
                Common.DEPT.DepartmentBL bll = new Common.DEPT.DepartmentBL(new ZYUtilTools.HISDataObj(systemDate));
                DataSet dsNew = bll.GetAppointTimesCanUse(workShiftId);
                // Only Tables[0] is checked. When it has no rows, an empty <timePointList/> is
                // written.
                if (dsNew.Tables[0] != null && dsNew.Tables[0].Rows.Count > 0)
                {
                    int twelveTime = 0;
                    for (int i = 0; i < dtTimeTotal.Rows.Count;i++ )
                    {
                        if (dtTimeTotal.Rows[i]["endTime"].ToString() == "12:00")
                            twelveTime = 0;
                        // Both ends of the window are inclusive, and matches are sorted by
                        // TIME_DIAN. For the 09:16–09:30 slot, the range is 09:16:00 to 09:30:00,
                        // dr[0] is the earliest available point in it, and disNo is the number of
                        // points that matched.
                        DataRow[] dr = dsNew.Tables[0].Select("TIME_DIAN >= '" + dtTimeTotal.Rows[i]["beginTime"].ToString()
                            + ":00' and TIME_DIAN<='" + dtTimeTotal.Rows[i]["endTime"].ToString()
                            + ":00'", "TIME_DIAN");
                        if (dr.Length > 0)
                        {
                            outValue.Append("<timePoint>");
                            outValue.Append("<timePointID>").Append(dr[0]["AUTO_ID"].ToString()).Append("</timePointID>");
                            outValue.Append("<visitSeriesNum>").Append("").Append("</visitSeriesNum>");
                            outValue.Append("<timePointDesc>").Append("").Append("</timePointDesc>");
                            outValue.Append("<PlanVisitTimeStart>").Append(dtTimeTotal.Rows[i]["beginTime"].ToString()).Append("</PlanVisitTimeStart>");
                            outValue.Append("<PlanVisitTimeEnd>").Append(dtTimeTotal.Rows[i]["endTime"].ToString()).Append("</PlanVisitTimeEnd>");
                            outValue.Append("<disNo>").Append(dr.Length).Append("</disNo>");
                            outValue.Append("</timePoint>");
                        }
                        else
                        {
                            // Slots with no availability are removed from the table. Decrementing
                            // i makes the next pass look at the row that moved into this index, so
                            // no slot is skipped.
                            dtTimeTotal.Rows.RemoveAt(i);
                            i--;
                        }
                    }
                }
                // The time-point list is closed inside the block that runs when schedule rows
                // exist, so a request with no matching schedule has no timePointList element at
                // all.
                outValue.Append("</timePointList>");
            }


            outValue.Append("</interface>");
            #endregion

            //添加错误日志
            AddErrorLog(inValue, outValue.ToString(), "", "getDocTimeDianInfoCanUseDetails", "100104获取号源详情");
            return outValue.ToString();
        }
        #endregion

        #region 排队叫号查询
        /// <summary>
        /// 排队叫号查询
        /// </summary>
        public string GetMzQueue(string inValue)
        {
            //挂号系统流水号
            string hisRegisterSeriesNum = "";          
            //身份证号
            string inIdCard = "";

            //函数返回值
            StringBuilder outValue = new StringBuilder();
            XmlDocument xmlDoc = new XmlDocument();
            xmlDoc.XmlResolver = null;
            Model.AppointmentRegister.RegisterInfo patInfo = new Model.AppointmentRegister.RegisterInfo();

            #region 解析卡信息
            try
            {
                xmlDoc.LoadXml(inValue);

                // hisRegisterSeriesNum must be present, or the parse fails, but the queue lookup
                // below uses only the identity card number.
                hisRegisterSeriesNum = xmlDoc.SelectSingleNode("/interface/args/hisRegisterSeriesNum").InnerText;
                inIdCard = xmlDoc.SelectSingleNode("/interface/args/identityCardNum").InnerText;

            }
            catch (Exception ex)
            {
                throw new Exception("输入参数错误！" + ex.Message);
            }
            #endregion

            IXRANOR.ARS.FPatInfo bll = new IXRANOR.ARS.FPatInfo(this.hisDataObj);

            DataSet dsQueue = null;

            ZYARSDAL.ServiceForWisdomHealth.IServiceForWisdomHealthDAL dalFlow = base.GetDALInstance<ZYARSDAL.ServiceForWisdomHealth.IServiceForWisdomHealthDAL>(this.transfer);

            // An empty identity card number is rejected here, outside the parse try, with the same
            // message but no second prefix.
            if (inIdCard != "")
            {
                dsQueue = dalFlow.selectMzQueueByRegsiterId(inIdCard);
            }
            else
            {
                throw new Exception("输入参数错误！");
            }

            // A null DataSet or zero rows in the first table is reported as 未排队！. This is an
            // exception, not a reply, so nothing is logged.
            if (dsQueue == null || dsQueue.Tables[0].Rows.Count == 0)
            {
                throw new Exception("未排队！");
            }

            outValue.Append("<?xml version=\"1.0\" encoding=\"" + Encoding.UTF8.BodyName + "\" ?>");
            outValue.Append("<interface>");
            outValue.Append("<code>0</code><message>成功</message>");            
            outValue.Append("<listQueue>");
            for (int i = 0; i < dsQueue.Tables[0].Rows.Count; i++)
            {
                outValue.Append("<Queue>");
                // Row values are appended as objects, so a DBNull column gives empty text. These
                // values are written without escaping, unlike the schedule replies.
                outValue.Append("<hisRegisterSeriesNum>").Append(dsQueue.Tables[0].Rows[i]["REGISTER_ID"]).Append("</hisRegisterSeriesNum>");
                outValue.Append("<departmentCode>").Append(dsQueue.Tables[0].Rows[i]["DEPT_ID"]).Append("</departmentCode>");
                outValue.Append("<departmentName>").Append(dsQueue.Tables[0].Rows[i]["DEPT_NAME"]).Append("</departmentName>");
                outValue.Append("<doctorCode>").Append(dsQueue.Tables[0].Rows[i]["USER_CODE"]).Append("</doctorCode>");
                outValue.Append("<doctorName>").Append(dsQueue.Tables[0].Rows[i]["UESR_NAME"]).Append("</doctorName>");
                outValue.Append("<visitDate>").Append(dsQueue.Tables[0].Rows[i]["CREATE_TIME"]).Append("</visitDate>");
                outValue.Append("<workshiftClass>").Append("").Append("</workshiftClass>");
                outValue.Append("<no>").Append(dsQueue.Tables[0].Rows[i]["ORDER_NO_SHOW"]).Append("</no>");
                string scheduleStatus = "";
                // Only the call-status codes 0, 1, 2 and 7 have labels. Any other code gives an
                // empty scheduleStatus.
                switch (dsQueue.Tables[0].Rows[i]["CALL_STATUS"].ToString())
                {
                    case "0":
                        scheduleStatus = "未叫号";
                        break;
                    case "1":
                        scheduleStatus = "已叫号";
                        break;
                    case "2":
                        scheduleStatus = "等待叫号";
                        break;
                    case "7":
                        scheduleStatus = "过号";
                        break;
                }
                outValue.Append("<scheduleStatus>").Append(scheduleStatus).Append("</scheduleStatus>");
                // Each queue row triggers a separate DAL query for the number currently being
                // called. The query is keyed by the row's department, register class and
                // DOC_SYS_ID, so n rows mean n extra queries.
                string currNo = dalFlow.selectMzQueueCurrNo(dsQueue.Tables[0].Rows[i]["DEPT_ID"].ToString(), dsQueue.Tables[0].Rows[i]["REGISTER_CLASS_ID"].ToString(), dsQueue.Tables[0].Rows[i]["DOC_SYS_ID"].ToString());
                outValue.Append("<currentNum>" + currNo + "</currentNum>");
                // countInFront is always empty.
                outValue.Append("<countInFront></countInFront>");
                outValue.Append("</Queue>");
            }
            outValue.Append("</listQueue>");
            outValue.Append("</interface>");

            //添加错误日志
            AddErrorLog(inValue, outValue.ToString(), "", "GetMzQueue", "100109排队叫号查询");

            return outValue.ToString();
        }
        #endregion

        #region 取消预约
        /// <summary>
        /// 取消预约
        /// </summary>
        public string cancelAppointment(string inValue)
        {
            //函数返回值
            StringBuilder outValue = new StringBuilder();
            XmlDocument xmlDoc = new XmlDocument();
            xmlDoc.XmlResolver = null;
            //HIS挂号系统号源流水号
            string hisRegisterSeriesNum = "";

            #region 解析卡信息
            try
            {
                xmlDoc.LoadXml(inValue);

                hisRegisterSeriesNum = xmlDoc.SelectSingleNode("/interface/args/hisRegisterSeriesNum").InnerText;
                // This throw happens inside the try, so the catch wraps it again and the final
                // message carries the 输入参数错误！ prefix twice.
                if (hisRegisterSeriesNum == "")
                {
                    throw new Exception("输入参数错误！");
                }
            }
            catch (Exception ex)
            {
                throw new Exception("输入参数错误！" + ex.Message);
            }
            #endregion

            // The status value "1" is what this cancellation writes through UpdateAppoint. Any
            // failure detail comes back through errMsg by reference.
            string register_statue = "1";
            string errMsg = "";
            Model.AppointmentRegister.RegisterInfo patInfo = new Model.AppointmentRegister.RegisterInfo();
            // This object is built with the current time rather than the instance's hisDataObj.
            PatAppointmentInfoBll appInfoBll = new PatAppointmentInfoBll(new ZYUtilTools.HISDataObj(DateTime.Now));
            bool flag = appInfoBll.UpdateAppoint(hisRegisterSeriesNum, register_statue, ref  errMsg, "", "");

            #region 返回的业务
            outValue.Append("<?xml version=\"1.0\" encoding=\"" + Encoding.UTF8.BodyName + "\" ?>");
            outValue.Append("<interface>");
            // Unlike the other entry points, a failed update is not thrown. It returns code 1 with
            // the error text, and the reply is still logged.
            if (flag)
            {
                outValue.Append("<code>0</code><message>成功</message>");
            }
            else
            {
                outValue.Append("<code>1</code><message>失败 " + errMsg + "</message>");
            }
            outValue.Append("</interface>");
            #endregion

            //添加错误日志
            AddErrorLog(inValue, outValue.ToString(), "", "cancelAppointment", "100107取消预挂号");

            return outValue.ToString();
        }
        #endregion
       

        #region 添加日志记录
        /// <summary>
        /// 添加日志记录
        /// </summary>
        /// <param name="inValue">服务入参</param>
        /// <param name="outValue">服务出参</param>
        /// <param name="operId">操作人Id</param>
        /// <param name="methodName">调用业务名称</param>
        /// <param name="remark">备注</param>
        public void AddErrorLog(string inValue, string outValue, string operId, string methodName, string remark)
        {
            // Despite the name, every entry point that reaches its end calls this after a
            // successful reply, as does cancelAppointment when the update fails, so the log holds
            // normal traffic too. Every caller in this class passes an empty operId, and a new DAL
            // instance is fetched on each call.
            ZYARSDAL.ServiceForWisdomHealth.IServiceForWisdomHealthDAL dalFlow = base.GetDALInstance<ZYARSDAL.ServiceForWisdomHealth.IServiceForWisdomHealthDAL>(this.transfer);
            dalFlow.InsertServiceLog(inValue, outValue, operId, methodName, remark);
        }
        #endregion
    }
}

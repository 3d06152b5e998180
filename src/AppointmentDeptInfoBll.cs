/*
 * Handles the business side of appointment departments, clinic time slots, department types,
 * department messages and the window of bookable dates, mostly by forwarding each call to a
 * data-access object. Most methods get an IDeptInfo through GetDALInstance with the inherited
 * transfer, while GetAppointmentTime and GetAppointmentTimeFirst build AppointmentDeptInfoDalMssql
 * directly. Only a few methods add logic of their own: InsertDeptInfo and UpdateDeptInfoForInsert
 * set the model's Invalid and TypeId to 0, SelectTimeByWorkTime renders open slots as HTML radio
 * buttons, and GetOutWatch works out the bookable date window from AppointmentTimeLimit settings.
 * GetAppointmentRegisterRealInfo takes the date list that GetOutWatch fills and queries across its
 * full span. The class declares no fields, so no state is kept between calls beyond what the base
 * class holds.
 */
using Common;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text;
using System.Web;
using System.Xml;
using ZYARSDAL;
using ZYARSDAL.ARS;
using ZYHISModel;
using ZYUtilTools;

namespace IXRANOR
{
    /// <summary>
    /// Every GetDALInstance call in this class passes the inherited transfer, so which constructor
    /// was used decides what each DAL instance receives.
    /// </summary>
    public class AppointmentDeptInfoBll : AbstractBLL
    {
        /// <summary>
        /// 不继承
        /// </summary>
        public AppointmentDeptInfoBll(HISDataObj hisDataObj) : base(hisDataObj) { }

        /// <summary>
        /// 继承
        /// </summary>
        /// <param name="transfer"></param>
        public AppointmentDeptInfoBll(ITransfer transfer, HISDataObj hisDataObj) : base(transfer, hisDataObj) { }
        /// <summary>
        /// 插入预约科室信息
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        public bool InsertDeptInfo(Model.AppointmentRegister.AppointmentDeptInfo model)
        {
            // The initial true is never returned, because flag always takes the DAL's result.
            bool flag = true;
            //默认开启预约
            model.Invalid = 0;
            // Invalid and TypeId are overwritten whatever the caller put in the model, so a
            // department is always inserted with both set to 0.
            model.TypeId = 0;

            IDeptInfo dal = GetDALInstance<IDeptInfo>(transfer);
            flag = dal.InsertDeptInfo(model);
            return flag;
        }

        /// <summary>
        /// 插入预约门诊信息
        /// </summary>
        /// <param name="model"></param>
        /// <param name="strOnOrOff"></param>
        /// <returns></returns>
        public bool InsertTime(Model.AppointmentRegister.AppointmentTime model, string strOnOrOff)
        {
            // strOnOrOff is passed through unchanged, and this layer does not check its value.
            IDeptInfo dal = GetDALInstance<IDeptInfo>(transfer);
            return dal.InsertTime(model, strOnOrOff);
        }

        /// <summary>
        /// 修改的时候获取预约门诊的信息
        /// </summary>
        /// <param name="autoId"></param>
        /// <returns></returns>
        public Model.AppointmentRegister.AppointmentTime GetAppointmentTime(decimal autoId)
        {
            // This DAL is built directly rather than through GetDALInstance, so the lookup does
            // not use the transfer or hisDataObj given to the constructor.
            ZYARSDAL.ARS.AppointmentDeptInfoDalMssql dal = new ZYARSDAL.ARS.AppointmentDeptInfoDalMssql();
            return dal.SelectAppointmentTime(autoId);
        }
        /// <summary>
        /// 获取某天某时段的门诊是否停诊
        /// </summary>
        /// <param name="userSysId"></param>
        /// <param name="dian"></param>
        /// <param name="regiserDate">具体日期</param>
        /// <returns></returns>
        public Model.AppointmentRegister.AppointmentTime GetAppointmentTimeFirst(string userSysId, string dian, string regiserDate)
        {
            // This uses the same direct construction as GetAppointmentTime. userSysId, dian and
            // the date string reach the DAL unparsed, so their format is whatever that DAL method
            // expects.
            ZYARSDAL.ARS.AppointmentDeptInfoDalMssql dal = new ZYARSDAL.ARS.AppointmentDeptInfoDalMssql();
            return dal.GetAppointmentTimeFirst(userSysId, dian, regiserDate);
        }


        /// <summary>
        /// 删除科室信息
        /// </summary>
        /// <param name="deptId"></param>
        /// <returns></returns>
        public bool DeleteDeptInfo(string deptId)
        {
            // Deletion is handed over entirely, and the bool is the DAL's result; nothing here
            // checks that deptId exists.
            IDeptInfo dal = GetDALInstance<IDeptInfo>(transfer);
            return dal.DeleteDeptInfo(deptId);
        }

        /// <summary>
        /// 查询所有的科室信息
        /// </summary>
        /// <returns></returns>
        public DataTable SelectDeptInfo()
        {
            IDeptInfo dal = GetDALInstance<IDeptInfo>(transfer);
            // Only the first table of the returned DataSet is used, and indexing Tables[0] throws
            // if the DataSet has no tables.
            return dal.SelectDeptInfo().Tables[0];
        }

        /// <summary>
        /// 查询所有的科室信息(通过新建方法是为了获取HospitalId
        /// </summary>
        /// <returns></returns>
        public int selectDeptAreaID()
        {
            IDeptInfo dal = GetDALInstance<IDeptInfo>(transfer);
            return dal.selectDeptAreaID();
        }
        /// <summary>
        /// 查询所属科室
        /// </summary>
        /// <param name="hospitalId"></param>
        /// <param name="parentDeptId"></param>
        /// <param name="flagSpecial"></param>
        /// <returns></returns>
        public DataSet SelectDeptInfoByHospitalId(string hospitalId, int parentDeptId, int flagSpecial)
        {
            IDeptInfo dal = GetDALInstance<IDeptInfo>(transfer);
            // parentDeptId and flagSpecial go to the DAL untouched, so the filtering they select
            // happens there.
            return dal.SelectDeptInfoByHospitalId(hospitalId, parentDeptId, flagSpecial);
        }

        /// <summary>
        /// 查询指定的科室
        /// </summary>
        /// <param name="deptId"></param>
        /// <returns></returns>
        public DataSet SelectDeptInfo(string deptId)
        {
            IDeptInfo dal = GetDALInstance<IDeptInfo>(transfer);
            // Unlike the parameterless overload, this one returns the whole DataSet rather than
            // its first table.
            return dal.SelectDeptInfo(deptId);
        }

        /// <summary>
        /// 查询所有科室信息
        /// </summary>
        /// <param name="deptId"></param>
        /// <returns></returns>
        public DataSet SelectAllDeptInfo(string deptId)
        {
            IDeptInfo dal = GetDALInstance<IDeptInfo>(transfer);
            return dal.SelectAllDeptInfo(deptId);
        }
        /// <summary>
        /// 查询时间段，搜索条件包含科室，医生。
        /// </summary>
        /// <param name="deptId"></param>
        /// <param name="docId"></param>
        /// <returns></returns>
        public DataTable SelectTime(string deptId, string docId)
        {
            IDeptInfo dal = GetDALInstance<IDeptInfo>(transfer);
            // SelectTime is the only method here that copies hisDataObj onto the DAL, and it does
            // so before the query runs.
            dal.HisDataObj = hisDataObj;
            return dal.SelectTime(deptId, docId).Tables[0];
        }
        /// <summary>
        /// 修改号源时间状态
        /// </summary>
        /// <param name="autoId"></param>
        /// <returns></returns>
        public bool UpdateTime(int autoId)
        {
            IDeptInfo dal = GetDALInstance<IDeptInfo>(transfer);
            // autoId is an int here, while other slot methods take strings or decimals, so callers
            // must convert first.
            return dal.UpdateTime(autoId);
        }

        #region "时间段与门诊查询"
        /// <summary>
        /// 查询时间段，搜索条件包含科室，医生。
        /// </summary>
        /// <param name="workTime"></param>
        /// <param name="docId"></param>
        /// <param name="currentDate"></param>
        /// <returns></returns>
        public string SelectTimeByWorkTime(string workTime, string docId, string currentDate)
        {
            // whereCase holds a SQL condition picked below and handed to the DAL together with the
            // doctor and the date.
            string whereCase;
            // currentDate is parsed by Convert.ToDateTime and reformatted as yyyy-MM-dd, which
            // drops any time part. The result both filters the slots and prefixes each slot's
            // TIME_DIAN when bookings are counted.
            string dateDian = Convert.ToDateTime(currentDate).ToString("yyyy-MM-dd");
            StringBuilder tStr = new StringBuilder();
            // Two DALs are used: IRealAppoint for booking counts and IDeptInfo for the slot rows.
            IRealAppoint dalRealAppoint = GetDALInstance<IRealAppoint>(transfer);
            IDeptInfo dal = GetDALInstance<IDeptInfo>(transfer);
            // Only the second character of workTime picks the half-day: "0" selects morning and
            // any other character selects afternoon, so workTime needs at least two characters.
            if (workTime.Substring(1, 1) == "0")
            {
                // The boundary is inclusive on the morning side, so a slot at exactly 12:00:00 is
                // listed under 上午.
                whereCase = " AND TIME_DIAN<='12:00:00'";
                tStr.Append("<h2>上午</h2>");
            }
            else
            {
                whereCase = "  AND TIME_DIAN>'12:00:00'";
                tStr.Append("<h2>下午</h2>");
            }
            // Only the first table is read, and each row must carry the TIME_DIAN, AUTO_ID and
            // TIME_DESCRIPTION columns used in the HTML below.
            DataTable dt = dal.SelectTimeByWorkTime(whereCase, docId, dateDian).Tables[0];
            int iCurrentAppointment = 0;
            int iMaxAppointment = 0;
            foreach (DataRow di in dt.Rows)
            {
                // Bookings for this doctor at this exact slot are counted with a key made of
                // dateDian, a space and TIME_DIAN, e.g. dateDian followed by " 08:30:00". The
                // number is read from the myCount column of the first row.
                iCurrentAppointment = Convert.ToInt32(dalRealAppoint.CountForDocAndTime(docId, dateDian + " " + di["TIME_DIAN"]).Tables[0].Rows[0]["myCount"]);
                // The per-doctor cap comes from the APPOINTMENT_COUNT column returned by DocCount.
                // It is read again for every row even though it depends only on docId.
                iMaxAppointment = Convert.ToInt32(dalRealAppoint.DocCount(docId).Tables[0].Rows[0]["APPOINTMENT_COUNT"]);
                // A slot is shown only while bookings are strictly below the cap: with a cap of
                // 20, a slot with 19 bookings is shown and one with 20 is hidden.
                if (iCurrentAppointment < iMaxAppointment)
                {
                    // Each open slot becomes a radio button named myTime whose value is TIME_DIAN
                    // and whose id is AUTO_ID, so the page can read either the time or the slot
                    // row id.
                    tStr.Append(" <input type='radio' name='myTime' value='" + di["TIME_DIAN"] + "' id='" + di["AUTO_ID"] + "'/> &nbsp " + di["TIME_DIAN"] + " &nbsp &nbsp " + di["TIME_DESCRIPTION"] + " <br/> ");
                }
            }
            // If no row passes the cap check, the result is just the half-day heading.
            return tStr.ToString();
        }

        /// <summary>
        /// 取得门诊信息完整列表
        /// </summary>
        /// <param name="deptId">门诊室</param>
        /// <param name="docClassId">类型</param>
        /// <param name="hospitalId">医院</param>
        /// <param name="listDate">输出列表信息（返回一周的日期字符串）</param>
        /// <returns>输出门诊信息列表</returns>
        public List<OutWatchScheduleNew> GetOutWatch(string deptId, string docClassId, string hospitalId, ref List<ListDateInfo> listDate)
        {
            // The empty list created here is replaced by the DAL result at the end.
            List<OutWatchScheduleNew> listOutWatch = new List<OutWatchScheduleNew>();
            // 是否可预约当天
            string appointmenthoursettingekey = ConfigARS.GetConfigValueForValue("AppointmentTimeLimit", "IsCanAppointToday");
            // An empty IsCanAppointToday setting counts as "0". Only the exact value "0" moves the
            // start to tomorrow, and any other value allows today.
            appointmenthoursettingekey = appointmenthoursettingekey == "" ? "0" : appointmenthoursettingekey;

            // Both dates are overwritten below. The window is half-open: BeginDate is included and
            // EndDate is excluded.
            DateTime BeginDate = new DateTime(), EndDate = new DateTime();

            // The start date comes from hisDataObj.DateTimeNow with its time stripped, whereas the
            // cutoff check below compares against DateTime.Now.
            BeginDate = hisDataObj.DateTimeNow.Date;
            if (appointmenthoursettingekey == "0")
            {
                BeginDate = BeginDate.AddDays(1);
            }
            string day = ConfigARS.GetConfigValueForValue("AppointmentTimeLimit", "DayNumCanAppointment");
            // An empty DayNumCanAppointment gives 7 days, and int.Parse throws on a non-numeric
            // value. Example: with today not bookable, BeginDate is today+1 and EndDate is
            // today+8, which is seven days.
            day = day == "" ? "7" : day;
            EndDate = BeginDate.AddDays(int.Parse(day));

            //预约截至时间
            string advanceplaybacktime = ConfigARS.GetConfigValueForValue("AppointmentTimeLimit", "AdvancePlaybackTime");
            // Convert.ToDateTime turns the AdvancePlaybackTime string into that time on the
            // current date. Once the clock has passed it, the window moves or grows by one day.
            if (!string.IsNullOrEmpty(advanceplaybacktime))
            {
                // "00:00:00" and "24:00:00" turn the cutoff off, leaving the window as already
                // computed.
                if (advanceplaybacktime != "00:00:00" && advanceplaybacktime != "24:00:00")
                {
                    if (DateTime.Now > Convert.ToDateTime(advanceplaybacktime))
                    {
                        // When today is already excluded, both ends shift. When today is allowed,
                        // only EndDate moves, so the window grows. Example: cutoff 17:00:00,
                        // checked at 18:00, IsCanAppointToday "1" and 7 days give today to
                        // today+8, which is eight days.
                        if (appointmenthoursettingekey == "0")
                        {
                            BeginDate = BeginDate.AddDays(1);
                        }
                        EndDate = EndDate.AddDays(1);
                    }
                }
            }
            else
            {
                // With no cutoff configured and today not bookable, both ends shift one more day,
                // e.g. today+2 to today+9 for 7 days; with today bookable nothing changes.
                if (appointmenthoursettingekey == "0")
                {
                    BeginDate = BeginDate.AddDays(1);
                    EndDate = EndDate.AddDays(1);
                }
            }

            // iDays counts the real window days, and iModDays counts the padding needed to round
            // the list up to whole weeks.
            int iDays = 0;
            int iModDays = 0;
            // 构建列表日期
            for (DateTime tempDate = BeginDate; tempDate < EndDate; tempDate = tempDate.AddDays(1))
            {
                // dateShow joins MM-dd and the current culture's day name with an underscore,
                // while dateStr keeps yyyy-MM-dd. Entries are appended to the caller's list, which
                // is not cleared here.
                listDate.Add(new ListDateInfo { dateShow = tempDate.ToString("MM-dd") + "_" + tempDate.ToString("dddd"), dateStr = tempDate.ToString("yyyy-MM-dd") });
                iDays++;
            }
            // For padding, 8 window days give 8 % 7 = 1, so 6 more dates starting at EndDate are
            // added for 14 in total; a 7-day window adds none.
            if (iDays % 7 != 0)
            {
                iModDays = (7 - iDays % 7);
                for (int i = 0; i < iModDays; i++)
                {
                    listDate.Add(new ListDateInfo { dateShow = EndDate.AddDays(i).ToString("MM-dd") + "_" + EndDate.AddDays(i).ToString("dddd"), dateStr = EndDate.AddDays(i).ToString("yyyy-MM-dd") });
                }
            }

            // The DAL receives BeginDate and EndDate, not the padded range that listDate covers.
            IDeptInfo dal = GetDALInstance<IDeptInfo>(transfer);
            listOutWatch = dal.SelectOutWatch(deptId, BeginDate, EndDate, docClassId, hospitalId);

            return listOutWatch;
        }
        #endregion

        #region 取得科室列表信息

        /// <summary>
        /// 取得科室列表信息
        /// </summary>
        /// <param name="hosId"></param>
        /// <returns></returns>
        public DataSet SelecDeptInfoByHosId(string hosId)
        {
            // hosId is forwarded unchanged to SelectDeptByHosId.
            IDeptInfo dal = GetDALInstance<IDeptInfo>(transfer);
            return dal.SelectDeptByHosId(hosId);
        }

        #endregion

        #region 插入除插入之外需要把删除的信息刷新过来
        /// <summary>
        /// 插入预约科室信息
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        public bool UpdateDeptInfoForInsert(Model.AppointmentRegister.AppointmentDeptInfo model)
        {
            //默认开启预约
            model.Invalid = 0;
            // The model gets the same Invalid and TypeId values of 0 as in InsertDeptInfo, but it
            // goes to UpdateDeptInfoForInsert, so the update path also always writes both as 0.
            model.TypeId = 0;
            IDeptInfo dal = GetDALInstance<IDeptInfo>(transfer);
            return dal.UpdateDeptInfoForInsert(model);

        }
        #endregion

        #region 查询诊室实时信息
        /// <summary>
        /// 实时查询科室信息
        /// </summary>
        /// <param name="HospitalId">医院ID</param>
        /// <param name="date">开始时间</param>
        ///  <param name="dateEnd">结束时间</param>
        /// <returns></returns>
        public DataSet GetCanAppointmentDepts(string HospitalId, DateTime date, DateTime dateEnd)
        {
            IDeptInfo dal = GetDALInstance<IDeptInfo>(transfer);
            // Both bounds reach the DAL as DateTime values, and how the end bound is treated is
            // decided there.
            return dal.SelectCanAppointmentDepts(HospitalId, date, dateEnd);

        }
        #endregion

        #region 查询医生实时信息
        /// <summary>
        /// 实时查询医生信息
        /// </summary>
        /// <param name="HospitalId">医院ID</param>
        /// <param name="date">开始时间</param>
        ///  <param name="dateEnd">结束时间</param>
        /// <returns></returns>
        public DataSet GetCanAppointmentDocs(string HospitalId, DateTime date, DateTime dateEnd)
        {
            IDeptInfo dal = GetDALInstance<IDeptInfo>(transfer);
            // Takes the same arguments as GetCanAppointmentDepts but calls the doctor query
            // instead.
            return dal.SelectCanAppointmentDocs(HospitalId, date, dateEnd);

        }
        #endregion

        #region 查询预约记录信息
        /// <summary>
        /// 查询预约记录信息
        /// </summary>
        /// <param name="HospitalId">医院ID</param>
        /// <param name="DeptId">门诊室ID</param>
        /// <param name="DocId">医生ID</param>
        /// <param name="dateBegin">查询开始时间</param>
        /// <param name="dateEnd">查询截止时间</param>
        /// <returns></returns>
        public DataSet GetAppRecord(string HospitalId, string DeptId, string DocId, DateTime dateBegin, DateTime dateEnd, bool isAll)
        {
            IDeptInfo dal = GetDALInstance<IDeptInfo>(transfer);
            // isAll is forwarded unchanged along with the hospital, department, doctor and date
            // range.
            return dal.SelectAppRecord(HospitalId, DeptId, DocId, dateBegin, dateEnd, isAll);

        }
        #endregion

        #region 获取配置参数
        /// <summary>
        /// Returns the XmlDocument built by SelectConfig. Nothing is cached, so each call creates a
        /// new DAL and queries again.
        /// </summary>
        public XmlDocument GetConfig(string TableName, string ConfigName)
        {
            IDeptInfo dal = GetDALInstance<IDeptInfo>(transfer);
            return dal.SelectConfig(TableName, ConfigName);
        }
        #endregion

        /// <summary>
        /// 根据门诊Id查询医生数据
        /// </summary>
        /// <param name="OutWatchId">门诊ID</param>
        /// <returns></returns>
        public DataSet QueryNumbers(string OutWatchId)
        {
            IDeptInfo dal = GetDALInstance<IDeptInfo>(transfer);
            // OutWatchId is passed to SelectNumbers as a string, with no parsing here.
            return dal.SelectNumbers(OutWatchId);
        }

        #region "诊区查询"
        /// <summary>
        /// 查询诊区信息
        /// </summary>
        /// <param name="hospitalId"></param>
        /// <returns></returns>
        public DataSet SelectDeptClass(string hospitalId)
        {
            IDeptInfo dal = GetDALInstance<IDeptInfo>(transfer);
            return dal.SelectDeptClass(hospitalId);
        }

        /// <summary>
        /// 查询诊区信息
        /// </summary>
        /// <param name="hospitalId"></param>
        /// <param name="deptClassId"></param>
        /// <param name="sDate"></param>
        /// <param name="eDate"></param>
        /// <param name="deptId"></param>
        /// <returns></returns>
        public DataSet QueryOutWatchByDeptClass(string hospitalId, string deptClassId, string sDate, string eDate, string deptId)
        {
            IDeptInfo dal = GetDALInstance<IDeptInfo>(transfer);

            // sDate and eDate arrive as strings and are not parsed here, so date format checking
            // is left to the DAL.
            return dal.QueryOutWatchByDeptClass(hospitalId, deptClassId, sDate, eDate, deptId);
        }
        #endregion

        #region "科室查询"
        public DataSet selectDept()
        {
            IDeptInfo dal = GetDALInstance<IDeptInfo>(transfer);

            // Takes no filter and returns the DAL's DataSet as is.
            return dal.selectDept();
        }
        #endregion

        #region "科室信息修改"
        /// <summary>
        /// 修改科室内容信息
        /// </summary>
        /// <param name="deptId"></param>
        /// <param name="deptName"></param>
        /// <param name="content"></param>
        /// <param name="deptType"></param>
        /// <param name="TriageName"></param>
        /// <param name="deptAliasName"></param>
        /// <returns></returns>
        public bool updateDeptInfoById(string deptId, string deptName, string content, string deptType, string TriageName, string deptAliasName)
        {
            IDeptInfo dal = GetDALInstance<IDeptInfo>(transfer);

            // All six values are forwarded in parameter order, and the bool reports the DAL's
            // outcome.
            return dal.updateDeptInfoById(deptId, deptName, content, deptType, TriageName, deptAliasName);
        }
        #endregion

        #region "号源时间修改，插入数据"
        /// <summary>
        /// 查询门诊表指定id数据
        /// </summary>
        /// <param name="timeId"></param>
        /// <returns></returns>
        public DataSet SelectTimeInfo(string timeId)
        {
            IDeptInfo dal = GetDALInstance<IDeptInfo>(transfer);

            // timeId stays a string here, unlike the int autoId taken by UpdateTime.
            return dal.SelectTimeInfo(timeId);
        }

        /// <summary>
        /// 号源时间修改
        /// </summary>
        /// <param name="timeId"></param>
        /// <param name="timeDian"></param>
        /// <param name="deptId"></param>
        /// <param name="content"></param>
        /// <param name="firstOrNot"></param>
        /// <param name="strOnOrOff"></param>
        /// <returns></returns>
        public bool updateTimeInfoById(string timeId, string timeDian, string deptId, string content, string firstOrNot, string strOnOrOff)
        {
            IDeptInfo dal = GetDALInstance<IDeptInfo>(transfer);
            // firstOrNot and strOnOrOff are passed as strings with no check of their values.
            return dal.updateTimeInfoById(timeId, timeDian, deptId, content, firstOrNot, strOnOrOff);
        }

        /// <summary>
        /// 检查时间段是否存在
        /// </summary>
        /// <param name="timeDian"></param>
        /// <param name="deptId"></param>
        /// <param name="docId"></param>
        /// <returns></returns>
        public DataSet checkDian(string timeDian, string deptId, string docId)
        {
            IDeptInfo dal = GetDALInstance<IDeptInfo>(transfer);
            //是否只挂指定科室时间段
            string IsTimes = ConfigARS.GetConfigValueForValue("AppointmentTimeLimit", "OnlyDeptTimesDeptIdList");
            // An empty OnlyDeptTimesDeptIdList setting becomes "0". Any other value is forwarded
            // as is, as checkDian's fourth argument alongside the slot, department and doctor.
            IsTimes = IsTimes == "" ? "0" : IsTimes;

            return dal.checkDian(timeDian, deptId, docId, IsTimes);
        }

        /// <summary>
        /// 更新首诊复诊状态
        /// </summary>
        /// <param name="autoId"></param>
        /// <param name="firstOrNot"></param>
        /// <returns></returns>
        public bool updateFirstOrNot(string autoId, string firstOrNot)
        {
            IDeptInfo dal = GetDALInstance<IDeptInfo>(transfer);
            // Both ids are strings and go to the DAL unvalidated.
            return dal.updateFirstOrNot(autoId, firstOrNot);
        }

        #endregion

        #region "科室名称维护"
        /// <summary>
        /// 查询所有的科室信息
        /// </summary>
        /// <returns></returns>
        public DataTable SelectDeptTypeInfo()
        {
            IDeptInfo dal = GetDALInstance<IDeptInfo>(transfer);
            // Both SelectDeptTypeInfo overloads return only Tables[0] of the DAL result; this one
            // takes no filter.
            return dal.SelectDeptTypeInfo().Tables[0];
        }

        /// <summary>
        /// 查询所有的科室信息
        /// </summary>
        /// <returns></returns>
        public DataTable SelectDeptTypeInfo(string deptTypeName)
        {
            IDeptInfo dal = GetDALInstance<IDeptInfo>(transfer);
            // deptTypeName is forwarded unchanged as the only filter.
            return dal.SelectDeptTypeInfo(deptTypeName).Tables[0];
        }


        /// <summary>
        /// 科室名称增加
        /// </summary>
        /// <returns></returns>
        public bool InsertDeptTypeInfo(string deptTypeName, string code, string fullCode)
        {
            IDeptInfo dal = GetDALInstance<IDeptInfo>(transfer);
            // code and fullCode are stored through the DAL exactly as given.
            return dal.InsertDeptTypeInfo(deptTypeName, code, fullCode);
        }

        /// <summary>
        /// 科室名称更新
        /// </summary>
        /// <returns></returns>
        public bool UpdateDeptTypeInfo(string deptTypeId, string deptTypeName, string code, string fullCode)
        {
            IDeptInfo dal = GetDALInstance<IDeptInfo>(transfer);
            // The id selects the row, and the other three values replace its fields through the
            // DAL.
            return dal.UpdateDeptTypeInfo(deptTypeId, deptTypeName, code, fullCode);
        }

        /// <summary>
        /// 科室名称删除
        /// </summary>
        /// <returns></returns>
        public bool DeleteDeptTypeInfo(string deptTypeId)
        {
            IDeptInfo dal = GetDALInstance<IDeptInfo>(transfer);
            // Returns the DAL's bool for the delete.
            return dal.DeleteDeptTypeInfo(deptTypeId);
        }
        #endregion

        #region "查询医院"
        /// <summary>
        /// 查询医院，管理员所有，其他角色只能查询与自己关联的健康医院
        /// </summary>
        /// <returns></returns>
        public DataSet GetAllHospital(string HospitalId)
        {
            IDeptInfo dal = GetDALInstance<IDeptInfo>(transfer);
            // HospitalId is handed to GetAllHospital unchanged; no role check is done in this
            // method.
            return dal.GetAllHospital(HospitalId);
        }
        #endregion

        #region "改变科室排序"
        /// <summary>
        /// Takes two department ids and hands both, in the order received, to ChangeDeptOrderNo.
        /// </summary>
        public bool ChangeDeptOrderNo(string deptId1, string deptId2)
        {
            IDeptInfo dal = GetDALInstance<IDeptInfo>(transfer);
            return dal.ChangeDeptOrderNo(deptId1, deptId2);
        }
        #endregion

        #region "改变科室类型排序"
        /// <summary>
        /// Same pattern as ChangeDeptOrderNo, applied to two department class ids.
        /// </summary>
        public bool ChangeDeptTypeOrderNo(string deptClassId1, string deptClassId2)
        {
            IDeptInfo dal = GetDALInstance<IDeptInfo>(transfer);
            return dal.ChangeDeptTypeOrderNo(deptClassId1, deptClassId2);
        }
        #endregion

        #region "根据科室类型Id查询"
        /// <summary>
        /// Returns a bool rather than rows, and what true means is decided by the DAL.
        /// </summary>
        public bool GetDpetInfoByDeptTypeId(string deptTypeId)
        {
            IDeptInfo dal = GetDALInstance<IDeptInfo>(transfer);
            return dal.GetDpetInfoByDeptTypeId(deptTypeId);
        }

        /// <summary>
        /// Also returns only the DAL's bool for the given department id.
        /// </summary>
        public bool GetDocInfoByDeptId(string deptId)
        {
            IDeptInfo dal = GetDALInstance<IDeptInfo>(transfer);
            return dal.GetDocInfoByDeptId(deptId);
        }
        #endregion

        #region "根据预约类型Id查询"
        /// <summary>
        /// 根据预约类型Id查询
        /// </summary>
        /// <param name="deptClassId"></param>
        /// <returns></returns>
        public DataSet GetDpetInfoByDeptClassId(string deptClassId)
        {
            IDeptInfo dal = GetDALInstance<IDeptInfo>(transfer);
            // Unlike GetDpetInfoByDeptTypeId, this returns the DAL's DataSet rather than a bool.
            return dal.GetDpetInfoByDeptClassId(deptClassId);
        }
        #endregion

        #region "查询门诊实时信息"
        /// <summary>
        /// 查询门诊实时信息
        /// </summary>
        /// <param name="listDate">门诊日期</param>
        /// <returns>实时信息列表</returns>
        public List<Model.AppointmentRegisterRealInfo> GetAppointmentRegisterRealInfo(List<ListDateInfo> listDate, bool isOnly, string deptId)
        {
            IDeptInfo dal = GetDALInstance<IDeptInfo>(transfer);
            // listDate must be non-empty, since First() and Last() throw on an empty list. The end
            // passed is the day after the last entry, so a list from GetOutWatch is queried across
            // every listed day, padding included. Example: if the last dateStr is day D, the end
            // string is day D+1 in yyyy-MM-dd.
            return dal.SelectAppointmentRegisterRealInfo(listDate.First().dateStr, Convert.ToDateTime(listDate.Last().dateStr).AddDays(1).ToString("yyyy-MM-dd"), isOnly, deptId);
        }
        #endregion

        #region "查询所有的time记录，供程序计算时间使用"
        /// <summary>
        /// 查询所有的time记录，供程序计算时间使用
        /// </summary>
        /// <returns>time记录</returns>
        public List<Model.AppointmentRegister.AppointmentTime> GetAllTime(bool isOnly, string deptId)
        {
            IDeptInfo dal = GetDALInstance<IDeptInfo>(transfer);
            // Takes the same isOnly and deptId pair as GetAppointmentRegisterRealInfo and forwards
            // both unchanged.
            return dal.SelectAllTime(isOnly, deptId);
        }


        #endregion

        #region "查询预约类型"
        public DataSet SelectDocClass(string hospitalId)
        {
            IDeptInfo dal = GetDALInstance<IDeptInfo>(transfer);
            // hospitalId is forwarded unchanged.
            return dal.SelectDocClass(hospitalId);
        }
        #endregion

        #region "根据usersysId查询科室Id"
        /// <summary>
        /// Returns the DAL's string from GetDeptIdByUserSysId; the next method does the same lookup
        /// through SelectDeptIdByUserSysId.
        /// </summary>
        public string GetDeptIdByUserSysId(string UserSysId)
        {
            IDeptInfo dal = GetDALInstance<IDeptInfo>(transfer);
            return dal.GetDeptIdByUserSysId(UserSysId);
        }

        /// <summary>
        /// 为His提供的接口：根据操作员Id获取DeptId
        /// </summary>
        /// <param name="AppointmentOperator">操作员ID</param>
        /// <returns>科室ID</returns>
        public string SelectDeptIdByUserSysId(string AppointmentOperator)
        {
            IDeptInfo dal = GetDALInstance<IDeptInfo>(transfer);
            // The operator id goes to SelectDeptIdByUserSysId unchanged, and the DAL's string is
            // returned.
            return dal.SelectDeptIdByUserSysId(AppointmentOperator);
        }
        #endregion

        /// <summary>
        /// Returns only the first table of SelectDeptInfoList, which throws if the DataSet has no
        /// tables.
        /// </summary>
        public DataTable SelectDeptInfoList()
        {
            IDeptInfo dal = GetDALInstance<IDeptInfo>(transfer);
            return dal.SelectDeptInfoList().Tables[0];
        }

        #region "科室介绍信息"
        /// <summary>
        /// AddMessage and UpdateMessage take the same MessageCustomModel and both return the DAL's
        /// bool.
        /// </summary>
        public bool AddMessage(Model.MessageCustomModel model)
        {
            IDeptInfo dal = GetDALInstance<IDeptInfo>(transfer);
            return dal.AddMessage(model);
        }

        public DataSet SelectMessageByDeptId(string deptId)
        {
            IDeptInfo dal = GetDALInstance<IDeptInfo>(transfer);
            // Returns the DAL's DataSet for the department's messages.
            return dal.SelectMessageByDeptId(deptId);
        }

        /// <summary>
        /// Returns the DAL's bool for the department. A caller can check it before choosing between
        /// AddMessage and UpdateMessage.
        /// </summary>
        public bool IsHaveContentByDeptId(string deptId)
        {
            IDeptInfo dal = GetDALInstance<IDeptInfo>(transfer);
            return dal.IsHaveContentByDeptId(deptId);
        }

        public bool UpdateMessage(Model.MessageCustomModel model)
        {
            IDeptInfo dal = GetDALInstance<IDeptInfo>(transfer);
            // The model is forwarded as is, with no fields set here, unlike InsertDeptInfo.
            return dal.UpdateMessage(model);
        }
        #endregion
    }
}

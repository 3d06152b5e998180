/*
 * Sets out the department-side contract of appointment booking. Write members return bool; most
 * queries return a DataSet, while SelectAllTime, SelectOutWatch and
 * SelectAppointmentRegisterRealInfo return typed lists and SelectConfig returns an XmlDocument.
 * Date ranges arrive as DateTime in SelectOutWatch, SelectCanAppointmentDepts,
 * SelectCanAppointmentDocs and SelectAppRecord, but as strings in QueryOutWatchByDeptClass,
 * SelectTimeByWorkTime and SelectAppointmentRegisterRealInfo, so callers must format those strings
 * themselves.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Xml;
using Model;
using Model.AppointmentRegister;
using ZYHISModel;
using ZYUtilTools;

namespace ZYARSDAL.ARS
{
    /// <summary>
    /// 预约科室、科室类别、号源时间点、医院与科室短信模板
    /// </summary>
    public interface IDeptInfo
    {
        /// <summary>
        /// Exposed with a setter, so a caller can attach the HIS context to an implementation after
        /// it has been built.
        /// </summary>
        HISDataObj HisDataObj { get; set; }

        bool InsertDeptInfo(AppointmentDeptInfo model);

        bool UpdateDeptInfoForInsert(AppointmentDeptInfo model);

        bool DeleteDeptInfo(string deptId);

        DataSet SelectDeptInfo();

        DataSet SelectDeptInfo(string deptId);

        DataSet SelectAllDeptInfo(string deptId);

        /// <summary>
        /// parentDeptId and flagSpecial are ints, while most ids in this contract are strings.
        /// </summary>
        DataSet SelectDeptInfoByHospitalId(string hospitalId, int parentDeptId, int flagSpecial);

        DataSet SelectDeptByHosId(string hosId);

        DataSet SelectDeptInfoList();

        DataSet SelectDeptByCode(string deptCode);

        DataSet selectDept();

        int selectDeptAreaID();

        bool updateDeptInfoById(string deptId, string deptName, string content, string deptType, string triageName, string deptAliasName);

        bool ChangeDeptOrderNo(string deptId1, string deptId2);

        bool GetDocInfoByDeptId(string deptId);

        string GetDeptIdByUserSysId(string userSysId);

        string SelectDeptIdByUserSysId(string userSysId);

        DataSet SelectDeptClass(string hospitalId);

        DataSet SelectDeptTypeInfo();

        DataSet SelectDeptTypeInfo(string deptTypeName);

        bool InsertDeptTypeInfo(string deptTypeName, string code, string fullCode);

        bool UpdateDeptTypeInfo(string deptTypeId, string deptTypeName, string code, string fullCode);

        bool DeleteDeptTypeInfo(string deptTypeId);

        bool ChangeDeptTypeOrderNo(string deptClassId1, string deptClassId2);

        bool GetDpetInfoByDeptTypeId(string deptTypeId);

        DataSet GetDpetInfoByDeptClassId(string deptClassId);

        DataSet SelectDocClass(string hospitalId);

        DataSet GetAllHospital(string hospitalId);

        /// <summary>
        /// The on/off choice travels as the string strOnOrOff beside the model, as it does in
        /// updateTimeInfoById.
        /// </summary>
        bool InsertTime(AppointmentTime model, string strOnOrOff);

        DataSet SelectTime(string deptId, string docId);

        /// <summary>
        /// Takes the time row's id as an int, while SelectTimeInfo and updateFirstOrNot take their
        /// ids as strings.
        /// </summary>
        bool UpdateTime(int autoId);

        DataSet SelectTimeInfo(string timeId);

        bool updateTimeInfoById(string timeId, string timeDian, string deptId, string content, string firstOrNot, string strOnOrOff);

        bool updateFirstOrNot(string autoId, string firstOrNot);

        /// <summary>
        /// onlyDeptTimes is a string, as in SelectAppointTimesCanUse, not a bool.
        /// </summary>
        DataSet checkDian(string timeDian, string deptId, string docId, string onlyDeptTimes);

        DataSet SelectTimeByWorkTime(string whereCase, string docId, string date);

        DataSet SelectAppointTimesCanUse(string watchScheduleId, string onlyDeptTimes);

        List<AppointmentTime> SelectAllTime(bool isOnly, string deptId);

        List<OutWatchScheduleNew> SelectOutWatch(string deptId, DateTime beginDate, DateTime endDate, string docClassId, string hospitalId);

        DataSet QueryOutWatchByDeptClass(string hospitalId, string deptClassId, string sDate, string eDate, string deptId);

        DataSet SelectNumbers(string outWatchId);

        DataSet SelectCanAppointmentDepts(string hospitalId, DateTime date, DateTime dateEnd);

        DataSet SelectCanAppointmentDocs(string hospitalId, DateTime date, DateTime dateEnd);

        DataSet SelectAppRecord(string hospitalId, string deptId, string docId, DateTime dateBegin, DateTime dateEnd, bool isAll);

        List<AppointmentRegisterRealInfo> SelectAppointmentRegisterRealInfo(string startDate, string endDate, bool isOnly, string deptId);

        XmlDocument SelectConfig(string tableName, string configName);

        bool AddMessage(MessageCustomModel model);

        bool UpdateMessage(MessageCustomModel model);

        DataSet SelectMessageByDeptId(string deptId);

        bool IsHaveContentByDeptId(string deptId);
    }
}

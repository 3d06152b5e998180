/*
 * Business-layer wrapper for appointment data. Each public method gets an IAppointmentDal from the
 * base class using this.transfer and returns that DAL call's result unchanged. Only the
 * five-argument GetTimeDianIdByDeptId adds logic: it reads three configuration values and defaults
 * one of them before passing all of them on.
 */
using System;
using Common;
using ZYHISDAL.ARS;
using ZYUtilTools;
using ZYHISModel.OUT;
using IXRANOR.COMM;

namespace ZYHISBLLComm.ARS
{
    public class AppointmentBL:AbstractBLL
    {
        public AppointmentBL(HISDataObj hisDataObj)
            : base(hisDataObj)
        {

        }

        /// <summary>
        /// Passes an explicit transfer to the base class; every method below hands this.transfer to
        /// GetDALInstance.
        /// </summary>
        public AppointmentBL(ITransfer transfer, HISDataObj hisDataObj)
            : base(transfer, hisDataObj)
        {

        }
        public bool InsertPatInfoForUnHasCard(String appointmentId, String idCard, string name, string sex, string birth,
                                            string Pro, string address, string unit, string phone, string tel)
        {
            IAppointmentDal appPatDal = GetDALInstance<IAppointmentDal>(this.transfer);
            return appPatDal.InsertAppointmentNoCard(appointmentId, idCard, name, sex, birth,
                Pro, address, unit, phone, tel);
        }

        /// <summary>
        /// Overload without a doctor id. It forwards the raw arguments and reads no configuration,
        /// unlike the five-argument version.
        /// </summary>
        public string GetTimeDianIdByDeptId(string deptId,string startTimeDian,string endTimeDian,string date)
        {
            IAppointmentDal appPatDal = GetDALInstance<IAppointmentDal>(this.transfer);
            return appPatDal.selectTimeDianIdByDeptId(deptId, startTimeDian, endTimeDian, date); 
        }

        /// <summary>
        /// 根据约挂类别和科室名称获取时间点ID
        /// </summary>
        public string GetTimeDianIdByDeptId(string docId, string deptId, string startTimeDian, string endTimeDian, string date)
        {

            IAppointmentDal appPatDal = GetDALInstance<IAppointmentDal>(this.transfer);


            string appointmentTypes = IXRANOR.ConfigARS.GetConfigValueForValue("WatchSchedultConfig", "SetAppointmentLimitsByType");
            // A missing or empty SetAppointmentLimitsByType setting becomes "0", so the DAL never
            // receives null or empty for this value; an unset key yields "0".
            appointmentTypes = string.IsNullOrEmpty(appointmentTypes) ? "0" : appointmentTypes;
            // Unlike the value above, this value and AppointmentDocTime are passed on exactly as
            // read, so they may be null or empty.
            string onlyDeptTimesDeptIdList = IXRANOR.ConfigARS.GetConfigValueForValue("AppointmentTimeLimit", "OnlyDeptTimesDeptIdList"); //仅限本科室约挂的科室名单
            string appointmentDocTime = IXRANOR.ConfigARS.GetConfigValueForValue("AppointmentConfig", "AppointmentDocTime"); //给具体医生约挂的时间
            // The three configuration values follow the caller's arguments in this fixed order,
            // which must match the DAL signature.
            return appPatDal.selectTimeDianIdByDeptId(docId, deptId, startTimeDian, endTimeDian, date, appointmentTypes, onlyDeptTimesDeptIdList, appointmentDocTime);
        }
        /// <summary>
        /// Arguments go to the DAL in the same order, and its bool result is returned without
        /// further checks.
        /// </summary>
        public bool InsertRealCountForDoc(String appointmentId,String idCard,string docId,string appointmentDate,string startTime, string deptId, string appointmentSource, string timeDianId)
        {
            IAppointmentDal appPatDal = GetDALInstance<IAppointmentDal>(this.transfer);
            return appPatDal.InsertRealCountForDoc(appointmentId,idCard,docId,appointmentDate,startTime,deptId, appointmentSource,timeDianId);
        }


        /// <summary>
        /// 执行【入院】节点上的短信接口
        /// </summary>
        /// <param name="telPhone">已经脱敏过滤后的手机号</param>
        public string ExecInHospitalInsertAppointmentSMS(string SpExecInHospitalInsertAppointmentSMS, string telPhone , string message)
        {
            IAppointmentDal appPatDal = GetDALInstance<IAppointmentDal>(this.transfer);
            return appPatDal.ExecInHospitalInsertAppointmentSMS(SpExecInHospitalInsertAppointmentSMS, telPhone, message);
        }

        /// <summary>
        /// 根据院标获取医院代码
        /// </summary>
        public string GetHospitalIdByMark(string hospitalMark)
        {
            // Plain pass-through: the hospital mark goes to the DAL, and its string result is
            // returned as is.
            IAppointmentDal appPatDal = GetDALInstance<IAppointmentDal>(this.transfer);
            return appPatDal.GetHospitalIdByMark(hospitalMark);
        }
    }
}

/*
 * Appointment booking record. It carries the patient's identity, contacts and card, the booked
 * doctor, department and time point, the booking source and type, and who made the booking and for
 * which reason.
 */
using System;

namespace Model.AppointmentRegister
{
    /// <summary>
    /// 预约登记：RegisterTime2为就诊时刻，AppointTime为预约操作时刻，RegisterTime为出诊代码（星期与诊时）
    /// </summary>
    public class RegisterInfo
    {
        public int RegisterId { get; set; }

        public string RegisterName { get; set; }

        public string IdCard { get; set; }

        public string RegisterSex { get; set; }

        public string RegisterBirth { get; set; }

        public string RegisterPro { get; set; }

        public string RegisterAddress { get; set; }

        public string RegisterUnit { get; set; }

        public string RegisterMobile { get; set; }

        public string RegisterHomePhone { get; set; }

        public string RegisterCardId { get; set; }

        public string OutPatId { get; set; }

        public string AppointorMobile { get; set; }

        public string RelationShip { get; set; }

        public string DocId { get; set; }

        public string DeptId { get; set; }

        public string RegisterTime { get; set; }

        public DateTime RegisterTime2 { get; set; }

        public DateTime AppointTime { get; set; }

        public DateTime AppointTimeEnd { get; set; }

        public string TimeDian { get; set; }

        /// <summary>
        /// Id of the chosen time point, alongside its TimeDian text.
        /// </summary>
        public string TimeDianId { get; set; }

        public int AppointmentSource { get; set; }

        public int AppointTypeId { get; set; }

        public string aptReason { get; set; }

        public string AppointmentOperator { get; set; }

        public string MzOrZyAppointment { get; set; }
    }
}

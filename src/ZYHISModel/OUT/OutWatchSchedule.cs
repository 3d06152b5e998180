/*
 * Plain record of one planned clinic session, split by morning or afternoon. It holds the doctor,
 * department, date and separate registration and appointment limits. There are no checks, so
 * nothing ties DayOfWeek to WorkDate.
 */
using System;

namespace ZYHISModel.OUT
{
    /// <summary>
    /// 出诊计划（按上下午）
    /// </summary>
    public class OutWatchSchedule
    {
        public decimal WatchScheduleId { get; set; }

        public string HospitalId { get; set; }

        public string DeptId { get; set; }

        public string UserSysId { get; set; }

        public int RegisterTypeId { get; set; }

        public int RegistrationLimits { get; set; }

        public int AppointmentLimits { get; set; }

        public string DayOfWeek { get; set; }

        public string TimeDesc { get; set; }

        public DateTime WorkDate { get; set; }

        public DateTime CreateTime { get; set; }
    }
}

/*
 * Plain record of one planned clinic session, keyed by session time rather than half-day. Beside
 * the registration and appointment limits it adds a total limit and a cycle id. No code here keeps
 * TotalLimits equal to their sum or ties DayOfWeek to WorkDate.
 */
using System;

namespace ZYHISModel
{
    /// <summary>
    /// 出诊计划（按诊时）
    /// </summary>
    public class OutWatchScheduleNew
    {
        public decimal WatchScheduleId { get; set; }

        public string HospitalId { get; set; }

        public string DeptId { get; set; }

        public string UserSysId { get; set; }

        public int RegisterClassId { get; set; }

        public int RegistrationLimits { get; set; }

        public int AppointmentLimits { get; set; }

        public int TotalLimits { get; set; }

        public string DayOfWeek { get; set; }

        public decimal CycleId { get; set; }

        public DateTime WorkDate { get; set; }

        public int WatchSchedule { get; set; }

        public DateTime CreateTime { get; set; }
    }
}

/*
 * A doctor's stop-consultation record: the date, a StopAmPm value and an Invalid flag.
 */
using System;

namespace Model.AppointmentRegister
{
    /// <summary>
    /// 医生停诊信息
    /// </summary>
    public class DocStopSeeInfo
    {
        public string DocId { get; set; }

        public DateTime StopTime { get; set; }

        public int StopAmPm { get; set; }

        public int Invalid { get; set; }
    }
}

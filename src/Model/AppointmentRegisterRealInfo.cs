/*
 * One row of booking counts per doctor, day and session: WorkDate is "yyyy-MM-dd" text, and
 * RegisterCount counts bookings whose INVALID is not 1.
 */
namespace Model
{
    /// <summary>
    /// 门诊实时信息：医生某天某诊时的预约数
    /// </summary>
    public class AppointmentRegisterRealInfo
    {
        public string DocId { get; set; }

        public string DeptId { get; set; }

        public string WorkDate { get; set; }

        public decimal CycleId { get; set; }

        public int RegisterCount { get; set; }
    }
}

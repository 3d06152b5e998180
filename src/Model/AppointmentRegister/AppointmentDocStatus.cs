/*
 * A doctor's appointment status, with the daily booking limit in AppointmentCount.
 */
namespace Model.AppointmentRegister
{
    /// <summary>
    /// 医生预约状态与每日预约上限
    /// </summary>
    public class AppointmentDocStatus
    {
        public string DocId { get; set; }

        public int Status { get; set; }

        public int AppointmentCount { get; set; }
    }
}

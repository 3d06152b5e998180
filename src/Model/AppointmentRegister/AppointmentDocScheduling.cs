/*
 * Daily schedule entry for a doctor: a work time text and an Invalid flag.
 */
namespace Model.AppointmentRegister
{
    /// <summary>
    /// 医生日排班
    /// </summary>
    public class AppointmentDocScheduling
    {
        public string DocId { get; set; }

        public string WorkTime { get; set; }

        public int Invalid { get; set; }
    }
}

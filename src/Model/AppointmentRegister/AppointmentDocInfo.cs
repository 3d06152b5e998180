/*
 * Appointment doctor with department, two lookup codes and an Invalid flag; the department checks
 * count only doctors with Invalid 0.
 */
namespace Model.AppointmentRegister
{
    /// <summary>
    /// 预约医生
    /// </summary>
    public class AppointmentDocInfo
    {
        public string DocId { get; set; }

        public string DocName { get; set; }

        public string DeptId { get; set; }

        public string FullCode { get; set; }

        public string InputCode { get; set; }

        public int Invalid { get; set; }
    }
}

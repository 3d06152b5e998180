/*
 * Bookable time point as filled by the department data access class: TimeDian is "HH:mm:ss" text,
 * and DeptId or DocId "0" marks a shared point.
 */
namespace Model.AppointmentRegister
{
    /// <summary>
    /// 号源时间点
    /// </summary>
    public class AppointmentTime
    {
        public decimal AutoId { get; set; }

        public string TimeDian { get; set; }

        public string DeptId { get; set; }

        public string DocId { get; set; }

        public string TimeDescription { get; set; }

        public string FirstOrNot { get; set; }
    }
}

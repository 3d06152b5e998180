/*
 * Appointment department as written by the department insert and update statements; Invalid 1
 * marks it deleted, and 0 keeps it selectable.
 */
namespace Model.AppointmentRegister
{
    /// <summary>
    /// 预约科室
    /// </summary>
    public class AppointmentDeptInfo
    {
        public string DeptId { get; set; }

        public string DeptName { get; set; }

        public string HospitalId { get; set; }

        public string DeptClassId { get; set; }

        public int Invalid { get; set; }

        public int TypeId { get; set; }
    }
}

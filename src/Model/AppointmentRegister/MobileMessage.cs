/*
 * Values merged into a booking text message: patient code, name and sex, department, doctor, visit
 * time, hospital and department address, plus the ArsType code and the IsTriage flag.
 */
namespace Model.AppointmentRegister
{
    /// <summary>
    /// 预约短信的内容
    /// </summary>
    public class MobileMessage
    {
        public string OutPatCode { get; set; }

        public string OutPatName { get; set; }

        public string OutPatSex { get; set; }

        public string DeptName { get; set; }

        public string DocName { get; set; }

        public string RegisterTime { get; set; }

        public string HospitalName { get; set; }

        public string DeptAddress { get; set; }

        public int ArsType { get; set; }

        public bool IsTriage { get; set; }
    }
}

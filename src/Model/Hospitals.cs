/*
 * Hospital id and name, filled from the first matching row.
 */
namespace Model
{
    /// <summary>
    /// 医院
    /// </summary>
    public class Hospitals
    {
        public string HospitalId { get; set; }

        public string HospitalName { get; set; }
    }
}

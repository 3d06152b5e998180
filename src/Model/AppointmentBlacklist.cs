/*
 * Blacklist entry for appointment booking. It holds a person's ID number, phone and card with an
 * end date, and RegisterId is a comma-separated list of booking ids.
 */
using System;

namespace Model
{
    /// <summary>
    /// 预约挂号黑名单：RegisterId为引起列入的预约号（逗号分隔）
    /// </summary>
    public class AppointmentBlacklist
    {
        public decimal AutoId { get; set; }

        public string IDNumber { get; set; }

        public string Phone { get; set; }

        public string CardId { get; set; }

        public DateTime EndDate { get; set; }

        public string RegisterId { get; set; }
    }
}

/*
 * Outpatient with card: numeric patient, account and card ids, patient code, name, ID card number,
 * sex code and its name, and phone.
 */
namespace Model
{
    /// <summary>
    /// 门诊病人（有卡）
    /// </summary>
    public class OutPAT
    {
        public decimal OutPatId { get; set; }

        public string OutPatCode { get; set; }

        public string PatName { get; set; }

        public string PatIdcard { get; set; }

        public string Sex { get; set; }

        public string SexName { get; set; }

        public string Telphone { get; set; }

        public decimal PatAccountId { get; set; }

        public decimal OutCardId { get; set; }
    }
}

/*
 * One entry of a bookable-date list: two date strings.
 */
namespace ZYHISModel
{
    /// <summary>
    /// 可预约日期列表项
    /// </summary>
    public class ListDateInfo
    {
        public string dateShow { get; set; }

        public string dateStr { get; set; }
    }
}

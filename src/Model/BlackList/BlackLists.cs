/*
 * Blacklist rule on one item, typed by LimitType and LimitWay, with who created it and when, and
 * FlagInvalid with who invalidated it and when.
 */
using System;

namespace Model.BlackList
{
    /// <summary>
    /// 黑名单：限制项（LimitItem）按类型与方式限制
    /// </summary>
    public class BlackLists
    {
        public decimal AutoId { get; set; }

        public int LimitType { get; set; }

        public string LimitItem { get; set; }

        public int LimitWay { get; set; }

        public int FlagInvalid { get; set; }

        public DateTime CreateTime { get; set; }

        public string CreateOperator { get; set; }

        public DateTime InvalidTime { get; set; }

        public string InvalidOperator { get; set; }
    }
}

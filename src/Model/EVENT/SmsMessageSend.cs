/*
 * Log row for one sent text message: phone, text, creation time, source, sender IP, memos and the
 * booking id it belongs to.
 */
using System;

namespace Model.EVENT
{
    /// <summary>
    /// 短信发送记录
    /// </summary>
    public class SmsMessageSend
    {
        public string TelPhone { get; set; }

        public string SmsMessage { get; set; }

        public DateTime CreateTime { get; set; }

        public int Source { get; set; }

        public string Ip { get; set; }

        public string SysMemo { get; set; }

        public string Memo { get; set; }

        public string RegisterId { get; set; }
    }
}

/*
 * Types for the SMS gateway: a per-phone send log, the gateway's reply status, and a
 * success/failure result.
 */
using System;

namespace Model.SendMsg
{
    /// <summary>
    /// 短信网关的发送记录：CurrentState 1已发送、3超出当天条数未发送；SendType 1为验证码短信
    /// </summary>
    public class PhoneMsgSend
    {
        public string TelPhone { get; set; }

        public int SendType { get; set; }

        public DateTime SendDate { get; set; }

        public DateTime EditTime { get; set; }

        public int CurrentState { get; set; }

        public string ResultInfo { get; set; }
    }

    /// <summary>
    /// 短信网关的应答
    /// </summary>
    public class MsgJsonResult
    {
        public string Returnstatus { get; set; }
    }

    /// <summary>
    /// 短信发送结果
    /// </summary>
    public enum MsgResultEnum
    {
        /// <summary>
        /// Success is declared first, so it is the enum's default value 0.
        /// </summary>
        Success,
        Failure
    }
}

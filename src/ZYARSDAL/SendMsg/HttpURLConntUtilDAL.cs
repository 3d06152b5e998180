/*
 * Writes SMS gateway send records to PHONE_MSG_SEND and counts a number's successful sends within
 * time windows. GetConn inserts one record and reports whether a row was written. The three
 * counters share one private query that differs only in its time condition.
 */
using System;
using ADOFactory;
using Model.SendMsg;

namespace ZYARSDAL.SendMsg
{
    /// <summary>
    /// 短信网关的发送记录
    /// </summary>
    public class HttpURLConntUtilDAL : DataBase
    {
        public HttpURLConntUtilDAL()
            : base(null)
        { }

        public bool GetConn(PhoneMsgSend pm)
        {
            return ExecuteNonQuery("INSERT INTO PHONE_MSG_SEND(TEL_PHONE, SEND_TYPE, SEND_DATE, EDIT_TIME, CURRENT_STATE, RESULT_INFO) VALUES(@tel, @type, @sendDate, @editTime, @state, @result)",
                "@tel", pm.TelPhone, "@type", pm.SendType, "@sendDate", pm.SendDate, "@editTime", pm.EditTime, "@state", pm.CurrentState, "@result", pm.ResultInfo) > 0;
        }

        /// <summary>该号码最近一分钟已发送的条数</summary>
        public int GetSendCountByMinute(string phoneNo)
        {
            return Count(phoneNo, "SEND_DATE>=DATE_SUB(NOW(), INTERVAL 1 MINUTE)");
        }

        /// <summary>该号码最近一分钟已发送的验证码条数</summary>
        public int GetSendCodeByMinute(string phoneNo)
        {
            return Count(phoneNo, "SEND_TYPE=1 AND SEND_DATE>=DATE_SUB(NOW(), INTERVAL 1 MINUTE)");
        }

        /// <summary>该号码今天已发送的条数</summary>
        public int GetSendCountByDay(string phoneNo)
        {
            return Count(phoneNo, "SEND_DATE>=CURDATE()");
        }

        private int Count(string phoneNo, string when)
        {
            // Only rows with CURRENT_STATE=1 are counted. The when argument is a fixed SQL
            // fragment from the callers and is appended as text, while the phone number is bound
            // as a parameter. The day count starts at midnight, and the minute counts start at now
            // minus one minute.
            return Convert.ToInt32(ExecuteScalar("SELECT COUNT(*) FROM PHONE_MSG_SEND WHERE TEL_PHONE=@tel AND CURRENT_STATE=1 AND " + when, "@tel", phoneNo));
        }
    }
}

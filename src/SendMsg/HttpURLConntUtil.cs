/*
 * Sends a text message by posting a form-encoded string to an SMS platform URL and records the
 * outcome through HttpURLConntUtilDAL. It also offers per-phone checks of send counts per minute
 * and per day. GetConn only sends when a message record is supplied and the daily check passes. A
 * JSON reply with Returnstatus "Success" is stored with state 1, while going over the daily limit
 * stores state 3 without sending. Every other path, including exceptions, returns Failure without
 * storing anything.
 */
using System;
using System.Text;
using Newtonsoft.Json;
using System.IO;
using System.Net;
using Model.SendMsg;
using ZYARSDAL.SendMsg;
using ZYUtilTools;

namespace IXRANOR.SendMsg
{
    public class HttpURLConntUtil
    {
        /// <summary>
        /// 调用短信平台接口发送短信
        /// </summary>
        /// <param name="ConnectUrl"></param>
        /// <param name="param"></param>
        /// <param name="pm">短信发送的实体，传入时需要记录发送，不传时不记录</param>
        /// <returns></returns>
        public static MsgResultEnum GetConn(string ConnectUrl, string param, PhoneMsgSend pm)
        {
            //发送的各种时间，用今天作为数据库取数据的时间基准点
            ZYARSDAL.DB.DataBaseInfoDALMSSQL baseDB = new ZYARSDAL.DB.DataBaseInfoDALMSSQL();
            // With a null record nothing is sent or stored, and Failure is returned.
            if (pm != null) //发送给用户的短信
            {
                // The send date comes from the database clock, so records line up with
                // database-side time queries.
                pm.SendDate = baseDB.SelectDataBaseNow();
                //限制一天内发送的条数
                if (GetSendCountByDay(pm.TelPhone))
                {
                    string str = "";
                    try
                    {
                        HttpWebRequest httpWebRequest = (HttpWebRequest)WebRequest.Create(ConnectUrl);
                        httpWebRequest.Method = "Post";
                        httpWebRequest.ContentType = "application/x-www-form-urlencoded";

                        // The length is the UTF-8 byte count of the body, which matches the writer
                        // below, since StreamWriter defaults to UTF-8 without a byte order mark.
                        // Chinese text therefore counts more bytes than characters.
                        httpWebRequest.ContentLength = Encoding.UTF8.GetByteCount(param);

                        using (Stream stream = httpWebRequest.GetRequestStream())
                        {
                            using (StreamWriter writer = new StreamWriter(stream))
                            {
                                writer.Write(param);
                            }
                        }

                        HttpWebResponse response = (HttpWebResponse)httpWebRequest.GetResponse();

                        using (Stream stream = response.GetResponseStream())
                        {
                            using (StreamReader reader = new StreamReader(stream))
                            {
                                str = reader.ReadToEnd();
                            }
                        }

                        // A reply that does not parse to an object, or has any other status, falls
                        // through to Failure without a stored record.
                        MsgJsonResult msg = JsonConvert.DeserializeObject<MsgJsonResult>(str);
                        if (msg != null)
                        {
                            if (msg.Returnstatus == "Success")
                            {
                                //如果是发送用户的短信，记录发送记录
                                if (pm != null)
                                {
                                    HttpURLConntUtilDAL dal = new HttpURLConntUtilDAL();

                                    pm.ResultInfo = str;
                                    // State 1 marks a message the platform accepted; the raw reply
                                    // is kept in ResultInfo.
                                    pm.CurrentState = 1;
                                    pm.EditTime = baseDB.SelectDataBaseNow();
                                    dal.GetConn(pm);
                                }

                                return MsgResultEnum.Success;
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        // The log entry includes the URL and the full posted body alongside the
                        // exception.
                        ZYARSDAL.ErrorLog.AddErrorLog("HttpURLConntUtil.GetConn", ex + "||" + ConnectUrl + "||" + param, "HttpURLConntUtil.GetConn");
                    }
                }
                else
                {
                    HttpURLConntUtilDAL dal = new HttpURLConntUtilDAL();

                    pm.ResultInfo = "";
                    // State 3 marks a message that was over the daily limit or had an empty phone
                    // number, recorded without contacting the platform.
                    pm.CurrentState = 3;
                    pm.EditTime = baseDB.SelectDataBaseNow();
                    dal.GetConn(pm);
                }
            }

            return MsgResultEnum.Failure;
        }

        /// <summary>
        /// 判断一个手机号是不是一分钟内发送过
        /// </summary>
        /// <param name="phoneNo"></param>
        /// <returns></returns>
        public static bool GetSendCountByMinute(string phoneNo)
        {
            if (phoneNo != null && phoneNo != "")
            {
                HttpURLConntUtilDAL dal = new HttpURLConntUtilDAL();
                // Returns true only when the count for the number is zero, so true means the
                // number may be sent to; a null or empty number gives false.
                if (dal.GetSendCountByMinute(phoneNo) == 0)
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// 判断一个手机号是不是一分钟内发送过动态码
        /// </summary>
        /// <param name="phoneNo"></param>
        /// <returns></returns>
        public static bool GetSendCodeByMinute(string phoneNo)
        {
            if (phoneNo != null && phoneNo != "")
            {
                HttpURLConntUtilDAL dal = new HttpURLConntUtilDAL();
                // The sense is the reverse of GetSendCountByMinute: true here means a code was
                // already sent, that is, the count is above zero.
                if (dal.GetSendCodeByMinute(phoneNo) > 0)
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// 获取一个手机1天的发送量
        /// </summary>
        /// <param name="phoneNo"></param>
        /// <returns></returns>
        public static bool GetSendCountByDay(string phoneNo)
        {
            if (phoneNo != null && phoneNo != "")
            {
                HttpURLConntUtilDAL dal = new HttpURLConntUtilDAL();
                // The check is inclusive: a count of 30 still returns true and 31 returns false. A
                // null or empty number returns false, which GetConn stores as state 3.
                if (dal.GetSendCountByDay(phoneNo) <= 30)
                {
                    return true;
                }
            }

            return false;
        }
    }
}

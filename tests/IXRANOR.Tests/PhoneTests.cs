/*
 * Tests the phone booking pages in the order a phone user meets them: department and doctor
 * selection, free times, SMS check codes, duty confirmation and booking, and the booking lookup.
 * It also covers card and price lookups, the WeChat patient and payment services, and free-text
 * messages with their audit row. Tomorrow prepares one scheduled department and returns the day.
 * Replies are read as XML; where an element holds JSON, it is parsed with JArray or JObject. Sent
 * SMS text is read through BookingTests.Sms, and Site.Setting changes a configuration value around
 * a using block.
 */
using System;
using System.Linq;
using System.Xml.Linq;
using Newtonsoft.Json.Linq;
using Xunit;

namespace IXRANOR.Tests
{
    public class PhoneTests
    {
        private readonly Site site = new Site();

        /// <summary>Department d (class "电话内科d" of hospital 1) with doctor d01 scheduled tomorrow morning on 08:00, 08:30 and 09:00, on a register class of price 30/20.</summary>
        private static DateTime Tomorrow(string d)
        {
            DateTime tomorrow = DateTime.Today.AddDays(1);
            // Clinic.Open is given 5 and three morning points. The department class name includes
            // d, so each test finds its own class. The register class id and the doctor's post
            // title both take d, which links the doctor to the prices 30 and 20.
            Clinic.Open(d, d + "01", tomorrow, 5, "08:00", "08:30", "09:00");
            Site.Sql("INSERT INTO APPOINTMENT_DEPT_CLASS(DEPT_CLASS_NAME, HOSPITAL_ID) VALUES(@name, '1')", "@name", "电话内科" + d);
            Site.Sql("UPDATE APPOINTMENT_DEPT_INFO SET DEPT_CLASS_ID=(SELECT DEPT_CLASS_ID FROM APPOINTMENT_DEPT_CLASS WHERE DEPT_CLASS_NAME=@name) WHERE DEPT_ID=@d", "@name", "电话内科" + d, "@d", d);
            Site.Sql("INSERT INTO REGISTER_CLASS(REGISTER_CLASS_ID, REGISTER_CLASS_NAME, POST_TITLE_ID, PRICE_FIRST, PRICE_SECOND) VALUES(@d, '主任号', @d, 30, 20)", "@d", d);
            Site.Sql("UPDATE APPOINTMENT_DOC_INFO SET POST_TITLE_ID=@d WHERE DOC_ID=@doc", "@d", d, "@doc", d + "01");
            return tomorrow;
        }

        [Fact]
        public void APhoneUserFindsADoctorsFreeTimesGetsACodeBooksAndFindsTheBooking()
        {
            DateTime day = Tomorrow("91");
            string date = day.ToString("yyyy-MM-dd");

            XElement depts = site.Post("DeptSelect.aspx", "selectDeptInfo", "hospitalId", "1");
            Assert.Equal("1", depts.Element("result").Value);
            // firseDept and secondeDept hold JSON arrays: the class is matched by its name and the
            // department by its id.
            Assert.Contains(JArray.Parse(depts.Element("firseDept").Value), c => (string)c["name"] == "电话内科91");
            Assert.Contains(JArray.Parse(depts.Element("secondeDept").Value), d => (string)d["id"] == "91");
            // Hospital 2 gets a department with no schedule. Its reply still has result 1, but
            // both arrays are empty.
            Site.Sql("INSERT INTO APPOINTMENT_DEPT_INFO(DEPT_ID, DEPT_NAME, HOSPITAL_ID) VALUES('9190', '无排班科', '2')");
            XElement none = site.Post("DeptSelect.aspx", "selectDeptInfo", "hospitalId", "2");
            Assert.Equal(new[] { "1", "[]", "[]" }, new[] { none.Element("result").Value, none.Element("firseDept").Value, none.Element("secondeDept").Value });

            Assert.Equal("9101", site.Post("DoctorSelect.aspx", "QueryDoctor", "deptId", "91").Element("DocInfoList").Element("row").Element("DOC_ID").Value);
            XElement detail = site.Post("DoctorSelect.aspx", "QueryDoctorDetail", "docSysId", "9101");
            // OUT_WATCH_DAYS gives the scheduled day in MM-dd form.
            Assert.Equal(day.ToString("MM-dd"), detail.Element("OutWarchList").Element("row").Element("OUT_WATCH_DAYS").Value);
            XElement[] times = site.Post("DoctorSelect.aspx", "QueryOutWatchTimesByDay", "docSysId", "9101", "date", date).Element("OutWarchList").Elements("row").ToArray();
            Assert.Equal(new[] { "08:00:00", "08:30:00", "09:00:00" }, times.Select(t => t.Element("TIME_DIAN").Value));
            // No point is booked yet, so every one of the three has FALG_CAN_APPOINTMENT 1.
            Assert.All(times, t => Assert.Equal("1", t.Element("FALG_CAN_APPOINTMENT").Value));
            // With SetAppointmentLimitsByType at 1, the same call still answers result 1 and lists
            // all three points.
            using (Site.Setting("WatchSchedultConfig", "SetAppointmentLimitsByType", "1"))
            {
                XElement modeOne = site.Post("DoctorSelect.aspx", "QueryOutWatchTimesByDay", "docSysId", "9101", "date", date);
                Assert.Equal("1", modeOne.Element("result").Value);
                Assert.Equal(3, modeOne.Element("OutWarchList").Elements("row").Count());
            }
            Assert.Equal("1", site.Post("DoctorSelect.aspx", "CheckIsCanAppointment", "docSysId", "9101", "currentDate", date).Element("result").Value);
            // CheckIsCanAppointment answers 1 on the scheduled day and 0 on the day after, which
            // has no schedule.
            Assert.Equal("0", site.Post("DoctorSelect.aspx", "CheckIsCanAppointment", "docSysId", "9101", "currentDate", day.AddDays(1).ToString("yyyy-MM-dd")).Element("result").Value);

            // The first code request for a number sends an SMS that starts with a four-digit check
            // code. An immediate second request for the same number answers 0.
            Assert.Equal("1", site.Post("MessageService.aspx", "CheckNumMessageSendNew", "telPhone", "13900000911").Element("result").Value);
            Assert.Matches("^校验码：\\d{4}，", BookingTests.Sms("13900000911", 1).Single());
            Assert.Equal("0", site.Post("MessageService.aspx", "CheckNumMessageSendNew", "telPhone", "13900000911").Element("result").Value);

            // CheckTodayIsTrue validates the chosen point before booking. myRadioId is the point's
            // id as given by Clinic.Point for department 91.
            XElement check = site.Post("DutyAffirm.aspx", "CheckTodayIsTrue", "depatmentId", "91", "doctorId", "9101", "dutyDate", date, "IdCard", "440101199001010911",
                "phoneNum", "13900000911", "myRadioId", Clinic.Point("91", "08:30:00"));
            Assert.Equal("1", check.Element("result").Value);
            XElement booked = site.Post("DutyAffirm.aspx", "AddAppointment", "docId", "9101", "IdCard", "440101199001010911", "AppointorMobile", "13900000911",
                "myTimeForArs", "08:30", "myRadioId", Clinic.Point("91", "08:30:00"), "registerDateTime", date, "registerCardId", "", "appointmentTypeId", "1",
                "sex", "女", "registerName", "韩梅梅");
            Assert.Equal("1", booked.Element("result").Value);
            // The booking row takes its hospital and department from the schedule, read back as
            // one space-joined string.
            Assert.Equal("1 91", Site.Scalar("SELECT CONCAT_WS(' ', HOSPITAL_ID, DEPT_ID) FROM ARS_APPOINTMENT_REGISTER WHERE DOC_ID='9101'"));

            // Looking up by phone and id card returns the booking with REGISTER_TIME2 as the date
            // plus 08:30:00 and the type name 电话.
            XElement mine = site.Post("QueryAppointmentRegister.aspx", "QueryAppointmentRegister", "phoneNum", "13900000911", "IdCard", "440101199001010911");
            Assert.Equal("1", mine.Element("result").Value);
            XElement row = mine.Element("list").Element("row");
            Assert.Equal(new[] { "韩梅梅", date + " 08:30:00", "电话" }, new[] { row.Element("REGISTER_NAME").Value, row.Element("REGISTER_TIME2").Value, row.Element("APPOINTMENT_TYPE_NAME").Value });

            // A second patient checking the same point is refused with result 0 and the
            // occupied-time errMsg.
            XElement taken = site.Post("DutyAffirm.aspx", "CheckTodayIsTrue", "depatmentId", "91", "doctorId", "9101", "dutyDate", date, "IdCard", "440101199001010912",
                "phoneNum", "13900000912", "myRadioId", Clinic.Point("91", "08:30:00"));
            Assert.Equal(new[] { "0", "您预约的时间已经被占用，请重新选择预约时间！" }, new[] { taken.Element("result").Value, taken.Element("errMsg").Value });
        }

        [Fact]
        public void ThePhoneChecksTheCardPriceLimitsAndTheValidationRules()
        {
            DateTime day = Tomorrow("92");
            // The card has CARD_STATUS 2. CheckPatCard answers that status as cardState and the
            // OUT_PAT_ID, not OUT_PAT_CODE, as outPatCode.
            Site.Sql("INSERT INTO OUT_PAT(OUT_PAT_ID, OUT_PAT_CODE, OUT_PAT_NAME, CARD_ID, CARD_STATUS) VALUES(9202, 'MZ9202', '张飞', 'K9202', 2)");

            XElement card = site.Post("DutyAffirm.aspx", "CheckPatCard", "PatCardCode", "K9202");
            Assert.Equal(new[] { "2", "9202" }, new[] { card.Element("cardState").Value, card.Element("outPatCode").Value });

            // The price follows the doctor's post title, which Tomorrow tied to register class 92
            // with prices 30 and 20.
            XElement price = site.Post("DutyAffirm.aspx", "GetRegisterPriceByDocPostTitle", "DocSysId", "9201");
            Assert.Equal(new[] { "30", "20", "92" }, new[] { price.Element("PriceFirst").Value, price.Element("PriceSecond").Value, price.Element("RegisterClassId").Value });

            // Only the first 10 characters, the yyyy-MM-dd date, of the server time are compared.
            Assert.Equal(DateTime.Now.ToString("yyyy-MM-dd"), site.Post("DutyAffirm.aspx", "GetServerTimes").Element("serverTimes").Value.Substring(0, 10));
            XElement limit = site.Post("DutyAffirm.aspx", "GetConfigAppointmentTimeLimit");
            // The expected default time limit is off, running from 00:00:00 to 06:30:00.
            Assert.Equal(new[] { "0", "00:00:00", "06:30:00" }, new[] { limit.Element("IsOpenTimeLimit").Value, limit.Element("LimitStartTime").Value, limit.Element("LimitEndTime").Value });

            Clinic.Book(920001, "92", "9201", day.AddHours(8), "关羽", "440101199001010913", "13900000913");
            // With a limit of 1 booking per phone per day, the number that already has a booking
            // answers -1 and an unused number answers 1.
            using (Site.Setting("SamePhoneRegisterCountOneDay", "count", "1"))
            {
                Assert.Equal("-1", site.Post("DutyAffirm.aspx", "checkSamePhoneRegisterCountOneDay", "phoneNum", "13900000913").Element("result").Value);
                Assert.Equal("1", site.Post("DutyAffirm.aspx", "checkSamePhoneRegisterCountOneDay", "phoneNum", "13900000914").Element("result").Value);
            }

            // DataEffectivenessValidation with type 2 refuses the 08:00 point that Clinic.Book
            // took above.
            XElement used = site.Post("DutyAffirm.aspx", "DataEffectivenessValidation", "type", "2", "doctorId", "9201", "depatmentId", "92", "RegisterCardId", "",
                "IdCard", "440101199001010915", "dutyDate", day.ToString("yyyy-MM-dd"), "dutyTime", "08:00", "myRadioId", Clinic.Point("92", "08:00:00"));
            Assert.Equal(new[] { "0", "该时间点已被占用" }, new[] { used.Element("result").Value, used.Element("errMsg").Value });
        }

        [Fact]
        public void TheWeChatServicesAnswerForTheirUserAndOpenAPaymentOrder()
        {
            // GetPatInfo and GetPatCard read these two rows back as JSON for user WX19 and
            // hospital code H1.
            Site.Sql("INSERT INTO STUB_WECHAT_PATIENT VALUES('P1901', 'WX19', 'H1', '诸葛亮', '440101199001011901', '13900001901')");
            Site.Sql("INSERT INTO STUB_WECHAT_CARD VALUES('P1901', 'H1', 'K1901', '就诊卡')");

            JObject patients = JObject.Parse(site.Post("DutyAffirm.aspx", "GetPatInfo", "userId", "WX19", "userCode", "c", "hospitalCode", "H1").Element("PatInfoJson").Value);
            Assert.True((bool)patients["success"]);
            Assert.Equal("诸葛亮", (string)patients["result"].Single()["name"]);
            JObject cards = JObject.Parse(site.Post("DutyAffirm.aspx", "GetPatCard", "usersPatientId", "P1901", "hospitalCode", "H1").Element("PatCardJson").Value);
            Assert.Equal("K1901", (string)cards["result"].Single()["cardNo"]);

            // payUrl is PageUrl with the new payId appended as a query string. The pay row keyed
            // by that id stores the ArsRegisterId that was sent.
            JObject pay = JObject.Parse(site.Post("DutyAffirm.aspx", "RegisterPayByAppointment", "hospitalCode", "H1", "Amount", "30", "DocSysId", "9101", "DeptId", "91",
                "RegisterClassId", "91", "OutPatId", "1901", "RegisterTime", "2030-01-02 08:30:00", "ArsRegisterId", "301901", "PageUrl", "http://127.0.0.1/pay").Element("PatInfoJson").Value);
            string payId = (string)pay["result"][0]["payId"];
            Assert.Equal("http://127.0.0.1/pay?payId=" + payId, (string)pay["result"][0]["payUrl"]);
            Assert.Equal("301901", Site.Scalar("SELECT ARS_REGISTER_ID FROM STUB_WECHAT_PAY WHERE AUTO_ID=@id", "@id", payId));
        }

        [Fact]
        public void FreeTextMessagesGoOutOnlyWhenNumberAndTextAreGiven()
        {
            // A number and text given to MessageSendNew send the text unchanged, and the row
            // records SOURCE 20 although appointmentSource is 1.
            site.PostText("MessageService.aspx", "MessageSendNew", "telPhone", "13900002101", "message", "您的检查报告已出。", "appointmentSource", "1");
            Assert.Equal("您的检查报告已出。", BookingTests.Sms("13900002101", 1).Single());
            Assert.Equal("20", Site.Scalar("SELECT SOURCE FROM SMS_MESSAGE_SEND WHERE TEL_PHONE='13900002101'").ToString());
            // Neither an empty message through MessageSendNew nor a MessageSend call is expected
            // to deliver an SMS to this number.
            site.PostText("MessageService.aspx", "MessageSendNew", "telPhone", "13900002102", "message", "", "appointmentSource", "1");
            site.PostText("MessageService.aspx", "MessageSend", "telPhone", "13900002102", "message", "x", "appointmentSource", "1");
            Assert.Empty(BookingTests.Sms("13900002102", 0));

            // The older CheckNumMessageSend answers -1 with a busy message, and ClearCheckNum
            // answers empty text.
            XElement old = site.Post("MessageService.aspx", "CheckNumMessageSend", "telPhone", "13900002103");
            Assert.Equal(new[] { "-1", "服务器繁忙！" }, new[] { old.Element("result").Value, old.Element("message").Value });
            Assert.Equal("", site.PostText("MessageService.aspx", "ClearCheckNum"));
        }

        [Fact]
        public void MessageSendWritesTheAuditRowOfATextMessage()
        {
            site.PostText("MessageService.aspx", "MessageSend", "telPhone", "13900002104", "message", "复诊提醒", "appointmentSource", "1");
            // The audit columns are joined with |. The row holds the caller's IP, MessageSend as
            // MEMO, and the HTTP method and destination MAC inside SYS_MEMO.
            string row = (string)Site.Scalar("SELECT CONCAT_WS('|', TEL_PHONE, SMS_MESSAGE, SOURCE, IP, MEMO, SYS_MEMO) FROM SMS_MESSAGE_SEND WHERE TEL_PHONE='13900002104'");
            Assert.StartsWith("13900002104|复诊提醒|20|127.0.0.1|MessageSend|{HttpMethod:POST}", row);
            Assert.EndsWith("{userip:127.0.0.1}{mac_dest:00-00-00-00-00-00}", row);
        }
    }
}

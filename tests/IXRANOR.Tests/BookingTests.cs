/*
 * Drives bookings through the AppointmentPatInfo page against department, doctor, time point and
 * schedule rows laid down by Clinic. The flows covered are booking without a card, cancelling, the
 * reminder run for tomorrow's bookings, and a card booking with clinic payment and interop
 * reporting switched on. Outcomes are checked three ways: in the reply codes, in the tables, and
 * in STUB_SMS rows polled by Sms. Switches are set through Site.Setting only inside using blocks,
 * so each setting is scoped to the calls made within them.
 */
using System;
using System.Linq;
using System.Threading;
using System.Xml.Linq;
using Xunit;

namespace IXRANOR.Tests
{
    public class BookingTests
    {
        private readonly Site site = new Site();

        /// <summary>The messages the SMS stand-in received for a number, waiting a little for the ones sent in the background.</summary>
        public static string[] Sms(string phone, int expected)
        {
            string[] messages = new string[0];
            // Checks every 100 ms, at most 300 times (about 30 seconds), stopping as soon as at
            // least the expected number of messages is present.
            for (int i = 0; i < 300 && messages.Length < expected; i++)
            {
                Thread.Sleep(100);
                // Reads straight from the database, ordered by AUTO_ID, so the array keeps the
                // order the rows were written.
                messages = new ADOFactory.DataBase(null).ExecuteDataSet("SELECT MESSAGE FROM STUB_SMS WHERE PHONE_NO=@p ORDER BY AUTO_ID", "@p", phone)
                    .Tables[0].Rows.Cast<System.Data.DataRow>().Select(r => r[0].ToString()).ToArray();
            }
            return messages;
        }

        private XElement BookWithoutCard(string deptId, string docId, DateTime day, string time, string name, string idCard, string mobile)
        {
            // Posts InsertPatInfoForUnHasCard for a patient without a card. myRadioId is the id of
            // the department's time point at the given time plus ":00"; for "08:00" it looks up
            // TIME_DIAN "08:00:00". The start and end time fields both get that same time.
            return site.Post("AppointmentPatInfo.aspx", "InsertPatInfoForUnHasCard", "registerName", name, "IdCard", idCard, "registerSex", "1", "registerBirth", "1990-01-01",
                "registerAddress", "广州", "registerUnit", "", "registerMobile", mobile, "registerHomePhone", "", "docId", docId, "deptId", deptId, "registerTime", "11",
                "myTimeForArs", time, "myRadioId", Clinic.Point(deptId, time + ":00"), "registerDateTime", day.ToString("yyyy-MM-dd"), "appointMentSource", "1",
                "aptReasonUnCard", "复查", "selTimeNoCardEnd", time, "isOpenAddAppointmentSourceByHand", "0", "phoneOrTel", "0", "MzOrZyAppointment", "1",
                "IsOpenAptTimeEnd", "0", "isFakeAppointMent", "0");
        }

        [Fact]
        public void ABookingWithoutACardIsMadeAndTextedAndRepeatsAndFullSessionsAreRefused()
        {
            DateTime day = DateTime.Today.AddDays(2);
            // A schedule limit of 2 with three time points lets the third booking find the session
            // full.
            Clinic.Open("71", "7101", day, 2, "08:00", "08:30", "09:00");
            site.Login("7101");

            XElement first = BookWithoutCard("71", "7101", day, "08:00", "李雷", "440101199001010711", "13900000711");
            // Result 1 marks a made booking. Its register id is expected to start with "30" and to
            // match the no-card row for that ID number.
            Assert.Equal("1", first.Element("result").Value);
            string registerId = first.Element("registerId").Value;
            Assert.StartsWith("30", registerId);
            Assert.Equal(registerId, Site.Scalar("SELECT REGISTER_ID FROM REGISTER_NO_CARD WHERE IDNUMBER='440101199001010711'").ToString());
            // CONCAT_WS joins hospital and department ids with a space, so "1 71" checks both
            // columns in one value.
            Assert.Equal("1 71", Site.Scalar("SELECT CONCAT_WS(' ', HOSPITAL_ID, DEPT_ID) FROM ARS_APPOINTMENT_REGISTER WHERE REGISTER_ID=@id", "@id", registerId));
            string text = Sms("13900000711", 1).Single();
            Assert.Contains("李雷 先生，您已预约科71医生7101", text);
            Assert.Contains("门诊71室分诊", text);
            // The text read from STUB_SMS must equal the one logged in SMS_MESSAGE_SEND for the
            // same phone.
            Assert.Equal(text, Site.Scalar("SELECT SMS_MESSAGE FROM SMS_MESSAGE_SEND WHERE TEL_PHONE='13900000711'"));

            // The same person booking again on that day returns 2.
            Assert.Equal("2", BookWithoutCard("71", "7101", day, "08:30", "李雷", "440101199001010711", "13900000711").Element("result").Value);
            Assert.Equal("1", BookWithoutCard("71", "7101", day, "08:30", "韩梅梅", "440101199001010712", "13900000712").Element("result").Value);
            XElement full = BookWithoutCard("71", "7101", day, "09:00", "王五", "440101199001010713", "13900000713");
            // With two bookings against a limit of 2, a third person gets 3, and the count of 2
            // rows shows the refused booking added none.
            Assert.Equal("3", full.Element("result").Value);
            Assert.Equal(2, Convert.ToInt32(Site.Scalar("SELECT COUNT(*) FROM ARS_APPOINTMENT_REGISTER WHERE DOC_ID='7101'")));

            // A further try on the 08:00 point, which is already booked, returns 4.
            Assert.Equal("4", BookWithoutCard("71", "7101", day, "08:00", "王五", "440101199001010713", "13900000713").Element("result").Value);
        }

        [Fact]
        public void ABookingIsCancelledInsideTheWindowWithATextAndRefusedOutsideIt()
        {
            DateTime day = DateTime.Today.AddDays(2);
            Clinic.Open("72", "7201", day, 5, "08:00", "08:30");
            // Clinic 73 opens today with a 00:10 point, so its booking's visit time has already
            // passed during the test, unlike clinic 72's booking two days ahead.
            Clinic.Open("73", "7301", DateTime.Today, 5, "00:10");
            Clinic.Book(720001, "72", "7201", day.AddHours(8), "张三", "440101199001010721", "13900000721");
            Clinic.Book(730001, "73", "7301", DateTime.Today.AddMinutes(10), "赵四", "440101199001010731", "13900000731");

            // Type 1 with empty dt1 and dt2 cancels the booking: result 1, INVALID set to 1, and a
            // cancellation text.
            XElement cancelled = site.Post("AppointmentPatInfo.aspx", "UpdateAppoint", "register", "720001", "type", "1", "dt1", "", "dt2", "");
            Assert.Equal("1", cancelled.Element("result").Value);
            Assert.Equal(1, Convert.ToInt32(Site.Scalar("SELECT INVALID FROM ARS_APPOINTMENT_REGISTER WHERE REGISTER_ID=720001")));
            Assert.Contains("张三 先生，您成功取消预约", Sms("13900000721", 1).Single());

            XElement again = site.Post("AppointmentPatInfo.aspx", "UpdateAppoint", "register", "720001", "type", "1", "dt1", "", "dt2", "");
            // Cancelling an already cancelled booking returns 0 with the matching errMsg.
            Assert.Equal(new[] { "0", "该预约记录已经作废！" }, new[] { again.Element("result").Value, again.Element("errMsg").Value });

            XElement late = site.Post("AppointmentPatInfo.aspx", "UpdateAppoint", "register", "730001", "type", "1", "dt1", "", "dt2", "");
            // A booking whose visit time has passed is refused, and its INVALID stays 0.
            Assert.Equal(new[] { "0", "已超出预约就诊时间点，不能进行作废处理" }, new[] { late.Element("result").Value, late.Element("errMsg").Value });
            Assert.Equal(0, Convert.ToInt32(Site.Scalar("SELECT INVALID FROM ARS_APPOINTMENT_REGISTER WHERE REGISTER_ID=730001")));

            // A card number can still be attached to that past booking's no-card row.
            Assert.Equal("1", site.Post("AppointmentPatInfo.aspx", "RegisterNoCardToCard", "RegisterId", "730001", "CardId", "K7301").Element("result").Value);
            Assert.Equal("K7301", Site.Scalar("SELECT CARD_ID FROM REGISTER_NO_CARD WHERE REGISTER_ID=730001"));
        }

        [Fact]
        public void TomorrowsBookingsEachGetTheirReminder()
        {
            DateTime tomorrow = DateTime.Today.AddDays(1);
            Clinic.Open("74", "7401", tomorrow, 5, "08:00", "08:30", "09:00");
            Clinic.Book(740001, "74", "7401", tomorrow.AddHours(8), "甲", "440101199001010741", "13900000741");
            Clinic.Book(740002, "74", "7401", tomorrow.AddHours(8.5), "乙", "440101199001010742", "13900000742");
            Clinic.Book(740003, "74", "7401", tomorrow.AddHours(9), "丙", "440101199001010743", "13900000743");
            // The third booking is marked invalid before the run, so only the first two are
            // expected to get a reminder.
            Site.Sql("UPDATE ARS_APPOINTMENT_REGISTER SET INVALID=1 WHERE REGISTER_ID=740003");

            Assert.Equal("1", site.Post("AppointmentPatInfo.aspx", "RegularSMSending").Element("result").Value);

            // Reminders begin with the hospital name in parentheses, taken from the HOSPITAL row
            // that Clinic.Open inserts.
            Assert.StartsWith("(第一医院)甲，您预约了", Sms("13900000741", 1).Single());
            Assert.Contains("乙，您预约了", Sms("13900000742", 1).Single());
            Assert.Empty(Sms("13900000743", 0));

            // A second run with InHospitalSMSServices set to 1 writes to IN_HOSPITAL_SMS, and the
            // count of 2 covers only the two valid bookings.
            using (Site.Setting("AppointmentConfig", "InHospitalSMSServices", "1"))
            {
                Assert.Equal("1", site.Post("AppointmentPatInfo.aspx", "RegularSMSending").Element("result").Value);
            }
            Assert.Equal(2, Convert.ToInt32(Site.Scalar("SELECT COUNT(*) FROM IN_HOSPITAL_SMS WHERE TEL_PHONE IN ('13900000741', '13900000742')")));
        }

        [Fact]
        public void AClinicBookingWithACardOpensAHisRegistrationAndReportsToTheInteropPlatform()
        {
            DateTime day = DateTime.Today.AddDays(2);
            // The cycle id returned by Open is passed to the booking as cycleId.
            string cycleId = Clinic.Open("75", "7501", day, 5, "08:00", "08:30");
            // This OUT_PAT row ties card K7501 to patient id 7501, and the booking is expected to
            // record that id in REGISTER_BOOK_ARS.
            Site.Sql("INSERT INTO OUT_PAT(OUT_PAT_ID, OUT_PAT_CODE, OUT_PAT_NAME, PAT_IDCARD, SEX, CARD_ID) VALUES(7501, 'MZ7501', '刘备', '440101199001010751', '1', 'K7501')");
            site.Login("7501");
            XElement booked;
            using (Site.Setting("AppointmentConfig", "IsOpenClinicPay", "1"))
            using (Site.Setting("ARSHuLianHuTongServersConfig_NEW", "IsOpen", "1"))
            {
                booked = site.Post("AppointmentPatInfo.aspx", "InsertPatInfoForHasCard", "registerCardId", "K7501", "registerName", "刘备", "AppointorMobile", "13900000751",
                    "RelationShip", "本人", "docId", "7501", "deptId", "75", "IDNumber", "440101199001010751", "registerTime", "11", "myTimeForArs", "08:30",
                    "myRadioId", Clinic.Point("75", "08:30:00"), "registerDateTime", day.ToString("yyyy-MM-dd"), "appointmentTypeId", "1", "appointMentSource", "10",
                    "aptReason", "", "selTimeCardEnd", "08:30", "cycleId", cycleId, "workDate", day.ToString("yyyy-MM-dd"), "IsOpenAptTimeEnd", "0", "AppointmentOperator", "7501",
                    "isOpenAddAppointmentSourceByHand", "0", "phoneOrTel", "0", "MzOrZyAppointment", "1", "isFakeAppointMent", "0");
            }
            Assert.Equal("1", booked.Element("result").Value);
            string registerId = booked.Element("registerId").Value;
            Assert.Equal("7501", Site.Scalar("SELECT OUT_PAT_ID FROM REGISTER_BOOK_ARS WHERE REGISTER_ID=@id", "@id", registerId).ToString());
            Assert.Contains("请持就诊卡(卡号:K7501)", Sms("13900000751", 1).Single());

            object hisId = Site.Scalar("SELECT HIS_REGISTER_ID FROM CLINIC_PAY WHERE ARS_REGISTER_ID=@id", "@id", registerId);
            // The HIS register id in CLINIC_PAY is expected to be "HIS" followed by the newest
            // STUB_HIS_REGISTER AUTO_ID for this doctor.
            Assert.Equal("HIS" + Site.Scalar("SELECT MAX(AUTO_ID) FROM STUB_HIS_REGISTER WHERE DOC_ID='7501'"), hisId);
            // Organization and provider query messages are matched by the department and doctor
            // ids appearing in their bodies.
            Assert.NotNull(Site.Scalar("SELECT 1 FROM STUB_INTEROP_MESSAGE WHERE METHOD='OrganizationInfoQuery' AND BODY LIKE '%<OrganizationID>75</OrganizationID>%'"));
            Assert.NotNull(Site.Scalar("SELECT 1 FROM STUB_INTEROP_MESSAGE WHERE METHOD='ProviderInfoQuery' AND BODY LIKE '%<ProviderCode>7501</ProviderCode>%'"));
        }
    }
}

/*
 * Drives the running appointment site over HTTP through Site, after seeding departments, schedules
 * and bookings straight into the database, then checks both the XML replies and the rows the site
 * writes. Each test uses its own department (161, 162, 163), doctor and phone numbers, so data
 * left in the shared database by one test does not match another test's queries. The first test
 * follows the booking path: hospitals, classes, schedule table, free times, SMS code, booking. The
 * last test reads the HTML fragments and decodes their ArsPostEncryption links.
 */
using System;
using System.Linq;
using System.Text.RegularExpressions;
using System.Xml.Linq;
using Xunit;
using ZyArsEncryption.Encryption;

namespace IXRANOR.Tests
{
    public class WebsiteTests
    {
        /// <summary>
        /// xUnit builds a new class instance per test, so each test gets its own HttpClient and
        /// cookie container, and therefore its own session.
        /// </summary>
        private readonly Site site = new Site();

        /// <summary>Department d of class "网站外科d" with doctor d01 scheduled tomorrow morning; returns the class id.</summary>
        private static string Tomorrow(string d)
        {
            Clinic.Open(d, d + "01", DateTime.Today.AddDays(1), 5, "08:00", "08:30", "09:00");
            Site.Sql("INSERT INTO APPOINTMENT_DEPT_CLASS(DEPT_CLASS_NAME, HOSPITAL_ID) VALUES(@name, '1')", "@name", "网站外科" + d);
            string classId = Site.Scalar("SELECT DEPT_CLASS_ID FROM APPOINTMENT_DEPT_CLASS WHERE DEPT_CLASS_NAME=@name", "@name", "网站外科" + d).ToString();
            Site.Sql("UPDATE APPOINTMENT_DEPT_INFO SET DEPT_CLASS_ID=@c WHERE DEPT_ID=@d", "@c", classId, "@d", d);
            return classId;
        }

        /// <summary>
        /// Only PatAppointmentIndex.aspx goes through here; other pages are posted through site
        /// directly.
        /// </summary>
        private XElement Post(string para, params string[] pairs)
        {
            return site.Post("PatAppointmentIndex.aspx", para, pairs);
        }

        [Fact]
        public void AVisitorBrowsesToADoctorsFreeTimesAndBooksWithTheTextedCode()
        {
            string classId = Tomorrow("161");
            string date = DateTime.Today.AddDays(1).ToString("yyyy-MM-dd");
            // The schedule table's DoctorSelected call must carry this same cycle id, looked up by
            // the name '上午161'.
            string cycleId = Site.Scalar("SELECT CYCLE_ID FROM OUT_CYCLE WHERE CYCLE_NAME='上午161'").ToString();

            XElement hospitals = Post("GetAllHospital");
            Assert.Equal("1", hospitals.Element("result").Value);
            Assert.Equal("1", hospitals.Element("hospitalId").Value);
            Assert.Contains(Post("QueryDeptClass", "hospitalId", "1").Element("DeptClassList").Elements("row"), r => r.Element("DEPT_CLASS_ID").Value == classId);
            string table = Post("QueryOutWatchByDeptClass", "deptClassId", classId, "hospitalId", "1").Element("tableHtml").Value;
            Assert.Contains("DoctorSelected('16101','161','" + date + "','" + cycleId + "'", table);

            string times = Post("QueryDoctorInfo", "docSysId", "16101", "deptId", "161", "datePartStr", date, "cycleTimeId", cycleId).Element("tableHtml").Value;
            // The three times given to Clinic.Open must come back in that order as timeId radio
            // values.
            Assert.Equal(new[] { "08:00", "08:30", "09:00" }, Regex.Matches(times, "name='timeId' value='([^']+)'").Cast<Match>().Select(m => m.Groups[1].Value));
            Assert.Contains("name='RadioDate' type='radio' value='" + date + "' checked='checked'", Post("GetAppointmentDate", "docSysId", "16101").Element("result").Value);
            Assert.Contains("value='16101'", Post("GetDocInfosInSameDeptByDeptId", "deptId", "161").Element("result").Value);

            // Flat name/value pairs; index 3 holds the mobile value, which is overwritten later so
            // the second code's number is used.
            string[] booking = { "docId", "16101", "AppointorMobile", "13900001611", "cardId", "", "IdCard", "440101199001011611", "myTimeForArs", "08:30",
                "myRadioId", Clinic.Point("161", "08:30:00"), "registerDateTime", date, "appointmentTypeId", "1", "Address", "", "HomePhone", "", "dateInterval", "1",
                "sex", "男", "registerName", "网友" };
            // The code sent to 13900001611 is cleared before use, so even the correct code is
            // refused with "请获取验证码": clearing drops the session's pending code.
            Assert.Equal("1", site.Post("MessageService.aspx", "CheckNumMessageSendNew", "telPhone", "13900001611").Element("result").Value);
            string cleared = Regex.Match(BookingTests.Sms("13900001611", 1).Single(), "\\d{4}").Value;
            site.PostText("MessageService.aspx", "ClearCheckNum");
            Assert.Equal("请获取验证码", Post("AddAppointmentNew", booking.Concat(new[] { "CheckNum", cleared }).ToArray()).Element("errMsg").Value);

            Assert.Equal("1", site.Post("MessageService.aspx", "CheckNumMessageSendNew", "telPhone", "13900001612").Element("result").Value);
            string code = Regex.Match(BookingTests.Sms("13900001612", 1).Single(), "\\d{4}").Value;
            booking[3] = "13900001612";
            // Sends 1111 when the real code is 0000 and 0000 otherwise, so the submitted code
            // always differs from the real one.
            XElement wrong = Post("AddAppointmentNew", booking.Concat(new[] { "CheckNum", code == "0000" ? "1111" : "0000" }).ToArray());
            Assert.Equal(new[] { "0", "输入验证码有误" }, new[] { wrong.Element("result").Value, wrong.Element("errMsg").Value });
            // A refused code must leave no register row behind.
            Assert.Null(Site.Scalar("SELECT 1 FROM ARS_APPOINTMENT_REGISTER WHERE DOC_ID='16101'"));

            Assert.Equal("1", Post("AddAppointmentNew", booking.Concat(new[] { "CheckNum", code }).ToArray()).Element("result").Value);
            Assert.Equal("5 1 161", Site.Scalar("SELECT CONCAT_WS(' ', APPOINTMENT_SOURCE, HOSPITAL_ID, DEPT_ID) FROM ARS_APPOINTMENT_REGISTER WHERE DOC_ID='16101'"));
            // Reusing the code after a successful booking is refused, so one code books once.
            Assert.Equal("请获取验证码", Post("AddAppointmentNew", booking.Concat(new[] { "CheckNum", code }).ToArray()).Element("errMsg").Value);

            // The older AddAppointment entry point answers with the busy message.
            Assert.Equal("服务器繁忙！", Post("AddAppointment", "AppointorMobile", "13900001611").Element("errMsg").Value);
        }

        [Fact]
        public void EachFreeTimeIsOfferedOnceAcrossADoctorsSessionsAndAnUnlimitedSessionIsBookable()
        {
            DateTime day = DateTime.Today.AddDays(1);
            // The morning session includes 14:00, which also falls inside the 14:00–17:00
            // afternoon cycle added below.
            string morning = Clinic.Open("163", "16301", day, -1, "08:00", "08:30", "14:00");
            Site.Sql("INSERT INTO OUT_CYCLE(CYCLE_NAME, CYCLE_START, CYCLE_END) VALUES('下午163', '14:00', '17:00')");
            string afternoon = Site.Scalar("SELECT CYCLE_ID FROM OUT_CYCLE WHERE CYCLE_NAME='下午163'").ToString();
            Site.Sql("INSERT INTO OUT_WATCH_SCHEDULE(WATCH_SCHEDULE_ID, HOSPITAL_ID, DEPT_ID, USER_SYS_ID, REGISTER_CLASS_ID, APPOINTMENT_LIMITS, TOTAL_LIMITS, CYCLE_ID, WORK_DATE, CREATE_TIME)"
                + " VALUES(163019999, '1', '163', '16301', 1, 5, 5, @cycle, @day, NOW())", "@cycle", afternoon, "@day", day.Date);

            // Both cycle ids go comma-joined in cycleTimeId; 14:00 must appear once, not once per
            // session.
            string times = Post("QueryDoctorInfo", "docSysId", "16301", "deptId", "163", "datePartStr", day.ToString("yyyy-MM-dd"), "cycleTimeId", morning + "," + afternoon).Element("tableHtml").Value;
            Assert.Equal(new[] { "08:00", "08:30", "14:00" }, Regex.Matches(times, "name='timeId' value='([^']+)'").Cast<Match>().Select(m => m.Groups[1].Value));
        }

        [Fact]
        public void TheWebsiteFragmentsListAndPageMyBookingsAndTheirCancelLinkCancels()
        {
            string classId = Tomorrow("162");
            DateTime day = DateTime.Today.AddDays(1);
            // Three bookings for one patient at 08:00, 08:30 and 09:00 tomorrow.
            Clinic.Book(162001, "162", "16201", day.AddHours(8), "网友甲", "440101199001011621", "13900001621");
            Clinic.Book(162002, "162", "16201", day.AddHours(8.5), "网友甲", "440101199001011621", "13900001621");
            Clinic.Book(162003, "162", "16201", day.AddHours(9), "网友甲", "440101199001011621", "13900001621");

            Func<string, string[], string> html = (para, pairs) => site.Post("PatAppointmentIndexNew.aspx", para, pairs).Element("html").Value;
            Assert.Contains("一院", html("GetSelHospitalHTML", new[] { "HosId", "1" }));
            string classes = html("GetSelDeptClassHTML", new[] { "hospitalId", "1" });
            // Class links encode "1_classId", department links "1_classId_162".
            Assert.Contains("Department.aspx?id=" + ArsPostEncryption.Encode("1_" + classId) + "\">网站外科162", classes);
            string depts = html("GetSelDepartmentHTML", new[] { "hospitalId", "1", "DeptClassId", classId });
            Assert.Contains("DoctorScheduling.aspx?id=" + ArsPostEncryption.Encode("1_" + classId + "_162") + "\" >科162", depts);
            string schedule = html("GetDoctorSchedulingHTML", new[] { "HosId", "1", "DeptClassId", classId, "DepartmentId", "162" });
            string link = Regex.Match(schedule, "Appointment.aspx\\?id=([^\"]+)\" >医生16201").Groups[1].Value;
            // The doctor link decodes with the department before the class, unlike the department
            // link, and then carries the doctor and the date.
            Assert.StartsWith("1_162_" + classId + "_16201_" + day.ToString("yyyy-MM-dd") + "_", ArsPostEncryption.Decode(link));

            Assert.Equal("2", html("getTotalCount", new[] { "PatTelephone", "13900001621", "PatIdCard", "440101199001011621" }));
            // Five items at two per page round up to three pages.
            Assert.Equal("3", html("getTotalPage", new[] { "totalCount", "5", "pageSize", "2" }));
            string page2 = html("SelectASInfo", new[] { "PatTelephone", "13900001621", "PatIdCard", "440101199001011621", "gotoPage", "2" });
            // With this patient's bookings, page 2 must hold exactly one row.
            Assert.Equal(1, Regex.Matches(page2, "<tr").Count);
            string cancel = Regex.Match(html("SelectASInfo", new[] { "PatTelephone", "13900001621", "PatIdCard", "440101199001011621", "gotoPage", "1" }), "SelAppointmentInfoNew.aspx\\?id=([^\"]+)\"").Groups[1].Value;
            // The cancel link decodes to "type=InvalidArsRegister&registerId=N"; N is kept to
            // check the row afterwards.
            string registerId = Regex.Match(ArsPostEncryption.Decode(cancel), "^type=InvalidArsRegister&registerId=(\\d+)$").Groups[1].Value;

            // Posting the still-encoded id back cancels the booking; the reply is 1 and the row's
            // INVALID becomes 1.
            Assert.Equal("1", html("UpdateAppoint", new[] { "id", cancel }));
            Assert.Equal(1, Convert.ToInt32(Site.Scalar("SELECT INVALID FROM ARS_APPOINTMENT_REGISTER WHERE REGISTER_ID=@id", "@id", registerId)));
        }
    }
}

/*
 * End-to-end checks for the appointment patient-information pages. Each test seeds data through
 * Clinic or raw SQL, posts named parameters to AppointmentPatInfo.aspx, and reads the XML reply.
 * Many replies carry JSON inside one of their elements, which the tests parse. Bookings, the
 * booking grid, patient lookups with masked names, per-channel statistics and the notice and
 * message texts are covered. Each test works with its own department and doctor ids (81, 82, 83).
 */
using System;
using System.Linq;
using System.Xml.Linq;
using Newtonsoft.Json.Linq;
using Xunit;

namespace IXRANOR.Tests
{
    public class AppointmentPatInfoTests
    {
        /// <summary>
        /// xUnit builds a fresh class instance for each test, so each test gets its own Site.
        /// </summary>
        private readonly Site site = new Site();

        /// <summary>
        /// pairs holds parameter names and values alternately, as every call below passes them.
        /// </summary>
        private XElement Post(string para, params string[] pairs)
        {
            return site.Post("AppointmentPatInfo.aspx", para, pairs);
        }

        /// <summary>Two bookings with doctor 8101 in department 81 the day after tomorrow.</summary>
        private static DateTime TwoBookings()
        {
            DateTime day = DateTime.Today.AddDays(2);
            Clinic.Open("81", "8101", day, 5, "08:00", "08:30", "09:00");
            // AddHours(8) and AddHours(8.5) place the two bookings at 08:00 and 08:30, two of the
            // times opened above.
            Clinic.Book(810001, "81", "8101", day.AddHours(8), "钱一", "440101199001010811", "13900000811");
            Clinic.Book(810002, "81", "8101", day.AddHours(8.5), "钱二", "440101199001010812", "13900000812");
            return day;
        }

        [Fact]
        public void BookingsAreFoundListedAndCounted()
        {
            DateTime day = TwoBookings();
            string d = day.ToString("yyyy-MM-dd");

            // A whole-day search, 00:00:00 to 23:59:59, in department 81 with no doctor filter.
            JObject found = JObject.Parse(Post("SelectASInfo", "register_Id", "", "idCard", "", "dt1", d + " 00:00:00", "dt2", d + " 23:59:59", "deptId", "81", "docId", "",
                "typ", "2", "timeType", "1", "PatTelephone", "", "PatIdCard", "", "appointmentType", "-1", "PatName", "", "PatCardCode", "", "Operator", "").Element("asInfo").Value);
            Assert.Equal(2, (int)found["total"]);
            // The test expects 钱二 (08:30, booking 810002) ahead of 钱一 (08:00, booking 810001).
            Assert.Equal(new[] { "钱二", "钱一" }, found["rows"].Select(r => (string)r["REGISTER_NAME"]));
            Assert.Equal("门诊81室", (string)found["rows"][1]["DEPT_DESCRIPTION"]);

            // Here the PatIdCard parameter carries the booking number 810002 and the dates are
            // empty. Only that booking is expected back.
            string byNumber = Post("SelectASInfo", "register_Id", "", "idCard", "", "dt1", "", "dt2", "", "deptId", "", "docId", "", "typ", "5", "timeType", "",
                "PatTelephone", "", "PatIdCard", "810002", "appointmentType", "-1").Element("asInfo").Value;
            Assert.Equal("810002", (string)JObject.Parse(byNumber)["rows"].Single()["REGISTER_ID"]);

            // SelectASInfoNew answers with HTML inside the html element, where each booking
            // carries its number as an id attribute.
            string grid = Post("SelectASInfoNew", "register_Id", "", "idCard", "", "dt1", d, "dt2", d + " 23:59:59", "deptId", "81", "docId", "-1", "typ", "2", "timeType", "1",
                "PatTelephone", "", "PatIdCard", "", "appointmentType", "-1").Element("html").Value;
            Assert.Contains("id='810001'", grid);
            Assert.Contains("id='810002'", grid);

            JObject perDoctor = JObject.Parse(Post("SelectAPCount", "dt1", d, "dt2", d).Element("asInfo").Value);
            // PEN is expected to be 2 for the two bookings of doctor 8101.
            Assert.Contains(perDoctor["rows"], r => (string)r["DOC_NAME"] == "医生8101" && (string)r["PEN"] == "2");

            // The export is fetched by GET with the same filters; the space before the end time is
            // sent as %20.
            string excel = site.Get("AppointmentPatInfoForExcel.aspx?register_Id=&idCard=&dt1=" + d + "&dt2=" + d + "%2023:59:59&deptId=81&docId=&typ=2&timeType=1"
                + "&PatTelephone=&PatIdCard=&appointmentType=-1&Operator=&PatName=&PatCardCode=");
            // The export is read as CRLF-ended, tab-separated lines whose first line is the
            // header.
            string[] lines = excel.Split(new[] { "\r\n" }, StringSplitOptions.RemoveEmptyEntries);
            Assert.Equal("REGISTER_ID\tREGISTER_NAME", string.Join("\t", lines[0].Split('\t').Take(2)));
            Assert.Equal(new[] { "810002\t钱二", "810001\t钱一" }, lines.Skip(1).Select(l => string.Join("\t", l.Split('\t').Take(2))));
            // Zero-based column 8 of the first data row holds 钱二's time, expected to end with
            // 08:30:00 上午.
            Assert.EndsWith("08:30:00 上午", lines[1].Split('\t')[8]);

            // A lookup by identity number alone is expected to find 钱一's booking 810001.
            JObject noCard = JObject.Parse(Post("GetNoCardInfoByRegisterId", "RegisterId", "", "IdentityId", "440101199001010811").Element("asInfo").Value);
            Assert.Equal("810001", (string)noCard["rows"].Single()["REGISTER_ID"]);
            Assert.Equal("钱二", Post("GetpPatInfoByRegisterId", "registerId", "810002").Element("patinfo").Element("row").Element("REGISTER_NAME").Value);
        }

        [Fact]
        public void TheBookingGridPutsEachPatientUnderTheirOwnDateAndTime()
        {
            DateTime first = DateTime.Today.AddDays(5);
            DateTime second = first.AddDays(1);
            Clinic.Open("83", "8301", first, 5, "08:00", "18:00");
            // 周一 is booked at 18:00 on the first day, and 周二 at 08:00 and 周三 at 18:00 on the
            // second.
            Clinic.Book(830001, "83", "8301", first.AddHours(18), "周一", "440101199001010831", "13900000831");
            Clinic.Book(830002, "83", "8301", second.AddHours(8), "周二", "440101199001010832", "13900000832");
            Clinic.Book(830003, "83", "8301", second.AddHours(18), "周三", "440101199001010833", "13900000833");
            // Kept as a function so the grid can be fetched again after the bookings are
            // invalidated.
            Func<XElement> grid = () => XElement.Parse(Post("SelectASInfoNew", "register_Id", "", "idCard", "", "dt1", first.ToString("yyyy-MM-dd"), "dt2", second.ToString("yyyy-MM-dd") + " 23:59:59",
                "deptId", "83", "docId", "-1", "typ", "2", "timeType", "1", "PatTelephone", "", "PatIdCard", "", "appointmentType", "-1").Element("html").Value);

            string[][] rows = grid().Elements("tr").Select(tr => tr.Elements("td").Select(td => td.Value).ToArray()).ToArray();
            // The expected layout has one row per time, with a leading cell, then one cell per
            // date. The 18:00 row holds 周一 under the first day and 周三 under the second. The 08:00
            // row is empty on the first day and holds 周二 on the second. The remaining row is not
            // inspected.
            Assert.Equal(3, rows.Length);
            Assert.Equal(new[] { "周一", "周三" }, rows.Single(r => r.Contains("周一")).Skip(1));
            Assert.Equal(new[] { "", "周二" }, rows.Single(r => r.Contains("周二")).Skip(1));

            // After all of doctor 8301's bookings are marked INVALID=1, the grid is expected to
            // have no rows at all.
            Site.Sql("UPDATE ARS_APPOINTMENT_REGISTER SET INVALID=1 WHERE DOC_ID='8301'");
            Assert.Empty(grid().Elements());
        }

        [Fact]
        public void PatientsAreLookedUpByCardOutpatientAndInpatientIdWithTheNameMasked()
        {
            // Seeds one outpatient with card K1001 and a matching inpatient stay, both named 欧阳小明.
            Site.Sql("INSERT INTO OUT_PAT(OUT_PAT_ID, OUT_PAT_CODE, OUT_PAT_NAME, PAT_IDCARD, SEX, TELPHONE, PAT_ACCOUNT_ID, OUT_CARD_ID, CARD_ID) VALUES(1001, 'MZ1001', '欧阳小明', '440101199001011001', '1', '13900001001', 5, 6, 'K1001')");
            Site.Sql("INSERT INTO IN_PAT(PAT_IN_HOS_ID, IN_PAT_ID, OUT_PAT_ID, PAT_NAME, DEPT_NAME, IN_DATE) VALUES(2001, 'ZY2001', 1001, '欧阳小明', '内科病区', NOW())");

            Assert.Equal("1001", Post("SelectInfoByCardId", "cardId", "K1001").Element("dt").Element("row").Element("OUT_PAT_ID").Value);
            XElement masked = Post("SelectPatInfoByCardId", "cardId", "K1001");
            Assert.Equal("1", masked.Element("result").Value);
            JObject patient = JObject.Parse(masked.Element("jsonStr").Value);
            // The expected masks keep the first and last name characters (欧阳小明 → 欧**明), and the
            // first five and last two ID digits, with one star per hidden character.
            Assert.Equal("欧**明", (string)patient["PatName"]);
            Assert.Equal("44010***********01", (string)patient["PatIdcard"]);
            // Stored sex 1 is expected to come back as men.
            Assert.Equal("men", (string)patient["Sex"]);
            // An unknown card gives result 0 rather than an error.
            Assert.Equal("0", Post("SelectPatInfoByCardId", "cardId", "NONE").Element("result").Value);

            XElement byId = Post("SelectInfoByOutPatId", "outPatId", "1001");
            Assert.Equal(new[] { "true", "MZ1001", "13900001001" }, new[] { byId.Element("result").Value, byId.Element("outPatCode").Value, byId.Element("outPatPhone").Value });
            // An unknown outpatient id gives result false.
            Assert.Equal("false", Post("SelectInfoByOutPatId", "outPatId", "999999").Element("result").Value);

            Assert.Equal("ZY2001", Post("SelectZyPatInfoByPatInHosId", "patInHosId", "2001").Element("dt").Element("row").Element("IN_PAT_ID").Value);
            // Inpatient number ZY2001 leads back to outpatient code MZ1001 through OUT_PAT_ID
            // 1001.
            Assert.Equal("MZ1001", Post("GetCardIdByInPatId", "InPatId", "ZY2001").Element("result").Value);
            Assert.Equal("K1001", Post("SelectInfoById", "registerId", "MZ1001").Element("dt").Element("row").Element("CARD_ID").Value);
            // With IsOpen set to 1 inside this using block, the same lookup must also send a
            // PatientInfoQuery carrying OutPatId 1001. The final assertion looks for it in
            // STUB_INTEROP_MESSAGE.
            using (Site.Setting("ARSHuLianHuTongServersConfig_NEW", "IsOpen", "1"))
            {
                Post("SelectInfoById", "registerId", "MZ1001");
            }
            Assert.NotNull(Site.Scalar("SELECT 1 FROM STUB_INTEROP_MESSAGE WHERE METHOD='PatientInfoQuery' AND BODY LIKE '%<OutPatId>1001</OutPatId>%'"));
        }

        [Fact]
        public void StatisticsCountBookingsPerChannelAndMissedOnes()
        {
            DateTime past = DateTime.Today.AddDays(-3);
            Clinic.Open("82", "8201", past, 5, "08:00", "08:30", "09:00");
            Clinic.Book(820001, "82", "8201", past.AddHours(8), "孙一", "440101199001010821", "13900000821");
            Clinic.Book(820002, "82", "8201", past.AddHours(8.5), "孙二", "440101199001010822", "13900000822");
            // Booking 820002, dated three days ago, is marked INVALID=2, and the missed count
            // below is expected to be 1.
            Site.Sql("UPDATE ARS_APPOINTMENT_REGISTER SET INVALID=2 WHERE REGISTER_ID=820002");
            site.Login("8201");
            string d = past.ToString("yyyy-MM-dd");

            XElement types = Post("SelectAppointTypeCount", "startDate", d, "endDate", d, "deptId", "82", "docId", "-1");
            // Expected values for the two bookings, one of them marked 2: retal 2 and aptal 1.
            Assert.Equal("2", types.Element("retal").Value);
            Assert.Equal("1", types.Element("aptal").Value);
            // The first channel row is expected to be 窗口.
            Assert.Equal("窗口", types.Element("result").Element("row").Element("APPOINTMENT_TYPE_NAME").Value);

            XElement missed = Post("SelectBreakAppointmentCount", "startDate", d, "endDate", d, "deptId", "82", "docId", "").Element("appointmentTypeSel").Element("row");
            Assert.Equal("1", missed.Element("BREAK_COUNT").Value);

            Assert.Contains(Post("GetAppointDept").Element("result").Elements("row"), r => r.Element("DEPT_ID").Value == "82");
            Assert.Equal("8201", Post("GetAppointDoc", "deptId", "82").Element("result").Element("row").Element("DOC_ID").Value);
            XElement channels = Post("GetAppointmentType");
            // The channel list JSON reports six types, and type 15 is expected to be 电话.
            Assert.Equal(6, (int)JObject.Parse(channels.Element("appointmentTypeList").Value)["total"]);
            Assert.Equal("电话", channels.Element("appointmentTypeSel").Elements("row").Single(r => r.Element("APPOINTMENT_TYPE_ID").Value == "15").Element("APPOINTMENT_TYPE_NAME").Value);
        }

        [Fact]
        public void TheNoticeAndTheStoredMessageAreSavedAndReadBack()
        {
            // The notice text is expected back unchanged after saving.
            Assert.Equal("true", Post("SaveAppointUserNotice", "info", "预约须知：请提前十五分钟到达。").Element("result").Value);
            Assert.Equal("预约须知：请提前十五分钟到达。", Post("GetAppointUserNotice").Element("result").Value);

            // SaveMessage reports success as 1, where SaveAppointUserNotice reports true.
            Assert.Equal("1", Post("SaveMessage", "txtMessage", "春节期间停诊").Element("result").Value);
            Assert.Equal("春节期间停诊", Post("GetMessage").Element("result").Value);
        }
    }
}

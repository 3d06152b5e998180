/*
 * Tests the booking grid and the helper lookups of PatAppointment.aspx. Each test opens a clinic
 * day a few days ahead with Clinic.Open, which returns the cycle id, then books patients with
 * Clinic.Book. The grid answers are HTML text, checked with regular expressions or by splitting on
 * row tags. Distinct department and doctor ids keep the tests' schedules apart.
 */
using System;
using System.Linq;
using System.Text.RegularExpressions;
using System.Xml.Linq;
using Xunit;

namespace IXRANOR.Tests
{
    public class PatAppointmentTests
    {
        private readonly Site site = new Site();

        [Fact]
        public void TheScheduleGridCountsFreeSlotsLessTheBookingsAndOffersTheFreeTimePoints()
        {
            DateTime day = DateTime.Today.AddDays(2);
            // Five time points are opened with 3 passed to Clinic.Open, and two of them are booked
            // below. The grid cell's leftReg is expected to be 1, which is 3 less the 2 bookings.
            string cycleId = Clinic.Open("61", "6101", day, 3, "08:00", "08:30", "09:00", "09:30", "10:00");
            Clinic.Book(610001, "61", "6101", day.AddHours(8), "甲", "440101199001010611", "13900000611");
            Clinic.Book(610002, "61", "6101", day.AddHours(9), "乙", "440101199001010612", "13900000612");

            string html = site.Post("PatAppointment.aspx", "GetDocAppointInfo", "deptId", "61", "docId", "-1", "strDate", day.ToString("yyyy-MM-dd"), "appointType", "0",
                "type", "1", "isCanAppointToday", "1").Element("html").Value;
            // The pattern captures three groups: leftReg, the cell's time point id string, and the
            // ids still open for booking. The missing spaces between attributes match the HTML
            // text exactly.
            Match cell = Regex.Match(html, "cycleId ='" + cycleId + "' leftReg='(\\d+)' docId='6101'deptId='61'timeDianId = '([^']*)' canAppointmentTimeDianIdStr='([^']*)'");
            Assert.True(cell.Success, html);
            Assert.Equal("1", cell.Groups[1].Value);
            Assert.Contains("医生6101", html);

            XElement points = site.Post("PatAppointment.aspx", "GetTimePoint", "timePointStr", cell.Groups[2].Value, "leftRegCount", "", "strTime", "08:00:00", "endTime", "12:00:00",
                "deptId", "61", "docId", "6101", "isCanAppointToday", "0", "canAppointmentTimeDianIdStr", cell.Groups[3].Value, "workDate", day.ToString("yyyy-MM-dd"));
            // The 08:00 and 09:00 points are booked, so only the other three of the five come back
            // as free.
            Assert.Equal(new[] { "08:30:00", "09:30:00", "10:00:00" }, points.Element("timePointCollection").Elements("row").Select(r => r.Element("TIME_DIAN").Value));
        }

        [Fact]
        public void AStoppedSessionKeepsItsCellAndBookedNamesAreShownAsText()
        {
            DateTime day = DateTime.Today.AddDays(4);
            Clinic.Open("63", "6301", day, 3, "08:00", "08:30");
            // Copies the doctor's schedule row to the next day with the id raised by one and
            // WATCH_SCHEDULE set to 1. The test treats this copy as the stopped session.
            Site.Sql("INSERT INTO OUT_WATCH_SCHEDULE(WATCH_SCHEDULE_ID, HOSPITAL_ID, DEPT_ID, USER_SYS_ID, REGISTER_CLASS_ID, APPOINTMENT_LIMITS, TOTAL_LIMITS, CYCLE_ID, WORK_DATE, WATCH_SCHEDULE, CREATE_TIME)"
                + " SELECT WATCH_SCHEDULE_ID + 1, HOSPITAL_ID, DEPT_ID, USER_SYS_ID, REGISTER_CLASS_ID, APPOINTMENT_LIMITS, TOTAL_LIMITS, CYCLE_ID, DATE_ADD(WORK_DATE, INTERVAL 1 DAY), 1, NOW()"
                + " FROM OUT_WATCH_SCHEDULE WHERE USER_SYS_ID='6301'");
            Clinic.Book(630001, "63", "6301", day.AddHours(8), "甲&乙", "440101199001010631", "13900000631");

            string html;
            // IsOpenOutPatName is set to 1 around this request, and with it set the grid is
            // expected to show the booked patient's name.
            using (Site.Setting("AppointmentConfig", "IsOpenOutPatName", "1"))
            {
                html = site.Post("PatAppointment.aspx", "GetDocAppointInfo", "deptId", "63", "docId", "-1", "strDate", day.ToString("yyyy-MM-dd"), "appointType", "0",
                    "type", "1", "isCanAppointToday", "1").Element("html").Value;
            }
            // The booked name contains an ampersand, and it must appear HTML-escaped inside a
            // span.
            Assert.Contains("<span>甲&amp;乙</span>", html);
            // The text after the first </tr> is the header row of cycle cells. The doctor's row
            // must have one td per cycle plus one for the doctor's name, so the stopped session
            // still keeps its cell.
            string header = html.Split(new[] { "</tr>" }, StringSplitOptions.None)[1];
            string doctor = html.Split(new[] { "<tr>" }, StringSplitOptions.None).Single(r => r.StartsWith("<td>医生6301</td>"));
            Assert.Equal(Regex.Matches(header, "<td cycId=").Count + 1, Regex.Matches(doctor, "<td").Count);
        }

        [Fact]
        public void TheStaffPageListsDepartmentsDoctorsRoomsAndTheBookingAnywayGrid()
        {
            DateTime day = DateTime.Today.AddDays(3);
            string cycleId = Clinic.Open("62", "6201", day, 2, "08:00", "08:30");
            Clinic.Book(620001, "62", "6201", day.AddHours(8), "丙", "440101199001010621", "13900000621");

            // GetAppointDept lists department 62 without a login. After signing in as 6201, every
            // row of GetAppointDeptByGroup has CLINC_AREA_ID 9.
            Assert.Contains(site.Post("PatAppointment.aspx", "GetAppointDept").Element("DeptInfo").Elements("row"), r => r.Element("DEPT_ID").Value == "62");
            site.Login("6201");
            XElement[] area = site.Post("PatAppointment.aspx", "GetAppointDeptByGroup").Element("DeptInfo").Elements("row").ToArray();
            Assert.Contains(area, r => r.Element("DEPT_ID").Value == "62");
            Assert.All(area, r => Assert.Equal("9", r.Element("CLINC_AREA_ID").Value));
            Assert.Equal("62", site.Post("PatAppointment.aspx", "SelectDeptIdByUserSysId", "AppointmentOperator", "6201").Element("result").Value);
            Assert.Equal("医生6201", site.Post("PatAppointment.aspx", "GetAppointDocByDept", "deptId", "62").Element("docInfo").Element("row").Element("DOC_NAME").Value);

            // The room is looked up by doctor, day and cycle, and the test expects the room name
            // that goes with department 62.
            XElement room = site.Post("PatAppointment.aspx", "GetDocNameAndRoom", "docId", "6201", "workDate", day.ToString("yyyy-MM-dd"), "cycleId", cycleId).Element("DocNameAndRoom").Element("row");
            Assert.Equal("门诊62室", room.Element("ROOM_NAME").Value);

            // The booking-anyway grid has 2 slots and one booking, so it shows leftReg 1 and
            // offers only the 08:30 point.
            string fake = site.Post("PatAppointment.aspx", "GetFakeDocAppointInfo", "deptId", "62", "docId", "6201", "strDate", day.ToString("yyyy-MM-dd")).Element("html").Value;
            Assert.Contains("leftReg='1' docId='6201'", fake);
            Assert.Contains("canAppointmentTimeDianIdStr='" + Clinic.Point("62", "08:30:00") + "'", fake);
        }
    }
}

/*
 * Tests DocStopInfo.aspx, which records that a doctor stops seeing patients on a day. Stops lists
 * a department's stop rows from the re element. The test inserts a stop, finds its afternoon half
 * with selDocStopNo, then lifts the morning half.
 */
using System;
using System.Linq;
using System.Xml.Linq;
using Xunit;

namespace IXRANOR.Tests
{
    public class DocStopTests
    {
        private readonly Site site = new Site();

        private XElement[] Stops(string deptId)
        {
            return site.Post("DocStopInfo.aspx", "selDocStopInfo", "deptId", deptId).Element("re").Elements("row").ToArray();
        }

        [Fact]
        public void AStopIsListedFoundForItsHalfDayAndLifted()
        {
            Site.Sql("INSERT INTO APPOINTMENT_DOC_INFO(DOC_ID, DOC_NAME, DEPT_ID) VALUES('1501', '停诊医生', '15')");
            DateTime day = DateTime.Today.AddDays(1);

            // With stopType 2, one insert yields two rows, at 08:00 and at 14:00, as the next
            // assertion expects.
            XElement reply = site.Post("DocStopInfo.aspx", "insertDocStop", "docId", "1501", "stopDate", day.ToString("yyyy-MM-dd"), "stopType", "2");
            Assert.Equal("1", reply.Element("result").Value);

            XElement[] stops = Stops("15");
            Assert.Equal(new[] { day.ToString("yyyy-MM-dd") + " 08:00", day.ToString("yyyy-MM-dd") + " 14:00" }, stops.Select(s => s.Element("STOP_DATE").Value));
            Assert.Equal("停诊医生", stops[0].Element("DOC_NAME").Value);

            // The work time code is the weekday number times ten, plus 1 for the afternoon half
            // matching stops[1]. Sunday is mapped from 0 to 7, so a Sunday afternoon gives 71 and
            // a Monday afternoon gives 11.
            int weekDay = day.DayOfWeek == DayOfWeek.Sunday ? 7 : (int)day.DayOfWeek;
            XElement afternoon = site.Post("DocStopInfo.aspx", "selDocStopNo", "docId", "1501", "workTime", (weekDay * 10 + 1).ToString()).Element("re");
            Assert.Equal(stops[1].Element("AUTO_ID").Value, afternoon.Element("row").Element("AUTO_ID").Value);

            // Lifting the morning stop removes it from the list and leaves only the afternoon one.
            Assert.Equal("1", site.Post("DocStopInfo.aspx", "setStateDocStop", "autoId", stops[0].Element("AUTO_ID").Value).Element("result").Value);
            Assert.Equal(new[] { stops[1].Element("AUTO_ID").Value }, Stops("15").Select(s => s.Element("AUTO_ID").Value));
        }
    }
}

/*
 * Exercises the department roster endpoints of DocSchedule.aspx for one fixed week. A roster is
 * posted as an XML string of row elements built by Row and sent through Save, then read back
 * through Week, with doctors inserted beforehand by Site.Sql. Save returns the result text, which
 * the tests expect to be "1" on success and "0" on rejection. Each test uses its own department
 * id, so one test's saved week does not show up in the other's reads.
 */
using System.Linq;
using System.Xml.Linq;
using Xunit;

namespace IXRANOR.Tests
{
    public class DocScheduleTests
    {
        private readonly Site site = new Site();

        /// <summary>
        /// Builds one roster row as an attribute string. docName is wrapped in double quotes, so a
        /// name containing an apostrophe stays well formed; every other value uses single quotes.
        /// </summary>
        private static string Row(string docId, string timePeriod, string workDate, string deptId, string docName)
        {
            return "<row docId='" + docId + "' docStatus='1' regStatId='2' relayDocId='' timePeriod='" + timePeriod + "' workDate='" + workDate
                + "' hosId='1' deptId='" + deptId + "' docName=\"" + docName + "\"/>";
        }

        private string Save(string detail, string deptId)
        {
            return site.Post("DocSchedule.aspx", "SaveSchedule", "detail", detail, "startDate", "2027-01-04", "endDate", "2027-01-10", "deptStr", deptId)
                .Element("result").Value;
        }

        private XElement[] Week(string deptId)
        {
            return site.Post("DocSchedule.aspx", "GetScheduleByDateAndDept", "startDate", "2027-01-04", "endDate", "2027-01-10", "hosId", "1", "deptId", deptId)
                .Element("detail").Elements("row").ToArray();
        }

        [Fact]
        public void ASavedRosterComesBackForItsWeekAndASecondSaveReplacesIt()
        {
            Site.Sql("INSERT INTO APPOINTMENT_DOC_INFO(DOC_ID, DOC_NAME, DEPT_ID) VALUES('4101', '张三', '41')");
            // Doctor 4102 has no APPOINTMENT_DOC_INFO row, yet the week still lists it. Its name
            // contains an apostrophe, which checks that the value survives the save and the read
            // unchanged.
            Assert.Equal("1", Save("<rows>" + Row("4101", "0", "2027-01-04", "41", "张三") + Row("4102", "1", "2027-01-05", "41", "O'Brien") + "</rows>", "41"));

            XElement[] rows = Week("41");
            Assert.Equal(new[] { "4101", "4102" }, rows.Select(r => r.Element("DOC_ID").Value));
            Assert.Equal("O'Brien", rows[1].Element("DOC_NAME").Value);
            Assert.Equal("2027-01-05", rows[1].Element("WORK_DATE").Value);

            // A second save for the same department and week replaces the whole roster instead of
            // adding to it, so only 4103 is read back.
            Assert.Equal("1", Save("<rows>" + Row("4103", "0", "2027-01-06", "41", "王五") + "</rows>", "41"));
            Assert.Equal(new[] { "4103" }, Week("41").Select(r => r.Element("DOC_ID").Value));

            XElement doctors = site.Post("DocSchedule.aspx", "GetDocListByHosAndDept", "deptId", "41").Element("detail");
            Assert.Equal("张三", doctors.Element("row").Element("DOC_NAME").Value);
        }

        [Fact]
        public void AMalformedOrEmptyRosterAnswersZeroAndLeavesTheWeekAsItWas()
        {
            Assert.Equal("1", Save("<rows>" + Row("4201", "0", "2027-01-04", "42", "赵六") + "</rows>", "42"));

            // Three rejected inputs: text that is not well formed XML, a row holding only docId,
            // and a rows element with no row at all. Each must answer 0 and leave the row saved
            // earlier in place.
            Assert.Equal("0", Save("<rows><row", "42"));
            Assert.Equal("0", Save("<rows>" + "<row docId='4202'/>" + "</rows>", "42"));
            Assert.Equal("0", Save("<rows></rows>", "42"));

            Assert.Equal(new[] { "4201" }, Week("42").Select(r => r.Element("DOC_ID").Value));
        }
    }
}

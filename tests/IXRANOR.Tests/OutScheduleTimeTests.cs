/*
 * Tests the clinic time slot settings of OutScheduleTimeSetting.aspx: saving, listing and editing
 * a slot. Row fetches the HTML table rows from GetAllTimes and wraps them in a root element so
 * they parse as XML. It returns the markup of the one tr whose text contains the given name, or
 * null when no row matches.
 */
using System.Linq;
using System.Xml.Linq;
using Xunit;

namespace IXRANOR.Tests
{
    public class OutScheduleTimeTests
    {
        private readonly Site site = new Site();

        private string Row(string name)
        {
            string html = site.Post("OutScheduleTimeSetting.aspx", "GetAllTimes").Element("htmlStr").Value;
            // SingleOrDefault throws when more than one row contains the name, so the name looked
            // up must appear in only one listed row.
            return XElement.Parse("<t>" + html + "</t>").Elements("tr").Select(tr => tr.ToString()).SingleOrDefault(tr => tr.Contains(name));
        }

        [Fact]
        public void ATimeSlotIsSavedListedAndEdited()
        {
            Assert.Equal("1", site.Post("OutScheduleTimeSetting.aspx", "SaveTimes", "TimeName", "测试早班", "TimeBegin", "07:30", "TimeEnd", "09:00", "flagInvalid", "0", "Remark", "备注").Element("success").Value);
            XElement row = XElement.Parse(Row("测试早班"));
            // The times come back with seconds added, and flagInvalid 0 is shown as 否; after the
            // edit, flagInvalid 1 is shown as 是.
            Assert.Equal(new[] { "测试早班", "07:30:00", "09:00:00", "否", "备注" }, row.Elements("td").Select(td => td.Value));

            string cycleId = row.Attribute("id").Value;
            Assert.Equal("1", site.Post("OutScheduleTimeSetting.aspx", "EditTimes", "CycleId", cycleId, "TimeName", "测试早班改", "TimeBegin", "07:00", "TimeEnd", "09:30", "flagInvalid", "1", "Remark", "").Element("success").Value);
            Assert.Equal(new[] { "测试早班改", "07:00:00", "09:30:00", "是", "" }, XElement.Parse(Row("测试早班改")).Elements("td").Select(td => td.Value));
        }

        [Fact]
        public void EditTimesWithANonNumericCycleIdChangesNothing()
        {
            site.Post("OutScheduleTimeSetting.aspx", "SaveTimes", "TimeName", "测试晚班", "TimeBegin", "18:00", "TimeEnd", "20:00", "flagInvalid", "0", "Remark", "");
            string before = Row("测试晚班");

            // A CycleId that is not a number must leave the stored row unchanged. The reply is
            // read as text only because its shape is not checked.
            site.PostText("OutScheduleTimeSetting.aspx", "EditTimes", "CycleId", "abc", "TimeName", "测试晚班", "TimeBegin", "19:00", "TimeEnd", "21:00", "flagInvalid", "1", "Remark", "x");

            Assert.Equal(before, Row("测试晚班"));
        }
    }
}

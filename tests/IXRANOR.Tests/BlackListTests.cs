/*
 * Exercises both blacklist kinds behind the BlackList page through posted calls. The general limit
 * list is read back from the HTML table rows that SelectBlackList returns. The appointment
 * blacklist is read from JSON and XML replies. Each test walks one entry through add, list,
 * change, invalidate or lift, and delete, checking each step against what the next list call
 * shows.
 */
using System.Linq;
using System.Xml.Linq;
using Newtonsoft.Json.Linq;
using Xunit;

namespace IXRANOR.Tests
{
    public class BlackListTests
    {
        private readonly Site site = new Site();

        /// <summary>The rows of the blacklist table, each as its cells' text; the first cell is the row id.</summary>
        private string[][] Rows(params string[] filter)
        {
            string html = site.Post("BlackList.aspx", "SelectBlackList", filter).Element("htmlStr").Value;
            // Wrapping the fragment in one root element lets a run of sibling tr elements parse as
            // XML. Each row becomes its id attribute followed by the text of each td, so index 0
            // is the id and index 1 is the first cell.
            return XElement.Parse("<t>" + html + "</t>").Elements("tr")
                .Select(tr => new[] { tr.Attribute("id").Value }.Concat(tr.Elements("td").Select(td => td.Value)).ToArray()).ToArray();
        }

        [Fact]
        public void ABlacklistItemIsAddedListedChangedMadeInvalidAndDeleted()
        {
            Assert.Equal("True", site.Post("BlackList.aspx", "AddBlackList", "LimitType", "1", "LimitItem", "BL-13900000001", "LimitWay", "1", "Invalid", "0",
                "CreateOperator", "甲", "InvalidOperator", "").Element("result").Value);
            // The second item contains an ampersand, and it is expected back in the listed HTML,
            // which must still parse as XML in Rows.
            Assert.Equal("True", site.Post("BlackList.aspx", "AddBlackList", "LimitType", "1", "LimitItem", "BL-R&D", "LimitWay", "1", "Invalid", "0",
                "CreateOperator", "甲", "InvalidOperator", "").Element("result").Value);
            Assert.Contains(Rows("flag", "0"), r => r[1] == "BL-R&D");
            // Under flag 0 the row is found by its item text. Cell 6 holds the invalid mark, "否"
            // for an item added with Invalid 0.
            string[] row = Rows("flag", "0").Single(r => r[1] == "BL-13900000001");
            Assert.Equal("否", row[6]);

            Assert.Equal("True", site.Post("BlackList.aspx", "UpdateBlackList", "AutoId", row[0], "LimitType", "1", "LimitItem", "BL-13900000002", "LimitWay", "2", "Invalid", "0",
                "CreateOperator", "乙", "InvalidOperator", "").Element("result").Value);
            // The update replaced the item text, so the row is found again by its id. Cell 3 then
            // shows the operator sent with the update.
            Assert.Equal("乙", Rows("flag", "0").Single(r => r[0] == row[0])[3]);

            Assert.Equal("True", site.Post("BlackList.aspx", "InvalidBlackList", "AutoId", row[0], "InvalidOperator", "丙").Element("result").Value);
            // Under flag 1, the filter text BL-139 and Invalid 1 are expected to find exactly one
            // row: the updated item BL-13900000002.
            string[] invalid = Rows("flag", "1", "LimitItem", "BL-139", "Invalid", "1").Single();
            // After invalidation, cells 5 and 6 hold the invalidating operator and the "是" mark.
            Assert.Equal(new[] { "丙", "是" }, invalid.Skip(5).Take(2));
            Assert.Empty(Rows("flag", "1", "LimitItem", "BL-139", "Invalid", "0"));

            Assert.Equal("True", site.Post("BlackList.aspx", "DeleteBlackList", "AutoId", row[0]).Element("result").Value);
            Assert.DoesNotContain(Rows("flag", "0"), r => r[0] == row[0]);
            // A second delete of the same id reports False.
            Assert.Equal("False", site.Post("BlackList.aspx", "DeleteBlackList", "AutoId", row[0]).Element("result").Value);
        }

        [Fact]
        public void AnAppointmentBlacklistEntryIsFoundChangedAndLiftedAndASecondEntryForThePersonIsRefused()
        {
            XElement inserted = site.Post("BlackList.aspx", "InsertAppointmentBlacklist", "IDNumber", "440101199001011401", "Phone", "13900001401", "CardId", "", "EndDate", "2030-01-01");
            Assert.Equal("1", inserted.Element("result").Value);

            // This entry shares only the phone number with the first, yet it is refused with
            // result 0 and a message in the element named messge.
            XElement second = site.Post("BlackList.aspx", "InsertAppointmentBlacklist", "IDNumber", "", "Phone", "13900001401", "CardId", "C1401", "EndDate", "");
            Assert.Equal("0", second.Element("result").Value);
            Assert.Equal("预约黑名单中已存在信息！", second.Element("messge").Value);

            JObject list = JObject.Parse(site.Post("BlackList.aspx", "SelectAppointmentBlacklist", "IDNumber", "440101199001011401", "Phone", "", "CardId", "").Element("List").Value);
            // The JSON list carries a total and rows. END_DATE comes back in yyyy-MM-dd form.
            Assert.Equal(1, (int)list["total"]);
            string autoId = (string)list["rows"][0]["AUTO_ID"];
            Assert.Equal("2030-01-01", (string)list["rows"][0]["END_DATE"]);

            Assert.Equal("1", site.Post("BlackList.aspx", "UpdateAppointmentBlacklist", "AutoId", autoId, "IDNumber", "440101199001011401", "Phone", "13900001402", "CardId", "", "EndDate", "").Element("result").Value);
            XElement byId = site.Post("BlackList.aspx", "SelectBlacklistById", "AutoId", autoId).Element("List").Element("row");
            Assert.Equal("13900001402", byId.Element("PHONE").Value);
            // The update sent an empty EndDate, and the test still expects a stored end date
            // ending in -01-01.
            Assert.EndsWith("-01-01", byId.Element("END_DATE").Value);

            Assert.Equal("1", site.Post("BlackList.aspx", "DeleteAppointmentBlacklist", "AutoId", autoId).Element("result").Value);
            // Once the entry is deleted, the same ID number can be inserted again with result 1.
            Assert.Equal("1", site.Post("BlackList.aspx", "InsertAppointmentBlacklist", "IDNumber", "440101199001011401", "Phone", "", "CardId", "", "EndDate", "").Element("result").Value);
        }
    }
}

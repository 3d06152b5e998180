/*
 * Covers DocSet.aspx, which stores a doctor's appointment setting (count, status and work time
 * codes) and answers the lookups used by the settings page. DocList posts one named parameter and
 * returns the docList element, whose row children carry upper-case column names. The first test
 * writes a setting and reads it back by doctor and by department. The second checks the signed-in
 * doctor's id, the option lists and the per-work-time slot maximum.
 */
using System.Linq;
using System.Net;
using System.Xml.Linq;
using Xunit;

namespace IXRANOR.Tests
{
    public class DocSetTests
    {
        private readonly Site site = new Site();

        private XElement DocList(string para, string name, string value)
        {
            return site.Post("DocSet.aspx", para, name, value).Element("docList");
        }

        [Fact]
        public void ADoctorsSettingIsSavedAndReadBackAndAnEmptyCountChangesNothing()
        {
            Site.Sql("INSERT INTO APPOINTMENT_DOC_INFO(DOC_ID, DOC_NAME, DEPT_ID, INPUT_CODE) VALUES('501', '周医生', '50', 'ZYS')");

            Assert.Equal("1", site.Post("DocSet.aspx", "docInsertSet", "docId", "501", "count", "20", "status", "1", "workTime", "11,31").Element("result").Value);
            XElement row = DocList("docSelectSet", "docId", "501").Element("row");
            Assert.Equal("11,31", row.Element("WORK_TIME").Value);
            Assert.Equal("20", row.Element("APPOINTMENT_COUNT").Value);

            // An empty count must produce no result element and must not overwrite the stored
            // setting, so the earlier work time 11,31 is still read back.
            string reply = site.PostText("DocSet.aspx", "docInsertSet", "docId", "501", "count", "", "status", "1", "workTime", "21");
            Assert.DoesNotContain("<result>", reply);
            Assert.Equal("11,31", DocList("docSelectSet", "docId", "501").Element("row").Element("WORK_TIME").Value);

            XElement byDept = DocList("selectDocAppoint", "deptId", "50").Element("row");
            Assert.Equal(new[] { "501", "周医生", "20" }, new[] { byDept.Element("DOC_ID").Value, byDept.Element("DOC_NAME").Value, byDept.Element("APPOINTMENT_COUNT").Value });
            Assert.Equal("周医生", DocList("selectDocAppointByDocId", "docId", "501").Element("row").Element("DOC_NAME").Value);
        }

        [Fact]
        public void TheSignedInDoctorsIdAndTheLookupListsAreAnswered()
        {
            Site.Sql("INSERT INTO APPOINTMENT_DOC_INFO(DOC_ID, DOC_NAME, DEPT_ID) VALUES('502', '吴医生', '50')");
            Site.Sql("INSERT INTO SYSTEM_USER(USER_SYS_ID, UESR_NAME, DEPT_ID, HOSPITAL_ID) VALUES('502', '吴医生', '50', '1'), ('503', '护士', '50', '1')");

            // getDocId answers 502 for a signed-in user who is also a doctor. It answers empty
            // text for user 503, who exists only in SYSTEM_USER; a fresh Site is used so that the
            // first login does not carry over.
            Assert.Equal("502", site.Login("502").PostText("DocSet.aspx", "getDocId"));
            Assert.Equal("", new Site().Login("503").PostText("DocSet.aspx", "getDocId"));

            Assert.Equal("<option value = '1'>初诊</option><option value = '2'>复诊</option>", site.Post("DocSet.aspx", "getAppointType").Element("result").Value);
            Assert.Contains("<option value = '15'>电话</option>", site.Post("DocSet.aspx", "GetAppointSource").Element("result").Value);
            // The ampersand in this source name checks that the option text comes back escaped as
            // &amp;. The finally block deletes the row so the shared APPOINTMENT_SOURCE table is
            // restored even when the assertion fails.
            Site.Sql("INSERT INTO APPOINTMENT_SOURCE(APPOINTMENT_TYPE_ID, APPOINTMENT_TYPE_NAME) VALUES(99, '转诊&复查')");
            try
            {
                Assert.Contains("<option value = '99'>转诊&amp;复查</option>", site.Post("DocSet.aspx", "GetAppointSource").Element("result").Value);
            }
            finally
            {
                Site.Sql("DELETE FROM APPOINTMENT_SOURCE WHERE APPOINTMENT_TYPE_ID=99");
            }

            // The assertions expect the 08:00 and 08:30 rows to count toward work time code 10 and
            // the 14:00 row toward code 11. Together, the two maxima must equal the number of
            // APPOINTMENT_TIME rows whose ON_OR_OFF is '1'.
            Site.Sql("INSERT INTO APPOINTMENT_TIME(TIME_DIAN, DEPT_ID) VALUES('08:00', '0'), ('08:30', '0'), ('14:00', '0')");
            int morning = int.Parse(site.Post("DocSet.aspx", "countMax", "workTime", "10").Element("countMax").Element("row").Element("MAX_COUNT").Value);
            int afternoon = int.Parse(site.Post("DocSet.aspx", "countMax", "workTime", "11").Element("countMax").Element("row").Element("MAX_COUNT").Value);
            Assert.True(morning >= 2 && afternoon >= 1);
            Assert.Equal(morning + afternoon, System.Convert.ToInt32(Site.Scalar("SELECT COUNT(*) FROM APPOINTMENT_TIME WHERE ON_OR_OFF='1'")));
        }
    }
}

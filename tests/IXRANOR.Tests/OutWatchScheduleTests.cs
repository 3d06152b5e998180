/*
 * Tests the outpatient watch schedule through OutWatchScheduleSetting.aspx, the OutWatchScheduleBL
 * business layer and the mobile calls of MobileAppBll. Setup inserts a hospital, department,
 * doctor, scheduling user and afternoon cycle, and returns the cycle id that WatchRow puts into
 * each row. SaveNew wraps the rows with the doctor list, week bounds and IsZero flag and posts
 * them as XML through Post. Week reads a week back with QueryOutWatchScheduleByCompareNew. The
 * tests that save first sign in as the user Setup created, and each test uses its own department
 * and doctor ids.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using IXRANOR.ARS;
using IXRANOR.COMM;
using Xunit;
using ZYHISModel;
using ZYHISModel.OUT;
using ZYUtilTools;

namespace IXRANOR.Tests
{
    public class OutWatchScheduleTests
    {
        private readonly Site site = new Site();

        /// <summary>A hospital, a department with one doctor, a signed-in user of that department and an afternoon cycle; returns the cycle id.</summary>
        private static string Setup(string deptId, string docId)
        {
            // INSERT IGNORE stops the shared hospital row from failing on a duplicate key when
            // Setup runs once per test.
            Site.Sql("INSERT IGNORE INTO HOSPITAL(HOSPITAL_ID, HOSPITAL_NAME, HOSPITAL_ALIAS) VALUES('1', '第一医院', '一院')");
            Site.Sql("INSERT INTO APPOINTMENT_DEPT_INFO(DEPT_ID, DEPT_NAME, HOSPITAL_ID) VALUES(@d, '科室', '1')", "@d", deptId);
            Site.Sql("INSERT INTO APPOINTMENT_DOC_INFO(DOC_ID, DOC_NAME, DEPT_ID) VALUES(@doc, '医生', @d)", "@doc", docId, "@d", deptId);
            Site.Sql("INSERT INTO SYSTEM_USER(USER_SYS_ID, UESR_NAME, DEPT_ID, HOSPITAL_ID) VALUES(@u, '排班员', @d, '1')", "@u", "u" + docId, "@d", deptId);
            Site.Sql("INSERT INTO OUT_CYCLE(CYCLE_NAME, CYCLE_START, CYCLE_END) VALUES(@name, '14:00', '17:00')", "@name", "排班下午" + docId);
            // The cycle name includes the doctor id, so this lookup does not pick up another
            // test's cycle.
            return Site.Scalar("SELECT CYCLE_ID FROM OUT_CYCLE WHERE CYCLE_NAME=@name", "@name", "排班下午" + docId).ToString();
        }

        /// <summary>
        /// registrationLimits is fixed at 5, watchScheduleId at 0 and dayOfWeek at 1 whatever the
        /// workDate. Only the appointment limit, date and cycle vary between rows.
        /// </summary>
        private static string WatchRow(string deptId, string docId, string cycleId, string workDate, int appointmentLimits)
        {
            return "<row><deptId>" + deptId + "</deptId><userSysId>" + docId + "</userSysId><watchScheduleId>0</watchScheduleId><registerClassId>1</registerClassId>"
                + "<registrationLimits>5</registrationLimits><appointmentLimits>" + appointmentLimits + "</appointmentLimits><dayOfWeek>1</dayOfWeek><cycleId>" + cycleId
                + "</cycleId><workDate>" + workDate + "</workDate></row>";
        }

        private string SaveNew(string deptId, string docId, string rows, string isZero = "0")
        {
            // DocList pairs doctor and department as docId_deptId, for example 3101_31, and the
            // week bounds passed here are the same for every test.
            return Post("DoSaveNew", "<DocList>" + docId + "_" + deptId + "</DocList><BeginDate>2027-02-07</BeginDate><EndDate>2027-02-13</EndDate><IsZero>" + isZero
                + "</IsZero><WatchList>" + rows + "</WatchList>").Element("result").Value;
        }

        private XElement Post(string para, string inner)
        {
            return XElement.Parse(site.PostXml("OutWatchScheduleSetting.aspx", para, inner));
        }

        private XElement Week(string deptId, string beginTime)
        {
            return Post("QueryOutWatchScheduleByCompareNew", "<beginTime>" + beginTime + "</beginTime><deptId>" + deptId + "</deptId><userSysId>-1</userSysId>");
        }

        [Fact]
        public void AWeekSavedWithDoSaveNewComesBackAndIsCopiedToTheNextWeek()
        {
            string cycleId = Setup("31", "3101");
            site.Login("u3101");

            // Two days are saved for one doctor: one with an appointment limit of 10 and one with
            // a limit of 8.
            Assert.Equal("1", SaveNew("31", "3101", WatchRow("31", "3101", cycleId, "2027-02-08", 10) + WatchRow("31", "3101", cycleId, "2027-02-10", 8)));

            // Querying with a date inside the week returns the week's first day in beginDate, and
            // both saved rows in date order.
            XElement week = Week("31", "2027-02-10");
            Assert.Equal("2027-02-07", week.Element("beginDate").Value);
            Assert.Equal("1", week.Element("userCount").Value);
            XElement[] rows = week.Element("list").Elements("row").ToArray();
            Assert.Equal(new[] { "2027-02-08", "2027-02-10" }, rows.Select(r => r.Element("WORK_DATE").Value));
            // TOTAL_LIMITS is the appointment limit plus the registration limit: 10 + 5 = 15 and 8
            // + 5 = 13.
            Assert.Equal(new[] { "15", "13" }, rows.Select(r => r.Element("TOTAL_LIMITS").Value));
            Assert.Equal("1", rows[0].Element("HOSPITAL_ID").Value);

            // DoCopyWeek moves each saved date forward seven days, so the next week's query
            // returns the same two weekdays.
            Assert.Equal("1", Post("DoCopyWeek", "<DocList>3101_31</DocList><BeginDate>2027-02-07</BeginDate><EndDate>2027-02-13</EndDate><DeptId>31</DeptId>").Element("result").Value);
            Assert.Equal(new[] { "2027-02-15", "2027-02-17" }, Week("31", "2027-02-14").Element("list").Elements("row").Select(r => r.Element("WORK_DATE").Value));
        }

        [Fact]
        public void SavingADoctorsWeekAgainReplacesItAndIsZeroClearsIt()
        {
            string cycleId = Setup("32", "3201");
            site.Login("u3201");
            SaveNew("32", "3201", WatchRow("32", "3201", cycleId, "2027-02-08", 10) + WatchRow("32", "3201", cycleId, "2027-02-09", 10));

            // Saving again for the same doctor and week drops the two earlier rows and keeps only
            // the new one.
            Assert.Equal("1", SaveNew("32", "3201", WatchRow("32", "3201", cycleId, "2027-02-11", 4)));
            Assert.Equal(new[] { "2027-02-11" }, Week("32", "2027-02-08").Element("list").Elements("row").Select(r => r.Element("WORK_DATE").Value));

            // With IsZero 1, the posted row is not kept and the week is emptied, so the query
            // answers result 0 instead of a list.
            Assert.Equal("1", SaveNew("32", "3201", WatchRow("32", "3201", cycleId, "2027-02-12", 4), "1"));
            Assert.Equal("0", Week("32", "2027-02-08").Element("result").Value);
        }

        [Fact]
        public void TheOlderSaveNumbersEachScheduleAndTheBusinessLayerModifiesAndRemovesIt()
        {
            Setup("33", "3301");
            site.Login("u3301");
            // The older DoSave takes registerType and a timeDesc naming the cycle instead of a
            // cycleId, and the read below finds the row by that cycle name.
            XElement saved = Post("DoSave", "<DocList>3301_33</DocList><BeginDate>2027-02-07</BeginDate><EndDate>2027-02-13</EndDate><IsZero>0</IsZero><WatchList>"
                + "<row><deptId>33</deptId><userSysId>3301</userSysId><watchScheduleId>0</watchScheduleId><registerType>1</registerType><registrationLimits>2</registrationLimits>"
                + "<appointmentLimits>6</appointmentLimits><dayOfWeek>2</dayOfWeek><timeDesc>排班下午3301</timeDesc><workDate>2027-02-09</workDate></row></WatchList>");
            Assert.Equal("1", saved.Element("result").Value);

            XElement row = Post("QueryOutWatchScheduleByCompare", "<beginTime>2027-02-09</beginTime><deptId>33</deptId><userSysId>3301</userSysId>").Element("list").Element("row");
            Assert.Equal("排班下午3301", row.Element("CYCLE_NAME").Value);
            // The id assigned by the save is kept so the business layer can modify and then remove
            // that same schedule.
            decimal id = decimal.Parse(row.Element("WATCH_SCHEDULE_ID").Value);

            IOutWatchScheduleBL bl = new OutWatchScheduleBL(new HISDataObj(DateTime.Now));
            // The change moves the schedule one day later and lowers both limits. The following
            // query over the whole week reads back the new WORK_DATE.
            Assert.True(bl.ModifyOutWatchSchedule(new OutWatchSchedule { WatchScheduleId = id, DeptId = "33", UserSysId = "3301", RegisterTypeId = 1, RegistrationLimits = 1, AppointmentLimits = 3, DayOfWeek = "3", TimeDesc = "排班下午3301", WorkDate = new DateTime(2027, 2, 10) }));
            Assert.Equal("2027-02-10", bl.GetOutDocWatchScheduleByCompare(null, "33", "3301", -1, -1, -1, "", new DateTime(2027, 2, 7), new DateTime(2027, 2, 14), "3").Tables[0].Rows[0]["WORK_DATE"]);
            Assert.True(bl.RemoveOutWatchSchedule(id));
            // After removal, the same query without a doctor id returns no rows for the
            // department.
            Assert.Equal(0, bl.GetOutDocWatchScheduleByCompare(null, "33", "", -1, -1, -1, "", new DateTime(2027, 2, 7), new DateTime(2027, 2, 14), "3").Tables[0].Rows.Count);
        }

        [Fact]
        public void TheScheduleGridListsOnlyUsableCyclesAndTheDoctorsOfADepartment()
        {
            string cycleId = Setup("34", "3401");
            // A cycle with FLAG_INVALID 1 must be absent from GetAllTimes, whose cycleNameStr
            // lists the usable cycles as comma-separated id_name pairs.
            Site.Sql("INSERT INTO OUT_CYCLE(CYCLE_NAME, CYCLE_START, CYCLE_END, FLAG_INVALID) VALUES('停用诊时', '20:00', '21:00', 1)");

            string cycles = Post("GetAllTimes", "").Element("cycleNameStr").Value;
            Assert.Contains(cycleId + "_排班下午3401", cycles.Split(','));
            Assert.DoesNotContain("停用诊时", cycles);

            // DocSelect answers the department's doctors as value and text pairs under combox.
            XElement doctor = Post("DocSelect", "<DeptId>34</DeptId>").Element("combox").Element("row");
            Assert.Equal("3401", doctor.Element("value").Value);
            Assert.Equal("医生", doctor.Element("text").Value);
        }

        [Fact]
        public void SchedulesGoToAndComeBackFromTheMobilePlatform()
        {
            MobileAppBll bll = new MobileAppBll(new HISDataObj(DateTime.Now));
            // Pairs doctor 2901 with department 29, the same ids the rows carry.
            Dictionary<string, string> doctors = new Dictionary<string, string> { { "2901", "29" } };
            List<OutWatchScheduleNew> week = new List<OutWatchScheduleNew>
            {
                new OutWatchScheduleNew { HospitalId = "1", DeptId = "29", UserSysId = "2901", WorkDate = new DateTime(2027, 3, 1), CycleId = 1, AppointmentLimits = 6, RegistrationLimits = 2, TotalLimits = 8 },
                new OutWatchScheduleNew { HospitalId = "1", DeptId = "29", UserSysId = "2901", WorkDate = new DateTime(2027, 3, 9), CycleId = 1, AppointmentLimits = 6, RegistrationLimits = 2, TotalLimits = 8 }
            };

            Assert.True(bll.AddDocScheduleToMobile(doctors, new DateTime(2027, 3, 1), new DateTime(2027, 3, 14), week));
            // The second call sends only the first row for the same doctor and range. The second
            // row lies eight days after the first, outside the one-week read below, so a single
            // row is expected.
            Assert.True(bll.AddDocScheduleToMobile(doctors, new DateTime(2027, 3, 1), new DateTime(2027, 3, 14), week.Take(1).ToList()));

            var rows = bll.GetDocScheduleOneWeekFromMobile("1", "29", "2901", "2027-03-01").Tables[0].Rows;
            Assert.Equal(1, rows.Count);
            Assert.Equal("2027-03-01", rows[0]["WORK_DATE"]);
            // TOTAL_LIMITS comes back as sent: 8, which here equals 6 appointments plus 2
            // registrations.
            Assert.Equal(8, Convert.ToInt32(rows[0]["TOTAL_LIMITS"]));
        }
    }
}

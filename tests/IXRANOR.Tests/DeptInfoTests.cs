/*
 * Tests department, time point, department type, ordering and booking-window logic by calling
 * FDeptInfo and AppointmentDeptInfoBll directly rather than through pages. Each object is built
 * from a HISDataObj, mostly for the current time, and Dept reads one department back from the full
 * selectDept list.
 */
using System;
using System.Data;
using System.Linq;
using Model.AppointmentRegister;
using Xunit;
using ZYUtilTools;

namespace IXRANOR.Tests
{
    public class DeptInfoTests
    {
        private static HISDataObj Now()
        {
            return new HISDataObj(DateTime.Now);
        }

        private static DataRow Dept(string deptId)
        {
            // SingleOrDefault gives null when the id is absent and throws if the id is listed
            // twice.
            return new FDeptInfo(Now()).selectDept().Tables[0].Rows.Cast<DataRow>().SingleOrDefault(r => r["DEPT_ID"].ToString() == deptId);
        }

        [Fact]
        public void ADepartmentIsSavedListedUpdatedAndASecondSaveOfTheSameIdUpdatesIt()
        {
            FDeptInfo face = new FDeptInfo(Now());
            Assert.True(face.InsertDeptInfo(new AppointmentDeptInfo { DeptId = "2401", DeptName = "眼科", HospitalId = "1" }));
            Assert.Equal("眼科", Dept("2401")["DEPT_NAME"]);

            // The department is deleted through the bll before the second insert with the same id.
            // The renamed row then reads back with INVALID 0.
            new AppointmentDeptInfoBll(Now()).DeleteDeptInfo("2401");
            Assert.True(face.InsertDeptInfo(new AppointmentDeptInfo { DeptId = "2401", DeptName = "眼科门诊", HospitalId = "1" }));
            DataRow dept = Dept("2401");
            Assert.Equal("眼科门诊", dept["DEPT_NAME"]);
            Assert.Equal(0, Convert.ToInt32(dept["INVALID"]));

            Assert.True(face.updateDeptInfoById("2401", "眼科中心", "介绍", "0", "二楼分诊台", "眼"));
            Assert.Equal("二楼分诊台", Dept("2401")["TRIAGE_NAME"]);
        }

        [Fact]
        public void WithTheInteropSwitchOnASavedDepartmentIsReportedToThePlatform()
        {
            using (Site.Setting("ARSHuLianHuTongServersConfig", "IsOpen", "1"))
            {
                HISDataObj user = Now();
                // The user's DeptId is 2499, not the saved 2402, yet the reported message is
                // expected to name 2402.
                user.DeptId = "2499";
                Assert.True(new FDeptInfo(user).InsertDeptInfo(new AppointmentDeptInfo { DeptId = "2402", DeptName = "口腔科", HospitalId = "1" }));
            }
            // Only the newest OrganizationDetailQuery message is read, once the setting block has
            // ended.
            string body = (string)Site.Scalar("SELECT BODY FROM STUB_INTEROP_MESSAGE WHERE METHOD='OrganizationDetailQuery' ORDER BY AUTO_ID DESC LIMIT 1");
            Assert.Contains("<organizationId>2402</organizationId>", body);
            Assert.Contains("<organizationName>口腔科</organizationName>", body);
        }

        [Fact]
        public void TimePointsAreCheckedEditedAndTheirFirstVisitFlagSet()
        {
            AppointmentDeptInfoBll bll = new AppointmentDeptInfoBll(Now());
            Assert.True(bll.InsertTime(new AppointmentTime { TimeDian = "06:10:00", DeptId = "2403", TimeDescription = "早" }, "1"));
            FDeptInfo face = new FDeptInfo(Now());

            // checkDian finds no row for the new point until 2403 is in OnlyDeptTimesDeptIdList;
            // inside the setting it finds that point.
            Assert.Equal(0, face.checkDian("06:10:00", "2403", null).Tables[0].Rows.Count);
            using (Site.Setting("AppointmentTimeLimit", "OnlyDeptTimesDeptIdList", "2403"))
            {
                DataTable found = face.checkDian("06:10:00", "2403", null).Tables[0];
                string autoId = found.Rows[0]["AUTO_ID"].ToString();

                // The point is moved from 06:10 to 06:20, and GetAllTime(true, "2403") must then
                // list one point with the new time.
                Assert.True(face.updateTimeInfoById(autoId, "06:20:00", "2403", "早二", "0", "1"));
                Assert.True(face.updateFirstOrNot(autoId, "1"));
                DataRow point = face.SelectTimeInfo(autoId).Tables[0].Rows[0];
                Assert.Equal("06:20:00", point["TIME_DIAN"]);
                Assert.Equal("1", point["FIRST_OR_NOT"]);
                Assert.Equal("06:20:00", bll.GetAllTime(true, "2403").Single().TimeDian);
            }
        }

        [Fact]
        public void ADepartmentTypeIsInsertedOnceAndUpdatedByName()
        {
            FDeptInfo face = new FDeptInfo(Now());
            Assert.True(face.InsertDeptTypeInfo("测试外科系", "WKX", "waikexi"));
            // Inserting the same type name a second time leaves one row, carrying the later code
            // WK.
            Assert.True(face.InsertDeptTypeInfo("测试外科系", "WK", "waike"));

            DataTable types = new AppointmentDeptInfoBll(Now()).SelectDeptTypeInfo("测试外科系");
            Assert.Equal(1, types.Rows.Count);
            Assert.Equal("WK", types.Rows[0]["CODE"]);
        }

        [Fact]
        public void TheBookingWindowFollowsTheSettingsAndListsWholeWeeks()
        {
            // The fixed instant 2027-04-05 10:00 is a Monday. With today bookable and 9 days
            // allowed, the window reaches into a second week, and the list is expected to hold two
            // whole weeks, 14 dates, starting on that Monday.
            HISDataObj user = new HISDataObj(new DateTime(2027, 4, 5, 10, 0, 0));
            using (Site.Setting("AppointmentTimeLimit", "IsCanAppointToday", "1"))
            using (Site.Setting("AppointmentTimeLimit", "DayNumCanAppointment", "9"))
            using (Site.Setting("AppointmentTimeLimit", "AdvancePlaybackTime", "24:00:00"))
            {
                var dates = new System.Collections.Generic.List<ZYHISModel.ListDateInfo>();
                new AppointmentDeptInfoBll(user).GetOutWatch("-1", "", "1", ref dates);
                Assert.Equal(14, dates.Count);
                Assert.Equal("2027-04-05", dates.First().dateStr);
            }
        }

        [Fact]
        public void TwoDepartmentsSwapTheirOrder()
        {
            FDeptInfo face = new FDeptInfo(Now());
            face.InsertDeptInfo(new AppointmentDeptInfo { DeptId = "2404", DeptName = "甲", HospitalId = "1" });
            face.InsertDeptInfo(new AppointmentDeptInfo { DeptId = "2405", DeptName = "乙", HospitalId = "1" });
            // The two ORDER_NO values are captured first so the swap can be checked in both
            // directions.
            object first = Dept("2404")["ORDER_NO"], second = Dept("2405")["ORDER_NO"];

            Assert.True(new AppointmentDeptInfoBll(Now()).ChangeDeptOrderNo("2404", "2405"));
            Assert.Equal(second, Dept("2404")["ORDER_NO"]);
            Assert.Equal(first, Dept("2405")["ORDER_NO"]);
        }
    }
}

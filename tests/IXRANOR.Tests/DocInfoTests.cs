/*
 * Tests doctor records, doctor types, syncing doctors from SYSTEM_USER, daily scheduling and
 * status through FDocInfo and the Bll classes. DictTests covers the DictBll HTML helpers and the
 * ArsPostEncryption codec. Doc reads one doctor through SelectDocInfo and gives null when there is
 * none. Interop reports are checked as rows in STUB_INTEROP_MESSAGE, with polling where the row
 * may be written after the call returns.
 */
using System;
using System.Data;
using System.Linq;
using IXRANOR.Dict;
using Model.AppointmentRegister;
using Xunit;
using ZyArsEncryption.Encryption;
using ZYUtilTools;

namespace IXRANOR.Tests
{
    public class DocInfoTests
    {
        private static HISDataObj Now()
        {
            return new HISDataObj(DateTime.Now);
        }

        private static DataRow Doc(string docId)
        {
            // SingleOrDefault gives null when the doctor has no row and throws if SelectDocInfo
            // returns more than one.
            return new AppointmentDocInfoBll(Now()).SelectDocInfo(docId).Tables[0].Rows.Cast<DataRow>().SingleOrDefault();
        }

        [Fact]
        public void ADoctorIsInsertedThenUpdatedAndOrdered()
        {
            FDocInfo face = new FDocInfo(Now());
            Assert.True(face.DocInfo(new AppointmentDocInfo { DocId = "2501", DocName = "李医生", DeptId = "2510" }));
            // A second DocInfo call with the same id is expected to succeed, and its name is the
            // one read back, so no second doctor appears.
            Assert.True(face.DocInfo(new AppointmentDocInfo { DocId = "2501", DocName = "李大夫", DeptId = "2510" }));
            Assert.Equal("李大夫", Doc("2501")["DOC_NAME"]);

            Assert.True(face.updateDocInfoById("2501", "2510", "13800000000", "擅长", "简介", 1, "3"));
            Assert.Equal("13800000000", Doc("2501")["TEL"]);

            Assert.True(face.DocInfo(new AppointmentDocInfo { DocId = "2502", DocName = "王医生", DeptId = "2510" }));
            // ChangeOrderNoOfTop puts 2502 first in the department's list. ChangeOrderNo with 2501
            // and 2502 then puts 2501 back ahead of 2502.
            Assert.True(face.ChangeOrderNoOfTop("2502", "2510"));
            Assert.Equal(new[] { "2502", "2501" }, face.GetDocInfoByDept("2510").Tables[0].Rows.Cast<DataRow>().Select(r => r["DOC_ID"].ToString()));
            Assert.True(face.ChangeOrderNo("2501", "2502", "2510"));
            Assert.Equal(new[] { "2501", "2502" }, face.GetDocInfoByDept("2510").Tables[0].Rows.Cast<DataRow>().Select(r => r["DOC_ID"].ToString()));
        }

        [Fact]
        public void WithTheInteropSwitchOnANewDoctorIsReportedAndOneWithoutASystemUserIsRolledBack()
        {
            // Only 2503 gets a SYSTEM_USER row, with USER_ID zhao. 2504 has none, so its insert is
            // expected to throw and to leave no doctor row.
            Site.Sql("INSERT INTO SYSTEM_USER(USER_SYS_ID, USER_ID, UESR_NAME, DEPT_ID) VALUES('2503', 'zhao', '赵医生', '25')");
            using (Site.Setting("ARSHuLianHuTongServersConfig", "IsOpen", "1"))
            {
                FDocInfo face = new FDocInfo(Now());
                Assert.True(face.DocInfo(new AppointmentDocInfo { DocId = "2503", DocName = "赵医生", DeptId = "25" }));
                Assert.ThrowsAny<Exception>(() => face.DocInfo(new AppointmentDocInfo { DocId = "2504", DocName = "无人", DeptId = "25" }));
            }
            Assert.Null(Doc("2504"));
            // Checks every 100 ms, up to 300 times, for the ProviderDetailsQuery message whose
            // accountId is the user's USER_ID, since it may be written after DocInfo returns.
            for (int i = 0; i < 300 && Site.Scalar("SELECT 1 FROM STUB_INTEROP_MESSAGE WHERE METHOD='ProviderDetailsQuery' AND BODY LIKE '%<accountId>zhao</accountId>%'") == null; i++)
            {
                System.Threading.Thread.Sleep(100);
            }
            Assert.NotNull(Site.Scalar("SELECT 1 FROM STUB_INTEROP_MESSAGE WHERE METHOD='ProviderDetailsQuery' AND BODY LIKE '%<accountId>zhao</accountId>%'"));
        }

        [Fact]
        public void DoctorTypesAreInsertedOnceByNameAndListedAsOptions()
        {
            FDocInfo face = new FDocInfo(Now());
            Assert.True(face.InsertDocTypeInfo("测试主任医师", "ZR", "zhuren"));
            // Inserting the same type name again keeps one row, and that row carries the later
            // code ZRYS.
            Assert.True(face.InsertDocTypeInfo("测试主任医师", "ZRYS", "zhurenyishi"));
            DataTable types = new AppointmentDocInfoBll(Now()).SelectDocTypeInfo("测试主任医师", "0");
            Assert.Equal(1, types.Rows.Count);
            Assert.Equal("ZRYS", types.Rows[0]["CODE"]);

            // The option is matched exactly, with the new type's DOC_CLASS_ID as its value and the
            // spacing as written.
            Assert.Contains("<option value ='" + types.Rows[0]["DOC_CLASS_ID"] + "'>测试主任医师</option>", new DictBll(Now()).GetDocClassHtml());
        }

        [Fact]
        public void HisDoctorsAreSyncedAndTheHospitalCodeIsRead()
        {
            // 2505 has a POST_TITLE_ID and 2506 has NULL; after the sync only 2505 is expected as
            // a doctor.
            Site.Sql("INSERT INTO SYSTEM_USER(USER_SYS_ID, UESR_NAME, DEPT_ID, POST_TITLE_ID) VALUES('2505', '孙医生', '25', 7), ('2506', '护士', '25', NULL)");
            Site.Sql("INSERT INTO HOSPITAL(HOSPITAL_ID, HOSPITAL_NAME, WANGYI_CODE) VALUES('25', '二院', 'WY25')");

            Assert.True(new FDocInfo(Now()).SyncHisDoc("0"));
            Assert.Equal("孙医生", Doc("2505")["DOC_NAME"]);
            Assert.Null(Doc("2506"));
            // The hospital code is read from the WANGYI_CODE column of the HOSPITAL row.
            Assert.Equal("WY25", new AppointmentDocInfoBll(Now()).GetWangYiCodeByHospitalId("25"));
        }

        [Fact]
        public void DailySchedulingAndStatusAreKeptPerDoctor()
        {
            AppointmentDocSchedulingBll scheduling = new AppointmentDocSchedulingBll(Now());
            AppointmentDocStatusBll status = new AppointmentDocStatusBll(Now());
            Assert.True(scheduling.InsertDocScheduling(new AppointmentDocScheduling { DocId = "2507", WorkTime = "11,21" }));
            // Updating by DocId replaces the work times "11,21" with "31".
            Assert.True(scheduling.UpdateDocScheduling(new AppointmentDocScheduling { DocId = "2507", WorkTime = "31" }));
            DataTable rows = scheduling.SelectDocScheduling("2507").Tables[0];
            Assert.Equal("31", rows.Rows[0]["WORK_TIME"]);

            // The overload taking an AUTO_ID string removes the row from what SelectDocScheduling
            // lists.
            Assert.True(scheduling.UpdateDocScheduling(rows.Rows[0]["AUTO_ID"].ToString()));
            Assert.Equal(0, scheduling.SelectDocScheduling("2507").Tables[0].Rows.Count);

            Assert.True(status.InsertDocStatus(new AppointmentDocStatus { DocId = "2507", Status = 1, AppointmentCount = 20 }));
            // The status update by DocId is expected to raise the appointment count from 20 to 30.
            Assert.True(status.UpdateDocStatus(new AppointmentDocStatus { DocId = "2507", Status = 0, AppointmentCount = 30 }));
            DataRow row = status.SelectDocStatus().Tables[0].Rows.Cast<DataRow>().Single(r => r["DOC_ID"].ToString() == "2507");
            Assert.Equal(30, Convert.ToInt32(row["APPOINTMENT_COUNT"]));
        }
    }

    public class DictTests
    {
        [Fact]
        public void SexesAreOfferedAsOptionsAndEncodedRadioButtons()
        {
            DictBll dict = new DictBll(new HISDataObj(DateTime.Now));
            // The options are compared exactly, in the order 1, 2, 9.
            Assert.Equal("<option value = '1'>男</option><option value = '2'>女</option><option value = '9'>未说明</option>", dict.GetSexHtml());

            // For the name radioSexWithCard the values are plain men and women. For another name
            // the value is encoded, and the first one decodes to "1".
            Assert.Equal("<div class='btn-group'><span class='btn' name='radioSexWithCard' value='men' >男</span><span class='btn' name='radioSexWithCard' value='women' >女</span></div>",
                dict.GetSexRadioButtonHtml("radioSexWithCard"));
            string html = dict.GetSexRadioButtonHtml("sex");
            // Takes the text between the first "value='" and the next quote.
            string value = html.Split(new[] { "value='" }, StringSplitOptions.None)[1].Split('\'')[0];
            Assert.Equal("1", ArsPostEncryption.Decode(value));
        }

        [Fact]
        public void TheUrlParameterCodecReadsBackWhatItWrote()
        {
            // The cases cover an empty string, digits, Chinese with URL-reserved characters, and a
            // space. No code may contain + / = & ? or a space, and each must decode back to its
            // input.
            foreach (string text in new[] { "", "1", "30125", "张三?&=/+", "a b" })
            {
                string code = ArsPostEncryption.Encode(text);
                Assert.DoesNotContain(code, c => "+/=&? ".IndexOf(c) >= 0);
                Assert.Equal(text, ArsPostEncryption.Decode(code));
            }
        }
    }
}

using System;
using System.Linq;
using System.Threading;
using System.Xml.Linq;
using IXRANOR.SendMsg;
using IXRANOR.WebService;
using Model.SendMsg;
using Xunit;
using ZYHISBLLComm;
using ZYHISBLLComm.ARS;
using ZYUtilTools;

namespace IXRANOR.Tests
{
    public class WisdomHealthTests
    {
        private static XElement Call(string method, string args)
        {
            string reply = (string)new TPSVService.WebServiceProxy(Site.Url + "WisdomHealth.asmx", null).ExecuteQuery(method, new object[] { "<interface><args>" + args + "</args></interface>" });
            // The reply is assumed to start with an XML declaration; everything up to the first
            // "?>" is dropped and the rest is wrapped in <reply>, so several top-level elements
            // still parse as one document.
            return XElement.Parse("<reply>" + reply.Substring(reply.IndexOf("?>") + 2) + "</reply>");
        }

        private static string V(XElement reply, string name)
        {
            // First() throws when the element is absent, so a missing field fails the test instead
            // of yielding null.
            return reply.Descendants(name).First().Value;
        }

        [Fact]
        public void ThePlatformListsScheduledDepartmentsBooksASlotAndCancelsIt()
        {
            DateTime day = DateTime.Today.AddDays(2);
            Clinic.Open("221", "22101", day, 5, "08:00", "08:30");
            // The platform addresses departments and hospitals by code, so the codes K221 and H001
            // are set before any call.
            Site.Sql("UPDATE APPOINTMENT_DEPT_INFO SET DEPT_CODE='K221' WHERE DEPT_ID='221'");
            Site.Sql("UPDATE HOSPITAL SET HOSPITAL_CODE='H001' WHERE HOSPITAL_ID='1'");
            Site.Sql("UPDATE APPOINTMENT_DEPT_INFO SET DEPT_ADDRESS='门诊1&2室' WHERE DEPT_ID='221'");

            // The address holds an '&', so this match only passes if the service escapes it in the
            // reply; an unescaped ampersand would make XElement.Parse throw.
            Assert.Contains(Call("getDeptInfoWithscheduled", "").Descendants("schedule"), s => s.Element("departmentCode").Value == "K221" && s.Element("departmentLocation").Value == "门诊1&2室");
            XElement schedule = Call("getDocInfoWithscheduledByDeptId", "<departmentCode>K221</departmentCode><startDateTime>" + day.ToString("yyyy-MM-dd") + "</startDateTime><endDateTime>"
                + day.ToString("yyyy-MM-dd") + "</endDateTime>").Descendants("schedule").Single();
            Assert.Equal(new[] { "22101", "5", "5" }, new[] { schedule.Element("doctorCode").Value, schedule.Element("numTotal").Value, schedule.Element("numRemain").Value });

            XElement byDoctor = Call("getDocInfoWithscheduledByDeptIdAndDocId", "<departmentCode>K221</departmentCode><doctorCode>22101</doctorCode><startDateTime>" + day.ToString("yyyy-MM-dd")
                + "</startDateTime><endDateTime>" + day.ToString("yyyy-MM-dd") + "</endDateTime>");
            // The query by department and doctor must report the same workshift as the query by
            // department.
            Assert.Equal(schedule.Element("workshiftID").Value, V(byDoctor, "workshiftID"));
            Call("getDocTimeDianInfoCanUseDetails", "<departmentCode>K221</departmentCode><doctorCode>22101</doctorCode><workshiftID>" + schedule.Element("workshiftID").Value + "</workshiftID>");
            // The reply of this call is not checked; the test only requires that the call was
            // written to SERVICE_LOG.
            Assert.NotNull(Site.Scalar("SELECT 1 FROM SERVICE_LOG WHERE METHOD_NAME='getDocTimeDianInfoCanUseDetails'"));

            // Only the id card varies, so every call targets the same doctor, workshift and 08:30
            // time point.
            Func<string, XElement> book = idCard => Call("appointment", "<hospitalCode>H001</hospitalCode><accountId></accountId><identityCardNum>" + idCard + "</identityCardNum><name>平台患者</name>"
                + "<sex>男</sex><birthDate>1990-01-01</birthDate><PhoneNum></PhoneNum><MobilePhoneNum>13900002211</MobilePhoneNum><Address></Address><departmentCode>K221</departmentCode>"
                + "<doctorCode>22101</doctorCode><timePointID>" + Clinic.Point("221", "08:30:00") + "</timePointID><registDateTime>" + day.ToString("yyyy-MM-dd") + "</registDateTime>"
                + "<registerType>1</registerType><registerFrom>20</registerFrom><fee>0</fee><workshiftID>" + schedule.Element("workshiftID").Value + "</workshiftID>"
                + "<workshiftDate>" + day.ToString("yyyy-MM-dd") + "</workshiftDate><workshiftClass>1</workshiftClass><visitSeriesNum>1</visitSeriesNum>");
            XElement booked = book("440101199001012211");
            Assert.Equal(new[] { "0", "第一医院" }, new[] { V(booked, "code"), V(booked, "hospitalName") });
            string registerId = V(booked, "hisRegisterSeriesNum");
            var found = new PatAppointmentInfoBll(new HISDataObj(DateTime.Now)).SelectASInfoByRegisterId(registerId).Tables[0].Rows[0];
            Assert.Equal(new[] { "平台患者", day.ToString("yyyy-MM-dd") + " 08:30:00" }, new[] { found["REGISTER_NAME"], found["REGISTER_TIME2"] });
            Assert.Equal(Clinic.Point("221", "08:30:00"), found["TIME_DIAN_ID"].ToString());
            Assert.Equal("1", Site.Scalar("SELECT HOSPITAL_ID FROM ARS_APPOINTMENT_REGISTER WHERE REGISTER_ID=@id", "@id", registerId));
            // A second patient asking for the same 08:30 time point is refused at the transport
            // level, and the count below proves no second row was written.
            Assert.Throws<System.Net.WebException>(() => book("440101199001012212"));
            Assert.Equal(1, Convert.ToInt32(Site.Scalar("SELECT COUNT(*) FROM ARS_APPOINTMENT_REGISTER WHERE DOC_ID='22101'")));
            // One booking takes the remaining count from 5 to 4.
            Assert.Equal("4", Call("getDocInfoWithscheduledByDeptId", "<departmentCode>K221</departmentCode><startDateTime>" + day.ToString("yyyy-MM-dd") + "</startDateTime><endDateTime>"
                + day.ToString("yyyy-MM-dd") + "</endDateTime>").Descendants("numRemain").Single().Value);

            Assert.Equal("0", V(Call("cancelAppointment", "<hisRegisterSeriesNum>" + registerId + "</hisRegisterSeriesNum>"), "code"));
            Assert.Equal(1, Convert.ToInt32(Site.Scalar("SELECT INVALID FROM ARS_APPOINTMENT_REGISTER WHERE REGISTER_ID=@id", "@id", registerId)));
            // A repeat cancel of an already invalid booking answers code 1.
            Assert.Equal("1", V(Call("cancelAppointment", "<hisRegisterSeriesNum>" + registerId + "</hisRegisterSeriesNum>"), "code"));
            // Both cancel calls are logged, the refused repeat as well as the first.
            Assert.Equal(2, Convert.ToInt32(Site.Scalar("SELECT COUNT(*) FROM SERVICE_LOG WHERE METHOD_NAME='cancelAppointment'")));
        }

        [Fact]
        public void ThePlatformReadsTheOutpatientQueue()
        {
            Clinic.Open("222", "22201", DateTime.Today, 5, "08:00");
            // Two rows for the same doctor: the patient's own row R1 (number 7, status 2) and R0
            // (number 5, status 1). The reply gives the patient's number as "no", and R0's number
            // as "currentNum".
            Site.Sql("INSERT INTO MZ_QUEUE(REGISTER_ID, IDNUMBER, DEPT_ID, DOC_SYS_ID, REGISTER_CLASS_ID, ORDER_NO_SHOW, CALL_STATUS, CREATE_TIME) VALUES"
                + "('R1', '440101199001012221', '222', '22201', 1, 7, 2, NOW()), ('R0', 'x', '222', '22201', 1, 5, 1, NOW())");

            XElement queue = Call("GetMzQueue", "<hisRegisterSeriesNum></hisRegisterSeriesNum><identityCardNum>440101199001012221</identityCardNum>");
            Assert.Equal(new[] { "7", "等待叫号", "5", "22201" }, new[] { V(queue, "no"), V(queue, "scheduleStatus"), V(queue, "currentNum"), V(queue, "doctorCode") });
        }
    }

    public class PlatformClientTests
    {
        [Fact]
        public void TheClientSignsInBooksOnThePlatformAndReadsTheBookingsBack()
        {
            Site.Sql("INSERT INTO STUB_PLATFORM_ACCOUNT VALUES('H001', '1', 'ars', 'ars')");
            Site.Sql("INSERT INTO STUB_PLATFORM_SCHEDULE VALUES('PB1', 'H001', '1', '2', 'D1', '内科', 'DOC1', '钟医生', CURDATE(), '08:00', '12:00', '20', 1, '1')");
            Site.Sql("INSERT INTO STUB_PLATFORM_DOCTOR(HOS_ID, DOC_ID, NAME, SEX, DEPT_ID, POST_TITLE_NAME) VALUES('H001', 'DOC1', '钟医生', '1', 'D1', '主任医师')");
            WebServiceForJiangMen client = new WebServiceForJiangMen(new HISDataObj(DateTime.Now));

            LoginResultInfo login = client.GetLicense();
            Assert.Equal("1", login.isSuccess);
            // A granted license is 32 characters long.
            Assert.Equal(32, login.license.Length);
            // A wrong password may leave isSuccess null, so null is read as "0".
            Assert.Equal("0", client.GetLicense("H001", "1", "ars", "wrong", "").isSuccess ?? "0");
            Assert.Equal("", client.getHosinfo());

            AppointmentInfos booked = client.Appointment(login.license, "H001", "PB1", "");
            AppointmentInfo order = booked.infoList.Single();
            Assert.Equal(new[] { "1", "钟医生", "D1" }, new[] { booked.isSuccess, order.docName, order.deptId });
            // While PB1 keeps its original TOTAL, a booking for someone else is refused. After
            // TOTAL is set to 3 below, two more succeed, so with the owner's booking three
            // bookings fill it.
            Assert.Equal("0", client.AppointmentNotOwer(login.license, "H001", "PB1", "别人", "1", "", "1", "K9", "1", "440101199001012301", "", "", "").isSuccess);
            Site.Sql("UPDATE STUB_PLATFORM_SCHEDULE SET TOTAL=3 WHERE PBID='PB1'");
            AppointmentInfo[] others = { client.AppointmentNotOwer(login.license, "H001", "PB1", "别人", "1", "", "1", "K9", "1", "440101199001012301", "", "", "").infoList.Single(),
                client.AppointmentNotOwer(login.license, "H001", "PB1", "别人", "1", "", "1", "K10", "1", "440101199001012302", "", "", "").infoList.Single() };
            Assert.Equal(new[] { "440101199001012301", "ARS" }, new[] { others[0].certificateNo, others[0].appointmentSource });
            Assert.Equal("ARS", order.appointmentSource);
            // Listing by appointer name returns exactly the two other bookings, in the order they
            // were made.
            Assert.Equal(others.Select(o => o.appointmentId + " " + o.cardId), client.GetAppointmentInfoNotOwer(login.license, "H001", "H001", "别人", "", "", "", "", "").infoList
                .Select(i => i.appointmentId + " " + i.cardId));

            Assert.Equal(order.appointmentId, client.GetAppointmentInfo(login.license, "H001", order.appointmentId, "").infoList.Single().appointmentId);
            string today = DateTime.Today.ToString("yyyy-MM-dd");
            Assert.Equal(1, client.getBespOrderHis(today, today, "4", "").count);
            Assert.Equal(order.appointmentId, client.GetAppointmentInfoOwer(login.license, "H001", "H001", today, today, 1, "").infoList.Single().appointmentId);
            Assert.Equal("别人", client.GetAppointmentInfoNotOwer(login.license, "H001", "H001", "", "440101199001012301", "", "", "", "").infoList.Single().appointerName);
            Assert.Equal("钟医生", client.GetDocInfoAndSchedulingInfo(login.license, "H001", "H001", "D1", "", "", "").infoList.Single().name);
        }
    }

    public class SmsGatewayTests
    {
        [Fact]
        public void TheGatewaySendsUpToThirtyOneMessagesADayToANumberAndRecordsTheRefusal()
        {
            string url = Site.Url + "stubs/Sms.ashx";
            for (int i = 1; i <= 31; i++)
            {
                Assert.Equal(MsgResultEnum.Success, HttpURLConntUtil.GetConn(url, "phoneNo=13900002801&message=" + i, new PhoneMsgSend { TelPhone = "13900002801" }));
            }
            // The 32nd message of the day to one number is refused.
            Assert.Equal(MsgResultEnum.Failure, HttpURLConntUtil.GetConn(url, "phoneNo=13900002801&message=32", new PhoneMsgSend { TelPhone = "13900002801" }));
            Assert.Equal(31, BookingTests.Sms("13900002801", 31).Length);
            // The refused send is still recorded: the latest row for the number has state 3.
            Assert.Equal(3, Convert.ToInt32(Site.Scalar("SELECT CURRENT_STATE FROM PHONE_MSG_SEND WHERE TEL_PHONE='13900002801' ORDER BY AUTO_ID DESC LIMIT 1")));

            // False for a number already sent to this minute, true for one never used.
            Assert.False(HttpURLConntUtil.GetSendCountByMinute("13900002801"));
            Assert.True(HttpURLConntUtil.GetSendCountByMinute("13900002802"));
            Assert.False(HttpURLConntUtil.GetSendCodeByMinute("13900002801"));
            HttpURLConntUtil.GetConn(url, "phoneNo=13900002803&message=code", new PhoneMsgSend { TelPhone = "13900002803", SendType = 1 });
            // True only after a message with SendType 1 went to the number; plain messages in 137
            // leave it false.
            Assert.True(HttpURLConntUtil.GetSendCodeByMinute("13900002803"));
            // An empty number fails without a send.
            Assert.Equal(MsgResultEnum.Failure, HttpURLConntUtil.GetConn(url, "phoneNo=&message=x", new PhoneMsgSend { TelPhone = "" }));
        }
    }

    public class HisHelperTests
    {
        [Fact]
        public void TheHisHelpersFindFreeTimePointsBookAndSendThroughTheProcedure()
        {
            DateTime day = DateTime.Today.AddDays(2);
            string date = day.ToString("yyyy-MM-dd");
            Clinic.Open("301", "30101", day, 5, "08:00", "08:30", "09:00");
            Site.Sql("UPDATE HOSPITAL SET HOSPITAL_MARK='HM1' WHERE HOSPITAL_ID='1'");
            AppointmentBL bl = new AppointmentBL(new HISDataObj(DateTime.Now));

            Assert.Equal(Clinic.Point("301", "08:00:00"), bl.GetTimeDianIdByDeptId("301", "08:00", "12:00", date));
            Assert.True(bl.InsertPatInfoForUnHasCard("3010001", "440101199001013011", "院内", "1", "1990-01-01", "", "", "", "13900003011", ""));
            // Booking 08:00 removes it, so both overloads then return 08:30.
            Assert.True(bl.InsertRealCountForDoc("3010001", "440101199001013011", "30101", date, "08:00:00", "301", "1", Clinic.Point("301", "08:00:00")));
            Assert.Equal(Clinic.Point("301", "08:30:00"), bl.GetTimeDianIdByDeptId("30101", "301", "08:00", "12:00", date));
            Assert.Equal(Clinic.Point("301", "08:30:00"), bl.GetTimeDianIdByDeptId("301", "08:00", "12:00", date));
            // A window starting at 10:00 has no time point, which is reported as an empty string.
            Assert.Equal("", bl.GetTimeDianIdByDeptId("30101", "301", "10:00", "12:00", date));

            bl.ExecInHospitalInsertAppointmentSMS("SP_IN_HOSPITAL_INSERT_APPOINTMENT_SMS", "13900003011", "入院提醒");
            Assert.Equal("入院提醒", Site.Scalar("SELECT MESSAGE FROM IN_HOSPITAL_SMS WHERE TEL_PHONE='13900003011'"));
            // Resolves the mark HM1 set above to hospital 1.
            Assert.Equal("1", bl.GetHospitalIdByMark("HM1"));
        }

        [Fact]
        public void TriageMessagesArePushedAndRepliesRead()
        {
            WebPageRequestForWebApp push = new WebPageRequestForWebApp(new HISDataObj(DateTime.Now));
            push.SetRequsetJsonToWebAppForOutTriage("{\"registerId\":\"PushOrder\"}");
            push.SetRequsetJsonToWebAppForOutTriage("{\"registerId\":\"PushOrderb\"}");
            // Pushes arrive asynchronously, so this polls every 100 ms for up to 300 rounds (30 s)
            // until both bodies are stored.
            for (int i = 0; i < 300 && Convert.ToInt32(Site.Scalar("SELECT COUNT(*) FROM STUB_PUSH_MESSAGE WHERE BODY LIKE '%PushOrder%'")) < 2; i++)
            {
                Thread.Sleep(100);
            }
            // Ordering by BODY makes the comparison independent of the order in which the pushes
            // arrived.
            string bodies = (string)Site.Scalar("SELECT GROUP_CONCAT(BODY ORDER BY BODY SEPARATOR ' ') FROM STUB_PUSH_MESSAGE WHERE BODY LIKE '%PushOrder%'");
            Assert.Equal("{\"registerId\":\"PushOrder\"} {\"registerId\":\"PushOrderb\"}", bodies);

            WebPageRequestForWebApp.WebPageResponseJson reply = new WebPageRequestForWebApp.WebPageResponseJson("{\"success\":true,\"data\":{\"no\":3},\"list\":[1,2]}");
            Assert.Equal(true, reply.GetValueByKeyFromJsonObj("success"));
            // JSON integers come back as long, hence 3L.
            Assert.Equal(3L, ((JSONObject)reply.GetValueByKeyFromJsonObj("data"))["no"]);
            Assert.Equal(2, ((JSONArray)reply.GetValueByKeyFromJsonObj("list")).Count);
            // An absent key yields null rather than throwing.
            Assert.Null(reply.GetValueByKeyFromJsonObj("missing"));
        }
    }
}

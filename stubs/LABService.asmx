<%@ WebService Language="C#" Class="LABService" %>
// Stand-in for the HIS laboratory/clinic service (LABService, reached as
// http://<AppointmentConfig/newHisWebUrlIp>/HISWebService/LabInterface/LABService.svc, which nginx maps here).
// AppointmentClinicAddRegisters numbers a HIS clinic registration for the booking it is sent
// (<root><docId/><outpatId/><regTime/><registerClassId/></root>), stores it in STUB_HIS_REGISTER and
// answers <root><flagSuc>1</flagSuc><registerId>number</registerId></root>.
using System.Web.Services;
using System.Xml;
using ADOFactory;

[WebService(Namespace = "http://tempuri.org/")]
public class LABService : WebService
{
    [WebMethod]
    public string AppointmentClinicAddRegisters(string xml)
    {
        XmlDocument doc = new XmlDocument();
        doc.LoadXml(xml);
        object id = new DataBase(null).ExecuteScalar("INSERT INTO STUB_HIS_REGISTER(DOC_ID, OUT_PAT_ID, REG_TIME, REGISTER_CLASS_ID, CREATE_TIME) VALUES(@docId, @outPatId, @regTime, @classId, NOW()); SELECT LAST_INSERT_ID()",
            "@docId", doc.SelectSingleNode("//docId").InnerText, "@outPatId", doc.SelectSingleNode("//outpatId").InnerText,
            "@regTime", doc.SelectSingleNode("//regTime").InnerText, "@classId", doc.SelectSingleNode("//registerClassId").InnerText);
        return "<root><flagSuc>1</flagSuc><registerId>HIS" + id + "</registerId></root>";
    }
}

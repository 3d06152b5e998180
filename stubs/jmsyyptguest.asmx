<%@ WebService Language="C#" Class="jmsyyptguest" %>
// Stand-in for the regional booking platform's guest service (setting ARSServiceWanDa/GuestWebUrl).
// Every call needs a session key issued by the login stand-in. It keeps the platform's schedules
// (STUB_PLATFORM_SCHEDULE) and doctors (STUB_PLATFORM_DOCTOR), books on a schedule (doBespOrder for the
// account's own patient, doBespOrderPerson for another person) into STUB_PLATFORM_ORDER and answers the
// booking queries from what it stored: <rs rn="rows"><m1>1</m1><m2>…</m2><r><c1>…</c1>…</r>…</rs>,
// with the columns in the order each operation uses.
using System.Data;
using System.Linq;
using System.Security;
using System.Text;
using System.Web.Services;
using ADOFactory;

[WebService(Namespace = "http://tempuri.org/")]
public class jmsyyptguest : WebService
{
    private const string Order = "SELECT O.ORDER_ID, S.HOS_ID, S.CYCLE_ID, S.REGISTER_CLASS_ID, O.APPOINTMENT_TYPE, S.DEPT_ID, S.DEPT_NAME, S.DEPT_ID SUBJECT_ID, S.DEPT_NAME SUBJECT_NAME,"
        + " S.DOC_ID, S.DOC_NAME, DATE_FORMAT(S.WORK_DATE, '%Y-%m-%d') WORK_DATE, S.START_TIME, S.END_TIME, S.PAY, O.MEMO, O.NAME, O.SEX, O.BIRTH, O.CARD_ID, O.CARD_TYPE, O.CERT_TYPE, O.CERT_NO,"
        + " O.TEL, O.PHONE, O.SOURCE, O.STATE, O.PAY_SOURCE, S.STATE SCHEDULING_STATE, O.PERFORMANCE_STATE, O.EVALUATION_STATE, O.SERVER_SCORE, O.QUALITY_SCORE, O.ETHICS_SCORE,"
        + " O.ALL_SCORE, O.EVALUATION_MEMO FROM STUB_PLATFORM_ORDER O JOIN STUB_PLATFORM_SCHEDULE S ON S.PBID=O.PBID ";
    private const string Evaluation = "PAY_SOURCE,SCHEDULING_STATE,PERFORMANCE_STATE,EVALUATION_STATE,SERVER_SCORE,QUALITY_SCORE,ETHICS_SCORE,ALL_SCORE,EVALUATION_MEMO";
    // column order of the booking queries (getBespOrderHis, getBespOrderPerson)
    private static readonly string[] Query = new[] { "ORDER_ID", "HOS_ID", "CYCLE_ID", "REGISTER_CLASS_ID", "APPOINTMENT_TYPE", "DEPT_ID", "DEPT_NAME", "SUBJECT_ID", "SUBJECT_NAME", "DOC_ID", "DOC_NAME",
        "WORK_DATE", "START_TIME", "END_TIME", "PAY", "MEMO", "NAME", "SEX", "BIRTH", "CARD_ID", "CARD_TYPE", "CERT_TYPE", "CERT_NO", "TEL", "PHONE", "SOURCE", "STATE" }.Concat(Evaluation.Split(',')).ToArray();
    // getBespOrder puts the hospital first
    private static readonly string[] One = new[] { "HOS_ID", "ORDER_ID", "CYCLE_ID", "REGISTER_CLASS_ID", "APPOINTMENT_TYPE", "DEPT_ID", "DEPT_NAME", "SUBJECT_ID", "SUBJECT_NAME", "DOC_ID", "DOC_NAME",
        "WORK_DATE", "START_TIME", "END_TIME", "PAY", "MEMO", "NAME", "SEX", "BIRTH", "CARD_ID", "CARD_TYPE", "CERT_TYPE", "CERT_NO", "TEL", "PHONE", "SOURCE", "STATE" }.Concat(Evaluation.Split(',')).ToArray();
    // column order of the booking answers (doBespOrder, doBespOrderPerson)
    private static readonly string[] Booked = { "ORDER_ID", "HOS_ID", "CYCLE_ID", "REGISTER_CLASS_ID", "DEPT_ID", "DEPT_NAME", "SUBJECT_ID", "SUBJECT_NAME", "APPOINTMENT_TYPE", "DOC_ID", "DOC_NAME",
        "WORK_DATE", "START_TIME", "END_TIME", "PAY", "MEMO", "NAME", "SEX", "CARD_ID", "CARD_TYPE", "TEL", "PHONE", "CERT_TYPE", "CERT_NO",
        "SOURCE", "PAY_SOURCE" };
    private static readonly string[] Doctor = { "HOS_ID", "DOC_ID", "NAME", "SEX", "BIRTH", "CERT_TYPE", "CERT_NO", "DEPT_ID", "BECOME_DOC_YEAR", "POSITION", "POST_TITLE", "POST_TITLE_NAME",
        "EDUCATION", "DEGREE", "TEL", "SPECIALTY", "INTRODUCTION", "TOTAL_NUM", "REGISTER_NUM" };

    private readonly DataBase db = new DataBase(null);

    [WebMethod]
    public string getHosinfo(string license, string hosId, string deptId, string loginId, string param)
    {
        if (!Signed(license))
        {
            return Refused();
        }
        return Rows(db.ExecuteDataSet("SELECT DISTINCT HOS_ID, DEPT_ID, DEPT_NAME FROM STUB_PLATFORM_SCHEDULE WHERE HOS_ID=@hosId AND (IFNULL(@deptId, '')='' OR DEPT_ID=@deptId)",
            "@hosId", hosId, "@deptId", deptId).Tables[0], new[] { "HOS_ID", "DEPT_ID", "DEPT_NAME" });
    }

    [WebMethod]
    public string getDocinsfo2(string rcode, string jgdm, string yydm, string zkdm, string ysxm, string sfyy, string param)
    {
        if (!Signed(rcode))
        {
            return Refused();
        }
        return Rows(db.ExecuteDataSet("SELECT D.*, (SELECT IFNULL(SUM(TOTAL), 0) FROM STUB_PLATFORM_SCHEDULE S WHERE S.DOC_ID=D.DOC_ID) TOTAL_NUM,"
            + " (SELECT COUNT(*) FROM STUB_PLATFORM_ORDER O JOIN STUB_PLATFORM_SCHEDULE S ON S.PBID=O.PBID WHERE S.DOC_ID=D.DOC_ID AND O.STATE='1') REGISTER_NUM"
            + " FROM STUB_PLATFORM_DOCTOR D WHERE D.HOS_ID=@hosId AND (IFNULL(@deptId, '')='' OR D.DEPT_ID=@deptId) AND (IFNULL(@name, '')='' OR D.NAME=@name)",
            "@hosId", yydm, "@deptId", zkdm, "@name", ysxm).Tables[0], Doctor);
    }

    [WebMethod]
    public string doBespOrder(string rcode, string jgdm, string pbid, string param)
    {
        return Book(rcode, jgdm, pbid, jgdm, "", "", "", "", "", "", "", "", "");
    }

    [WebMethod]
    public string doBespOrderPerson(string rcode, string jgdm, string pbid, string xm, string xb, string csrq, string klx, string kh, string zjlx, string zjhm, string lxdh, string sjhm, string param)
    {
        return Book(rcode, jgdm, pbid, "", xm, xb, csrq, klx, kh, zjlx, zjhm, lxdh, sjhm);
    }

    [WebMethod]
    public string getBespOrder(string rcode, string jgdm, string ghdh, string param)
    {
        if (!Signed(rcode))
        {
            return Refused();
        }
        return Rows(db.ExecuteDataSet(Order + "WHERE O.ORDER_ID=@id", "@id", ghdh).Tables[0], One);
    }

    /// <summary>The account's own bookings made in [bespsdt, bespedt]; stat 4 is all, 1 booked, 2 returned.</summary>
    [WebMethod]
    public string getBespOrderHis(string rcode, string jgdm, string yydm, string bespsdt, string bespedt, string stat, string param)
    {
        if (!Signed(rcode))
        {
            return Refused();
        }
        return Rows(db.ExecuteDataSet(Order + "WHERE O.OWNER=@owner AND DATE(O.CREATE_TIME)>=DATE(@start) AND DATE(O.CREATE_TIME)<=DATE(@end) AND (@stat='4' OR O.STATE=@stat) ORDER BY O.ORDER_ID",
            "@owner", yydm, "@start", bespsdt, "@end", bespedt, "@stat", stat).Tables[0], Query);
    }

    /// <summary>A person's bookings (by name, ID card number, card), made on any account.</summary>
    [WebMethod]
    public string getBespOrderPerson(string rcode, string jgdm, string yydm, string xm, string sfz, string klx, string kh, string sbbh, string param)
    {
        if (!Signed(rcode))
        {
            return Refused();
        }
        return Rows(db.ExecuteDataSet(Order + "WHERE (IFNULL(@name, '')='' OR O.NAME=@name) AND (IFNULL(@certNo, '')='' OR O.CERT_NO=@certNo) AND (IFNULL(@cardId, '')='' OR O.CARD_ID=@cardId)"
            + " AND CONCAT(IFNULL(@name, ''), IFNULL(@certNo, ''), IFNULL(@cardId, ''))<>'' ORDER BY O.ORDER_ID", "@name", xm, "@certNo", sfz, "@cardId", kh).Tables[0], Query);
    }

    private string Book(string rcode, string jgdm, string pbid, string owner, string name, string sex, string birth, string cardType, string cardId, string certType, string certNo, string tel, string phone)
    {
        if (!Signed(rcode))
        {
            return Refused();
        }
        object left = db.ExecuteScalar("SELECT S.TOTAL - (SELECT COUNT(*) FROM STUB_PLATFORM_ORDER O WHERE O.PBID=S.PBID AND O.STATE='1') FROM STUB_PLATFORM_SCHEDULE S WHERE S.PBID=@pbid", "@pbid", pbid);
        if (left == null || System.Convert.ToInt32(left) <= 0)
        {
            return "<rs rn=\"0\"><m1>0</m1><m2>号源已满或不存在</m2></rs>";
        }
        object id = db.ExecuteScalar("INSERT INTO STUB_PLATFORM_ORDER(PBID, JGDM, OWNER, APPOINTMENT_TYPE, NAME, SEX, BIRTH, CARD_TYPE, CARD_ID, CERT_TYPE, CERT_NO, TEL, PHONE, SOURCE, STATE, MEMO, CREATE_TIME)"
            + " VALUES(@pbid, @jgdm, @owner, '1', @name, @sex, @birth, @cardType, @cardId, @certType, @certNo, @tel, @phone, 'ARS', '1', '', NOW()); SELECT LAST_INSERT_ID()",
            "@pbid", pbid, "@jgdm", jgdm, "@owner", owner, "@name", name, "@sex", sex, "@birth", birth, "@cardType", cardType, "@cardId", cardId, "@certType", certType,
            "@certNo", certNo, "@tel", tel, "@phone", phone);
        return Rows(db.ExecuteDataSet(Order + "WHERE O.ORDER_ID=@id", "@id", id).Tables[0], Booked);
    }

    private bool Signed(string license)
    {
        return db.ExecuteScalar("SELECT 1 FROM STUB_PLATFORM_LICENSE WHERE LICENSE=@license", "@license", license) != null;
    }

    private static string Refused()
    {
        return "<rs rn=\"0\"><m1>0</m1><m2>无效的授权</m2></rs>";
    }

    private static string Rows(DataTable table, string[] columns)
    {
        StringBuilder xml = new StringBuilder("<rs rn=\"" + table.Rows.Count + "\"><m1>1</m1><m2>成功</m2>");
        foreach (DataRow row in table.Rows)
        {
            xml.Append("<r>");
            for (int i = 0; i < columns.Length; i++)
            {
                xml.Append("<c" + (i + 1) + ">" + SecurityElement.Escape(row[columns[i]].ToString()) + "</c" + (i + 1) + ">");
            }
            xml.Append("</r>");
        }
        return xml.Append("</rs>").ToString();
    }
}

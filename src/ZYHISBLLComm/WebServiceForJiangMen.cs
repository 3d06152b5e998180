/*
 * Wraps calls to two remote web-service endpoints, one for login and one for everything else,
 * whose addresses and login account values are read from configuration when an instance is built.
 * Each call packs its arguments into an object array, has TPSVService.WebServiceProxy execute a
 * named operation, loads the returned string as XML, and copies the m1/m2 message fields and each
 * r row's numbered c fields into result objects. GetLicense(), getHosinfo and getBespOrderHis
 * share the LoginOkModel field and log in only when its license is empty. The remaining query and
 * booking methods take the license as rcode from the caller. Failures are logged through ErrorLog
 * and returned as a failure result or null; getHosinfo and LoadWebservie have no catch.
 */
using System;
using System.Xml;
using ZYHISBLLComm;
using IXRANOR;
using ZYARSDAL;

namespace ZYHISBLLComm
{
    /// <summary>
    /// Holds the two endpoint addresses, the configured account and the last login result;
    /// LoginOkModel persists between calls, so a fetched license is reused by later calls on the
    /// same instance.
    /// </summary>
    public class WebServiceForJiangMen: Common.AbstractBLL
    {
        /// <summary>
        /// Address given to the proxy for the login operation, under the service name jmsyyptlogin;
        /// both GetLicense overloads use it.
        /// </summary>
        public string WebUrlLogin {get;set;}
        /// <summary>
        /// Address for every other operation in this class, each sent under the service name
        /// jmsyyptguest.
        /// </summary>
        public string WebUrlGuest { get; set; }
        /// <summary>
        /// Account values for the parameterless GetLicense; LoadWebservie fills four of its fields,
        /// and loginParam keeps whatever HosUserInfo gives it. loginJgdm is also sent as the
        /// hospital id and login id by getHosinfo and getBespOrderHis.
        /// </summary>
        public HosUserInfo HosUserModel = new HosUserInfo();
        /// <summary>
        /// Result of the last parameterless GetLicense call; getHosinfo and getBespOrderHis test
        /// its license against the empty string to decide whether to log in first. GetLicense()
        /// replaces the whole object on every call, including failed ones.
        /// </summary>
        public LoginResultInfo LoginOkModel = new LoginResultInfo();
        /// <summary>
        /// Both constructors hand their arguments to the base class and then load the
        /// configuration, so the URLs and account values are in place before any method runs.
        /// </summary>
        public WebServiceForJiangMen(ZYUtilTools.HISDataObj hisDataObj)
            : base(hisDataObj)
        {
            LoadWebservie();
        }
        /// <summary>
        /// Same as the first constructor but also passes the transfer object to the base class.
        /// </summary>
        public WebServiceForJiangMen(ZYUtilTools.ITransfer transfer, ZYUtilTools.HISDataObj hisDataObj)
            : base(transfer, hisDataObj)
        {
            LoadWebservie();
        }

        /// <summary>一行（r）单独成文档：“//cN”只找到这一行的字段</summary>
        private static XmlDocument RowDocument(XmlNode row)
        {
            XmlDocument doc = new XmlDocument();
            // ImportNode with deep set to true copies the row and all its c children into the new
            // document and leaves the response document unchanged; the copy is the new document's
            // only child, so enumerating the returned document yields just that one element.
            doc.AppendChild(doc.ImportNode(row, true));
            return doc;
        }

        /// <summary>
        /// Reads every value from the same configuration section by key. Calling it again
        /// overwrites the URLs and the four account fields but leaves LoginOkModel alone, so a
        /// license fetched for the old account stays in use until it is cleared.
        /// </summary>
        public void LoadWebservie()
        {
            WebUrlLogin = ConfigARS.GetConfigValueForValue("ARSServiceWanDa", "LoginWebUrl");
            WebUrlGuest = ConfigARS.GetConfigValueForValue("ARSServiceWanDa", "GuestWebUrl");
            // This unit code is used beyond login: the stored-license methods send it as both
            // hosId and loginId.
            HosUserModel.loginJgdm = ConfigARS.GetConfigValueForValue("ARSServiceWanDa", "loginJgdm");
            HosUserModel.loginZhlx = ConfigARS.GetConfigValueForValue("ARSServiceWanDa", "loginZhlx");
            HosUserModel.loginZhm = ConfigARS.GetConfigValueForValue("ARSServiceWanDa", "loginZhm");
            HosUserModel.loginMm = ConfigARS.GetConfigValueForValue("ARSServiceWanDa", "loginMm");
        }
        /// <summary>
        ///  获取登录秘钥
        /// license
        /// </summary>
        /// <returns></returns>
        public LoginResultInfo GetLicense()
        {
            XmlDocument xmlretdoc = new XmlDocument();
            // With no resolver, LoadXml does not fetch external DTDs or entities that the response
            // may reference; every method here sets this before loading.
            xmlretdoc.XmlResolver = null;
            try
            {
                // Only an empty unit code is rejected; the exception is caught below, so the
                // caller gets isSuccess "0" with this message appended to memo instead of an
                // exception.
                if (HosUserModel.loginJgdm == "")
                {
                    throw new Exception("请确认是否已设置登录帐户信息！");
                }
                // The five arguments are unit code, account type, account, password and extra
                // field, in the order the remote login operation receives them.
                TPSVService.WebServiceProxy ls_websvr = new TPSVService.WebServiceProxy(WebUrlLogin,"jmsyyptlogin");
                object[] ls_param = new object[5] { HosUserModel.loginJgdm, HosUserModel.loginZhlx, HosUserModel.loginZhm, HosUserModel.loginMm, HosUserModel.loginParam };
                // If ExecuteQuery returns anything other than a string, the as cast gives null and
                // LoadXml throws, which ends in the catch.
                xmlretdoc.LoadXml(ls_websvr.ExecuteQuery("login", ls_param) as string);
                // LoginOkModel is replaced before parsing; if m1, m2 or m3 is absent,
                // SelectSingleNode returns null, InnerText throws, and the catch replaces it again
                // with the failure object.
                LoginOkModel = new LoginResultInfo();
                // The // paths take the first m1, m2 and m3 found under any rs in document order;
                // for example a reply of <rs><m1>1</m1><m2>ok</m2><m3>abc</m3></rs> gives
                // isSuccess "1", memo "ok" and license "abc".
                LoginOkModel.isSuccess = xmlretdoc.SelectSingleNode("//rs//m1").InnerText;
                LoginOkModel.memo = xmlretdoc.SelectSingleNode("//rs//m2").InnerText;
                LoginOkModel.license = xmlretdoc.SelectSingleNode("//rs//m3").InnerText;
            }
            catch (Exception ex)
            {
                ErrorLog.AddErrorLog("GetLicense", ex, "WebServiceForJiangMen"); 
                // Every failure leaves an empty license in LoginOkModel, so the next getHosinfo or
                // getBespOrderHis call tries to log in again.
                LoginOkModel = new LoginResultInfo();
                LoginOkModel.isSuccess = "0";
                LoginOkModel.memo = "失败！" + ex.Message;
                LoginOkModel.license = "";
            }
            // Returns the same instance stored in LoginOkModel, so changes a caller makes to it
            // are seen by later calls that read the stored license.
            return LoginOkModel;
       }
        /// <summary>
        /// 读取医院基本信息
        /// </summary>
        /// <returns></returns>
        public string getHosinfo()
        {
            XmlDocument xmlretdoc = new XmlDocument();
            xmlretdoc.XmlResolver = null;
            // Logs in only when no license is held. GetLicense() does not throw, so if login fails
            // the request below still goes out with the empty license it left behind.
            if (LoginOkModel.license == "")
            {
                 GetLicense();
            }
            string license = LoginOkModel.license;
            // hosId and loginId both come from the configured unit code; deptId and param are sent
            // empty.
            string hosId = HosUserModel.loginJgdm;
            string deptId = "";
            string loginId = HosUserModel.loginJgdm;
            string param = "";
            // Nothing here is inside a try block, so proxy, XML-load and missing-rs errors reach
            // the caller as exceptions.
            TPSVService.WebServiceProxy ls_websvr = new TPSVService.WebServiceProxy(WebUrlGuest, "jmsyyptguest");
            object[] ls_param = new object[5] { license,hosId,deptId,loginId,param };
            xmlretdoc.LoadXml(ls_websvr.ExecuteQuery("getHosinfo", ls_param) as string);
            string xmlOut = xmlretdoc.SelectSingleNode("//rs").InnerText;      
           return "";
        }

        /// <summary>
        /// 查询预约挂号信息(医院查询)
        /// </summary>
        /// <param name="Bespsdt">预约开始日期</param>
        /// <param name="Bespedt">预约结束日期</param>
        /// <param name="Stat">状态（4：全部，1：预约，2：退号）</param>
        /// <param name="Param">扩展</param>
        /// <returns></returns>
        public AppointmentInfos getBespOrderHis(string Bespsdt, string Bespedt, string Stat, string Param)
        {
            // Stays null unless the reply parses. The catch also sets it back to null, so any
            // failure, whether at login, transport, XML load, or a missing field in any row,
            // returns null and not a partial list.
            AppointmentInfos ls_infos = null; 
            XmlDocument xmlretdoc = new XmlDocument();
            xmlretdoc.XmlResolver = null;
            try
            {
                // Same lazy login as getHosinfo: a failed login leaves the license empty and the
                // query is still sent with it.
                if (LoginOkModel.license == "" )
                {
                    GetLicense();
                }
                string license = LoginOkModel.license;
                // Both ids are the configured unit code rather than caller input, unlike
                // GetAppointmentInfoOwer, which sends the same remote operation caller-supplied
                // values.
                string hosId = HosUserModel.loginJgdm;
                string loginId = HosUserModel.loginJgdm;
                string bespsdt = Bespsdt;
                string bespedt = Bespedt;
                string stat = Stat;
                string param = Param;

                TPSVService.WebServiceProxy ls_websvr = new TPSVService.WebServiceProxy(WebUrlGuest, "jmsyyptguest");
                // Seven arguments in the order the remote getBespOrderHis operation receives them;
                // the dates, Stat and Param go through as given, with no checks.
                object[] ls_param = new object[7] { license,hosId,loginId,bespsdt,bespedt,stat,param };
                xmlretdoc.LoadXml(ls_websvr.ExecuteQuery("getBespOrderHis", ls_param) as string);
                ls_infos = new AppointmentInfos();
                ls_infos.isSuccess = xmlretdoc.SelectSingleNode("//rs//m1").InnerText;
                ls_infos.memo = xmlretdoc.SelectSingleNode("//rs//m2").InnerText;
                // count comes from the rn attribute of the first rs element; a missing attribute
                // raises a NullReferenceException and non-numeric text a FormatException, both
                // caught. It is not compared with the number of r rows actually read.
                ls_infos.count = int.Parse(xmlretdoc.SelectSingleNode("//rs").Attributes["rn"].Value) ; 
                // Every r element under any rs becomes one AppointmentInfo, in document order.
                XmlNodeList xl_rslist = xmlretdoc.SelectNodes("//rs//r");
                foreach (XmlNode xl_row in xl_rslist)
                {
                    AppointmentInfo info = new AppointmentInfo();
                    // This inner loop runs exactly once per row, because the row document's only
                    // child is the imported r element.
                    foreach (XmlNode item in RowDocument(xl_row))
                    {
                        // `item` is the row alone in its own document, so the "//" paths find this row's fields.
                        info.appointmentId = item.SelectSingleNode("//c1").InnerText;
                        // Fields are positional: c1 to c36 fill 36 members in this order, and a
                        // row lacking any of them throws on InnerText, which discards the whole
                        // result.
                        info.hosId = item.SelectSingleNode("//c2").InnerText;
                        info.cycleId = item.SelectSingleNode("//c3").InnerText;
                        info.registerClassId = item.SelectSingleNode("//c4").InnerText;
                        info.appointmentType = item.SelectSingleNode("//c5").InnerText;
                        info.deptId = item.SelectSingleNode("//c6").InnerText;
                        info.deptName = item.SelectSingleNode("//c7").InnerText;
                        info.subjectId = item.SelectSingleNode("//c8").InnerText;
                        info.subjectName = item.SelectSingleNode("//c9").InnerText;
                        info.docId = item.SelectSingleNode("//c10").InnerText;
                        info.docName = item.SelectSingleNode("//c11").InnerText;
                        info.appointmentDate = item.SelectSingleNode("//c12").InnerText;
                        info.startTime = item.SelectSingleNode("//c13").InnerText;
                        info.endTime = item.SelectSingleNode("//c14").InnerText;
                        info.registerPayWithUnit = item.SelectSingleNode("//c15").InnerText;
                        info.memo = item.SelectSingleNode("//c16").InnerText;
                        info.appointerName = item.SelectSingleNode("//c17").InnerText;
                        info.sex = item.SelectSingleNode("//c18").InnerText;
                        info.birth = item.SelectSingleNode("//c19").InnerText;
                        info.cardId = item.SelectSingleNode("//c20").InnerText;
                        info.cardType = item.SelectSingleNode("//c21").InnerText;
                        info.certificateType = item.SelectSingleNode("//c22").InnerText;
                        info.certificateNo = item.SelectSingleNode("//c23").InnerText;
                        info.tel = item.SelectSingleNode("//c24").InnerText;
                        info.phone = item.SelectSingleNode("//c25").InnerText;
                        info.appointmentSource = item.SelectSingleNode("//c26").InnerText;
                        info.appointmentState = item.SelectSingleNode("//c27").InnerText;
                        info.paySource = item.SelectSingleNode("//c28").InnerText;
                        info.schedulingState = item.SelectSingleNode("//c29").InnerText;
                        info.performanceState = item.SelectSingleNode("//c30").InnerText;
                        info.evaluationState = item.SelectSingleNode("//c31").InnerText;
                        // The four evaluation scores are kept as the raw text of c32 to c35, not
                        // parsed as numbers.
                        info.ServerEvaluationScore = item.SelectSingleNode("//c32").InnerText;
                        info.qualityEvaluationScore = item.SelectSingleNode("//c33").InnerText;
                        info.ethicsEvaluationScore = item.SelectSingleNode("//c34").InnerText;
                        info.allEvaluationScore = item.SelectSingleNode("//c35").InnerText;
                        info.evaluationMemo = item.SelectSingleNode("//c36").InnerText;
                    } 
                    // An entry is added only after all 36 fields are set, so the list never holds
                    // a half-filled row.
                    ls_infos.infoList.Add(info);
                }

            }
            catch (Exception ex)
            {
                // Logged under its own method name; the other appointment methods share a single
                // tag.
                ErrorLog.AddErrorLog("getBespOrderHis",ex,"WebServiceForJiangMen");
                ls_infos = null; 
            }
            return ls_infos;
        }



        /// <summary>
        /// 登录注册系统，获取秘钥
        /// </summary>
        /// <param name="jgdm">登录单位</param>
        /// <param name="zhlx">帐户类型</param>
        /// <param name="zhm">登录帐户</param>
        /// <param name="mm">登录口令</param>
        /// <param name="param">扩展字段</param>
        /// <returns></returns>
        public LoginResultInfo GetLicense(string jgdm, string zhlx, string zhm, string mm, string param)
        {
            // Unlike the parameterless overload, this one neither reads HosUserModel nor updates
            // LoginOkModel, so a license it returns is not used by getHosinfo or getBespOrderHis.
            LoginResultInfo ls_info = null;
            XmlDocument xmlretdoc = new XmlDocument();
            xmlretdoc.XmlResolver = null;
            try
            {
                TPSVService.WebServiceProxy ls_websvr = new TPSVService.WebServiceProxy(WebUrlLogin,"jmsyyptlogin");
                object[] ls_param = new object[5] { jgdm, zhlx, zhm, mm, param };
                // Same endpoint, service name and five-argument login operation as GetLicense();
                // only the source of the arguments differs.
                xmlretdoc.LoadXml(ls_websvr.ExecuteQuery("login", ls_param) as string);
                ls_info = new LoginResultInfo();
                ls_info.isSuccess = xmlretdoc.SelectSingleNode("//rs//m1").InnerText;
                ls_info.memo = xmlretdoc.SelectSingleNode("//rs//m2").InnerText;
                ls_info.license = xmlretdoc.SelectSingleNode("//rs//m3").InnerText;
            }
            catch (Exception ex)
            {
                ErrorLog.AddErrorLog("GetLicense", ex, "WebServiceForJiangMen"); 
                ls_info = new LoginResultInfo();
                ls_info.isSuccess = "0";
                // memo holds only the fixed failure text here, without the exception message the
                // other overload appends; the detail goes only to the error log.
                ls_info.memo = "失败！";
                ls_info.license = "";
            }
            return ls_info;
        }

        /// <summary>
        /// 获取医生信息及排班信息
        /// </summary>
        /// <param name="rcode">秘钥</param>
        /// <param name="jgdm">机构代码</param>
        /// <param name="yydm">医院ID</param>
        /// <param name="zkdm">专科代码</param>
        /// <param name="ysxm">医生姓名</param>
        /// <param name="sfyy">是否预约（0:不过滤，1：不可预约）</param>
        /// <param name="param">扩展</param>
        /// <returns></returns>
        public DocInfoAndSchedulingInfos GetDocInfoAndSchedulingInfo(string rcode, string jgdm, string yydm, string zkdm
            , string ysxm, string sfyy, string param)
        {
            // Stays null if the call or the XML load fails. Once the result is created below, any
            // later failure (m1, m2, rn or a row field) returns it partly filled, with the rows
            // read so far, so callers should check both for null and isSuccess.
            DocInfoAndSchedulingInfos ls_info = null;
            XmlDocument xmlretdoc = new XmlDocument();
            xmlretdoc.XmlResolver = null;
            try
            {
                TPSVService.WebServiceProxy ls_websvr = new TPSVService.WebServiceProxy(WebUrlGuest, "jmsyyptguest");
                // Order: license, unit code, hospital id, specialty code, doctor name, booking
                // filter, extra field; all are passed through unchecked.
                object[] ls_param = new object[7] { rcode, jgdm, yydm, zkdm, ysxm, sfyy, param };
               // The remote operation string is getDocinsfo2, which is not the method's own name;
               // the reply is parsed with the same m1, m2 and rn rules as the other queries.
               xmlretdoc.LoadXml(ls_websvr.ExecuteQuery("getDocinsfo2", ls_param) as string);
               
                ls_info = new DocInfoAndSchedulingInfos();
                ls_info.isSuccess = xmlretdoc.SelectSingleNode("//rs//m1").InnerText;
                ls_info.memo = xmlretdoc.SelectSingleNode("//rs//m2").InnerText;
                ls_info.count = int.Parse(xmlretdoc.SelectSingleNode("//rs").Attributes["rn"].Value);
                XmlNodeList xl_rslist = xmlretdoc.SelectNodes("//rs//r");
               foreach (XmlNode xl_row in xl_rslist)
                {
                    DocInfoAndSchedulingInfo info = new DocInfoAndSchedulingInfo();
                    foreach (XmlNode item in RowDocument(xl_row))
                    {
                        // This reply has its own layout: c1 to c19 map the doctor fields in this
                        // order, and c18 and c19 are stored as text without parsing.
                        info.hosId = item.SelectSingleNode("//c1").InnerText;
                        info.userSysId = item.SelectSingleNode("//c2").InnerText;
                        info.name = item.SelectSingleNode("//c3").InnerText;
                        info.sex = item.SelectSingleNode("//c4").InnerText;
                        info.birth = item.SelectSingleNode("//c5").InnerText;
                        info.certificateType = item.SelectSingleNode("//c6").InnerText;
                        info.certificateNo = item.SelectSingleNode("//c7").InnerText;
                        info.deptId = item.SelectSingleNode("//c8").InnerText;
                        info.becomeDocYear = item.SelectSingleNode("//c9").InnerText;
                        info.position = item.SelectSingleNode("//c10").InnerText;
                        info.postTitle = item.SelectSingleNode("//c11").InnerText;
                        info.postTitleName = item.SelectSingleNode("//c12").InnerText;
                        info.education = item.SelectSingleNode("//c13").InnerText;
                        info.degree = item.SelectSingleNode("//c14").InnerText;
                        info.tel = item.SelectSingleNode("//c15").InnerText;
                        info.specialty = item.SelectSingleNode("//c16").InnerText;
                        info.introduction = item.SelectSingleNode("//c17").InnerText;
                        info.totleNum = item.SelectSingleNode("//c18").InnerText;
                        info.registerNum = item.SelectSingleNode("//c19").InnerText;
                      }
                    ls_info.infoList.Add(info);
                }

               

            }
            catch (Exception ex)
            {
                // Only logs; ls_info keeps whatever state it reached, or null if creation was
                // never reached.
                ErrorLog.AddErrorLog("GetDocInfoAndSchedulingInfo", ex, "WebServiceForJiangMen"); 
            }
            return ls_info;
        }
        /// <summary>
        /// 挂号预约（会员挂号）
        /// </summary>
        /// <param name="rcode">秘钥</param>
        /// <param name="jgdm">机构代码</param>
        /// <param name="pbid">排班ID</param>
        /// <param name="param">扩展字段</param>
        /// <returns></returns>
        public AppointmentInfos Appointment(string rcode, string jgdm, string pbid,  string param)
        {
            // Null if the call or the XML load fails; after creation any later failure returns the
            // partly filled object.
            AppointmentInfos ls_info = null;
            XmlDocument xmlretdoc = new XmlDocument();
            xmlretdoc.XmlResolver = null;
            try
            {
                TPSVService.WebServiceProxy ls_websvr = new TPSVService.WebServiceProxy(WebUrlGuest, "jmsyyptguest");
                object[] ls_param = new object[4] { rcode, jgdm, pbid, param  };
                // Sends license, unit code, schedule id and extra field to the doBespOrder
                // operation.
                xmlretdoc.LoadXml(ls_websvr.ExecuteQuery("doBespOrder", ls_param) as string);
                ls_info = new AppointmentInfos();
                ls_info.isSuccess = xmlretdoc.SelectSingleNode("//rs//m1").InnerText;
                ls_info.memo = xmlretdoc.SelectSingleNode("//rs//m2").InnerText;
                ls_info.count = int.Parse(xmlretdoc.SelectSingleNode("//rs").Attributes["rn"].Value);
                XmlNodeList xl_rslist = xmlretdoc.SelectNodes("//rs//r");
                foreach (XmlNode xl_row in xl_rslist)
                {
                    AppointmentInfo info = new AppointmentInfo();
                    foreach (XmlNode item in RowDocument(xl_row))
                    {
                        // This layout differs from the query methods: c5 is deptId, c9
                        // appointmentType, and c19 cardId with no birth date read, so copying a
                        // mapping from another method would shift fields; 26 columns are read.
                        info.appointmentId = item.SelectSingleNode("//c1").InnerText;
                        info.hosId = item.SelectSingleNode("//c2").InnerText;
                        info.cycleId = item.SelectSingleNode("//c3").InnerText;
                        info.registerClassId = item.SelectSingleNode("//c4").InnerText;
                        info.deptId = item.SelectSingleNode("//c5").InnerText;
                        info.deptName = item.SelectSingleNode("//c6").InnerText;
                        info.subjectId = item.SelectSingleNode("//c7").InnerText;
                        info.subjectName = item.SelectSingleNode("//c8").InnerText;
                        info.appointmentType = item.SelectSingleNode("//c9").InnerText;
                        info.docId = item.SelectSingleNode("//c10").InnerText;
                        info.docName = item.SelectSingleNode("//c11").InnerText;
                        info.appointmentDate = item.SelectSingleNode("//c12").InnerText;
                        info.startTime = item.SelectSingleNode("//c13").InnerText;
                        info.endTime = item.SelectSingleNode("//c14").InnerText;
                        info.registerPayWithUnit = item.SelectSingleNode("//c15").InnerText;
                        info.memo = item.SelectSingleNode("//c16").InnerText;
                        info.appointerName = item.SelectSingleNode("//c17").InnerText;
                        info.sex = item.SelectSingleNode("//c18").InnerText;
                        info.cardId = item.SelectSingleNode("//c19").InnerText;
                        info.cardType = item.SelectSingleNode("//c20").InnerText;
                        info.tel = item.SelectSingleNode("//c21").InnerText;
                        info.phone = item.SelectSingleNode("//c22").InnerText;
                        info.certificateType = item.SelectSingleNode("//c23").InnerText;
                        info.certificateNo = item.SelectSingleNode("//c24").InnerText;
                        info.appointmentSource = item.SelectSingleNode("//c25").InnerText;
                        info.paySource = item.SelectSingleNode("//c26").InnerText;
                      
                    }
                    ls_info.infoList.Add(info);
                }
            }
            catch (Exception ex)
            {
                // This tag is shared by AppointmentNotOwer, GetAppointmentInfo,
                // GetAppointmentInfoOwer and GetAppointmentInfoNotOwer, so the log entry alone
                // does not show which operation failed.
                ErrorLog.AddErrorLog("GetAppointmentInfos", ex, "WebServiceForJiangMen"); 
            }
            return ls_info;
        }
        /// <summary>
        /// 非会员进行预约挂号
        /// </summary>
        /// <param name="rcode">秘钥</param>
        /// <param name="jgdm">机构代码</param>
        /// <param name="pbid">排班ID</param>
        /// <param name="xm">非会员姓名</param>
        /// <param name="xb">非会员性别</param>
        /// <param name="csrq">出生日期</param>
        /// <param name="klx">卡类型</param>
        /// <param name="kh">卡号</param>
        /// <param name="zjlx">证件类型</param>
        /// <param name="zjhm">证件号码</param>
        /// <param name="lxdh">联系电话</param>
        /// <param name="sjhm">手机号码</param>
        /// <param name="param">扩展字段</param>
        /// <returns></returns>
        public AppointmentInfos AppointmentNotOwer(string rcode, string jgdm, string pbid, string xm, string xb, string csrq,string klx,
            string kh, string zjlx, string zjhm, string lxdh, string sjhm, string param)
        {
            // Same failure handling as Appointment: null before the result is created, partly
            // filled after.
            AppointmentInfos ls_info = null;
            XmlDocument xmlretdoc = new XmlDocument();
            xmlretdoc.XmlResolver = null;
            try
            {
                TPSVService.WebServiceProxy ls_websvr = new TPSVService.WebServiceProxy(WebUrlGuest, "jmsyyptguest");
                // Thirteen arguments in parameter order; the person's name, sex, birth date, card,
                // certificate and phone values sit between the schedule id and the extra field.
                object[] ls_param = new object[13] { rcode, jgdm, pbid, xm, xb, csrq, klx, kh, zjlx, zjhm, lxdh, sjhm, param };
               // Uses the doBespOrderPerson operation, which takes the person's details instead of
               // a member account.
               xmlretdoc.LoadXml(ls_websvr.ExecuteQuery("doBespOrderPerson", ls_param) as string);
                ls_info = new AppointmentInfos();
                ls_info.isSuccess = xmlretdoc.SelectSingleNode("//rs//m1").InnerText;
                ls_info.memo = xmlretdoc.SelectSingleNode("//rs//m2").InnerText;
                ls_info.count = int.Parse(xmlretdoc.SelectSingleNode("//rs").Attributes["rn"].Value);
                XmlNodeList xl_rslist = xmlretdoc.SelectNodes("//rs//r");
                foreach (XmlNode xl_row in xl_rslist)
                {
                    AppointmentInfo info = new AppointmentInfo();
                    foreach (XmlNode item in RowDocument(xl_row))
                    {
                        // Reads the same 26-column layout as Appointment, in the same order.
                        info.appointmentId = item.SelectSingleNode("//c1").InnerText;
                        info.hosId = item.SelectSingleNode("//c2").InnerText;
                        info.cycleId = item.SelectSingleNode("//c3").InnerText;
                        info.registerClassId = item.SelectSingleNode("//c4").InnerText;
                        info.deptId = item.SelectSingleNode("//c5").InnerText;
                        info.deptName = item.SelectSingleNode("//c6").InnerText;
                        info.subjectId = item.SelectSingleNode("//c7").InnerText;
                        info.subjectName = item.SelectSingleNode("//c8").InnerText;
                        info.appointmentType = item.SelectSingleNode("//c9").InnerText;
                        info.docId = item.SelectSingleNode("//c10").InnerText;
                        info.docName = item.SelectSingleNode("//c11").InnerText;
                        info.appointmentDate = item.SelectSingleNode("//c12").InnerText;
                        info.startTime = item.SelectSingleNode("//c13").InnerText;
                        info.endTime = item.SelectSingleNode("//c14").InnerText;
                        info.registerPayWithUnit = item.SelectSingleNode("//c15").InnerText;
                        info.memo = item.SelectSingleNode("//c16").InnerText;
                        info.appointerName = item.SelectSingleNode("//c17").InnerText;
                        info.sex = item.SelectSingleNode("//c18").InnerText;
                        info.cardId = item.SelectSingleNode("//c19").InnerText;
                        info.cardType = item.SelectSingleNode("//c20").InnerText;
                        info.tel = item.SelectSingleNode("//c21").InnerText;
                        info.phone = item.SelectSingleNode("//c22").InnerText;
                        info.certificateType = item.SelectSingleNode("//c23").InnerText;
                        info.certificateNo = item.SelectSingleNode("//c24").InnerText;
                        info.appointmentSource = item.SelectSingleNode("//c25").InnerText;
                        info.paySource = item.SelectSingleNode("//c26").InnerText;
                    }
                    ls_info.infoList.Add(info);
                }
            }
            catch (Exception ex)
            {
                ErrorLog.AddErrorLog("GetAppointmentInfos", ex, "WebServiceForJiangMen"); 
            }
            return ls_info;
        }
       /// <summary>
        /// 预约查询，按挂号单号
       /// </summary>
        /// <param name="rcode">秘钥</param>
        /// <param name="jgdm">机构代码</param>
        /// <param name="ghdh">挂号单号</param>
        /// <param name="param">扩展字段</param>
        /// <returns></returns>
        public AppointmentInfos GetAppointmentInfo(string rcode, string jgdm, string ghdh, string param)
        {
            AppointmentInfos ls_info = null;
            XmlDocument xmlretdoc = new XmlDocument();
            xmlretdoc.XmlResolver = null;
            try
            {
                TPSVService.WebServiceProxy ls_websvr = new TPSVService.WebServiceProxy(WebUrlGuest, "jmsyyptguest");
                object[] ls_param = new object[4] { rcode, jgdm, ghdh, param };
                // Looks up by registration number through the getBespOrder operation, with four
                // arguments.
                xmlretdoc.LoadXml(ls_websvr.ExecuteQuery("getBespOrder", ls_param) as string);
                ls_info = new AppointmentInfos();
                ls_info.isSuccess = xmlretdoc.SelectSingleNode("//rs//m1").InnerText;
                ls_info.memo = xmlretdoc.SelectSingleNode("//rs//m2").InnerText;
                ls_info.count = int.Parse(xmlretdoc.SelectSingleNode("//rs").Attributes["rn"].Value);
                XmlNodeList xl_rslist = xmlretdoc.SelectNodes("//rs//r");
                foreach (XmlNode xl_row in xl_rslist)
                {
                    AppointmentInfo info = new AppointmentInfo();
                    foreach (XmlNode item in RowDocument(xl_row))
                    {
                        // Here c1 is hosId and c2 appointmentId, the reverse of getBespOrderHis;
                        // c3 to c29 then follow that method's order, and any c30 to c36 in the
                        // reply are ignored.
                        info.hosId = item.SelectSingleNode("//c1").InnerText;
                        info.appointmentId = item.SelectSingleNode("//c2").InnerText;
                        info.cycleId = item.SelectSingleNode("//c3").InnerText;
                        info.registerClassId = item.SelectSingleNode("//c4").InnerText;
                        info.appointmentType = item.SelectSingleNode("//c5").InnerText;
                        info.deptId = item.SelectSingleNode("//c6").InnerText;
                        info.deptName = item.SelectSingleNode("//c7").InnerText;
                        info.subjectId = item.SelectSingleNode("//c8").InnerText;
                        info.subjectName = item.SelectSingleNode("//c9").InnerText;
                        info.docId = item.SelectSingleNode("//c10").InnerText;
                        info.docName = item.SelectSingleNode("//c11").InnerText;
                        info.appointmentDate = item.SelectSingleNode("//c12").InnerText;
                        info.startTime = item.SelectSingleNode("//c13").InnerText;
                        info.endTime = item.SelectSingleNode("//c14").InnerText;
                        info.registerPayWithUnit = item.SelectSingleNode("//c15").InnerText;
                        info.memo = item.SelectSingleNode("//c16").InnerText;
                        info.appointerName = item.SelectSingleNode("//c17").InnerText;
                        info.sex = item.SelectSingleNode("//c18").InnerText;
                        info.birth = item.SelectSingleNode("//c19").InnerText;
                        info.cardId = item.SelectSingleNode("//c20").InnerText;
                        info.cardType = item.SelectSingleNode("//c21").InnerText;
                        info.certificateType = item.SelectSingleNode("//c22").InnerText;
                        info.certificateNo = item.SelectSingleNode("//c23").InnerText;
                        info.tel = item.SelectSingleNode("//c24").InnerText;
                        info.phone = item.SelectSingleNode("//c25").InnerText;
                        info.appointmentSource = item.SelectSingleNode("//c26").InnerText;
                        info.appointmentState = item.SelectSingleNode("//c27").InnerText;
                        info.paySource = item.SelectSingleNode("//c28").InnerText;
                        info.schedulingState = item.SelectSingleNode("//c29").InnerText;
                      }
                    // Same partial-result rule as Appointment: a failure in a later row returns
                    // the entries added before it.
                    ls_info.infoList.Add(info);
                }
            }
            catch (Exception ex)
            {
                ErrorLog.AddErrorLog("GetAppointmentInfos", ex, "WebServiceForJiangMen"); 
            }
            return ls_info;

        }
        /// <summary>
        /// 会员预约查询
        /// </summary>
        /// <param name="rcode">秘钥</param>
        /// <param name="jgdm">机构代码</param>
        /// <param name="yydm">医院ID</param>
        /// <param name="bespsdt">预约开始日期</param>
        /// <param name="bespedt">预约结束日期</param>
        /// <param name="stat">状态（4：全部，1：预约，2：退号）</param>
        /// <param name="param">扩展</param>
        /// <returns></returns>
        public AppointmentInfos GetAppointmentInfoOwer(string rcode, string jgdm, string yydm
            , string bespsdt, string bespedt, int stat, string param)
        {
            AppointmentInfos ls_info = null;
            XmlDocument xmlretdoc = new XmlDocument();
            xmlretdoc.XmlResolver = null;
            try
            {
                TPSVService.WebServiceProxy ls_websvr = new TPSVService.WebServiceProxy(WebUrlGuest, "jmsyyptguest");
                // stat is an int boxed into the array, unlike the string Stat that getBespOrderHis
                // sends to the same remote operation, so the proxy receives an Int32 in the sixth
                // slot.
                object[] ls_param = new object[7] { rcode, jgdm, yydm, bespsdt, bespedt,stat, param };
               // Calls the same getBespOrderHis operation as the method of that name, but with
               // caller-supplied license, unit code and hospital id instead of the stored license
               // and configured unit code.
               xmlretdoc.LoadXml(ls_websvr.ExecuteQuery("getBespOrderHis", ls_param) as string);
                ls_info = new AppointmentInfos();
                ls_info.isSuccess = xmlretdoc.SelectSingleNode("//rs//m1").InnerText;
                ls_info.memo = xmlretdoc.SelectSingleNode("//rs//m2").InnerText;
                ls_info.count = int.Parse(xmlretdoc.SelectSingleNode("//rs").Attributes["rn"].Value);
                XmlNodeList xl_rslist = xmlretdoc.SelectNodes("//rs//r");
                foreach (XmlNode xl_row in xl_rslist)
                {
                    AppointmentInfo info = new AppointmentInfo();
                    foreach (XmlNode item in RowDocument(xl_row))
                    {
                        // Reads the same 36-column layout as getBespOrderHis, with appointmentId
                        // in c1.
                        info.appointmentId = item.SelectSingleNode("//c1").InnerText;
                        info.hosId = item.SelectSingleNode("//c2").InnerText;
                        info.cycleId = item.SelectSingleNode("//c3").InnerText;
                        info.registerClassId = item.SelectSingleNode("//c4").InnerText;
                        info.appointmentType = item.SelectSingleNode("//c5").InnerText;
                        info.deptId = item.SelectSingleNode("//c6").InnerText;
                        info.deptName = item.SelectSingleNode("//c7").InnerText;
                        info.subjectId = item.SelectSingleNode("//c8").InnerText;
                        info.subjectName = item.SelectSingleNode("//c9").InnerText;
                        info.docId = item.SelectSingleNode("//c10").InnerText;
                        info.docName = item.SelectSingleNode("//c11").InnerText;
                        info.appointmentDate = item.SelectSingleNode("//c12").InnerText;
                        info.startTime = item.SelectSingleNode("//c13").InnerText;
                        info.endTime = item.SelectSingleNode("//c14").InnerText;
                        info.registerPayWithUnit = item.SelectSingleNode("//c15").InnerText;
                        info.memo = item.SelectSingleNode("//c16").InnerText;
                        info.appointerName = item.SelectSingleNode("//c17").InnerText;
                        info.sex = item.SelectSingleNode("//c18").InnerText;
                        info.birth = item.SelectSingleNode("//c19").InnerText;
                        info.cardId = item.SelectSingleNode("//c20").InnerText;
                        info.cardType = item.SelectSingleNode("//c21").InnerText;
                        info.certificateType = item.SelectSingleNode("//c22").InnerText;
                        info.certificateNo = item.SelectSingleNode("//c23").InnerText;
                        info.tel = item.SelectSingleNode("//c24").InnerText;
                        info.phone = item.SelectSingleNode("//c25").InnerText;
                        info.appointmentSource = item.SelectSingleNode("//c26").InnerText;
                        info.appointmentState = item.SelectSingleNode("//c27").InnerText;
                        info.paySource = item.SelectSingleNode("//c28").InnerText;
                        info.schedulingState = item.SelectSingleNode("//c29").InnerText;
                        info.performanceState = item.SelectSingleNode("//c30").InnerText;
                        info.evaluationState = item.SelectSingleNode("//c31").InnerText;
                        info.ServerEvaluationScore = item.SelectSingleNode("//c32").InnerText;
                        info.qualityEvaluationScore = item.SelectSingleNode("//c33").InnerText;
                        info.ethicsEvaluationScore = item.SelectSingleNode("//c34").InnerText;
                        info.allEvaluationScore = item.SelectSingleNode("//c35").InnerText;
                        info.evaluationMemo = item.SelectSingleNode("//c36").InnerText;
                   }
                    ls_info.infoList.Add(info);
                }
            }
            catch (Exception ex)
            {
                // Unlike getBespOrderHis, the result is not reset in the catch, so a failure after
                // creation returns a partly filled object.
                ErrorLog.AddErrorLog("GetAppointmentInfos", ex, "WebServiceForJiangMen"); 
            }
            return ls_info;
        }

        /// <summary>
        /// 非会员查询预约记录
        /// </summary>
        /// <param name="rcode">秘钥</param>
        /// <param name="jgdm">机构代码</param>
        /// <param name="yydm">医院ID</param>
        /// <param name="xm">非会员姓名</param>
        /// <param name="sfz">非会员身份证</param>
        /// <param name="klx">卡类型</param>
        /// <param name="kh">卡号</param>
        /// <param name="sbbh">设备编号</param>
        /// <param name="param">扩展</param>
        /// <returns></returns>
        public AppointmentInfos GetAppointmentInfoNotOwer(string rcode, string jgdm, string yydm
            ,string xm,string sfz,string klx,string kh,string sbbh,string param)
        {
            AppointmentInfos ls_info = null;
            XmlDocument xmlretdoc = new XmlDocument();
            xmlretdoc.XmlResolver = null;
            try
            {
                TPSVService.WebServiceProxy ls_websvr = new TPSVService.WebServiceProxy(WebUrlGuest, "jmsyyptguest");
                // Nine arguments: license, unit code, hospital id, then the person's name,
                // identity number, card type, card number and device number, and the extra field.
                object[] ls_param = new object[9] { rcode, jgdm, yydm, xm, sfz, klx, kh, sbbh, param };
                // Uses the getBespOrderPerson operation, the lookup for people without a member
                // account.
                xmlretdoc.LoadXml(ls_websvr.ExecuteQuery("getBespOrderPerson", ls_param) as string);
                ls_info = new AppointmentInfos();
                ls_info.isSuccess = xmlretdoc.SelectSingleNode("//rs//m1").InnerText;
                ls_info.memo = xmlretdoc.SelectSingleNode("//rs//m2").InnerText;
                ls_info.count = int.Parse(xmlretdoc.SelectSingleNode("//rs").Attributes["rn"].Value);
                XmlNodeList xl_rslist = xmlretdoc.SelectNodes("//rs//r");
                foreach (XmlNode xl_row in xl_rslist)
                {
                    AppointmentInfo info = new AppointmentInfo();
                    foreach (XmlNode item in RowDocument(xl_row))
                    {
                        // Reads c1 to c29 in the getBespOrderHis order, with appointmentId first;
                        // the evaluation columns c30 to c36 are not read.
                        info.appointmentId = item.SelectSingleNode("//c1").InnerText;
                        info.hosId = item.SelectSingleNode("//c2").InnerText;
                        info.cycleId = item.SelectSingleNode("//c3").InnerText;
                        info.registerClassId = item.SelectSingleNode("//c4").InnerText;
                        info.appointmentType = item.SelectSingleNode("//c5").InnerText;
                        info.deptId = item.SelectSingleNode("//c6").InnerText;
                        info.deptName = item.SelectSingleNode("//c7").InnerText;
                        info.subjectId = item.SelectSingleNode("//c8").InnerText;
                        info.subjectName = item.SelectSingleNode("//c9").InnerText;
                        info.docId = item.SelectSingleNode("//c10").InnerText;
                        info.docName = item.SelectSingleNode("//c11").InnerText;
                        info.appointmentDate = item.SelectSingleNode("//c12").InnerText;
                        info.startTime = item.SelectSingleNode("//c13").InnerText;
                        info.endTime = item.SelectSingleNode("//c14").InnerText;
                        info.registerPayWithUnit = item.SelectSingleNode("//c15").InnerText;
                        info.memo = item.SelectSingleNode("//c16").InnerText;
                        info.appointerName = item.SelectSingleNode("//c17").InnerText;
                        info.sex = item.SelectSingleNode("//c18").InnerText;
                        info.birth = item.SelectSingleNode("//c19").InnerText;
                        info.cardId = item.SelectSingleNode("//c20").InnerText;
                        info.cardType = item.SelectSingleNode("//c21").InnerText;
                        info.certificateType = item.SelectSingleNode("//c22").InnerText;
                        info.certificateNo = item.SelectSingleNode("//c23").InnerText;
                        info.tel = item.SelectSingleNode("//c24").InnerText;
                        info.phone = item.SelectSingleNode("//c25").InnerText;
                        info.appointmentSource = item.SelectSingleNode("//c26").InnerText;
                        info.appointmentState = item.SelectSingleNode("//c27").InnerText;
                        info.paySource = item.SelectSingleNode("//c28").InnerText;
                        info.schedulingState = item.SelectSingleNode("//c29").InnerText;
                       }
                    ls_info.infoList.Add(info);
                }
            }
            catch (Exception ex)
            {
                // Same shared log tag and partial-result behavior as the other appointment
                // methods.
                ErrorLog.AddErrorLog("GetAppointmentInfos", ex, "WebServiceForJiangMen"); 
            }
            return ls_info;
        }
    }
}

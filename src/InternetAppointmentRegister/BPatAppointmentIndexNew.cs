/*
 * Builds the HTML fragments for an online appointment flow: a patient's own appointment list,
 * paged two rows at a time, with cancel links, plus a hospital list, department classes,
 * departments and a seven-day doctor schedule grid. Each link packs its parameters into one string
 * joined with underscores and passes it through ArsPostEncryption.Encode into a single id query
 * value for the next page. SelectASInfo and getTotalCount run the same query with the same page
 * size, and both go through getTotalPage, so the pager's page count matches the rows shown.
 */
using System;
using System.Net;
using System.Text;
using ZYUtilTools;
using System.Data;
using Common;
using ZyArsEncryption.Encryption;

namespace IXRANOR.InternetAppointmentRegister
{
    /// <summary>
    /// 患者预约首页bllview
    /// </summary>
    public class BPatAppointmentIndexNew : AbstractBound
    {
         /// <summary>
         /// Only forwards the page to the base class; no state is set here.
         /// </summary>
         public BPatAppointmentIndexNew(AbstractSubPage page)
             : base(page)
         { 
         }
         /// <summary>
         /// 获取预约分页数据
         /// </summary>
         /// <param name="PatTelephone"></param>
         /// <param name="PatIdCard"></param>
         /// <returns></returns>
         public string SelectASInfo(string PatTelephone, string PatIdCard,int gotoPage)
         {
             // Built with a null HISDataObj, unlike UpdateAppoint and the hospital methods, which
             // pass hisDataObj.
             PatAppointmentInfoBll cPatAppointment = new PatAppointmentInfoBll((HISDataObj)null);
             // Only the telephone and ID card filters and the fixed "3" argument are set; every
             // other filter is an empty string, and rows are read from Tables[0].
             DataSet dsASInfo = cPatAppointment.SelectASInfo("", "", "", "", "", "3", "", PatTelephone, PatIdCard, "", "", "", "", "");
             // Must stay equal to the page size in getTotalCount, or the total page count and the
             // rows shown will disagree.
             int pageSize = 2;
             // getOnePageTable clamps gotoPage, so a page past the end shows the last page and
             // zero or a negative page shows the first, rather than throwing.
             DataTable dt = getOnePageTable(dsASInfo.Tables[0], gotoPage, pageSize);

             StringBuilder strHTML = new StringBuilder();
             foreach (DataRow dr in dt.Rows)
             {
                 string INVALIDColor = "";
                 // Only INVALID "1" colours the row red; any other value leaves an empty colour,
                 // so the row keeps the default text colour.
                 if (dr["INVALID"].ToString() == "1")
                 {
                     INVALIDColor = "red";
                 }
                 strHTML.Append("<tr style='color:"+ INVALIDColor +"'>");
                 // The register id is kept in a hidden input in each row; every cell's text is
                 // HtmlEncoded.
                 strHTML.Append("<td style='display:none;'><input name='REGISTER_ID' id='REGISTER_ID' type='text' value='" + WebUtility.HtmlEncode(dr["REGISTER_ID"].ToString()) + "' /></td>");
                 strHTML.Append("<td>" + WebUtility.HtmlEncode(dr["REGISTER_NAME"].ToString()) + "</td>");
                 strHTML.Append("<td>" + WebUtility.HtmlEncode(dr["CARD_ID"].ToString()) + "</td>");
                 strHTML.Append("<td>" + WebUtility.HtmlEncode(dr["DOC_NAME"].ToString()) + "</td>");
                 strHTML.Append("<td>" + WebUtility.HtmlEncode(dr["DEPT_NAME"].ToString()) + "</td>");
                 strHTML.Append("<td>" + WebUtility.HtmlEncode(dr["APPOINT_TIME"].ToString()) + "</td>");
                 strHTML.Append("<td>" + WebUtility.HtmlEncode(dr["REGISTER_TIME2"].ToString()) + "</td>");
                 strHTML.Append("<td>" + WebUtility.HtmlEncode(dr["APPOINTMENT_TYPE_NAME"].ToString()) + "</td>");
                 strHTML.Append("<td>" + WebUtility.HtmlEncode(dr["MOBILE"].ToString()) + "</td>");
                 strHTML.Append("<td>");
                 // A cancel link appears only when INVALID is exactly "0"; any other value gets a
                 // non-breaking space so the cell still renders.
                 if (dr["INVALID"].ToString() == "0")
                 {
                     // The whole query string, type and registerId together, is encoded, so the
                     // target page receives it as one id parameter.
                     String url = "type=InvalidArsRegister&registerId=" + dr["REGISTER_ID"].ToString()??"";
                     url = ArsPostEncryption.Encode(url);
                     strHTML.Append("<a href =\"SelAppointmentInfoNew.aspx?id=" + url + "\" >取消</a>");
                 }
                 else
                 {
                     strHTML.Append("&nbsp;");
                 }
                strHTML.Append("</td>");
                 strHTML.Append("</tr>");
             }

             return strHTML.ToString();
         }

        /// <summary>
         /// 预约操作
         /// </summary>
         /// <param name="register">预约登记ID</param>
         /// <param name="type">操作类型</param>
         /// <returns></returns>
         public bool UpdateAppoint(string register, string type)
         {
             // Needed for the ref parameter; whatever message the call writes here is discarded
             // and only the bool is returned.
             string  messageBoxValue = "";
             PatAppointmentInfoBll cPatAppointment = new PatAppointmentInfoBll(hisDataObj);

             // register and type are passed on unchanged, with empty strings for the last two
             // arguments.
             return cPatAppointment.UpdateAppoint(register, type, ref  messageBoxValue,"","");
         
         }

        /// <summary>
        /// Copies one page of rows into a new table with the same columns. Example: 5 rows and page
        /// size 2 give 3 pages; pageNo 3 gives rowStart 4 and rowEnd 6, clamped to 5, so only row
        /// index 4 is copied.
        /// </summary>
        private DataTable getOnePageTable(DataTable dtAll, int pageNo, int pageSize)
        {
            int totalCount = dtAll.Rows.Count;
            int totalPage = getTotalPage(totalCount, pageSize);
            int currentPage = pageNo;
            // The upper clamp runs first. With zero rows, totalPage is 0, so currentPage becomes 0
            // and is then raised to 1. That gives rowStart 0 and rowEnd 0, and an empty table is
            // returned. In the reverse order, currentPage would end at 0 and the loop would read
            // Rows[-2].
            currentPage = currentPage > totalPage ? totalPage : currentPage; 
            currentPage = currentPage <= 0 ? 1 : currentPage ; 
            // Clone copies the columns but no rows, so rows can be added without touching dtAll.
            DataTable dtReturn = dtAll.Clone();
           
            int rowStart = (currentPage - 1)*pageSize ; 
            int rowEnd = (currentPage)*pageSize ; 
            rowEnd = rowEnd > totalCount ? totalCount : rowEnd;
            // Covers the half-open range [rowStart, rowEnd).
            for (int i = rowStart; i <= rowEnd -1 ; i++)
            {
                DataRow drNew = dtReturn.NewRow();
                DataRow dr = dtAll.Rows[i];
                foreach (DataColumn dc in dtAll.Columns)
                {
                    drNew[dc.ColumnName] = dr[dc.ColumnName];
                }
                dtReturn.Rows.Add(drNew);
            }
            return dtReturn;
        }
        /// <summary>
        /// 获取总页数
        /// </summary>
        /// <param name="totalCount"></param>
        /// <param name="pageSize"></param>
        /// <returns></returns>
        public int getTotalPage(int totalCount, int pageSize)
        {
            // Ceiling division: 5 rows at size 2 give 2 + 1 = 3 pages, 4 rows give 2, and 0 rows
            // give 0. A pageSize of 0 throws DivideByZeroException.
            int totalPage = totalCount / pageSize + (totalCount % pageSize > 0 ?1:0);
            return totalPage;
        }
        /// <summary>
        /// 获取预约列表总页数
        /// </summary>
        /// <param name="PatTelephone"></param>
        /// <param name="PatIdCard"></param>
        /// <returns></returns>
        public int getTotalCount(string PatTelephone, string PatIdCard)
        { 
            // Returns a page count, not a row count. It reruns the same query as SelectASInfo with
            // the same page size of 2.
            PatAppointmentInfoBll cPatAppointment = new PatAppointmentInfoBll((HISDataObj)null);
             DataSet dsASInfo = cPatAppointment.SelectASInfo("", "", "", "", "", "3", "", PatTelephone, PatIdCard, "", "", "", "", "");
             int pageSize = 2;
             return getTotalPage(dsASInfo.Tables[0].Rows.Count, pageSize);
        }

        /// <summary>
        /// 获取医院列表
        /// </summary>
        /// <param name="HosId"></param>
        /// <returns></returns>
        public string GetSelHospitalHTML(string HosId)
        {
            AppointmentDeptInfoBll obj = new AppointmentDeptInfoBll(hisDataObj);

            string strHtml = "";
            try
            {
                // When isCound is false, an empty string is returned before any hospital is
                // loaded.
                if (!isCound)
                {
                    return strHtml;
                }

                DataSet ds1 = obj.GetAllHospital("-1");

                // A null DataSet or an empty first table both yield an empty string.
                if (ds1 == null || !(ds1.Tables[0].Rows.Count > 0))
                {
                    return strHtml;

                }
                foreach (DataRow dr1 in ds1.Tables[0].Rows)
                {
                    strHtml = strHtml + "<div class='spanHosInfo' >";
                    // Only the hospital id is encoded here; the department-class links below use
                    // two parts.
                    String url = dr1["HOSPITAL_ID"].ToString();
                    url = ArsPostEncryption.Encode(url);
                    strHtml = strHtml + "<a href =\"Department.aspx?id=" + url + "\" >" + dr1["HOSPITAL_ALIAS"].ToString() + "</a>";
                    strHtml = strHtml + "</div>";
                }
            }
            catch (Exception ex)
            {
                // Any exception is logged under this method's tag and swallowed. The caller gets
                // an empty string, the same result as having no hospitals.
                ZYARSDAL.ErrorLog.AddErrorLog("", ex, "BPatAppointmentIndexNew>GetSelHospitalHTML");
                return "";
            }
            return strHtml;

        }
        /// <summary>
        /// 获取科室分类列表HTML
        /// </summary>
        /// <param name="hospitalId"></param>
        /// <returns></returns>
        public string GetSelDeptClassHTML(string hospitalId, out string firstDeptClassId)
        {
            // Stays "-1" when no data comes back; otherwise it becomes the first row's class id.
            firstDeptClassId = "-1";
            StringBuilder strHtml = new StringBuilder();
            AppointmentDeptInfoBll obj = new AppointmentDeptInfoBll(hisDataObj);
            DataSet ds1 = obj.SelectDeptClass(hospitalId);

            // A null DataSet returns an empty string, while an empty table returns the failure
            // text below, so callers see different results.
            if (ds1 == null)
            {
                return "";
            }

            if (ds1==null || !(ds1.Tables[0].Rows.Count>0))
            { 
                return "科室分类加载失败";              
            }
            
            firstDeptClassId = ds1.Tables[0].Rows[0]["DEPT_CLASS_ID"].ToString();

            foreach (DataRow dr1 in ds1.Tables[0].Rows)
            {
                strHtml.Append(" <ul class='divDeptClass'> ");
                // Builds HOSPITAL_ID_DEPT_CLASS_ID; for example, hospital 12 and class 3 give
                // "12_3" before encoding.
                String url = dr1["HOSPITAL_ID"].ToString()+"_"+ dr1["DEPT_CLASS_ID"].ToString() ;
                url = ArsPostEncryption.Encode(url);
                strHtml.Append(" <li class='spanDeptClass'><a href =\"Department.aspx?id=" + url + "\">"+ dr1["DEPT_CLASS_NAME"]+"</a></li> ");
                strHtml.Append(" </ul> ");
            }
     
            return strHtml.ToString();
        }

        /// <summary>
        /// 获取科室列表HTML
        /// </summary>
        /// <param name="hospitalId"></param>
        /// <returns></returns>
        public string GetSelDepartmentHTML(string hospitalId, string DeptClassId)
        {
            StringBuilder strHtml = new StringBuilder();
            AppointmentDeptInfoBll obj = new AppointmentDeptInfoBll(hisDataObj);
            // Loads every department of the hospital, then filters in memory with DataTable.Select
            // on DEPT_CLASS_ID as a quoted string. No match leaves just the empty wrapper div.
            DataSet dsDept = obj.SelecDeptInfoByHosId(hospitalId);
            DataRow[] dsRow = dsDept.Tables[0].Select(" DEPT_CLASS_ID ='"+ DeptClassId +"'");
            strHtml.Append(" <div class='divDeptInfo'> ");
            foreach (DataRow dr in dsRow)
            {
                // Three parts, hospital_class_department, are sent to DoctorScheduling.aspx.
                String url = dr["HOSPITAL_ID"].ToString() + "_" +DeptClassId  +"_" + dr["DEPT_ID"].ToString(); 
                url = ArsPostEncryption.Encode(url);
                strHtml.Append(" <a class='aDept' href =\"DoctorScheduling.aspx?id=" + url +"\" >" + dr["DEPT_NAME"].ToString() + "</a> ");
            }      
            strHtml.Append(" </div> ");
                         
            return strHtml.ToString();
        }

        /// <summary>
        /// 获取科室医生HTML
        /// </summary>
        /// <param name="HosId"></param>
        /// <param name="DeptClassId"></param>
        /// <param name="DepartmentId"></param>
        /// <returns></returns>
        public string GetDoctorSchedulingHTML
        (
            string HosId,
            string DeptClassId,
            string DepartmentId
        )
        {
              StringBuilder strHtml=new StringBuilder();
              AppointmentDeptInfoBll obj = new AppointmentDeptInfoBll(hisDataObj);
              
              //获取一周的日期
              DateTime dtNow = ConfigARS.GetDateTimeNow();
              
              // Today's date goes in the fourth query argument and today plus seven days in the
              // fifth, both as culture-dependent short date strings.
              string strStopDate = dtNow.ToShortDateString();
              string strStartDate = dtNow.AddDays(7).ToShortDateString();
              DataSet dsDoc = obj.QueryOutWatchByDeptClass(HosId, DeptClassId, strStopDate, strStartDate, DepartmentId);
               
              // An empty first table returns a message instead of a table; Tables[1] and Tables[2]
              // are read only after this check.
              if (dsDoc == null || !(dsDoc.Tables[0].Rows.Count > 0))
              {
                  return "未查询到排班信息";
              }
             
             
              // The seven columns run from tomorrow to today plus seven, excluding today, as
              // yyyy-MM-dd strings reused in the cell filter below.
              string[] days = new string[7];
              for (int days_i = 0; days_i < 7; days_i++)
			  {
                  days[days_i] = dtNow.AddDays(days_i+1).ToString("yyyy-MM-dd");
			      
			  }
              // Table 1 supplies CYCLE_ID and CYCLE_NAME rows, and table 2 supplies DEPT_ID and
              // DEPT_NAME rows.
              DataTable dtMoring = dsDoc.Tables[1];
              DataTable dtDept = dsDoc.Tables[2];

              strHtml.Append(" <table cellspacing='0px' style='width:98%;height:100%'> ");
              strHtml.Append("<thead>");
              strHtml.Append("<td colspan='2'>科室</td>");
              for (int i = 0; i < days.Length; i++)
              {
                  DateTime dt = Convert.ToDateTime(days[i]);
                  // The header shows month-day and the weekday name; dddd follows the current
                  // culture.
                  string strDt = dt.ToString("MM-dd")+"<br/>" + dt.ToString("dddd");
                  strHtml.Append("<td>"+ strDt +"</td>");
              }
              strHtml.Append("</thead><tbody>");

              string dept_id = "";
              string cycel_id = "";
              // One row per department and cycle pair. For example, 2 departments and 2 cycles
              // give 4 rows, each with 7 day cells.
              for (int dept_i = 0; dept_i < dtDept.Rows.Count; dept_i++)
              {
                  dept_id = dtDept.Rows[dept_i]["DEPT_ID"].ToString();
                  for (int moring_i = 0; moring_i < dtMoring.Rows.Count; moring_i++)
                  {
                      strHtml.Append("<tr>");
                      cycel_id = dtMoring.Rows[moring_i]["CYCLE_ID"].ToString();
                      strHtml.Append(" <td>" + dtDept.Rows[dept_i]["DEPT_NAME"].ToString() + "</td>");
                      strHtml.Append(" <td>" + dtMoring.Rows[moring_i]["CYCLE_NAME"].ToString() + "</td>");
                      for (int days_i = 0; days_i < days.Length; days_i++)
                      {
                          // Each cell filters table 0 by department, cycle and work date, sorted
                          // by ORDER_NO. DEPT_ID and WORK_DATE are quoted literals; CYCLE_ID is
                          // not.
                          DataRow[] drDoc = dsDoc.Tables[0].Select(" DEPT_ID = '" + dept_id + "' AND CYCLE_ID = " + cycel_id + " AND WORK_DATE='" + days[days_i] + "' ","ORDER_NO");
                          strHtml.Append("<td>");
                          // A cell with no matching doctor stays empty.
                          if (drDoc != null && drDoc.Length != 0)
                          {
                              for (int w = 0; w < drDoc.Length; w++)
                              {
                                  // Seven parts: hospital, department, class, doctor, date, cycle
                                  // and day index 1–7. Department comes before class here, the
                                  // reverse of the GetSelDepartmentHTML link.
                                  String url = HosId +"_"+ dept_id +"_"+DeptClassId +"_"+ drDoc[w]["DOC_SYS_ID"].ToString() 
                                      + "_" + days[days_i] + "_" + cycel_id + "_"+(days_i+1);
                                  url = ArsPostEncryption.Encode(url);
                                  strHtml.Append(" <a class='aDoc' href =\"Appointment.aspx?id=" + url + "\" >" + drDoc[w]["DOC_NAME"].ToString() + "</a> ");
                              }
                          }
                          strHtml.Append("</td>");
                      }

                      strHtml.Append("</tr>");
                  }
              }
              strHtml.Append("</tbody>");
              strHtml.Append("</table>");
              return strHtml.ToString();
        }


       
    }
}

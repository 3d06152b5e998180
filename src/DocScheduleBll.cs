/*
 * Doctor duty schedules are saved, deleted and searched here through the IDocSchedule data-access
 * interface. SaveSchedule is the only method with its own logic. It parses an XML string and turns
 * each child of the root into a parenthesised tuple of quoted attribute values ending in
 * GETDATE(). It then joins the tuples with commas and hands the text to the DAL's insert.
 * QuoteValue builds every quoted value, and the remaining methods resolve the DAL and forward
 * their arguments.
 */
using System;
using System.Data;
using System.Xml;
using ZYARSDAL.ARS;
using ZYUtilTools;
using Common;
namespace IXRANOR
{
    /// <summary>
    /// DocScheduleBll预约服务接口类。
    /// </summary>
    public class DocScheduleBll : AbstractBLL
    {

        /// <summary>
        /// 构造函数
        /// <param name="hisDataObj">HIS数据对象</param>
        /// </summary>
        public DocScheduleBll(HISDataObj hisDataObj) : base(hisDataObj)
        { }

        /// <summary>
        /// 构造函数
        /// <param name="transfer">传输对象</param>
        /// <param name="hisDataObj">HIS数据对象</param>
        /// </summary>
        public DocScheduleBll(ITransfer transfer, HISDataObj hisDataObj)
            : base(transfer, hisDataObj)
        { }

        /// <summary>				
        /// 保存医生排班信息				
        /// </summary>	
        /// <param name="xmlStr">排班数据XML</param>
        /// <returns>True成功，False失败</returns>			
        public bool SaveSchedule(string xmlStr)
        {
            #region 解析XML，拼充数据
            XmlDocument xmlDoc = new XmlDocument();
            // With XmlResolver set to null, LoadXml does not resolve external DTDs or entities.
            // Malformed input makes LoadXml throw XmlException, which is not caught here.
            xmlDoc.XmlResolver = null;
            xmlDoc.LoadXml(xmlStr);

            System.Text.StringBuilder sb=new System.Text.StringBuilder();

            string values = "";
            // Every child node of the root is treated as one row. A non-element child has null
            // Attributes, and a missing attribute makes the indexer return null, so either case
            // throws NullReferenceException.
            foreach (XmlNode node in xmlDoc.DocumentElement.ChildNodes)
            {
                sb.Append("( ");
                // Nine values are written in fixed order, each ending in the comma QuoteValue
                // adds, so the ninth value's comma separates it from GETDATE().
                sb.Append(QuoteValue(node.Attributes["docId"].InnerText));
                sb.Append(QuoteValue(node.Attributes["docStatus"].InnerText));
                sb.Append(QuoteValue(node.Attributes["regStatId"].InnerText));
                sb.Append(QuoteValue(node.Attributes["relayDocId"].InnerText));
                sb.Append(QuoteValue(node.Attributes["timePeriod"].InnerText));
                sb.Append(QuoteValue(node.Attributes["workDate"].InnerText));
                sb.Append(QuoteValue(node.Attributes["hosId"].InnerText));
                sb.Append(QuoteValue(node.Attributes["deptId"].InnerText));
                sb.Append(QuoteValue(node.Attributes["docName"].InnerText));
                // GETDATE() is written unquoted, so the database evaluates it as a function.
                sb.Append("GETDATE()");
                sb.Append(" ),");
            }

            // Removes the comma after the last tuple, giving for two rows "( 'D1',...,GETDATE()
            // ),( 'D2',...,GETDATE() )". With no child nodes the builder is empty and Substring(0,
            // -1) throws ArgumentOutOfRangeException.
            values = sb.ToString().Substring(0,sb.ToString().Length-1);
            #endregion
            var dal = GetDALInstance<IDocSchedule>(transfer);
            return dal.InsertIntoAppointmentDocSchedule(values);

        }

        /// <summary>
        /// 将值转为SQL字符串字面量（单引号转义）
        /// </summary>
        private static string QuoteValue(string value)
        {
            // Null becomes an empty string, each single quote is doubled, and the result is
            // wrapped in quotes with a trailing comma, so a'b becomes 'a''b',.
            return "'" + (value ?? "").Replace("'", "''") + "',";
        }

        /// <summary>
        /// 通过科室和时间段删除医生排班
        /// </summary>
        /// <param name="startDate">开始时间</param>
        /// <param name="endDate">结束时间</param>
        /// <param name="deptStr">科室</param>
        /// <returns></returns>
        public bool DeleteAppointmentDocScheduleByDate(string startDate, string endDate, string deptStr)
        {
            var dal = GetDALInstance<IDocSchedule>(transfer);
            return dal.DeleteAppointmentDocScheduleByDate(startDate, endDate, deptStr);
        }

        /// <summary>
        /// 根据条件查询排班信息
        /// </summary>
        /// <param name="startDate">开始时间</param>
        /// <param name="endDate">结束时间</param>
        /// <param name="hosId">医院</param>
        /// <param name="deptId">科室</param>
        /// <returns></returns>
        public DataSet GetScheduleByDateAndHosAndDept(string startDate, string endDate, string hosId, string deptId)
        { 
            var dal = GetDALInstance<IDocSchedule>(transfer);
            // The DAL takes deptId before hosId, the reverse of this method's parameter order.
            return dal.SearchAppointmentDocScheduleByDateAndDept(startDate, endDate, deptId,hosId);
        }
        
        /// <summary>
        /// 获取某医院指定科室下的医生
        /// </summary>
        /// <param name="deptId"></param>
        /// <returns></returns>
        public DataSet GetDocInfoByHosAndDept(string deptId)
        {
            var dal = GetDALInstance<IDocSchedule>(transfer);
            // Only deptId reaches the DAL; no hospital id is passed.
            return dal.SearchAppointDocInfoByHosAndDept(deptId);
        }

    }
}

/*
 * Saves doctor schedules and answers a config lookup over AJAX. FDocSchedule.SaveSchedule deletes
 * the schedules in a date range for the given departments, writes the new ones from XML, and
 * commits both through one transfer or rolls both back. Its query methods pass through to
 * DocScheduleBll. BArsConfig reads the "para" request parameter in its constructor and, for
 * "GetConfigValueForValue", returns one config value for the requested file and node.
 */
using System;
using ZYUtilTools;
using Common;
using Model;
using ZYARSDAL;
using System.Data;
using ADOFactory;
using System.Data.SqlClient;
namespace IXRANOR
{
    public class FDocSchedule : AbstractBLL
    {
        public FDocSchedule(HISDataObj hisDataObj)
            : base(hisDataObj)
        { }

        public FDocSchedule(ZYUtilTools.ITransfer transfer, HISDataObj hisDataObj)
            : base(transfer, hisDataObj)
        { }
        /// <summary>
        /// 插入时间段  
        /// </summary>
        /// <param name="xmlStr"></param>
        /// <param name="startDate"></param>
        /// <param name="endDate"></param>
        /// <param name="deptStr"></param>
        /// <returns></returns>  
        public bool SaveSchedule(string xmlStr, string startDate, string endDate, string deptStr)
        {
            // Its own transfer, so the delete and the save commit or roll back together.
            ZYUtilTools.ITransfer transfer = new Transfer();
            DocScheduleBll app = new DocScheduleBll(transfer, hisDataObj);
            bool isFirSuc = true;
            bool isSecSuc = true;
            try
            {
                // The delete runs before the save, so the new XML replaces the range rather than
                // adding to it.
                isFirSuc = app.DeleteAppointmentDocScheduleByDate(startDate, endDate, deptStr);
                isSecSuc = app.SaveSchedule(xmlStr);
            }
            catch (Exception ex)
            {
                transfer.RollbackTran();
                return false;
            }
            // ExecuteAll runs only when both steps report success. Any false or exception rolls
            // back, so no range is left deleted without its replacement.
            if (isFirSuc && isSecSuc)
            {
                if (!transfer.ExecuteAll())
                {
                    transfer.RollbackTran();
                    return false;
                }
                else
                {
                    return true;
                }
            }
            else
            {
                transfer.RollbackTran();
                return false;
            }
        }
        /// <summary>
        /// 获取排版信息
        /// </summary>
        /// <param name="startDate"></param>
        /// <param name="endDate"></param>
        /// <param name="hosId"></param>
        /// <param name="deptId"></param>
        /// <returns></returns>
        public DataSet GetScheduleByDateAndHosAndDept(string startDate, string endDate, string hosId, string deptId)
        {
            // Read-only queries use a bll without a transfer.
            DocScheduleBll app = new DocScheduleBll(hisDataObj);
            return app.GetScheduleByDateAndHosAndDept(startDate, endDate, hosId, deptId);
        }
        /// <summary>
        /// 获取医师信息
        /// </summary>
        /// <param name="deptId"></param>
        /// <returns></returns>
        public DataSet GetDocInfoByHosAndDept(string deptId)
        {
            DocScheduleBll app = new DocScheduleBll(hisDataObj);
            return app.GetDocInfoByHosAndDept(deptId);
        }

    }
    /// <summary>
    /// Handles one AJAX request per instance. All work happens in the constructor.
    /// </summary>
    public class BArsConfig : AbstractBound
    {
        private readonly System.Web.HttpRequest request;
        private readonly System.Web.HttpResponse response;

        /// <param name="page"></param>
        public BArsConfig(AbstractSubPage page)
            : base(page)
        {
            this.request = page.Request;
            this.response = page.Response;
            string para = page.Request.Params["para"];
            try
            {
                // Only "GetConfigValueForValue" is handled. Any other or missing para does nothing
                // and sends no response.
                switch (para)
                {
                    case "GetConfigValueForValue":
                        GetConfigValueForValue(this.request, this.response);
                        break;
                    default:
                        break;
                }
            }
            catch (Exception ex)
            {
                // The original exception is logged under this class name. The caller only sees a
                // generic exception.
                ErrorLog.AddErrorLog("1", ex, this.GetType().Name);
                throw new Exception("出现错误");
            }

        }

        public void GetConfigValueForValue(System.Web.HttpRequest request, System.Web.HttpResponse response)
        {
            // Parameters are read from the XML AJAX request, and the reply goes back as an XML
            // text parameter named configValue.
            ZYUtilTools.ZYXmlAjaxGet zYXmlAjaxGetPara = new ZYUtilTools.ZYXmlAjaxGet(request);
            ZYUtilTools.ZYXmlAjaxSend zYXmlAjaxSend = new ZYUtilTools.ZYXmlAjaxSend();
            string configFileName = zYXmlAjaxGetPara.GetTextValue("configName");
            string nodeNmae = zYXmlAjaxGetPara.GetTextValue("nodeName");
            // Names that fail IsPlainFileName get an empty value and are never passed to
            // ConfigARS.
            string value = IsPlainFileName(configFileName) ? ConfigARS.GetConfigValueForValue(configFileName, nodeNmae) : "";
            zYXmlAjaxSend.AddTextParam("configValue", value);
            zYXmlAjaxSend.Send(response);
        }

        private static bool IsPlainFileName(string name)
        {
            // Null passes. Other names pass only if they have no character from
            // Path.GetInvalidFileNameChars (which includes path separators) and are not "." or
            // "..".
            return name == null || (name.IndexOfAny(System.IO.Path.GetInvalidFileNameChars()) < 0 && name != "." && name != "..");
        }
    }
}

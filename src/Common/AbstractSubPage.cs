/*
 * Page base for handler pages: builds the request context from ConfigARS.GetDateTimeNow and
 * session values, and renders nothing itself.
 */
using System.Web.UI;
using ZYUtilTools;

namespace Common
{
    /// <summary>
    /// 处理页基类：请求上下文取数据库时钟与会话中登录用户的标识（未登录为空串）；页面本身不输出内容，应答由处理类写出
    /// </summary>
    public class AbstractSubPage : Page
    {
        public HISDataObj HISDataObj
        {
            get
            {
                // Each read of the property calls GetDateTimeNow again and returns a new object;
                // missing session values become empty strings.
                HISDataObj hisDataObj = new HISDataObj(IXRANOR.ConfigARS.GetDateTimeNow());
                hisDataObj.UserSysId = Session["UserSysId"] as string ?? "";
                hisDataObj.DeptId = Session["DeptId"] as string ?? "";
                hisDataObj.HospitalId = Session["HospitalId"] as string ?? "";
                return hisDataObj;
            }
        }

        protected override void Render(HtmlTextWriter writer)
        {
        }
    }
}

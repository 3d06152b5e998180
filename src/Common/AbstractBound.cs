/*
 * Base for AJAX handlers: takes the page's request context once at construction and records in
 * isCound whether it was obtained.
 */
using ZYUtilTools;

namespace Common
{
    /// <summary>
    /// AJAX处理基类：由页面创建，带上该请求的上下文
    /// </summary>
    public abstract class AbstractBound
    {
        protected HISDataObj hisDataObj;

        /// <summary>能否继续处理：由页面创建并取得请求上下文后为true</summary>
        protected bool isCound;

        protected AbstractBound(AbstractSubPage page)
        {
            hisDataObj = page.HISDataObj;
            isCound = hisDataObj != null;
        }
    }
}

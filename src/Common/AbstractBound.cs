using ZYUtilTools;

namespace Common
{
    /// <summary>
    /// AJAX处理基类：由页面创建，带上该请求的上下文
    /// </summary>
    public abstract class AbstractBound
    {
        protected HISDataObj hisDataObj;

        protected AbstractBound(AbstractSubPage page)
        {
            hisDataObj = page.HISDataObj;
        }
    }
}

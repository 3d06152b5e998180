using System;
using System.Linq;
using ZYUtilTools;

namespace Common
{
    /// <summary>
    /// 业务逻辑基类：请求上下文、事务单元与数据访问实例
    /// </summary>
    public abstract class AbstractBLL
    {
        protected HISDataObj hisDataObj;
        protected ITransfer transfer;

        protected AbstractBLL(HISDataObj hisDataObj)
        {
            this.hisDataObj = hisDataObj;
        }

        protected AbstractBLL(ITransfer transfer, HISDataObj hisDataObj)
        {
            this.transfer = transfer;
            this.hisDataObj = hisDataObj;
        }

        /// <summary>取实现接口T的数据访问类，使用自己的连接</summary>
        protected T GetDALInstance<T>()
        {
            return GetDALInstance<T>(null);
        }

        /// <summary>取实现接口T的数据访问类，命令在给定事务单元上执行</summary>
        protected T GetDALInstance<T>(ITransfer transfer)
        {
            Type type = typeof(T).Assembly.GetTypes().First(t => t.IsClass && !t.IsAbstract && typeof(T).IsAssignableFrom(t));
            return (T)Activator.CreateInstance(type, transfer);
        }
    }
}

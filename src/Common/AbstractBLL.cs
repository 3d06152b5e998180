/*
 * Base for business classes. It holds the request context and an optional transfer unit, and
 * builds data access objects for an interface through ClassBuilder, handing each one the context.
 */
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

        /// <summary>事务单元</summary>
        public ITransfer Transfer
        {
            get { return transfer; }
            set { transfer = value; }
        }

        /// <summary>取实现接口T的数据访问类，使用自己的连接</summary>
        protected T GetDALInstance<T>()
        {
            return GetDALInstance<T>(null);
        }

        /// <summary>取实现接口T的数据访问类，命令在给定事务单元上执行，并带上请求上下文</summary>
        protected T GetDALInstance<T>(ITransfer transfer)
        {
            // The object is cast to ADOFactory.DataBase to set the context, so every
            // implementation must derive from it. The parameterless overload passes null, which
            // gives a per-call connection.
            object dal = ClassBuilder.GetInstance().GetClass<T>(transfer);
            ((ADOFactory.DataBase)dal).HisDataObj = hisDataObj;
            return (T)dal;
        }
    }
}

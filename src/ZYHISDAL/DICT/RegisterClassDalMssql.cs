/*
 * Lists every registration class with its post title and first and second prices, ordered by class
 * ID, through the inherited query helper.
 */
using System.Data;
using ADOFactory;
using ZYUtilTools;

namespace ZYHISDAL.DICT
{
    /// <summary>
    /// 挂号类别
    /// </summary>
    public interface IRegisterClassDAL
    {
        DataSet SelectRegisterClass();
    }

    public class RegisterClassDalMssql : DataBase, IRegisterClassDAL
    {
        public RegisterClassDalMssql(ITransfer transfer)
            : base(transfer)
        { }

        public DataSet SelectRegisterClass()
        {
            return ExecuteDataSet("SELECT REGISTER_CLASS_ID, REGISTER_CLASS_NAME, POST_TITLE_ID, PRICE_FIRST, PRICE_SECOND FROM REGISTER_CLASS ORDER BY REGISTER_CLASS_ID");
        }
    }
}

/*
 * Reads an id, name and input-code list from one dictionary table. The table and its column names
 * are chosen once from HisDictType in the constructor and kept in readonly fields. The query
 * splices those names into its text and passes only the input code as a parameter.
 */
using System.Data;
using ADOFactory;
using ZYUtilTools;

namespace ZYARSDAL.DICT
{
    /// <summary>
    /// HIS字典
    /// </summary>
    public enum HisDictType
    {
        /// <summary>性别：DICT_SEX(SEX_ID, SEX_NAME, INPUT_CODE)</summary>
        STDT_SEX
    }

    /// <summary>
    /// 一个字典表
    /// </summary>
    public interface IDictDAL
    {
        DataSet SelectDictsByInputWithThreeCols(string inputCode);
    }

    public class DictDalMssql : DataBase, IDictDAL
    {
        private readonly string table;
        private readonly string idColumn;
        private readonly string nameColumn;

        public DictDalMssql(ITransfer transfer, HisDictType dictType)
            : base(transfer)
        {
            // Every HisDictType value, STDT_SEX included, reaches the default branch and maps to
            // DICT_SEX.
            switch (dictType)
            {
                default:
                    table = "DICT_SEX";
                    idColumn = "SEX_ID";
                    nameColumn = "SEX_NAME";
                    break;
            }
        }

        /// <summary>ID、名称、输入码三列，输入码以inputCode开头的（空为全部）</summary>
        public DataSet SelectDictsByInputWithThreeCols(string inputCode)
        {
            // Matches input codes that start with inputCode; for example, "NA" matches "NAN". A
            // null or "" value becomes '%', which returns all rows, ordered by the id column.
            return ExecuteDataSet("SELECT " + idColumn + ", " + nameColumn + ", INPUT_CODE FROM " + table + " WHERE INPUT_CODE LIKE CONCAT(IFNULL(@inputCode, ''), '%') ORDER BY " + idColumn,
                "@inputCode", inputCode);
        }
    }
}

/*
 * Runs SQL against MariaDB through MySqlConnector. Each Execute method hands its SQL, its
 * name/value parameter list and a small delegate to Run. Run takes a command from the ITransfer
 * given to the constructor; when there is none, it opens a connection from the "ARS" connection
 * string and disposes it after that one call. HisDataObj is set from outside and read only by
 * derived classes. FromTSql is a standalone text rewrite.
 */
using System;
using System.Configuration;
using System.Data;
using MySqlConnector;
using ZYUtilTools;

namespace ADOFactory
{
    /// <summary>
    /// 数据库访问（MariaDB）：给定事务单元时在其连接与事务上执行，否则使用自己的连接
    /// </summary>
    public class DataBase
    {
        /// <summary>
        /// Null means every call opens and closes its own connection, and so does a unit whose
        /// CreateCommand returns null; otherwise the unit's command, with its connection and
        /// transaction, is used.
        /// </summary>
        private readonly ITransfer transfer;

        public DataBase(ITransfer transfer)
        {
            this.transfer = transfer;
        }

        /// <summary>命令所在的事务单元；null为自己的连接</summary>
        protected ITransfer Transfer
        {
            get { return transfer; }
        }

        /// <summary>请求上下文（登录用户、科室、医院、当前时间）</summary>
        public HISDataObj HisDataObj { get; set; }

        /// <summary>按配置文件中的连接串“ARS”打开连接</summary>
        public static MySqlConnection OpenConnection()
        {
            MySqlConnection connection = new MySqlConnection(ConfigurationManager.ConnectionStrings["ARS"].ConnectionString);
            connection.Open();
            return connection;
        }

        /// <summary>业务层写的T-SQL条件片段改为MariaDB的写法：CONVERT(DATETIME,x)为CAST(x AS DATETIME)</summary>
        public static string FromTSql(string sql)
        {
            // Example: "CONVERT(DATETIME, @d) > X" becomes "CAST(@d AS DATETIME) > X". An argument
            // holding parentheses is left unchanged, and null input gives an empty string.
            return System.Text.RegularExpressions.Regex.Replace(sql ?? "", @"CONVERT\s*\(\s*DATETIME\s*,\s*([^()]+?)\s*\)", "CAST($1 AS DATETIME)", System.Text.RegularExpressions.RegexOptions.IgnoreCase);
        }

        /// <summary>执行查询，返回数据集</summary>
        /// <param name="parameters">参数名与值交替：“@a”, 值, “@b”, 值…</param>
        public DataSet ExecuteDataSet(string sql, params object[] parameters)
        {
            return Run(sql, parameters, command =>
            {
                DataSet ds = new DataSet();
                // The adapter adds one table per result set, so a batch of several SELECTs yields
                // Tables[0], Tables[1] and so on.
                new MySqlDataAdapter((MySqlCommand)command).Fill(ds);
                return ds;
            });
        }

        /// <summary>执行命令，返回受影响的行数</summary>
        public int ExecuteNonQuery(string sql, params object[] parameters)
        {
            return Run(sql, parameters, command => command.ExecuteNonQuery());
        }

        /// <summary>执行查询，返回第一行第一列（无结果为null）</summary>
        public object ExecuteScalar(string sql, params object[] parameters)
        {
            return Run(sql, parameters, command =>
            {
                object value = command.ExecuteScalar();
                // Both "no row" and a NULL cell come back as null, which the existence checks in
                // derived classes test with != null.
                return value == DBNull.Value ? null : value;
            });
        }

        /// <summary>交换表中两行（按键列）的排序号ORDER_NO；两行都在时为true</summary>
        protected bool SwapOrderNo(string table, string key, string id1, string id2)
        {
            // The derived table reads both ORDER_NO values before the update, so each row takes
            // the other's: 3 and 5 become 5 and 3. The same id passed twice matches one row and
            // gives false.
            return ExecuteNonQuery("UPDATE " + table + " T JOIN (SELECT (SELECT ORDER_NO FROM " + table + " WHERE " + key + "=@id1) O1, (SELECT ORDER_NO FROM " + table + " WHERE " + key + "=@id2) O2) X"
                + " SET T.ORDER_NO=IF(T." + key + "=@id1, X.O2, X.O1) WHERE T." + key + " IN (@id1, @id2)", "@id1", id1, "@id2", id2) > 1;
        }

        private T Run<T>(string sql, object[] parameters, Func<IDbCommand, T> work)
        {
            IDbCommand command = transfer == null ? null : transfer.CreateCommand();
            MySqlConnection own = command == null ? OpenConnection() : null;
            try
            {
                if (own != null)
                {
                    command = own.CreateCommand();
                }
                command.CommandText = sql;
                // Values are read as pairs; a trailing name without a value is ignored, and a null
                // value is sent as DBNull.
                for (int i = 0; i + 1 < parameters.Length; i += 2)
                {
                    command.Parameters.Add(new MySqlParameter((string)parameters[i], parameters[i + 1] ?? DBNull.Value));
                }
                return work(command);
            }
            finally
            {
                // Only a connection opened here is disposed; a transfer unit's connection stays
                // with the unit.
                if (own != null)
                {
                    own.Dispose();
                }
            }
        }
    }
}

/*
 * Lets several data-access calls share one MySQL connection and transaction. The first
 * CreateCommand opens the connection through ADOFactory and begins the transaction, and later
 * calls reuse both. Committing with ExecuteAll or TryCommitTran, or calling RollbackTran, disposes
 * the connection and marks the unit finished. After that, CreateCommand returns null, so one
 * Transfer serves one transaction only.
 */
using System;
using System.Data;
using MySqlConnector;

namespace ZYUtilTools
{
    /// <summary>
    /// 事务单元：数据访问类在同一连接与事务上执行命令
    /// </summary>
    public interface ITransfer
    {
        /// <summary>在事务的连接上创建命令（首次使用时打开连接并开始事务）；事务提交或回滚之后为null</summary>
        IDbCommand CreateCommand();

        /// <summary>提交事务，成功返回true</summary>
        bool ExecuteAll();

        /// <summary>提交事务</summary>
        void TryCommitTran();

        /// <summary>回滚事务</summary>
        void RollbackTran();
    }

    public class Transfer : ITransfer
    {
        private MySqlConnection connection;
        private MySqlTransaction transaction;
        /// <summary>
        /// Set by Close and never cleared.
        /// </summary>
        private bool finished;

        public IDbCommand CreateCommand()
        {
            if (finished)
            {
                return null;
            }
            if (transaction == null)
            {
                connection = ADOFactory.DataBase.OpenConnection();
                transaction = connection.BeginTransaction();
            }
            return new MySqlCommand { Connection = connection, Transaction = transaction };
        }

        public bool ExecuteAll()
        {
            try
            {
                // With no command ever created there is nothing to commit, yet the unit still
                // closes and reports true.
                if (transaction != null)
                {
                    transaction.Commit();
                }
                Close();
                return true;
            }
            catch (Exception)
            {
                // A commit that throws is rolled back and reported as false rather than raised to
                // the caller.
                RollbackTran();
                return false;
            }
        }

        public void TryCommitTran()
        {
            ExecuteAll();
        }

        public void RollbackTran()
        {
            try
            {
                if (transaction != null)
                {
                    transaction.Rollback();
                }
            }
            catch (Exception)
            {
            }
            // Rollback errors are swallowed above so that Close still runs and the connection is
            // released.
            Close();
        }

        private void Close()
        {
            finished = true;
            if (connection != null)
            {
                connection.Dispose();
            }
            connection = null;
            transaction = null;
        }
    }
}

/*
 * Hands out increasing sequence numbers, kept separately for each name in the SERIAL table, in one
 * database round trip.
 */
using System;
using ADOFactory;
using ZYUtilTools;

namespace ZYARSDAL.COMM
{
    /// <summary>
    /// 流水号
    /// </summary>
    public interface ICreateSerial
    {
        decimal GetNewSerial(string serialName);
    }

    public class CreateSerialDalMssql : DataBase, ICreateSerial
    {
        public CreateSerialDalMssql(ITransfer transfer)
            : base(transfer)
        { }

        /// <summary>取下一个流水号（按名称各自递增，从1开始）</summary>
        public decimal GetNewSerial(string serialName)
        {
            // The first call for a name inserts 1; each later call adds 1. LAST_INSERT_ID(expr)
            // saves the value for this connection, so the trailing SELECT returns it. For example,
            // a stored 7 yields 8.
            return Convert.ToDecimal(ExecuteScalar("INSERT INTO SERIAL(SERIAL_NAME, SERIAL_VALUE) VALUES(@name, LAST_INSERT_ID(1))"
                + " ON DUPLICATE KEY UPDATE SERIAL_VALUE=LAST_INSERT_ID(SERIAL_VALUE + 1); SELECT LAST_INSERT_ID()", "@name", serialName));
        }
    }
}

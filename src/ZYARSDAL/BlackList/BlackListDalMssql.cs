/*
 * Maintains two blacklists. BLACK_LIST holds general limits described by type, item and way, with
 * who created or invalidated them and when. APPOINTMENT_BLACKLIST holds appointment bans keyed by
 * ID number, phone or card number, each with an end date. Entries in both are normally retired by
 * setting an invalid flag, which keeps the row. Only BLACK_LIST also offers a hard delete. The
 * read queries build on the shared SELECT prefixes and append their own WHERE and ORDER BY text.
 */
using System.Data;
using ADOFactory;
using Model;
using Model.BlackList;
using ZYUtilTools;

namespace ZYARSDAL.BlackList
{
    /// <summary>
    /// 黑名单与预约挂号黑名单
    /// </summary>
    public interface IBlackListDAL
    {
        DataSet SelectBlackList();

        DataSet SelBlackListByLimitItemAndInvalid(string limitItem, int invalid);

        bool AddBlackList(BlackLists model);

        bool UpdateBlackList(BlackLists model);

        bool DeleteBLackList(int autoId);

        bool InvalidBlackList(BlackLists model);

        DataSet GetAppointmentBlacklist(string idNumber, string phone, string cardId);

        DataSet GetAppointmentBlacklistById(decimal autoId);

        DataSet GetAppointmentBlacklistByInfo(AppointmentBlacklist model);

        bool InsertAppointmentBlacklist(AppointmentBlacklist model);

        bool UpdateAppointmentBlacklist(AppointmentBlacklist model);

        bool InvalidAppointmentBlacklist(decimal autoId);
    }

    public class BlackListDalMssql : DataBase, IBlackListDAL
    {
        /// <summary>
        /// The text appended to this prefix must start with a space, because the prefix ends at the
        /// table name.
        /// </summary>
        private const string BlackListColumns = "SELECT AUTO_ID, LIMIT_TYPE, LIMIT_ITEM, LIMIT_WAY, FLAG_INVALID, CREATE_TIME, CREATE_OPERATOR, INVALID_TIME, INVALID_OPERATOR FROM BLACK_LIST";
        /// <summary>
        /// END_DATE comes back as a 'yyyy-mm-dd' string, not a date, in every appointment-blacklist
        /// read.
        /// </summary>
        private const string AppointmentColumns = "SELECT AUTO_ID, IDNUMBER, PHONE, CARD_ID, DATE_FORMAT(END_DATE, '%Y-%m-%d') END_DATE, REGISTER_ID, INVALID FROM APPOINTMENT_BLACKLIST";

        public BlackListDalMssql(ITransfer transfer)
            : base(transfer)
        { }

        public DataSet SelectBlackList()
        {
            return ExecuteDataSet(BlackListColumns + " ORDER BY AUTO_ID");
        }

        public DataSet SelBlackListByLimitItemAndInvalid(string limitItem, int invalid)
        {
            // limitItem is used as a LIKE pattern unchanged, so the caller must supply wildcards
            // itself; without '%' it is an exact match. invalid is compared with FLAG_INVALID,
            // which InvalidBlackList sets to 1.
            return ExecuteDataSet(BlackListColumns + " WHERE LIMIT_ITEM LIKE @limitItem AND FLAG_INVALID=@invalid ORDER BY AUTO_ID", "@limitItem", limitItem, "@invalid", invalid);
        }

        public bool AddBlackList(BlackLists model)
        {
            return ExecuteNonQuery("INSERT INTO BLACK_LIST(LIMIT_TYPE, LIMIT_ITEM, LIMIT_WAY, FLAG_INVALID, CREATE_TIME, CREATE_OPERATOR, INVALID_TIME, INVALID_OPERATOR)"
                + " VALUES(@limitType, @limitItem, @limitWay, @flagInvalid, @createTime, @createOperator, @invalidTime, @invalidOperator)",
                "@limitType", model.LimitType, "@limitItem", model.LimitItem, "@limitWay", model.LimitWay, "@flagInvalid", model.FlagInvalid, "@createTime", model.CreateTime,
                "@createOperator", model.CreateOperator, "@invalidTime", model.InvalidTime, "@invalidOperator", model.InvalidOperator) > 0;
        }

        public bool UpdateBlackList(BlackLists model)
        {
            // CREATE_TIME and INVALID_TIME are left untouched here; only AddBlackList and
            // InvalidBlackList write them.
            return ExecuteNonQuery("UPDATE BLACK_LIST SET LIMIT_TYPE=@limitType, LIMIT_ITEM=@limitItem, LIMIT_WAY=@limitWay, FLAG_INVALID=@flagInvalid,"
                + " CREATE_OPERATOR=@createOperator, INVALID_OPERATOR=@invalidOperator WHERE AUTO_ID=@autoId",
                "@autoId", model.AutoId, "@limitType", model.LimitType, "@limitItem", model.LimitItem, "@limitWay", model.LimitWay, "@flagInvalid", model.FlagInvalid,
                "@createOperator", model.CreateOperator, "@invalidOperator", model.InvalidOperator) > 0;
        }

        public bool DeleteBLackList(int autoId)
        {
            // Removes the row outright, unlike InvalidBlackList, which keeps it and flags it.
            return ExecuteNonQuery("DELETE FROM BLACK_LIST WHERE AUTO_ID=@autoId", "@autoId", autoId) > 0;
        }

        public bool InvalidBlackList(BlackLists model)
        {
            // Sets FLAG_INVALID to 1 and records when and by whom; the other columns stay as they
            // were.
            return ExecuteNonQuery("UPDATE BLACK_LIST SET FLAG_INVALID=1, INVALID_TIME=@invalidTime, INVALID_OPERATOR=@invalidOperator WHERE AUTO_ID=@autoId",
                "@autoId", model.AutoId, "@invalidTime", model.InvalidTime, "@invalidOperator", model.InvalidOperator) > 0;
        }

        /// <summary>有效的预约挂号黑名单，按给出的（非空）身份证号、手机号、卡号筛选</summary>
        public DataSet GetAppointmentBlacklist(string idNumber, string phone, string cardId)
        {
            // Each null or empty argument switches its filter off. For example, idNumber "X" with
            // phone null and cardId "" filters on IDNUMBER only. If all three are empty, every
            // valid row is returned. END_DATE is not checked here, unlike in
            // GetAppointmentBlacklistByInfo.
            return ExecuteDataSet(AppointmentColumns + " WHERE INVALID=0 AND (IFNULL(@idNumber, '')='' OR IDNUMBER=@idNumber) AND (IFNULL(@phone, '')='' OR PHONE=@phone)"
                + " AND (IFNULL(@cardId, '')='' OR CARD_ID=@cardId) ORDER BY AUTO_ID", "@idNumber", idNumber, "@phone", phone, "@cardId", cardId);
        }

        public DataSet GetAppointmentBlacklistById(decimal autoId)
        {
            return ExecuteDataSet(AppointmentColumns + " WHERE AUTO_ID=@autoId", "@autoId", autoId);
        }

        /// <summary>同一人（身份证号、手机号或卡号相同）尚在有效期内的有效黑名单</summary>
        public DataSet GetAppointmentBlacklistByInfo(AppointmentBlacklist model)
        {
            // A match on any one non-empty identifier counts, and empty identifiers are ignored,
            // so a model with all three empty returns no rows. END_DATE>=CURDATE() keeps an entry
            // that ends today.
            return ExecuteDataSet(AppointmentColumns + " WHERE INVALID=0 AND END_DATE>=CURDATE() AND ((IFNULL(@idNumber, '')<>'' AND IDNUMBER=@idNumber)"
                + " OR (IFNULL(@phone, '')<>'' AND PHONE=@phone) OR (IFNULL(@cardId, '')<>'' AND CARD_ID=@cardId))",
                "@idNumber", model.IDNumber, "@phone", model.Phone, "@cardId", model.CardId);
        }

        public bool InsertAppointmentBlacklist(AppointmentBlacklist model)
        {
            // INVALID always starts at 0 and CREATE_TIME comes from the server clock. EndDate.Date
            // drops the time of day.
            return ExecuteNonQuery("INSERT INTO APPOINTMENT_BLACKLIST(IDNUMBER, PHONE, CARD_ID, END_DATE, REGISTER_ID, INVALID, CREATE_TIME) VALUES(@idNumber, @phone, @cardId, @endDate, @registerId, 0, NOW())",
                "@idNumber", model.IDNumber, "@phone", model.Phone, "@cardId", model.CardId, "@endDate", model.EndDate.Date, "@registerId", model.RegisterId) > 0;
        }

        public bool UpdateAppointmentBlacklist(AppointmentBlacklist model)
        {
            // REGISTER_ID and INVALID are not changed by this update.
            return ExecuteNonQuery("UPDATE APPOINTMENT_BLACKLIST SET IDNUMBER=@idNumber, PHONE=@phone, CARD_ID=@cardId, END_DATE=@endDate WHERE AUTO_ID=@autoId",
                "@autoId", model.AutoId, "@idNumber", model.IDNumber, "@phone", model.Phone, "@cardId", model.CardId, "@endDate", model.EndDate.Date) > 0;
        }

        public bool InvalidAppointmentBlacklist(decimal autoId)
        {
            // The row stays in the table, but the INVALID=0 condition in both lookup queries no
            // longer returns it.
            return ExecuteNonQuery("UPDATE APPOINTMENT_BLACKLIST SET INVALID=1 WHERE AUTO_ID=@autoId", "@autoId", autoId) > 0;
        }
    }
}

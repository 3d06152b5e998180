/*
 * Stores patient registrations for appointments in two tables, one for patients booking without a
 * card and one for patients with a card. It reads back the latest no-card registration for an ID
 * number and counts the appointment time points that are switched on. Each class passes its
 * ITransfer to the DataBase base and then runs parameterized SQL through ExecuteNonQuery or
 * ExecuteDataSet. The insert methods report success when more than zero rows are affected.
 */
using System.Data;
using ADOFactory;
using Model.AppointmentRegister;
using ZYUtilTools;

namespace ZYARSDAL.ARS
{
    /// <summary>
    /// 无卡预约的患者
    /// </summary>
    public interface IRegisterWithNoCard
    {
        /// <summary>
        /// The interface exposes only this lookup, so InsertRegisterNoCard can be called only
        /// through the concrete class.
        /// </summary>
        DataSet SelectRegisterInfoByIdNumber(string idNumber);
    }

    public class RegisterWithNoCardDalMssql : DataBase, IRegisterWithNoCard
    {
        public RegisterWithNoCardDalMssql(ITransfer transfer)
            : base(transfer)
        { }

        /// <summary>
        /// Maps RegisterInfo properties to columns by position: IdCard goes to IDNUMBER,
        /// RegisterCardId to CARD_ID and RegisterPro to PROVINCE. Returns true when at least one
        /// row is inserted.
        /// </summary>
        public bool InsertRegisterNoCard(RegisterInfo model)
        {
            return ExecuteNonQuery("INSERT INTO REGISTER_NO_CARD(REGISTER_ID, IDNUMBER, CARD_ID, REGISTER_NAME, SEX, BIRTHDAY, PROVINCE, HOME_ADDRESS, UNIT, MOBILE, HOME_PHONE)"
                + " VALUES(@registerId, @idNumber, @cardId, @name, @sex, @birthday, @province, @address, @unit, @mobile, @homePhone)",
                "@registerId", model.RegisterId, "@idNumber", model.IdCard, "@cardId", model.RegisterCardId, "@name", model.RegisterName, "@sex", model.RegisterSex,
                "@birthday", model.RegisterBirth, "@province", model.RegisterPro, "@address", model.RegisterAddress, "@unit", model.RegisterUnit,
                "@mobile", model.RegisterMobile, "@homePhone", model.RegisterHomePhone) > 0;
        }

        /// <summary>该身份证号最近一次无卡预约登记的信息</summary>
        public DataSet SelectRegisterInfoByIdNumber(string idNumber)
        {
            // ORDER BY REGISTER_ID DESC with LIMIT 1 keeps only the highest registration id. If
            // one ID number was registered with ids 5 and 9, the row with 9 comes back. An unknown
            // ID number gives a table with no rows.
            return ExecuteDataSet("SELECT IDNUMBER, REGISTER_NAME, SEX, BIRTHDAY, HOME_ADDRESS, MOBILE FROM REGISTER_NO_CARD WHERE IDNUMBER=@idNumber ORDER BY REGISTER_ID DESC LIMIT 1",
                "@idNumber", idNumber);
        }
    }

    /// <summary>
    /// 有卡预约的患者
    /// </summary>
    public class RegisterWithCardDalMssql : DataBase
    {
        public RegisterWithCardDalMssql(ITransfer transfer)
            : base(transfer)
        { }

        public bool InsertPatInfo(RegisterInfo model)
        {
            // APPOINTER_PHONE takes AppointorMobile and falls back to RegisterMobile when that is
            // null or empty. For example, AppointorMobile "" stores the patient's own mobile.
            return ExecuteNonQuery("INSERT INTO REGISTER_BOOK_ARS(REGISTER_ID, OUT_PAT_ID, CARD_ID, OUT_PAT_NAME, IDNUMBER, SEX, APPOINTER_PHONE)"
                + " VALUES(@registerId, @outPatId, @cardId, @name, @idNumber, @sex, @phone)",
                "@registerId", model.RegisterId, "@outPatId", model.OutPatId, "@cardId", model.RegisterCardId, "@name", model.RegisterName, "@idNumber", model.IdCard,
                "@sex", model.RegisterSex, "@phone", string.IsNullOrEmpty(model.AppointorMobile) ? model.RegisterMobile : model.AppointorMobile) > 0;
        }
    }

    /// <summary>
    /// 号源时间点数
    /// </summary>
    public interface ITimeInfo
    {
        DataTable SelCountByTime(string sqlWhereCondition);
    }

    public class TimeInfoDalMssql : DataBase, ITimeInfo
    {
        public TimeInfoDalMssql(ITransfer transfer)
            : base(transfer)
        { }

        /// <summary>开放的时间点数MAX_COUNT，条件片段如“ AND TIME_DIAN&lt;='12:00' ”</summary>
        public DataTable SelCountByTime(string sqlWhereCondition)
        {
            // sqlWhereCondition is appended verbatim after the ON_OR_OFF filter, so it must be
            // empty or begin with a space and AND. The count query always yields one row, and only
            // Tables[0] is returned.
            return ExecuteDataSet("SELECT COUNT(*) MAX_COUNT FROM APPOINTMENT_TIME WHERE ON_OR_OFF='1'" + sqlWhereCondition).Tables[0];
        }
    }
}

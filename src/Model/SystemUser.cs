/*
 * System user as returned by ISystemUserDAL: ids and code, name, department, hospital and whether
 * the account is invalid.
 */
namespace Model
{
    /// <summary>
    /// 系统用户
    /// </summary>
    public class SystemUser
    {
        public string UserSysId { get; set; }

        public string UserId { get; set; }

        public string UserCode { get; set; }

        public string UserName { get; set; }

        public string DeptId { get; set; }

        public string HospitalId { get; set; }

        public bool IsInvalid { get; set; }
    }
}

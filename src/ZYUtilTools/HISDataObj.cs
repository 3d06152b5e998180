/*
 * Carries the current time and the logged-in user, department and hospital for one request. The
 * parameterless constructor leaves DateTimeNow at DateTime.MinValue.
 */
using System;

namespace ZYUtilTools
{
    /// <summary>
    /// 请求上下文：当前时间（数据库时钟）与登录用户、科室、医院
    /// </summary>
    public class HISDataObj
    {
        public HISDataObj()
        { }

        public HISDataObj(DateTime dateTimeNow)
        {
            DateTimeNow = dateTimeNow;
        }

        public DateTime DateTimeNow { get; set; }

        public string UserSysId { get; set; }

        public string DeptId { get; set; }

        public string HospitalId { get; set; }
    }
}

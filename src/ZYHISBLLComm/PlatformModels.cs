/*
 * Plain data holders for the regional appointment platform: the login account, the login result
 * carrying the session license, a list of appointments, and a list of doctors with their source
 * counts. The two list wrappers pair a success flag and memo with a count and an infoList that
 * starts empty, so a caller can add items without a null check. Nothing ties count to the list
 * size, so whoever fills a wrapper sets both. Apart from the integer counts and the lists, every
 * field is a string, including dates, states and scores.
 */
using System.Collections.Generic;

namespace ZYHISBLLComm
{
    /// <summary>
    /// 区域预约平台的登录帐户：机构代码、帐户类型、帐户、密码、扩展参数
    /// </summary>
    public class HosUserInfo
    {
        /// <summary>
        /// The login fields stay null until set; only loginParam has a default.
        /// </summary>
        public string loginJgdm { get; set; }

        public string loginZhlx { get; set; }

        public string loginZhm { get; set; }

        public string loginMm { get; set; }

        /// <summary>
        /// Starts as an empty string rather than null, so an unset parameter still has a non-null
        /// value.
        /// </summary>
        public string loginParam { get; set; } = "";
    }

    /// <summary>
    /// 平台登录结果：license为会话密钥，空表示尚未登录
    /// </summary>
    public class LoginResultInfo
    {
        public string isSuccess { get; set; }

        public string memo { get; set; }

        public string license { get; set; } = "";
    }

    /// <summary>
    /// 平台的预约列表
    /// </summary>
    public class AppointmentInfos
    {
        public string isSuccess { get; set; }

        public string memo { get; set; }

        public int count { get; set; }

        public List<AppointmentInfo> infoList { get; set; } = new List<AppointmentInfo>();
    }

    /// <summary>
    /// 平台的一条预约
    /// </summary>
    public class AppointmentInfo
    {
        /// <summary>
        /// Identifiers such as appointmentId, hosId, deptId and docId are strings, so no numeric
        /// format is assumed.
        /// </summary>
        public string appointmentId { get; set; }

        public string hosId { get; set; }

        public string cycleId { get; set; }

        public string registerClassId { get; set; }

        public string appointmentType { get; set; }

        public string deptId { get; set; }

        public string deptName { get; set; }

        public string subjectId { get; set; }

        public string subjectName { get; set; }

        public string docId { get; set; }

        public string docName { get; set; }

        /// <summary>
        /// The date and the start and end times are kept as unparsed text.
        /// </summary>
        public string appointmentDate { get; set; }

        public string startTime { get; set; }

        public string endTime { get; set; }

        public string registerPayWithUnit { get; set; }

        public string memo { get; set; }

        public string appointerName { get; set; }

        public string sex { get; set; }

        public string birth { get; set; }

        public string cardId { get; set; }

        public string cardType { get; set; }

        public string certificateType { get; set; }

        public string certificateNo { get; set; }

        public string tel { get; set; }

        public string phone { get; set; }

        public string appointmentSource { get; set; }

        public string appointmentState { get; set; }

        public string paySource { get; set; }

        public string schedulingState { get; set; }

        public string performanceState { get; set; }

        public string evaluationState { get; set; }

        public string ServerEvaluationScore { get; set; }

        public string qualityEvaluationScore { get; set; }

        public string ethicsEvaluationScore { get; set; }

        public string allEvaluationScore { get; set; }

        public string evaluationMemo { get; set; }
    }

    /// <summary>
    /// 平台的医生与排班列表
    /// </summary>
    public class DocInfoAndSchedulingInfos
    {
        public string isSuccess { get; set; }

        public string memo { get; set; }

        public int count { get; set; }

        public List<DocInfoAndSchedulingInfo> infoList { get; set; } = new List<DocInfoAndSchedulingInfo>();
    }

    /// <summary>
    /// 平台的一位医生及其号源数
    /// </summary>
    public class DocInfoAndSchedulingInfo
    {
        public string hosId { get; set; }

        public string userSysId { get; set; }

        public string name { get; set; }

        public string sex { get; set; }

        public string birth { get; set; }

        public string certificateType { get; set; }

        public string certificateNo { get; set; }

        public string deptId { get; set; }

        public string becomeDocYear { get; set; }

        public string position { get; set; }

        public string postTitle { get; set; }

        public string postTitleName { get; set; }

        public string education { get; set; }

        public string degree { get; set; }

        public string tel { get; set; }

        public string specialty { get; set; }

        public string introduction { get; set; }

        /// <summary>
        /// These totals are text, unlike the integer count on the wrapper, so they must be parsed
        /// before any arithmetic.
        /// </summary>
        public string totleNum { get; set; }

        public string registerNum { get; set; }
    }
}

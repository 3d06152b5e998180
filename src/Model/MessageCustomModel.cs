/*
 * Department message template, keyed by DeptId in the insert and update statements.
 */
namespace Model
{
    /// <summary>
    /// 科室短信模板：CONTENT以|分隔，字段名OutPatName、Sex、DeptName、OutCardNo、DocName、AppointTime替换为值
    /// </summary>
    public class MessageCustomModel
    {
        public string DeptId { get; set; }

        public string Content { get; set; }

        public bool Invalid { get; set; }
    }
}

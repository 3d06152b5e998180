namespace IXRANOR
{
    /// <summary>
    /// DocScheduleFactory工厂类。
    /// </summary>
    public class DocScheduleFactory
    {
        /// <summary>
        /// 初始化一个新的工厂类的实例。
        /// </summary>
        public DocScheduleFactory()
        { }

        /// <summary>
        /// 获取医院医生排班信息管理实例
        /// </summary>
        /// <returns>医院医生排班信息管理实际</returns>
        public static DocSchedule GetDocScheduleInstanceByType()
        {
            // Always returns DocScheduleHis; no other type is chosen here.
            return new DocScheduleHis();
        }

    }
}

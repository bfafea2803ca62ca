using System.Collections.Generic;

namespace Pelrovel.Business
{
    /// <summary>
    /// 与Json数据格式对应
    /// </summary>
    public class PartUser
    {
        /// <summary>
        /// 用户昵称
        /// </summary>
        public string nickname { get; set; }
        /// <summary>
        /// 用户性别
        ///male 男
        ///女 female
        /// </summary>
        public string gender { get; set; }
        /// <summary>
        /// 用户的usn
        /// </summary>
        public long usn { get; set; }
        /// <summary>
        /// 工作时间开始
        /// </summary>
        public string working_start_time { get; set; }
        /// <summary>
        /// 工作时间结束
        /// </summary>
        public string working_end_time { get; set; }
        /// <summary>
        /// 午休时间开始
        /// </summary>
        public string lunch_break_start_time { get; set; }
        /// <summary>
        /// 午休时间结束
        /// </summary>
        public string lunch_break_end_time { get; set; }
        /// <summary>
        /// 制定计划时间
        /// </summary>
        public List<string> daily_planning_times { get; set; }
        /// <summary>
        /// 每日回顾时间
        /// </summary>
        public List<string> daily_review_times { get; set; }

        /// <summary>
        /// 日计划通知，只有是个bool变量
        /// </summary>
        public bool remind_daily_plan { get; set; }
        /// <summary>
        /// 日回顾通知，只是个bool变量
        /// </summary>
        public bool remind_daily_review { get; set; }
        /// <summary>
        /// bool变量
        /// 周末提醒
        /// </summary>
        public bool plan_review_remind_on_weekends { get; set; }
        /// <summary>
        /// 生日
        /// </summary>
        public long birthday { get; set; }
        /// <summary>
        /// 日期格式
        /// </summary>
        public string date_format { get; set; }

        /// <summary>
        /// 12小时   或  24小时
        /// 都已数字类型传入
        /// </summary>
        public int time_format { get; set; }

    }



    /// <summary>
    /// 时间戳类型
    /// 为后续更新预留字段
    /// </summary>
    public class Timestamp
    {
        /// <summary>
        /// 时间戳
        /// </summary>
        public long timestamp { get; set; }
        public string uuid { get; set; }
        public long usn { get; set; }
    }
    public class TimestampForTask : Timestamp
    {
        public string repeat_no { get; set; }
    }
}

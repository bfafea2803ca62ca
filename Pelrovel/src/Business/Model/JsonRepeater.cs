using System.Collections.Generic;

namespace Pelrovel.Business.Model
{
    /// <summary>
    /// 专为Json格式数据转换
    /// </summary>
    public class JsonRepeater
    {
        /// <summary>
        /// 格式
        /// daily  / weekly / monthly / yearly
        /// </summary>
        public string mode { get; set; }
        /// <summary>
        /// 每天
        /// </summary>
        public mode_daily daily { get; set; }
        /// <summary>
        /// 每周
        /// </summary>
        public mode_weekly weekly { get; set; }
        /// <summary>
        /// 每月
        /// </summary>
        public mode_monthly monthly { get; set; }
        /// <summary>
        /// 每年
        /// </summary>
        public mode_yearly yearly { get; set; }
        /// <summary>
        /// 在间隔时间后结束
        /// </summary>
        public long? ends_on { get; set; }
    }
    /// <summary>
    /// 每天 类
    /// </summary>
    public class mode_daily
    {
        /// <summary>
        /// 循环
        /// </summary>
        public int cycle { get; set; }
    }
    /// <summary>
    /// 每周  类
    /// </summary>
    public class mode_weekly
    {
        /// <summary>
        /// 循环
        /// </summary>
        public int cycle { get; set; }
        /// <summary>
        /// examp 1，3，5
        /// 每周的第几天
        /// </summary>
        public List<int> days { get; set; }
    }

    /// <summary>
    /// 每月 类
    /// </summary>
    public class mode_monthly
    {
        /// <summary>
        /// 循环
        /// </summary>
        public int cycle { get; set; }

        public weekly week { get; set; }
        /// <summary>
        /// 日期
        /// </summary>
        public date date { get; set; }
    }
    /// <summary>
    /// 每周 类
    /// </summary>
    public class weekly
    {
        /// <summary>
        /// 每月 的 第几周
        /// </summary>
        public int? week_of_month { get; set; }
        /// <summary>
        /// 周几
        /// </summary>
        public int? day_of_week { get; set; }
    }
    /// <summary>
    /// 日期 类
    /// </summary>
    public class date
    {
        /// <summary>
        /// 每月 几号
        /// </summary>
        public int? day_of_month { get; set; }
    }
    /// <summary>
    /// 每年 类
    /// </summary>
    public class mode_yearly
    {
        /// <summary>
        /// 循环
        /// </summary>
        public int cycle { get; set; }
        /// <summary>
        /// 几月
        /// </summary>
        public int month { get; set; }
        /// <summary>
        /// 几号
        /// </summary>
        public int day_of_month { get; set; }
    }
}

/*
 * Holds the fixed keys the advanced filter uses for options, time ranges, include or exclude,
 * grouping and sorting, each paired with an array of language-file keys used for display.
 */
using System.Linq;

namespace Pelrovel.DataAccess.Common
{    
    public static class AdvancedFilterCommonData
    {
        /// <summary>
        /// Options and Options_Language line up by index: position 6 is tag and Advanced_Tag, and
        /// position 8 is to and Advanced_To. Add or reorder entries in both arrays together.
        /// </summary>
        public static string[] Options = { "status", "priority", "startTime", "deadline", "context", "project", "tag", "from","to" };

        /// <summary>
        /// Index-aligned with FinderTime_Language; the last entry, n:m, pairs with
        /// Advanced_AnyDayFromNowOn.
        /// </summary>
        public static string[] finderTime = { "today", "tomorrow", "this_week", "next_week", "this_workday", "next_workday", "this_month", "next_month", "n:m" };

        public static string[] InExclude = { "include", "exclude" };

        /// <summary>
        /// InExclude, Groupby, orderby and orderby2 pair by index with InOrExclude_Language,
        /// GroupOptions_Language, OrderOptions_language and Order2Options_language; Groupby
        /// position 0 is none.
        /// </summary>
        public static string[] Groupby = { "none", "starttime", "deadline", "priority", "project", "context"};

        public static string[] orderby = { "starttime", "deadline", "priority" };

        public static string[] orderby2 = { "asc", "desc" };


        #region"语言文件配置"

        /// <summary>
        /// 语言文件存储Options
        /// </summary>
        public static string[] Options_Language = { "Advanced_Status", "Advanced_Priority", "Advanced_StartTime", "Advanced_Deadline", "Advanced_Context", "Advanced_Project", "Advanced_Tag", "Advanced_From" ,"Advanced_To" };

        /// <summary>
        /// 语言文件存储InOrExclude
        /// </summary>
        public static string[] InOrExclude_Language = { "Advanced_Include", "Advanced_Exclude" };

        /// <summary>
        /// 语言文件存储FinderTime
        /// </summary>
        public static string[] FinderTime_Language = { "Advanced_Today", "Advanced_Tomorrow", "Advanced_ThisWeek", "Advanced_NextWeek", "Advanced_ThisWorkweek", "Advanced_NextWorkweek", "Advanced_ThisMonth", "Advanced_NextMonth", "Advanced_AnyDayFromNowOn" };

        /// <summary>
        /// 语言文件存储GroupOptions
        /// </summary>
        public static string[] GroupOptions_Language = { "Advanced_None", "Advanced_GroupBy_StartTime", "Advanced_GroupBy_Deadline", "Advanced_GroupBy_Priority", "Advanced_GroupBy_Project", "Advanced_GroupBy_Context"};

        /// <summary>
        /// 语言文件存储OrderOptions
        /// </summary>
        public static string[] OrderOptions_language = { "Advanced_SortBy_StartTime", "Advanced_SortBy_Deadline", "Advanced_SortBy_Priority" };

        /// <summary>
        /// 语言文件存储OrderOptions2
        /// </summary>
        public static string[] Order2Options_language = { "Advanced_SortBy_ASC", "Advanced_SortBy_DESC" };


        #endregion
    }
}

/*
 * Converts daily reviews between the web API's JSON shape and the local DailyReview entity.
 * ToDailyReview maps the incoming scalar fields onto a new entity. Bluid goes the other way and
 * also rebuilds the review's task list from the shared in-memory cache in
 * MainViewModel.PelrovelCache. That list joins the tasks completed on the review's date with
 * active, non-repeating planned tasks that start before the next day. ConvertToDate turns the
 * numeric date string into the DateTime both filters compare against.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Pelrovel.DataAccess.Util;
using Pelrovel.im.ViewModel;
using Pelrovel.DataAccess;

namespace Pelrovel.Business.Model
{
    /// <summary>
    /// 专为Json格式数据转换
    /// </summary>
    public class JsonDailyReview
    {
        /// <summary>
        /// 值 
        /// </summary>
        public long usn { get; set; }
        /// <summary>
        /// 唯一标识
        /// </summary>
        public string uuid { get; set; }
        /// <summary>
        /// 日期
        /// </summary>
        public string date { get; set; }
        /// <summary>
        /// 回顾  的 备注
        /// </summary>
        public string notes { get; set; }
        /// <summary>
        /// 今天的工作状态 
        /// </summary>
        public int rate { get; set; }
        /// <summary>
        /// 今天涉及的 任务的列表
        /// </summary>
        public List<JsonTaskforReview> task_review_info { get; set; }
        /// <summary>
        /// 创建时间
        /// </summary>
        public long created { get; set; }
        /// <summary>
        /// 更新时间
        /// </summary>
        public long updated { get; set; }
        /// <summary>
        /// 转换为 dataacess 类
        /// </summary>
        public DailyReview ToDailyReview()
        {
            // Each call gets a fresh local Id, so converting the same JSON twice yields two
            // distinct entities; usn and task_review_info are not carried into the entity.
            return new DailyReview
            {
                Id = Guid.NewGuid(),
                UUID = this.uuid,
                Date = this.date,
                Notes = this.notes,
                Rate = this.rate,
                Created = this.created,
                Updated = this.updated
            };

        }

        static Func<Task, long> atm;
        /// <summary>
        /// 将 task 对象 转换为 webapi的 sample对象
        /// </summary>
        /// <param name="dailyReview"></param>
        /// <returns></returns>
        public static JsonDailyReview Bluid(DailyReview dailyReview)
        {
            JsonDailyReview jdr = new JsonDailyReview();
            jdr.uuid = dailyReview.UUID;
            jdr.date = dailyReview.Date;
            jdr.notes = dailyReview.Notes;
            jdr.rate = dailyReview.Rate;
            jdr.created = dailyReview.Created;
            jdr.updated = dailyReview.Updated;
            jdr.usn = dailyReview.Usn;
            // For a usable date this is midnight of the review day, so reviewDate.AddDays(1) below
            // is midnight of the next day, the cut-off for StartAt.
            DateTime reviewDate = ConvertToDate(jdr.date);
            long startOfTomorrowMills = DateUtils.TotalMilliseconds(reviewDate.AddDays(1d));

            // Keeps tasks whose completion time falls on the review date, ordered so the earliest
            // completion comes first.
            List<Task> allCompletedTasks = MainViewModel.PelrovelCache.AllCompletedTasks
                .Where(t => DateUtils.ConvertToDateTime(t.CompletedAt).Date == reviewDate)
                .OrderBy(p => p.CompletedAt)
                .ToList();
            // Planned, active, non-repeating tasks of data type task whose StartAt in milliseconds
            // is below the next day's midnight, whatever day they started.
            List<Task> unfinishedTasks = MainViewModel.PelrovelCache.AllLivedTasks
                .Where(task => "plan".Equals(task.Attribute) && task.Actived && task.DataType.Equals("task")
                    && task.RepeatMode == null && task.StartAt < startOfTomorrowMills)
                .ToList();

            // The planned tasks go after the completed ones, so the list reads completed tasks in
            // completion order, then planned tasks in cache order.
            allCompletedTasks.AddRange(unfinishedTasks);

            jdr.task_review_info = new List<JsonTaskforReview>();

            // Each task is reduced to its uuid, repeat number, timestamps and times; title and
            // notes are not sent.
            allCompletedTasks.ForEach(t =>
            {
                JsonTaskforReview itfr = new JsonTaskforReview();
                itfr.uuid = t.UUID;
                itfr.repeat_no = t.RepeatNo;
                itfr.completed = t.CompletedAt;
                itfr.trashed = t.TrashedAt;
                itfr.deleted = t.DeletedAt;
                itfr.spent_time = t.SpentTime;
                itfr.archived = t.ArchivedAt;
                itfr.estimated_time = t.EstimatedTime;
                jdr.task_review_info.Add(itfr);
            });

            return jdr;
        }

        /// <summary>
        /// Reads the string as an integer of the form yyyyMMdd: dividing by 10000 leaves the year,
        /// the remainder's hundreds give the month and the last two digits the day. A null string
        /// converts to 0, whose year 0 makes the DateTime constructor throw. That case, non-numeric
        /// text and digits forming no valid date all land in the catch, which returns the current
        /// local time.
        /// </summary>
        private static DateTime ConvertToDate(string datetime)
        {
            try
            {
                int dt = Convert.ToInt32(datetime);
                int year = dt / 10000;
                int month = (dt % 10000) / 100;
                int day = dt % 100;
                return new DateTime(year, month, day);
            }
            catch
            {
                return DateTime.Now;
            }
        }
    }

    /// <summary>
    /// 回顾中 任务的信息
    /// </summary>
    public class JsonTaskforReview
    {
        public string uuid { get; set; }
        public string repeat_no { get; set; }
        public long? completed { get; set; }
        public long? trashed { get; set; }
        public long? archived { get; set; }
        public long? deleted { get; set; }
        public int? spent_time { get; set; }
        public int? estimated_time { get; set; }
    }
}

/*
 * Carries projects between the web API's JSON form and the local Task entity, which stores a
 * project as a Task whose DataType is project. Build flattens a Task into JSON, and ToProject
 * rebuilds a Task from it. Both rename fields the same way on the way through: Title to name, Note
 * to notes, ContextId to context, GoalId to goal, CreateAt to created. The two methods mirror each
 * other except for the local Id, which only ToProject sets, to a new value.
 */
using System;
using System.Linq;
using Pelrovel.DataAccess;
using Pelrovel.DataAccess.Util;
using System.Windows;

namespace Pelrovel.Business.Model
{
    public class JsonProject
    {
        public string uuid { get; set; }
        public long usn { get; set; }
        public string name { get; set; }
        public string notes { get; set; }
        /// <summary>
        /// 状态
        /// 1   未完成
        /// 2   完成
        /// 3   中止
        /// </summary>
        public string status { get; set; }
        /// <summary>
        /// 开始时间
        /// </summary>
        public long start_at { get; set; }
        /// <summary>
        /// 结束时间
        /// </summary>
        public long end_at { get; set; }
        /// <summary>
        /// 项目类型
        /// </summary>
        public string context { get; set; }
        public string goal { get; set; }
        /// <summary>
        /// 分组
        /// </summary>
        public string group_by { get; set; }
        /// <summary>
        /// 自 任务名称
        /// </summary>
        public string from_task { get; set; }
        /// <summary>
        /// 为空
        /// </summary>
        public string repeat_no { get; set; }
        /// <summary>
        /// 是否 激活通知
        /// </summary>
        public bool active_notice { get; set; }
        /// <summary>
        /// The timestamps are plain long values, copied unchanged both ways, so 0 passes through
        /// like any other value.
        /// </summary>
        public long created { get; set; }
        public long deleted { get; set; }
        public long updated { get; set; }
        public long archived { get; set; }
        public long completed { get; set; }
        /// <summary>
        /// 项目序号
        /// </summary>
        public long pos { get; set; }
        public long trashed { get; set; }
        public string datatype { get; set; }

        /// <summary>
        /// 将 task 对象 转换为 webapi的 sample对象
        /// </summary>
        /// <param name="p"></param>
        /// <returns></returns>
        public static JsonProject Build(Pelrovel.DataAccess.Task p)
        {
            // datatype is set to project whatever the Task's own DataType holds, so any Task
            // passed here is sent as a project.
            return new JsonProject
            {
                uuid = p.UUID,
                name = p.Title,
                notes = p.Note,
                status = p.Status,
                start_at = p.StartAt,
                end_at = p.EndAt,
                context = p.ContextId,
                goal = p.GoalId,
                group_by = p.GroupBy,
                from_task = p.FromTask,
                repeat_no = p.RepeatNo,
                active_notice = p.ActiveNotice,
                created = p.CreateAt,
                deleted = p.DeletedAt,
                updated = p.UpdatedAt,
                archived = p.ArchivedAt,
                completed = p.CompletedAt,
                pos = p.Pos,
                trashed = p.TrashedAt,
                datatype = DataType.project.ToString(),
                usn = p.USN,
            };
        }

        /// <summary>
        /// 将WEBAPI  里的  project对象 转换为 Pelrovel.im  里  project对象
        /// </summary>
        /// <returns></returns>
        public Task ToProject()
        {
            // The Task gets a newly generated local Guid on every call; uuid is the only field
            // tying it to the server record.
            Task p = Task.CreateTask(Guid.NewGuid());
            p.UUID = this.uuid;
            p.Title = this.name;
            p.Note = this.notes;
            p.Status = this.status;
            p.StartAt = this.start_at;
            p.EndAt = this.end_at;
            p.ContextId = this.context;
            p.GoalId = this.goal;
            p.GroupBy = this.group_by;
            p.FromTask = this.from_task;
            p.RepeatNo = this.repeat_no;
            p.ActiveNotice = this.active_notice;
            p.CreateAt = this.created;
            p.DeletedAt = this.deleted;
            p.UpdatedAt = this.updated;
            p.ArchivedAt = this.archived;
            p.CompletedAt = this.completed;
            p.Pos = this.pos;
            p.TrashedAt = this.trashed;
            // DataType is forced to project, matching what Build sends, so a round trip through
            // JSON keeps the record a project.
            p.DataType = DataType.project.ToString();
            p.USN = this.usn;
            return p;
        }
    }

}

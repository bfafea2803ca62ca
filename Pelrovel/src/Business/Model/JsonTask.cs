/*
 * A task as the sync server sends and takes it (projects have JsonProject). Build maps a stored
 * Task, with the tags, reminders and assignments the caller loaded into it, and its repeat columns
 * as a JsonRepeater; ToTask maps it back into a new Task. Id, Invented and the three counts are not
 * sent: the counts follow from the lists.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Pelrovel.DataAccess;

namespace Pelrovel.Business.Model
{
    /// <summary>
    /// Property names are the server's JSON keys, read and written by name, so renaming one changes
    /// the wire format. Api compares updated with the local UpdatedAt to decide whether a
    /// downloaded task replaces the stored one.
    /// </summary>
    public class JsonTask
    {
        public string uuid { get; set; }
        /// <summary>
        /// The server's sequence number for this task; it is copied to and from Task.USN unchanged.
        /// </summary>
        public long usn { get; set; }
        public string title { get; set; }
        public string notes { get; set; }
        public string status { get; set; }
        /// <summary>
        /// inbox / plan / next / noplan / waiting
        /// </summary>
        public string attribute { get; set; }
        public int priority { get; set; }
        public bool all_day { get; set; }
        public bool actived { get; set; }
        public bool active_notice { get; set; }
        public bool now { get; set; }
        public long start_at { get; set; }
        public long end_at { get; set; }
        /// <summary>
        /// uuid of the context
        /// </summary>
        public string context { get; set; }
        /// <summary>
        /// uuid of the project
        /// </summary>
        public string project { get; set; }
        /// <summary>
        /// uuid of the goal
        /// </summary>
        public string goal { get; set; }
        public string group_by { get; set; }
        public string from_task { get; set; }
        public string from_subtask { get; set; }
        /// <summary>
        /// Together with uuid, this identifies one task row. Api looks tasks up by both values, and
        /// ToTask ties each reminder and assignment to both.
        /// </summary>
        public string repeat_no { get; set; }
        /// <summary>
        /// null when the task does not repeat
        /// </summary>
        public JsonRepeater repeater { get; set; }
        public int estimated_time { get; set; }
        public int spent_time { get; set; }
        public string owner { get; set; }
        public string sender { get; set; }
        public string sender_email { get; set; }
        /// <summary>
        /// Unlike the other timestamps, this one may be null, and null passes through unchanged in
        /// both directions.
        /// </summary>
        public long? sent_at { get; set; }
        public string sent_origin { get; set; }
        public string forwarded_by { get; set; }
        public string assignment_attribute { get; set; }
        public string assignment_auto_complete { get; set; }
        /// <summary>
        /// Holds tag names only. Build copies TagList as it is, so a task whose TagList was never
        /// filled sends null.
        /// </summary>
        public List<string> tags { get; set; }
        public List<JsonReminder> reminders { get; set; }
        public List<JsonAssignment> assignments { get; set; }
        public long created { get; set; }
        public long deleted { get; set; }
        /// <summary>
        /// SaveDownloadedTask keeps the local task only when its UpdatedAt is strictly greater; on
        /// equal values the server's copy is stored.
        /// </summary>
        public long updated { get; set; }
        public long archived { get; set; }
        public long completed { get; set; }
        public long trashed { get; set; }
        public long hidden { get; set; }
        public long pos { get; set; }
        /// <summary>
        /// Holds a DataType name, "task" or "project"; ToTask uses "task" when this is missing.
        /// </summary>
        public string datatype { get; set; }

        /// <summary>
        /// Maps a task to the server's form.
        /// </summary>
        public static JsonTask Build(Task t)
        {
            // Reminders and assignments send only their content fields. Their own keys, TaskUuid
            // and RepeatNo are left out because the task's uuid and repeat_no carry them. A null
            // list stays null rather than becoming empty.
            return new JsonTask
            {
                uuid = t.UUID,
                usn = t.USN,
                title = t.Title,
                notes = t.Note,
                status = t.Status,
                attribute = t.Attribute,
                priority = t.Priority,
                all_day = t.AllDay,
                actived = t.Actived,
                active_notice = t.ActiveNotice,
                now = t.Now,
                start_at = t.StartAt,
                end_at = t.EndAt,
                context = t.ContextId,
                project = t.ProjectId,
                goal = t.GoalId,
                group_by = t.GroupBy,
                from_task = t.FromTask,
                from_subtask = t.FromSubtask,
                repeat_no = t.RepeatNo,
                repeater = BuildRepeater(t),
                estimated_time = t.EstimatedTime,
                spent_time = t.SpentTime,
                owner = t.Owner,
                sender = t.Sender,
                sender_email = t.SenderEmail,
                sent_at = t.SentAt,
                sent_origin = t.SentOrigin,
                forwarded_by = t.ForwardedBy,
                assignment_attribute = t.AssignmentAttribute,
                assignment_auto_complete = t.AssignmentAutoComplete,
                tags = t.TagList,
                reminders = t.Reminders == null ? null : t.Reminders.Select(r => new JsonReminder
                {
                    mode = r.Mode,
                    time = r.Time,
                    view = r.View,
                    sent = r.Sent
                }).ToList(),
                assignments = t.AssignmentItems == null ? null : t.AssignmentItems.Select(a => new JsonAssignment
                {
                    email = a.Email,
                    contact_email = a.ContactEmail,
                    user_id = a.UserId
                }).ToList(),
                created = t.CreateAt,
                deleted = t.DeletedAt,
                updated = t.UpdatedAt,
                archived = t.ArchivedAt,
                completed = t.CompletedAt,
                trashed = t.TrashedAt,
                hidden = t.HiddenAt,
                pos = t.Pos,
                datatype = t.DataType
            };
        }

        /// <summary>
        /// Maps the server's task to a new Task (new Id) with its tags, reminders and assignments.
        /// </summary>
        public Task ToTask()
        {
            // The new Guid is a fresh local key. When a stored task is being updated,
            // SaveDownloadedTask replaces it with the stored row's Id.
            Task t = Task.CreateTask(Guid.NewGuid());
            t.UUID = this.uuid;
            t.USN = this.usn;
            t.Title = this.title;
            t.Note = this.notes;
            t.Status = this.status;
            t.Attribute = this.attribute;
            t.Priority = this.priority;
            t.AllDay = this.all_day;
            t.Actived = this.actived;
            t.ActiveNotice = this.active_notice;
            t.Now = this.now;
            t.StartAt = this.start_at;
            t.EndAt = this.end_at;
            t.ContextId = this.context;
            t.ProjectId = this.project;
            t.GoalId = this.goal;
            t.GroupBy = this.group_by;
            t.FromTask = this.from_task;
            t.FromSubtask = this.from_subtask;
            t.RepeatNo = this.repeat_no;
            // ApplyRepeater clears the repeat columns before filling them, so a task without a
            // repeater ends up with none.
            ApplyRepeater(t, this.repeater);
            t.EstimatedTime = this.estimated_time;
            t.SpentTime = this.spent_time;
            t.Owner = this.owner;
            t.Sender = this.sender;
            t.SenderEmail = this.sender_email;
            t.SentAt = this.sent_at;
            t.SentOrigin = this.sent_origin;
            t.ForwardedBy = this.forwarded_by;
            t.AssignmentAttribute = this.assignment_attribute;
            t.AssignmentAutoComplete = this.assignment_auto_complete;
            t.TagList = this.tags;
            // Each count follows from its list: tags ["a","b"] give TagCount 2, and a null list
            // gives 0.
            t.TagCount = this.tags == null ? 0 : this.tags.Count;
            t.Reminders = this.reminders == null ? null : this.reminders.Select(r =>
            {
                // Each reminder gets its own new key and is linked to the task through the uuid
                // and repeat_no pair, not through Id.
                TReminder reminder = TReminder.CreateTReminder(Guid.NewGuid());
                reminder.TaskUuid = this.uuid;
                reminder.RepeatNo = this.repeat_no;
                reminder.Mode = r.mode;
                reminder.Time = r.time;
                reminder.View = r.view;
                reminder.Sent = r.sent;
                return reminder;
            }).ToList();
            t.ReminderCount = this.reminders == null ? 0 : this.reminders.Count;
            t.AssignmentItems = this.assignments == null ? null : this.assignments.Select(a =>
            {
                TAssignmentItem item = TAssignmentItem.CreateTAssignmentItem(Guid.NewGuid());
                item.TaskUuid = this.uuid;
                item.RepeatNo = this.repeat_no;
                item.Email = a.email;
                item.ContactEmail = a.contact_email;
                item.UserId = a.user_id;
                return item;
            }).ToList();
            t.AssignmentCount = this.assignments == null ? 0 : this.assignments.Count;
            t.CreateAt = this.created;
            t.DeletedAt = this.deleted;
            t.UpdatedAt = this.updated;
            t.ArchivedAt = this.archived;
            t.CompletedAt = this.completed;
            t.TrashedAt = this.trashed;
            t.HiddenAt = this.hidden;
            t.Pos = this.pos;
            t.DataType = this.datatype ?? DataType.task.ToString();
            return t;
        }

        /// <summary>
        /// The repeat columns as written by the repeat dialog: RepeatMode daily / weekly / monthly /
        /// yearly with RepeatCycle; weekly keeps its week days (0 = Sunday) in RepeatDay as "1,3,5";
        /// monthly keeps either the day of the month in RepeatDate or the week of the month in
        /// RepeatWeek with its week day in RepeatDay; yearly keeps the month (0-based, as stored) in
        /// RepeatMonth and the day in RepeatDate; RepeatEndsOn 0 means no end.
        /// </summary>
        private static JsonRepeater BuildRepeater(Task t)
        {
            // No mode means the task does not repeat, and the repeater is sent as null.
            if (string.IsNullOrWhiteSpace(t.RepeatMode))
            {
                return null;
            }
            // An end of 0 is sent as a missing ends_on, and ApplyRepeater turns a missing value
            // back into 0.
            var repeater = new JsonRepeater
            {
                mode = t.RepeatMode,
                ends_on = t.RepeatEndsOn == 0 ? (long?)null : t.RepeatEndsOn
            };
            // Only the sub-object matching the mode is filled. An unknown mode sends just mode and
            // ends_on.
            switch (t.RepeatMode)
            {
                case "daily":
                    repeater.daily = new mode_daily { cycle = t.RepeatCycle };
                    break;
                case "weekly":
                    repeater.weekly = new mode_weekly
                    {
                        cycle = t.RepeatCycle,
                        days = string.IsNullOrWhiteSpace(t.RepeatDay)
                            ? new List<int>()
                            : t.RepeatDay.Split(',').Select(d => int.Parse(d.Trim())).ToList()
                    };
                    break;
                case "monthly":
                    repeater.monthly = new mode_monthly { cycle = t.RepeatCycle };
                    // A non-blank RepeatWeek selects the week-of-month form. Otherwise the
                    // day-of-month form is used, with day_of_month null when RepeatDate does not
                    // parse.
                    if (!string.IsNullOrWhiteSpace(t.RepeatWeek))
                    {
                        repeater.monthly.week = new weekly
                        {
                            week_of_month = ToInt(t.RepeatWeek),
                            day_of_week = ToInt(t.RepeatDay)
                        };
                    }
                    else
                    {
                        repeater.monthly.date = new date { day_of_month = ToInt(t.RepeatDate) };
                    }
                    break;
                case "yearly":
                    // Month and day are plain ints, so unparsable or empty text is sent as 0.
                    repeater.yearly = new mode_yearly
                    {
                        cycle = t.RepeatCycle,
                        month = ToInt(t.RepeatMonth) ?? 0,
                        day_of_month = ToInt(t.RepeatDate) ?? 0
                    };
                    break;
            }
            return repeater;
        }

        private static void ApplyRepeater(Task t, JsonRepeater repeater)
        {
            t.RepeatMode = null;
            t.RepeatDay = null;
            t.RepeatWeek = null;
            t.RepeatDate = null;
            t.RepeatMonth = null;
            t.RepeatEndsOn = 0;
            if (repeater == null || string.IsNullOrWhiteSpace(repeater.mode))
            {
                return;
            }
            t.RepeatMode = repeater.mode;
            t.RepeatEndsOn = repeater.ends_on ?? 0;
            // The branch is chosen by which sub-object is present, checked in the order daily,
            // weekly, monthly, yearly, and not by mode.
            if (repeater.daily != null)
            {
                t.RepeatCycle = repeater.daily.cycle;
            }
            else if (repeater.weekly != null)
            {
                t.RepeatCycle = repeater.weekly.cycle;
                // This reverses BuildRepeater's parse: [1,3,5] is stored as "1,3,5", and null days
                // are stored as null.
                t.RepeatDay = repeater.weekly.days == null ? null : string.Join(",", repeater.weekly.days);
            }
            else if (repeater.monthly != null)
            {
                t.RepeatCycle = repeater.monthly.cycle;
                // When the server sends both forms, the week form wins and RepeatDate stays null.
                if (repeater.monthly.week != null)
                {
                    t.RepeatWeek = ToText(repeater.monthly.week.week_of_month);
                    t.RepeatDay = ToText(repeater.monthly.week.day_of_week);
                }
                else if (repeater.monthly.date != null)
                {
                    t.RepeatDate = ToText(repeater.monthly.date.day_of_month);
                }
            }
            else if (repeater.yearly != null)
            {
                t.RepeatCycle = repeater.yearly.cycle;
                // These values are plain ints, so they are always written, with 0 as "0".
                t.RepeatMonth = repeater.yearly.month.ToString();
                t.RepeatDate = repeater.yearly.day_of_month.ToString();
            }
        }

        /// <summary>
        /// TryParse never throws: "12" gives 12, while null, "" or "x" give null.
        /// </summary>
        private static int? ToInt(string text)
        {
            int value;
            return int.TryParse(text, out value) ? value : (int?)null;
        }

        /// <summary>
        /// Null stays null, and 7 becomes "7", so an empty JSON field leaves its column empty.
        /// </summary>
        private static string ToText(int? value)
        {
            return value.HasValue ? value.Value.ToString() : null;
        }
    }

    /// <summary>
    /// A reminder of a task
    /// </summary>
    public class JsonReminder
    {
        /// <summary>
        /// as TReminder.Mode
        /// </summary>
        public string mode { get; set; }
        public long time { get; set; }
        /// <summary>
        /// absolute or relative
        /// </summary>
        public string view { get; set; }
        /// <summary>
        /// Copied to and from TReminder.Sent unchanged.
        /// </summary>
        public bool sent { get; set; }
    }

    /// <summary>
    /// A person a task is assigned to
    /// </summary>
    public class JsonAssignment
    {
        public string email { get; set; }
        public string contact_email { get; set; }
        /// <summary>
        /// Copied to and from TAssignmentItem.UserId unchanged, and may be null.
        /// </summary>
        public string user_id { get; set; }
    }
}

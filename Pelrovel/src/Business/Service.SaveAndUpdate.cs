/*
 * Writes tasks, projects, contexts, goals, guides, boxes, subtasks, tags, daily reviews and the
 * user, plus a few lookups those writes use. New rows are added with AddObject; changed rows that
 * arrive from outside a context are attached and marked Modified, so SaveChanges writes every
 * column. Updating a task or project replaces its assignment items, tags and reminders:
 * ClearRemindersAndTagsAndAssignment deletes the old rows through separate contexts that commit at
 * once, then the rows carried on the entity are staged and saved with it. Most writes also log an
 * op entry unless isDownload is set; single-item paths commit that entry on its own, while the
 * list and guide paths stage it in the same SaveChanges.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Objects;
using System.Linq;
using System.Text.RegularExpressions;
using Pelrovel.DataAccess;
using Pelrovel.DataAccess.Util;
using NLog;

namespace Pelrovel.Business
{
    public partial class Service
    {

        /// <summary>
        /// Every task whose ProjectId equals uuid, in any state, including trashed, deleted and
        /// completed ones.
        /// </summary>
        public static List<Task> GetTasksByProject(string uuid)
        {
            using (var db = CreateDb())
            {
                return db.Task.Where(t => t.ProjectId == uuid).ToList();
            }

        }

        /// <summary>
        /// Only excludes tasks with a nonzero TrashedAt; deleted or completed tasks stay in.
        /// </summary>
        public static List<Task> GetUnTasksByProject(string uuid)
        {
            using (var db = CreateDb())
            {
                return db.Task.Where(t => t.ProjectId == uuid && t.TrashedAt == 0).ToList();
            }

        }

        public static List<Task> GetTasksByContext(string uuid)
        {
            using (var db = CreateDb())
            {
                return db.Task.Where(t => t.ContextId == uuid).ToList();
            }
        }

        public static List<Task> GetTaskByGoal(string uuid)
        {
            using (var db = CreateDb())
            {
                return db.Task.Where(t => t.GoalId == uuid).ToList();
            }
        }

        /// <summary>
        /// Returns the first context with this UUID, tracked by db so callers can change it and
        /// save it there, or null when absent.
        /// </summary>
        private static TContext LoadContextByUUID(string uuid, RalviniaEntity db)
        {
            return (from c in db.TContext
                    where c.UUID == uuid
                    select c).FirstOrDefault();
        }

        /// <summary>
        /// Searches only the list from GetProjects, so trashed, deleted, completed or archived
        /// projects give null, as do unknown UUIDs. UUID is never null in that list because
        /// GetAllLiveProjects filters it out, so Equals can be called on it; the comparison is
        /// ordinal and case-sensitive.
        /// </summary>
        public static string GetProjectNameByUUID(string uuid)
        {
            var projects = GetProjects();
            foreach (var item in projects)
            {
                if (item.UUID.Equals(uuid))
                {
                    return item.Title;
                }
            }
            return null;
        }



        /// <summary>
        /// This and the two lookups below each wrap a private Load helper in a short-lived context;
        /// a null repeatNo selects rows whose RepeatNo is NULL.
        /// </summary>
        public static List<TTag> GetTagsByTask(string uuid, string repeatNo)
        {
            using (var db = CreateDb())
            {
                return LoadTagsByUUID(uuid, repeatNo, db);
            }
        }

        public static List<TReminder> GetRemindersByTask(string uuid, string repeatNo)
        {
            using (var db = CreateDb())
            {
                return LoadReminderByTask(uuid, repeatNo, db);
            }
        }

        public static List<TAssignmentItem> GetAssignmentItemsByTask(string uuid, string repeatNo)
        {
            using (var db = CreateDb())
            {
                return LoadAssignmentItemsByTask(uuid, repeatNo, db);
            }
        }

        /// <summary>
        /// Reads the ordered UUID list kept in the NowIndex column of the box whose Type is
        /// "doitnow". A missing box, or an index that is null or only whitespace, gives an empty
        /// list.
        /// </summary>
        public static List<string> GetPelrovelNowTaskNUUIDs()
        {
            using (var db = CreateDb())
            {
                var box = LoadPelrovelNowBox(db);
                if (box != null)
                {
                    var idx = box.NowIndex;
                    if (!string.IsNullOrWhiteSpace(idx))
                    {
                        // A comma has no special meaning in a regular expression, so this splits
                        // on each comma exactly as a string split would and keeps empty pieces:
                        // "a,,b" gives "a", "" and "b".
                        var taskNUUIdsRegx = Regex.Split(idx, ",");
                        return taskNUUIdsRegx.ToList();
                    }
                }
            }

            return new List<String>();
        }

        private static Box LoadPelrovelNowBox(RalviniaEntity db)
        {
            return (from b in db.Box
                    where b.Type == "doitnow"
                    select b).FirstOrDefault();
        }

        /// <summary>
        /// Each call opens and commits its own context, in the order assignment items, tags,
        /// reminders; when this returns, all three kinds of row are already deleted in the
        /// database.
        /// </summary>
        public static void ClearRemindersAndTagsAndAssignment(String uuid, string repeatNo)
        {
            ClearTAssignmentItemForTask(uuid, repeatNo);
            ClearTagForTask(uuid, repeatNo);
            ClearRemindersForTask(uuid, repeatNo);
        }

        // only keep today tasks
        public static void ClearRepeatTask(String uuid)
        {
            using (CreateDb())
            {
                // GetRepeatTasks returns only rows with a non-empty RepeatNo. Each one whose
                // StartAt, converted by DateUtils, does not fall on today is destroyed by Id
                // through DestroyTask, with one context and one commit per task.
                var tasks = GetRepeatTasks(uuid);
                foreach (var each in from each in tasks
                                     let date = DateUtils.IsToday(DateUtils.ConvertToDateTime(each.StartAt))
                                     where !date
                                     select each)
                {
                    DestroyTask(each.Id);
                }
            }
        }

        /// <summary>
        /// Stages a copy of each assignment item on db, each with a fresh Guid key, without saving.
        /// TaskUuid and RepeatNo are copied from each source item rather than taken from the task,
        /// so they must already be set on the items.
        /// </summary>
        private static void SaveAssignmentItems(Task item, RalviniaEntity db)
        {
            if (item.AssignmentItems != null)
            {
                foreach (var t in item.AssignmentItems)
                {
                    var taskTagItem = TAssignmentItem.CreateTAssignmentItem(Guid.NewGuid());
                    taskTagItem.ContactEmail = t.ContactEmail;
                    taskTagItem.TaskUuid = t.TaskUuid;
                    taskTagItem.RepeatNo = t.RepeatNo;
                    taskTagItem.Email = t.Email;
                    taskTagItem.UserId = t.UserId;
                    db.TAssignmentItem.AddObject(taskTagItem);
                }
            }
        }

        /// <summary>
        /// Creates one TTag row per name in TagList, keyed by a new Guid and linked to the task
        /// through its UUID and RepeatNo; nothing is saved here.
        /// </summary>
        private static void SaveTags(Task item, RalviniaEntity db)
        {
            if (item.TagList != null)
            {
                foreach (var t in item.TagList)
                {
                    var taskTagItem = TTag.CreateTTag(Guid.NewGuid());
                    taskTagItem.Name = t;
                    taskTagItem.TaskUuid = item.UUID;
                    taskTagItem.RepeatNo = item.RepeatNo;
                    db.TTag.AddObject(taskTagItem);
                }
            }
        }

        /// <summary>
        /// Copies each reminder into a new row with a fresh Guid. As with assignment items,
        /// TaskUuid and RepeatNo come from the reminder itself.
        /// </summary>
        private static void SaveReminders(Task item, RalviniaEntity db)
        {
            if (item.Reminders != null)
            {
                foreach (var t in item.Reminders)
                {
                    var reminderItem = TReminder.CreateTReminder(Guid.NewGuid());
                    reminderItem.Mode = t.Mode;
                    reminderItem.RepeatNo = t.RepeatNo;
                    reminderItem.Sent = t.Sent;
                    reminderItem.TaskUuid = t.TaskUuid;
                    reminderItem.Time = t.Time;
                    reminderItem.View = t.View;
                    db.TReminder.AddObject(reminderItem);
                }
            }
        }

        /// <summary>
        /// Only stages rows on db, and a null collection is skipped; the caller's SaveChanges
        /// commits them together with the task.
        /// </summary>
        public static void SaveTagsAndRemindersAndAssignments(Task item, RalviniaEntity db)
        {
            SaveAssignmentItems(item, db);
            SaveTags(item, db);
            SaveReminders(item, db);
        }




        /// <summary>
        /// Inverse of GetPelrovelNowTaskNUUIDs: the list is stored joined by commas, so x and y
        /// become "x,y" and read back as the same two entries. An empty list is stored as an empty
        /// string and reads back as an empty list. If the doitnow box is missing, nothing is saved
        /// or logged.
        /// </summary>
        public static void UpdatePelrovelNow(List<string> nuuids)
        {
            using (var db = CreateDb())
            {
                var box = LoadPelrovelNowBox(db);
                if (box == null)
                {
                    return;
                }
                box.NowIndex = string.Join(",", nuuids);
                db.SaveChanges();
                // The box is tracked, so SaveChanges detects the NowIndex change without
                // ChangeObjectState; the update entry is logged after the commit.
                OpLogBox(box.UUID, OpType.update);
            }
        }

        public static void SaveNewContext(TContext item, bool isDownload)
        {
            using (var db = CreateDb())
            {
                // UpdatedAt is stamped even for downloaded contexts; the create entry is written
                // only for local ones, after the row is committed.
                item.UpdatedAt = DateUtils.Now();
                db.TContext.AddObject(item);
                db.SaveChanges();
                if (!isDownload)
                {
                    OpLogContext(item.UUID, OpType.create);
                }
            }
        }

        public static void UpdateContext(string uuid, string name)
        {
            using (var db = CreateDb())
            {
                // The context entity is loaded through this db, so SaveChanges picks up its
                // tracked changes directly; the update is always logged.
                var tContext = LoadContextByUUID(uuid, db);
                tContext.Name = name;
                tContext.UpdatedAt = DateUtils.Now();
                db.SaveChanges();
                OpLogContext(tContext.UUID, OpType.update);
            }
        }

        public static void UpdateContext(TContext item, bool isDownload)
        {
            using (var db = CreateDb())
            {
                item.UpdatedAt = DateUtils.Now();
                // Attaching a detached entity and marking it Modified makes SaveChanges update
                // every column, so every field of item must hold the value wanted in the row, not
                // only the changed ones.
                db.TContext.Attach(item);
                db.ObjectStateManager.ChangeObjectState(item, EntityState.Modified);
                db.SaveChanges();
                if (!isDownload)
                {
                    OpLogContext(item.UUID, OpType.update);
                }
            }
        }

        public static void UpdateTask(Task item, bool isDownload)
        {
            using (var db = CreateDb())
            {
                // UpdatedAt is overwritten with the current time even when isDownload is set.
                item.UpdatedAt = DateUtils.Now();
                db.Task.Attach(item);
                db.ObjectStateManager.ChangeObjectState(item, EntityState.Modified);
                // The old child rows are deleted and committed through other contexts before this
                // SaveChanges. The rows staged next, taken from the lists carried on item, then
                // replace them in the same commit as the task.
                ClearRemindersAndTagsAndAssignment(item.UUID, item.RepeatNo);
                SaveTagsAndRemindersAndAssignments(item, db);
                db.SaveChanges();
            }

            // The op log entry and the TaskChangedMessage, broadcast on the MVVM Light default
            // messenger, happen only for local changes, after the context is disposed.
            if (!isDownload)
            {
                OpLogTask(item.UUID, item.RepeatNo, OpType.update);
                GalaSoft.MvvmLight.Messaging.Messenger.Default.Send(new Pelrovel.im.Application.Messages.TaskChangedMessage()
                {
                    task = item
                });
            }
        }

        public static void UpdateDailyReview(DailyReview review, bool isDownload)
        {
            using (var db = CreateDb())
            {
                // Daily reviews and goals stamp Updated rather than UpdatedAt; the whole row is
                // written, as with tasks.
                review.Updated = DateUtils.Now();
                db.DailyReview.Attach(review);
                db.ObjectStateManager.ChangeObjectState(review, EntityState.Modified);
                db.SaveChanges();
            }

            if (!isDownload)
            {
                OpLogDailyReview(review.UUID, OpType.update);
            }
        }

        public static void UpdateGoal(Goal item, bool isDownload)
        {
            using (var db = CreateDb())
            {
                item.Updated = DateUtils.Now();
                db.Goal.Attach(item);
                db.ObjectStateManager.ChangeObjectState(item, EntityState.Modified);
                db.SaveChanges();
            }

            if (!isDownload)
            {
                OpLogGoal(item.UUID, OpType.update);
            }
        }

        /// <summary>
        /// Same steps as UpdateTask, including the child-row replacement, but for a project row; it
        /// logs a project entry and sends no message.
        /// </summary>
        public static void UpdateProject(Task item, bool isDownload)
        {
            using (var db = CreateDb())
            {
                item.UpdatedAt = DateUtils.Now();
                db.Task.Attach(item);
                db.ObjectStateManager.ChangeObjectState(item, EntityState.Modified);
                ClearRemindersAndTagsAndAssignment(item.UUID, item.RepeatNo);
                SaveTagsAndRemindersAndAssignments(item, db);
                db.SaveChanges();
            }

            if (!isDownload)
            {
                OpLogProject(item.UUID, OpType.update);
            }
        }

        /// <summary>
        /// Batch form of UpdateTask: all tasks, their new child rows and, when not downloading,
        /// their op log entries go out in one SaveChanges. The per-task clears still commit one by
        /// one through their own contexts as the loop runs. No TaskChangedMessage is sent, and an
        /// empty list saves nothing.
        /// </summary>
        public static void UpdateTask(List<Task> items, bool isDownload)
        {
            using (var db = CreateDb())
            {
                var oplogs = new List<OpLog>();
                foreach (var task in items)
                {
                    task.UpdatedAt = DateUtils.Now();
                    db.Task.Attach(task);
                    db.ObjectStateManager.ChangeObjectState(task, EntityState.Modified);
                    ClearRemindersAndTagsAndAssignment(task.UUID, task.RepeatNo);
                    SaveTagsAndRemindersAndAssignments(task, db);
                    if (!isDownload)
                    {
                        // Entries are collected and added after the loop, instead of through
                        // OpLogTask, so they commit in the same SaveChanges as the tasks.
                        oplogs.Add(CreateNew(ItemType.task, OpType.update, task.UUID, task.RepeatNo));
                    }
                }


                foreach (var oplog in oplogs)
                {
                    db.OpLog.AddObject(oplog);
                }

                db.SaveChanges();
            }
        }

        public static void UpdateBoxGroupBy(string uuid, string groupBy)
        {
            using (var db = CreateDb())
            {
                // GetBoxByUUID does not use this context, so the box is attached here and marked
                // Modified for the GroupBy change to be written.
                var box = GetBoxByUUID(uuid);
                if (box == null)
                {
                    return;
                }
                box.GroupBy = groupBy;
                db.Box.Attach(box);
                db.ObjectStateManager.ChangeObjectState(box, EntityState.Modified);
                db.SaveChanges();
            }
            // Logged after the context is disposed, and only when the box was found.
            OpLogBox(uuid, OpType.update);
        }

        public static void SaveNewTask(Task item)
        {
            using (var db = CreateDb())
            {
                // Always logs and broadcasts, with no isDownload option; the log entry is
                // committed after the task and its child rows.
                item.UpdatedAt = DateUtils.Now();
                db.Task.AddObject(item);
                SaveTagsAndRemindersAndAssignments(item, db);
                db.SaveChanges();
                OpLogTask(item.UUID, item.RepeatNo, OpType.create);
                GalaSoft.MvvmLight.Messaging.Messenger.Default.Send(new Pelrovel.im.Application.Messages.TaskChangedMessage()
                {
                    task = item
                });
            }
        }

        public static void SaveGuides(List<Guide> guides, long startIndex)
        {
            using (var db = CreateDb())
            {
                // A guide with a blank UUID is treated as new: it gets a new Id, a separate new
                // UUID, the next position, creation times and a create entry in this context. A
                // guide that already has a UUID is inserted as is, with no entry. Example: with
                // startIndex 10 and guides blank, "g", blank, the first and third get Pos 10 and
                // 11, and the second keeps its own Pos.
                guides.ForEach(each =>
                {
                    if (string.IsNullOrWhiteSpace(each.UUID))
                    {
                        each.Id = Guid.NewGuid();
                        each.UUID = Guid.NewGuid().ToString();
                        each.Pos = startIndex++;
                        each.Created = each.Updated = DateUtils.Now();
                        db.OpLog.AddObject(CreateNew(ItemType.guide, OpType.create, each.UUID));
                    }
                    db.Guide.AddObject(each);
                });
                db.SaveChanges();
            }
        }

        public static void UpdateGuides(List<Guide> guides)
        {
            using (var db = CreateDb())
            {
                // Every guide is attached and fully rewritten, and one update entry per guide
                // joins the same SaveChanges.
                guides.ForEach(guide =>
                  {
                      guide.Updated = DateUtils.Now();
                      db.Guide.Attach(guide);
                      db.ObjectStateManager.ChangeObjectState(guide, EntityState.Modified);
                      var oplog = CreateNew(ItemType.guide, OpType.update, guide.UUID);
                      db.OpLog.AddObject(oplog);
                  });

                db.SaveChanges();
            }
        }

        public static void DeleteGuides(List<Guide> guides)
        {
            using (var db = CreateDb())
            {
                guides.ForEach(each =>
                {
                    // Each guide is fetched again by UUID through GetGuideByUUID and attached
                    // here. Setting Deleted to the current time is a soft delete that removes the
                    // guide from GetAllGuides.
                    var item = GetGuideByUUID(each.UUID);
                    item.Deleted = DateUtils.Now();
                    db.Attach(item);
                    db.ObjectStateManager.ChangeObjectState(item, EntityState.Modified);
                    var oplog = CreateNew(ItemType.guide, OpType.delete, item.UUID);
                    db.OpLog.AddObject(oplog);
                });
                db.SaveChanges();
            }
        }

        public static void SaveNewUserBox(Box box)
        {
            using (var db = CreateDb())
            {
                // The create entry is logged after the box is committed.
                db.Box.AddObject(box);
                db.SaveChanges();
                OpLogBox(box.UUID, OpType.create);
            }
        }

        public static void SaveNewSubtask(SubTask subtask)
        {
            using (var db = CreateDb())
            {
                db.SubTask.AddObject(subtask);
                db.SaveChanges();
                // Subtask entries carry Repeat_No as ExtraID.
                OpLogSubtask(subtask.UUID, subtask.Repeat_No, OpType.create);
            }
        }

        public static void UpdateNewUserBox(Box box)
        {
            using (var db = CreateDb())
            {
                // A null box is ignored: nothing is saved or logged.
                if (box != null)
                {
                    db.Box.Attach(box);
                    db.ObjectStateManager.ChangeObjectState(box, EntityState.Modified);
                    db.SaveChanges();
                    OpLogBox(box.UUID, OpType.update);
                }
            }
        }

        public static void TrashUserBox(Box box)
        {
            using (var db = CreateDb())
            {
                // Trashing a box sets DeletedAt rather than a trash column, yet it is logged as a
                // trash operation.
                var item = LoadBoxByUUID(box.UUID, db);
                if (item != null)
                {
                    item.DeletedAt = DateUtils.Now();
                    db.ObjectStateManager.ChangeObjectState(item, EntityState.Modified);
                    db.SaveChanges();
                    OpLogBox(item.UUID, OpType.trash);
                }
            }
        }

        public static void SaveNewProject(Task item, bool isDownload)
        {
            using (var db = CreateDb())
            {
                // For downloaded projects, UpdatedAt keeps its incoming value and nothing is
                // logged. For local ones, the entry is committed through another context before
                // this SaveChanges, so the log row lands first.
                db.Task.AddObject(item);
                if (!isDownload)
                {
                    item.UpdatedAt = DateUtils.Now();
                    OpLogProject(item.UUID, OpType.create);
                }
                db.SaveChanges();
            }
        }

        public static void SaveNewGoal(Goal item, bool isDownload)
        {
            using (var db = CreateDb())
            {
                // Same rules as SaveNewProject, using the goal's Updated column.
                db.Goal.AddObject(item);
                if (!isDownload)
                {
                    item.Updated = DateUtils.Now();
                    OpLogGoal(item.UUID, OpType.create);
                }
                db.SaveChanges();
            }
        }

        public static void SaveNewTag(Tag tag, bool isDownload)
        {
            using (var db = CreateDb())
            {
                // Same rules as SaveNewProject, applied to tags.
                db.Tag.AddObject(tag);
                if (!isDownload)
                {
                    tag.UpdatedAt = DateUtils.Now();
                    OpLogTag(tag.UUID, OpType.create);
                }
                db.SaveChanges();
            }
        }

        public static void DeleteTag(string uuid)
        {
            using (var db = CreateDb())
            {
                // Hard delete through LoadTagByUUID; no op log entry is written, and an unknown
                // UUID does nothing.
                var item = LoadTagByUUID(uuid, db);
                if (item != null)
                {
                    db.DeleteObject(item);
                    db.SaveChanges();
                }
            }
        }

        public static void TrashProject(string uuid)
        {
            using (var db = CreateDb())
            {
                var item = LoadProjectByUUID(uuid, db);
                if (item != null)
                {
                    // Trashing also clears CompletedAt, so the project leaves the completed lists.
                    // After UnTrashProject it reappears as live rather than completed, provided it
                    // is neither deleted nor archived.
                    item.TrashedAt = DateUtils.Now();
                    item.CompletedAt = 0;
                    db.ObjectStateManager.ChangeObjectState(item, EntityState.Modified);
                    db.SaveChanges();
                    OpLogProject(uuid, OpType.trash);
                }
            }
        }

        public static void TranshGoal(string uuid)
        {
            using (var db = CreateDb())
            {
                // Goal counterpart of TrashProject: Trashed gets the current time and Completed is
                // cleared.
                var item = LoadGoalByUUID(uuid, db);
                if (item != null)
                {
                    item.Trashed = DateUtils.Now();
                    item.Completed = 0;
                    db.ObjectStateManager.ChangeObjectState(item, EntityState.Modified);
                    db.SaveChanges();
                    OpLogGoal(uuid, OpType.trash);
                }
            }
        }

        public static void TranshGoals(List<string> uuids)
        {
            using (var db = CreateDb())
            {
                // Each goal's trash entry is committed through OpLogGoal inside the loop, before
                // the single SaveChanges that stores all the goal changes. UUIDs with no matching
                // goal simply drop out of the IN query.
                var items = LoadGoals(uuids, db);
                if (items != null)
                {
                    items.ForEach(item =>
                    {
                        item.Trashed = DateUtils.Now();
                        item.Completed = 0;
                        db.ObjectStateManager.ChangeObjectState(item, EntityState.Modified);
                        OpLogGoal(item.UUID, OpType.trash);
                    });
                    db.SaveChanges();
                }
            }
        }

        public static void UnTrashProject(string uuid)
        {
            using (var db = CreateDb())
            {
                var item = LoadProjectByUUID(uuid, db);
                if (item != null)
                {
                    // Only TrashedAt is reset; the CompletedAt cleared when trashing stays zero.
                    item.TrashedAt = 0;
                    db.ObjectStateManager.ChangeObjectState(item, EntityState.Modified);
                    db.SaveChanges();
                    OpLogProject(uuid, OpType.untrash);
                }
            }
        }

        public static void UnTrashGoal(string uuid)
        {
            using (var db = CreateDb())
            {
                var item = LoadGoalByUUID(uuid, db);
                if (item != null)
                {
                    // Only Trashed is reset; Completed stays at the zero set by trashing.
                    item.Trashed = 0;
                    db.ObjectStateManager.ChangeObjectState(item, EntityState.Modified);
                    db.SaveChanges();
                    OpLogGoal(uuid, OpType.untrash);
                }
            }
        }

        public static void UpdateUser(DUser user)
        {
            using (var db = CreateDb())
            {
                // A null user does nothing; otherwise the whole row is rewritten and logged with
                // an empty ItemID.
                if (user != null)
                {
                    db.DUser.Attach(user);
                    db.ObjectStateManager.ChangeObjectState(user, EntityState.Modified);
                    db.SaveChanges();
                    OpLogUser(OpType.update);
                }
            }
        }

        public static void DestroyProject(string uuid)
        {
            using (var db = CreateDb())
            {
                // Hard delete by UUID with no op log entry, unlike TrashProject; the task's tags,
                // reminders and assignment items are not touched here.
                var item = LoadProjectByUUID(uuid, db);

                if (item != null)
                {
                    db.DeleteObject(item);
                    db.SaveChanges();
                }
            }
        }

        public static void DestroyTask(Guid uuid)
        {
            using (var db = CreateDb())
            {
                // Looks the row up by its Guid Id through LoadTaskById, so one repeat instance can
                // be removed without its siblings; nothing is logged.
                var item = LoadTaskById(uuid, db);

                if (item != null)
                {
                    db.DeleteObject(item);
                    db.SaveChanges();
                }
            }
        }
    }
}

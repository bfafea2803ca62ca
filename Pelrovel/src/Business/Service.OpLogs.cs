/*
 * Records local changes as OpLog rows and reads them back by item type. Also holds helpers for
 * backing up and restoring tasks, comments, daily reviews, contacts and projects. Each entry
 * stores the item type and operation as enum names, the item's UUID and, for tasks and subtasks,
 * the repeat number. SaveNewOpLog writes each entry through a context of its own, so an entry is
 * committed separately from the change it describes. Readers select entries by the ItemType
 * string; UpdateOpLogs rewrites ItemID when an item's UUID changes from a local to a remote one.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Pelrovel.DataAccess;
using NLog;
using Util = Pelrovel.DataAccess.Util;

namespace Pelrovel.Business
{
    /// <summary>
    /// 对 DataAccess 的封装类
    /// 用于对数据库的操作
    /// </summary>
    public partial class Service
    {
        #region context
        /// <summary>
        /// 根据UUID把emcp_context记录删除
        /// </summary>
        /// <param name="uuid">The UUID.</param>
        public static void DestroyContext(string uuid)
        {
            // Hard delete: the row is removed and, unlike DeleteContext, no op log entry is
            // written. An unknown UUID does nothing.
            using (RalviniaEntity db = CreateDb())
            {
                TContext ctx = LoadContextByUUID(uuid, db);
                if (ctx != null)
                {
                    db.DeleteObject(ctx);
                    db.SaveChanges();
                }
            }
        }

        /// <summary>
        /// 根据UUID把emcp_context的DeletedAt字段设置相应的时间
        /// </summary>
        /// <param name="uuid">The UUID.</param>
        public static void DeleteContext(string uuid)
        {
            using (RalviniaEntity db = CreateDb())
            {
                TContext ctx = LoadContextByUUID(uuid, db);
                if (ctx != null)
                {
                    // A nonzero DeletedAt marks the context as deleted while the row stays in the
                    // table.
                    ctx.DeletedAt = Pelrovel.DataAccess.Util.DateUtils.Now();
                    ctx.UpdatedAt = Pelrovel.DataAccess.Util.DateUtils.Now();
                    // The entity is already tracked, so this marks every property modified, and
                    // SaveChanges writes the whole row rather than only the two timestamps.
                    db.ObjectStateManager.ChangeObjectState(ctx, EntityState.Modified);
                    db.SaveChanges();
                    // The log entry is saved through a separate context, after this SaveChanges
                    // has already committed the context change.
                    OpLogContext(uuid, OpType.delete);
                }
            }
        }
        #endregion

        #region agent exception

        /// <summary>
        /// 新增异常信息
        /// </summary>
        public static void SaveNewAgentException(Exception e)
        {
            // Any failure while reporting, including one thrown by CreateAgentException, is
            // swallowed, so the caller never gets an exception from here.
            try
            {
                // When Api.GetApi() returns null, the exception is dropped without being sent.
                if (Api.GetApi() == null)
                {
                    return;
                }
                Api.GetApi().CreateAgentException(e);
            }
            catch
            {
            }
        }
        #endregion

        #region oplog
        /// <summary>
        /// 创建新日志记录
        /// </summary>
        private static OpLog CreateNew(ItemType itemType, OpType opType, string uuid)
        {
            // Each entry gets a fresh Guid as key. ItemType and OpType hold enum member names via
            // ToString; for example, ItemType.task is stored as "task", which is the form
            // GetOpLogsByType queries for.
            return new OpLog
            {
                Id = System.Guid.NewGuid(),
                ItemType = itemType.ToString(),
                OpType = opType.ToString(),
                ItemID = uuid
            };
        }

        /// <summary>
        /// Stores the repeat number as ExtraID, so entries for different repeat instances of one
        /// task stay distinguishable; a null repeatNo leaves ExtraID null.
        /// </summary>
        private static OpLog CreateNew(ItemType itemType, OpType opType, string uuid, string repeatNo)
        {
            OpLog log = CreateNew(itemType, opType, uuid);
            log.ExtraID = repeatNo;
            return log;
        }

        /// <summary>
        /// Logs a task instance by UUID and repeat number; the entry is committed immediately
        /// through SaveNewOpLog.
        /// </summary>
        private static void OpLogTask(string uuid, string repeatNo, OpType opType)
        {
            OpLog log = CreateNew(ItemType.task, opType, uuid, repeatNo);
            SaveNewOpLog(log);
        }

        private static void OpLogDailyReview(string uuid, OpType opType)
        {
            OpLog log = CreateNew(ItemType.dailyreview, opType, uuid);
            SaveNewOpLog(log);
        }

        private static void OpLogProject(string uuid, OpType opType)
        {
            OpLog log = CreateNew(ItemType.project, opType, uuid);
            SaveNewOpLog(log);
        }

        /// <summary>
        /// User entries carry string.Empty as ItemID, so every user entry has the same ItemID.
        /// </summary>
        private static void OpLogUser(OpType opType)
        {
            OpLog log = CreateNew(ItemType.user, opType, string.Empty);
            SaveNewOpLog(log);
        }

        private static void OpLogGoal(string uuid, OpType opType)
        {
            OpLog log = CreateNew(ItemType.goal, opType, uuid);
            SaveNewOpLog(log);
        }

        /// <summary>
        /// Comments are only ever logged as creations.
        /// </summary>
        private static void OpLogComment(string uuid)
        {
            OpLog log = CreateNew(ItemType.comment, OpType.create, uuid);
            SaveNewOpLog(log);
        }

        /// <summary>
        /// Subtasks, like tasks, record their repeat number in ExtraID.
        /// </summary>
        private static void OpLogSubtask(string uuid, string repeat_no, OpType opType)
        {
            OpLog log = CreateNew(ItemType.subtask, opType, uuid, repeat_no);
            SaveNewOpLog(log);
        }

        private static void OpLogBox(string uuid, OpType opType)
        {
            OpLog log = CreateNew(ItemType.box, opType, uuid);
            SaveNewOpLog(log);
        }

        private static void OpLogContext(string uuid, OpType opType)
        {
            OpLog log = CreateNew(ItemType.context, opType, uuid);
            SaveNewOpLog(log);
        }

        private static void OpLogTag(string uuid, OpType opType)
        {
            OpLog log = CreateNew(ItemType.tag, opType, uuid);
            SaveNewOpLog(log);
        }
        #endregion

        /// <summary>
        /// Opens its own context and commits the single entry at once, regardless of any context
        /// the caller has open. Callers that need the entry in the same commit add it to their own
        /// context instead, as the list form of UpdateTask and the guide methods do.
        /// </summary>
        private static void SaveNewOpLog(OpLog log)
        {
            using (RalviniaEntity db = CreateDb())
            {
                db.OpLog.AddObject(log);
                db.SaveChanges();
            }
        }

        /// <summary>
        /// Points every entry whose ItemID is localUUID at remoteUUID, so entries written before
        /// the item got its remote UUID now refer to it; ExtraID and the other fields are left as
        /// they are. If no entries match, nothing changes.
        /// </summary>
        public static void UpdateOpLogs(string localUUID, string remoteUUID)
        {
            using (var db = CreateDb())
            {
                var query = db.OpLog.Where(l => l.ItemID == localUUID);
                var logs = query.ToList();
                foreach (var log in logs)
                {
                    log.ItemID = remoteUUID;
                }
                db.SaveChanges();
            }
        }

        /// <summary>
        /// The entry is looked up again by Id so that the object deleted is one tracked by this
        /// context; if no row has that Id, nothing happens.
        /// </summary>
        public static void DeleteOpLog(OpLog log)
        {
            using (RalviniaEntity db = CreateDb())
            {
                var query = db.OpLog.Where(l => l.Id == log.Id);
                OpLog loginDb = query.FirstOrDefault();
                if (loginDb != null)
                {
                    db.DeleteObject(loginDb);
                    db.SaveChanges();
                }
            }
        }

        #region oplog query

        /// <summary>
        /// Gets the comment op logs.
        /// </summary>
        public static List<OpLog> GetCommentOpLogs()
        {
            return GetOpLogsByType(ItemType.comment);
        }

        /// <summary>
        /// Gets the subtask op logs.
        /// </summary>
        public static List<OpLog> GetSubtaskOpLogs()
        {
            return GetOpLogsByType(ItemType.subtask);
        }

        /// <summary>
        /// Gets the goal op logs.
        /// </summary>
        public static List<OpLog> GetGoalOpLogs()
        {
            return GetOpLogsByType(ItemType.goal);
        }

        /// <summary>
        /// Entries written by OpLogDailyReview, which SaveDailyReview and UpdateDailyReview call.
        /// </summary>
        public static List<OpLog> GetDailyReviewLogs()
        {
            return GetOpLogsByType(ItemType.dailyreview);
        }
        /// <summary>
        /// Gets the user logs.
        /// </summary>
        public static List<OpLog> GetUserLogs()
        {
            return GetOpLogsByType(ItemType.user);
        }

        /// <summary>
        /// Gets the box op logs.
        /// </summary>
        public static List<OpLog> GetBoxOpLogs()
        {
            return GetOpLogsByType(ItemType.box);
        }

        /// <summary>
        /// Gets the task op logs.
        /// </summary>
        public static List<OpLog> GetTaskOpLogs()
        {
            return GetOpLogsByType(ItemType.task);
        }

        /// <summary>
        /// Gets the project op logs.
        /// </summary>
        public static List<OpLog> GetProjectOpLogs()
        {
            return GetOpLogsByType(ItemType.project);
        }

        /// <summary>
        /// Gets the context op logs.
        /// </summary>
        public static List<OpLog> GetContextOpLogs()
        {
            return GetOpLogsByType(ItemType.context);
        }

        /// <summary>
        /// Gets the tag op logs.
        /// </summary>
        public static List<OpLog> GetTagOpLogs()
        {
            return GetOpLogsByType(ItemType.tag);
        }

        /// <summary>
        /// Gets the guide op logs.
        /// </summary>
        public static List<OpLog> GetGuideLogs()
        {
            // Guide entries are added by SaveGuides, UpdateGuides and DeleteGuides directly to
            // their own contexts, not through SaveNewOpLog.
            return GetOpLogsByType(ItemType.guide);
        }

        /// <summary>
        /// Determines whether [is have ops].
        /// </summary>
        /// <returns>
        /// 	<c>true</c> if [is have ops]; otherwise, <c>false</c>.
        /// </returns>
        public static bool IsHaveOps()
        {
            // True when the log table holds at least one entry of any type.
            return GetOpCounts() != 0;
        }

        /// <summary>
        /// Gets the ops by type.
        /// </summary>
        /// <param name="type">The type.</param>
        private static List<OpLog> GetOpLogsByType(ItemType type)
        {
            using (RalviniaEntity db = CreateDb())
            {
                // The enum name is computed before the query because LINQ to Entities cannot
                // translate ToString inside the expression; it must match the form CreateNew
                // stored.
                string it = type.ToString();
                var query = db.OpLog.Where(l => l.ItemType == it);
                return query.ToList();
            }
        }

        private static int GetOpCounts()
        {
            using (RalviniaEntity db = CreateDb())
            {
                // The Select is an identity projection; Count runs as a COUNT in the database, so
                // no entries are loaded into memory.
                var query = db.OpLog.Select(l => l);
                return query.Count();
            }
        }
        #endregion

        #region backup/restore task related

        /// <summary>
        /// Looks up by the Id key, not the UUID; returns null when absent.
        /// </summary>
        public static Task GetTaskById(Guid id)
        {
            using (RalviniaEntity db = CreateDb())
            {
                var query = db.Task.Where(t => t.Id == id);
                return query.FirstOrDefault();
            }
        }

        /// <summary>
        /// 获取重复性任务
        /// </summary>
        public static List<Task> GetRepeatTasks(string uuid)
        {
            using (RalviniaEntity db = CreateDb())
            {
                // Matches every row with this UUID whose RepeatNo is not an empty string. Because
                // the test runs in SQL, rows with a NULL RepeatNo fail it too, so only repeat
                // instances come back. ClearRepeatTask works from this list.
                var query = db.Task.Where(t => t.UUID == uuid 
                                          && t.RepeatNo != string.Empty);
                return query.ToList();
            }
        }

        /// <summary>
        /// 获取任务的备注列表
        /// </summary>
        public static List<TComment> GetCommentsByTask(string uuid, string repeatNo)
        {
            using (RalviniaEntity db = CreateDb())
            {
                // Same null split as GetTaskByUUIDAndRepeatNo, needed to reach rows whose RepeatNo
                // is NULL; the results are ordered by UpdatedAt, oldest first.
                if (repeatNo == null)
                {
                    var query = db.TComment.Where(t => t.TaskUuid == uuid 
                                                  && t.RepeatNo == null);
                    return query.OrderBy(t => t.UpdatedAt).ToList();
                }
                else
                {
                    var query = db.TComment.Where(t => t.TaskUuid == uuid 
                                                  && t.RepeatNo == repeatNo);
                    return query.OrderBy(t => t.UpdatedAt).ToList();
                }
            }
        }

        public static void SaveComment(TComment c)
        {
            using (RalviniaEntity db = CreateDb())
            {
                // The comment is only staged here. OpLogComment commits its entry through another
                // context first, so the log entry is saved before the comment itself.
                db.TComment.AddObject(c);
                OpLogComment(c.UUID);
                db.SaveChanges();
            }
        }
        #endregion

        #region backup/restore daily review related

        /// <summary>
        /// 保存每日回顾
        /// </summary>
        public static void SaveDailyReview(DailyReview dailyReview)
        {
            using (RalviniaEntity db = CreateDb())
            {
                // As in SaveComment, the create entry is committed before the review's own
                // SaveChanges.
                db.DailyReview.AddObject(dailyReview);
                OpLogDailyReview(dailyReview.UUID, OpType.create);
                db.SaveChanges();
            }
        }

        /// <summary>
        /// 返回指定日期的每日回顾
        /// </summary>
        public static DailyReview GetDailyReviewByDate(string date)
        {
            using (RalviniaEntity db = CreateDb())
            {
                // The date is matched as an exact string, so the caller must pass it in the format
                // it was saved with; returns null when there is none.
                var query = db.DailyReview.Where(dr => dr.Date == date);
                return query.FirstOrDefault();
            }
        }

        /// <summary>
        /// 删除指定日期的每日回顾
        /// </summary>
        public static void DeleteDailryReviewByDate(string date)
        {
            using (RalviniaEntity db = CreateDb())
            {
                // Removes only the first review with this date, and writes no op log entry.
                var query = db.DailyReview.Where(dr => dr.Date == date);
                DailyReview drInDb = query.FirstOrDefault();
                if (drInDb != null)
                {
                    db.DailyReview.DeleteObject(drInDb);
                    db.SaveChanges();
                }
            }
        }
        #endregion
        #region backup/restore contact

        /// <summary>
        /// 获取所有通过验证的联系人
        /// </summary>
        public static List<Contact> GetAllPassedContacts()
        {
            using (RalviniaEntity db = CreateDb())
            {
                // Only contacts whose Status is "passed" and that are not deleted, ordered by Pos.
                var query = db.Contact.Where(c => c.Status == "passed" 
                                             && c.DeletedAt == 0);
                return query.OrderBy(c => c.Pos).ToList();
            }
        }
        #endregion

        #region backup/restore project

        public static Task GetProjectByName(string name)
        {
            using (RalviniaEntity db = CreateDb())
            {
                // Exact title match among project rows, whatever their trashed, deleted, completed
                // or archived state; returns null if none matches.
                var query = db.Task.Where(p => p.Title == name && 
                                               p.DataType == "project");
                return query.FirstOrDefault();
            }
        }

        public static Task GetUnTrashProjectByName(string name)
        {
            using (RalviniaEntity db = CreateDb())
            {
                // Excludes trashed projects only; a deleted, completed or archived project with
                // this title can still be returned.
                var query = db.Task
                    .Where(p => p.Title == name && 
                                p.DataType == "project" &&
                                p.TrashedAt == 0);
                return query.FirstOrDefault();
            }
        }
        #endregion
    }
}

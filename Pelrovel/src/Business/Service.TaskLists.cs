/*
 * Runs read-only lookups against the RalviniaEntity store returned by CreateDb: single records by
 * UUID or name, and lists of tasks and contexts filtered on their timestamp fields. Each public
 * method opens its own context in a using block and materializes results with ToList or
 * FirstOrDefault before the context is disposed. Timestamp fields use 0 to mean "not set", and a
 * task counts as live when its completed, archived, trashed, deleted and hidden timestamps are all
 * 0. The private Load helpers run inside a context the caller already has open.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Pelrovel.DataAccess;
using System.Data;
namespace Pelrovel.Business
{
    public partial class Service
    {

        /// <summary>
        /// Returns the first guide whose UUID matches, or null when none does; no ordering is
        /// applied, so if UUIDs repeat, which match comes back is not fixed.
        /// </summary>
        public static Guide GetGuideByUUID(string uuid)
        {
            using (RalviniaEntity db = CreateDb())
            {
                var guide = db.Guide.Where(
                    g => g.UUID == uuid).FirstOrDefault();
                return guide;
            }
        }

        public static Contact GetContactByUUID(string uuid)
        {
            using (RalviniaEntity db = CreateDb())
            {
                var guide = db.Contact.Where(
                    c => c.UUID == uuid).FirstOrDefault();
                return guide;
            }
        }

        public static List<Contact> GetContacts()
        {
            using (RalviniaEntity db = CreateDb())
            {
                // No filter is applied, so every contact row is returned in no particular order.
                var contacts = from c in db.Contact select c;
                return contacts.ToList();
            }
        }

        public static TContext GetTContextByUUID(string uuid)
        {
            using (RalviniaEntity db = CreateDb())
            {
                var context = db.TContext.Where(
                    tc => tc.UUID == uuid).FirstOrDefault();
                return context;
            }
        }


        /// <summary>
        /// Wraps LoadTagByUUID in its own context; unlike GetTagByName, this lookup does not skip
        /// deleted tags.
        /// </summary>
        public static Tag GetTagByUUID(string uuid)
        {
            using (RalviniaEntity db = CreateDb())
            {
                var tag = LoadTagByUUID(uuid, db);
                return tag;
            }
        }

        /// <summary>
        /// Uses the caller's open context, so the caller owns its lifetime and can combine this
        /// lookup with other work on the same context.
        /// </summary>
        private static Tag LoadTagByUUID(string uuid, RalviniaEntity db)
        {
            var tag = db.Tag.Where(
               t => t.UUID == uuid).FirstOrDefault();
            return tag;
        }

        /// <summary>
        /// Follows the same pattern as LoadTagByUUID for boxes and returns null when no box
        /// matches.
        /// </summary>
        private static Box LoadBoxByUUID(string uuid, RalviniaEntity db)
        {
            var tag = db.Box.Where(
               b => b.UUID == uuid).FirstOrDefault();
            return tag;
        }

        public static Tag GetTagByName(string name)
        {
            using (RalviniaEntity db = CreateDb())
            {
                // Only undeleted tags (DeletedAt == 0) can match, so a deleted tag with the same
                // name is ignored.
                var tag = db.Tag.Where(
                  t => t.Name == name && t.DeletedAt == 0).FirstOrDefault();
                return tag;
            }
        }

        public static List<Task> GetAllLiveTasks()
        {
            using (RalviniaEntity db = CreateDb())
            {
                // Every timestamp must be exactly 0, so a task with a negative value in any of
                // them is left out here, although GetTrashedTasks treats values of 0 or below as
                // unset.
                var tasks = db.Task.Where(
                    t => t.CompletedAt == 0 &&
                    t.ArchivedAt == 0 &&
                    t.TrashedAt == 0 &&
                    t.DeletedAt == 0 &&
                    t.HiddenAt == 0);
                return tasks.ToList();
            }
        }

        public static List<Task> GetAllLiveTasks(Func<Task, bool> filter)
        {
            using (RalviniaEntity db = CreateDb())
            {
                // The filter is a compiled delegate rather than an expression, so it cannot be
                // pushed into the query. All live tasks are loaded first and then filtered in
                // memory.
                var tasks = db.Task.Where(
                    t => t.CompletedAt == 0 &&
                    t.ArchivedAt == 0 &&
                    t.TrashedAt == 0 &&
                    t.DeletedAt == 0 &&
                    t.HiddenAt == 0).ToList();
                var filteredTasks = tasks.Where(t=>filter(t)).ToList();
                return filteredTasks;
            }
        }

        public static List<Task> GetAllArchivedTasks()
        {
            using (RalviniaEntity db = CreateDb())
            {
                // A task counts as archived only when both CompletedAt and ArchivedAt are
                // positive; the most recently archived tasks come first.
                var tasks = db.Task.Where(
                    t => t.CompletedAt > 0 &&
                    t.ArchivedAt > 0 &&
                    t.TrashedAt == 0 &&
                    t.DeletedAt == 0 &&
                    t.HiddenAt == 0).OrderByDescending(t => t.ArchivedAt);
                return tasks.ToList();
            }
        }

        public static List<Task> GetAllLiveRepeatTask()
        {
            using (RalviniaEntity db = CreateDb())
            {
                // Returns live tasks that have any RepeatMode set; the null check is part of the
                // query.
                var tasks = from task in db.Task
                            where task.CompletedAt == 0 &&
                            task.ArchivedAt == 0 &&
                            task.TrashedAt == 0 &&
                            task.DeletedAt == 0 &&
                            task.HiddenAt == 0 &&
                            task.RepeatMode != null
                            select task;
                return tasks.ToList();
            }
        }


        public static List<Task> GetCompletedTasks()
        {
            using (RalviniaEntity db = CreateDb())
            {
                // Leaves out rows whose DataType is "project"; the most recently completed tasks
                // come first.
                var tasks = from task in db.Task
                            where task.CompletedAt > 0 &&
                            task.ArchivedAt == 0 &&
                            task.HiddenAt == 0 &&
                            task.DeletedAt == 0 &&
                            task.TrashedAt == 0 &&
                            task.DataType != "project"
                            orderby task.CompletedAt descending
                            select task;
                return tasks.ToList();
            }
        }

        public static List<Task> GetTrashedTasks()
        {
            using (RalviniaEntity db = CreateDb())
            {
                // Here a value of 0 or below counts as unset, and CompletedAt is not checked, so
                // completed tasks that were trashed are included; only rows with DataType "task"
                // match.
                var tasks = from task in db.Task
                            where task.ArchivedAt <= 0 &&
                            task.HiddenAt <= 0 &&
                            task.DeletedAt <= 0 &&
                            task.TrashedAt > 0 &&
                            task.DataType == "task"
                            orderby task.TrashedAt descending
                            select task;
                return tasks.ToList();
            }
        }

        public static List<Task> GetAllTasks()
        {
            using (RalviniaEntity db = CreateDb())
            {
                // Leaves out only hidden tasks; completed, archived, trashed and deleted tasks are
                // all returned.
                var tasks = from task in db.Task
                            where task.HiddenAt <= 0
                            select task;
                return tasks.ToList();
            }
        }

        public static List<TContext> GetAllLiveContexts()
        {
            using (RalviniaEntity db = CreateDb())
            {
                // Returns undeleted contexts in ascending Pos order.
                var contexts = from c in db.TContext
                               where c.DeletedAt == 0
                               orderby c.Pos
                               select c;
                return contexts.ToList();
            }
        }
    }

}

/*
 * Reads tasks, projects, goals, contexts and tags, along with each task's child rows: assignment
 * items, tags and reminders, keyed by task UUID and repeat number. It also deletes those child
 * rows. Public getters each open a context with CreateDb, run one query, and materialize the
 * result with ToList or FirstOrDefault before the context is disposed. The private Load helpers
 * take the caller's context instead, so the rows they return stay tracked by it; the Clear methods
 * rely on this when they delete what they loaded. Wherever a repeat number can be null, the query
 * is written twice, once with a literal null test.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Pelrovel.DataAccess;
using Pelrovel.Business.Model;


namespace Pelrovel.Business
{
    public partial class Service
    {
    #region Task
        /// <summary>
        /// Returns project rows that are neither deleted nor archived, in Pos order. TrashedAt and
        /// CompletedAt are not tested, so trashed and completed projects come back alongside live
        /// ones.
        /// </summary>
        public static List<Pelrovel.DataAccess.Task> GetAllLiveOrCompleteOrTrashProjects()
        {
            using (RalviniaEntity db = CreateDb())
            {
                // The enum name is computed before the query because LINQ to Entities cannot
                // translate a ToString call inside the expression; as a local, it is sent as a
                // plain string parameter.
                string projectType = DataType.project.ToString();
                var loadQuery = from p in db.Task
                                where
                                    (p.DataType == projectType && p.DeletedAt == 0 && p.ArchivedAt == 0)
                                orderby p.Pos
                                select p;

                return loadQuery.ToList();
            }
          
        }
    #endregion
    #region Task Assignment Item

        /// <summary>
        /// Finds the task row whose UUID and repeat number both match; a null repeatNo selects the
        /// row whose RepeatNo is NULL. Returns null when nothing matches. With no ordering, the
        /// database decides which row comes back if several match. The finally block disposes the
        /// context on every path, as a using block would.
        /// </summary>
        public static Pelrovel.DataAccess.Task GetTaskByUUIDAndRepeatNo(string uuid, string repeatNo)
        {

            RalviniaEntity db = CreateDb();
            try
            {
                // The null case gets its own query with a literal null so it becomes an IS NULL
                // test. Comparing against a variable that holds null would be sent as an equality
                // with a NULL parameter, which matches no row in SQL.
                if (repeatNo == null)
                {

                    var queryTask = from t in db.Task
                                    where
                                        t.UUID == uuid && t.RepeatNo == null
                                    select t;

                    return queryTask.FirstOrDefault();
                }
                else
                {
                    var queryTask = from t in db.Task
                                    where
                                        t.UUID == uuid && t.RepeatNo == repeatNo
                                    select t;

                    return queryTask.FirstOrDefault();
                }
            }
            finally
            {
                if (db != null)
                    db.Dispose();

            }

            
        }

        /// <summary>
        /// Deletes every assignment item of one task instance in a single SaveChanges on a context
        /// of its own, so the deletion is already committed when this returns, whatever context the
        /// caller has open.
        /// </summary>
        private static void ClearTAssignmentItemForTask(string uuid,string repeatNo)
        {
            using (RalviniaEntity db = CreateDb())
            {
                // Loading through this same context is required, because DeleteObject only accepts
                // entities tracked by the context it is called on.
                List<TAssignmentItem> deleteItems = LoadAssignmentItemsByTask(uuid, repeatNo,db);
                foreach (TAssignmentItem temp in deleteItems)
                {
                    db.TAssignmentItem.DeleteObject(temp);
                }
                db.SaveChanges();
            }
        }

        /// <summary>
        /// Returns all assignment items of every task, unfiltered.
        /// </summary>
        public static List<DataAccess.TAssignmentItem> GetAssignmentItems()
        {
            using (RalviniaEntity db = CreateDb())
            {
                var query = from temp in db.TAssignmentItem
                            select temp;


                return query.ToList();
            }
        }

       

        /// <summary>
        /// Returns the assignment items for one task UUID and repeat number, tracked by the
        /// supplied context; the caller owns db and disposes it. Both branches use ToList, so an
        /// empty list, never null, comes back when there are none.
        /// </summary>
        private static List<TAssignmentItem> LoadAssignmentItemsByTask(string uuid, string repeatNo,RalviniaEntity db)
        {
            List<TAssignmentItem> list = null;
            if (repeatNo == null)
            {
                var query = from ai in db.TAssignmentItem
                            where
                                ai.TaskUuid == uuid && ai.RepeatNo == null
                            select ai;

                list = query.ToList();
            }
            else
            {
                var query = from ai in db.TAssignmentItem
                            where
                                ai.TaskUuid == uuid && ai.RepeatNo == repeatNo
                            select ai;

                list = query.ToList();
            }
           
            return list;
        }
    #endregion
        #region Task Tag
        /// <summary>
        /// Same pattern as ClearTAssignmentItemForTask, applied to the TTag rows of one task
        /// instance, all removed in one commit.
        /// </summary>
        private static void ClearTagForTask(string uuid,string repeatNo)
        {
            using (RalviniaEntity db = CreateDb())
            {
                List<TTag> deleteItems = LoadTagsByUUID(uuid, repeatNo, db);
                foreach (TTag temp in deleteItems)
                {
                    db.TTag.DeleteObject(temp);
                }
                db.SaveChanges();
            }
        }

        /// <summary>
        /// Returns the TTag rows whose TaskUuid equals uuid for one repeat number, tracked by db. A
        /// null repeatNo matches rows with a NULL RepeatNo, as in LoadAssignmentItemsByTask, and
        /// the result is never null.
        /// </summary>
        private static List<TTag> LoadTagsByUUID(string uuid,string repeatNo, RalviniaEntity db)
        {
            List<TTag> list = null;
            if (repeatNo == null)
            {
                var query = from t in db.TTag
                            where
                                t.TaskUuid == uuid && t.RepeatNo == null
                            select t;

                list = query.ToList();
            }
            else
            {
                var query = from t in db.TTag
                            where
                                t.TaskUuid == uuid && t.RepeatNo == repeatNo
                            select t;

                list = query.ToList();
            }

            return list;
        }

        #endregion

        #region Task Reminder

        /// <summary>
        /// Removes all reminders of one task instance in a single SaveChanges on its own context.
        /// </summary>
        private static void ClearRemindersForTask(string uuid,string repeatNo)
        {
            using (RalviniaEntity db = CreateDb())
            {
                List<TReminder> deleteItems = LoadReminderByTask(uuid, repeatNo, db);
                foreach (TReminder temp in deleteItems)
                {
                    db.TReminder.DeleteObject(temp);
                }
                db.SaveChanges();
            }
        }

        /// <summary>
        /// All reminder rows of every task, unfiltered.
        /// </summary>
        public static List<DataAccess.TReminder> GetReminders()
        {
            using (RalviniaEntity db = CreateDb())
            {
                var query = from t in db.TReminder
                            select t;


                return query.ToList();
            }
        }

        /// <summary>
        /// Reminder counterpart of LoadAssignmentItemsByTask, with the same null handling; the
        /// returned list is never null.
        /// </summary>
        private static List<TReminder> LoadReminderByTask(string uuid,string repeatNo, RalviniaEntity db)
        {
            List<TReminder> list=null;

            if (repeatNo == null)
            {
                var query = from tr in db.TReminder
                            where
                                tr.TaskUuid == uuid && tr.RepeatNo == null
                            select tr;

                list = query.ToList();
            }
            else
            {
                var query = from tr in db.TReminder
                            where
                                tr.TaskUuid == uuid && tr.RepeatNo == repeatNo
                            select tr;

                list = query.ToList();
            }
           
            return list;
        }

        #endregion

 
        /// <summary>
        /// All task-tag link rows, unfiltered; GetTags below returns the tag definitions instead.
        /// </summary>
        public static List<DataAccess.TTag> GetTTags()
        {
            using (RalviniaEntity db = CreateDb())
            {
                var query = from t in db.TTag
                            select t;


                return query.ToList();
            }
        }
        #region Tag
        /// <summary>
        /// Only tags whose DeletedAt is zero, ordered by Pos from highest to lowest. This is the
        /// reverse of the ascending order used by the project and goal lists.
        /// </summary>
        public static List<DataAccess.Tag> GetTags()
        {
            using (RalviniaEntity db = CreateDb())
            {
                var query = from t in db.Tag
                            where (t.DeletedAt==0)
                            orderby t.Pos descending
                            select t;

                return query.ToList();

            }
        }
        #endregion    

 

        #region Context
        public static List<DataAccess.TContext> GetContexts()
        {
            return GetAllLiveContexts();
        }
        #endregion
        #region Project
        /// <summary>
        /// Same result as GetAllLiveProjects: projects not trashed, deleted, completed or archived,
        /// with a non-null UUID, in Pos order. GetProjectNameByUUID searches this list.
        /// </summary>
        public static List<DataAccess.Task> GetProjects()
        {
            return GetAllLiveProjects();
            
        }
        #endregion
        #region Context


        /// <summary>
        /// Returns the name of the context with this UUID, or null when no context matches.
        /// </summary>
        public static string GetContextNameByUUID(string uuid)
        {
            using (RalviniaEntity db = CreateDb())
            {
                TContext de = LoadContextByUUID(uuid, db);
                if (de != null)
                    return de.Name;
                else
                    return null;
            }
        }

        /// <summary>
        /// Returns null when no context has this UUID. The entity comes from a context that is
        /// disposed before return, so relations not already loaded cannot be lazily loaded from it.
        /// </summary>
        public static TContext GetContextByUUID(string uuid)
        {
            using (RalviniaEntity db = CreateDb())
            {
                return LoadContextByUUID(uuid, db);
            }
        }


        #endregion
        #region Project

        public static Pelrovel.DataAccess.Task GetProjectByUUID(string uuid)
        {
            using (RalviniaEntity db = CreateDb())
            {
                return LoadProjectByUUID(uuid, db);
            }
        }

        
        /// <summary>
        /// Matches on UUID only, with no DataType test, so any Task row with that UUID can come
        /// back, whatever its type or state; returns null when none matches.
        /// </summary>
        private static Pelrovel.DataAccess.Task LoadProjectByUUID(string uuid, RalviniaEntity db)
        {
            var queryTask = from t in db.Task
                            where
                                t.UUID == uuid
                            select t;

            return queryTask.FirstOrDefault();
        }
        #endregion

        #region Goal

        /// <summary>
        /// Returns the first goal with this UUID, tracked by db so the caller can change it and
        /// save it there, or null.
        /// </summary>
        private static Pelrovel.DataAccess.Goal LoadGoalByUUID(string uuid,RalviniaEntity db)
        {
            var queryGoal = from g in db.Goal
                            where
                                g.UUID == uuid
                            select g;

            return queryGoal.FirstOrDefault();
        }

        /// <summary>
        /// The Contains call becomes an IN list in SQL, so an empty uuids list yields an empty
        /// result. The returned goals are tracked by db, so callers can modify them and save them
        /// through it.
        /// </summary>
        private static List<Goal> LoadGoals(List<string> uuids, RalviniaEntity db)
        {
            var queryEntities = from g in db.Goal
                                where
                                    uuids.Contains(g.UUID)
                                select g;

            return queryEntities.ToList();
        }
        #endregion


    }
}

/*
 * Read-only list queries over tasks, projects, goals and guides, each run on a context of its own
 * and materialized before that context is disposed. Projects and tasks are both Task rows, told
 * apart by DataType. Their lifecycle is kept in timestamp columns where zero means the state is
 * unset: TrashProject sets TrashedAt to the current time and UnTrashProject puts it back to zero.
 * Goals use differently named columns (Trashed, deleted, Completed, Archived) under the same zero
 * rule. Every list here is ordered by Pos ascending.
 */
using System.Collections.Generic;
using System.Data.SqlServerCe;
using System.Windows.Threading;
using Pelrovel.Business.Model;
using Pelrovel.DataAccess;
using GalaSoft.MvvmLight.Messaging;
using System.Linq;

namespace Pelrovel.Business
{
    public partial class Service
    {
        //Get all live projects
        public static List<DataAccess.Task> GetAllLiveProjects()
        {
            // Live means all four state columns are zero. Unlike the other project lists, this one
            // also drops rows with a null UUID; GetProjectNameByUUID relies on that when it calls
            // Equals on each UUID.
            List<DataAccess.Task> results;
            using (RalviniaEntity entity = CreateDb())
            {
                // DataType.project.ToString() yields the member name, so this matches rows whose
                // DataType is "project".
                string type = DataType.project.ToString();
                var query = from p in entity.Task
                            where (p.DataType == type 
                                        && p.TrashedAt == 0 
                                        && p.DeletedAt == 0 
                                        && p.CompletedAt == 0 
                                        && p.ArchivedAt == 0 
                                        && p.UUID != null)
                            orderby p.Pos
                            select p;

                results = query.ToList<DataAccess.Task>();
            }

            return results;
        }


        // Get all Completed projects, not-Trashed or Deleted.
        public static List<DataAccess.Task> GetAllCompletedProjects()
        {
            // Example: a project with CompletedAt set and TrashedAt, DeletedAt and ArchivedAt all
            // zero is listed here, not by GetAllLiveProjects. Trashing it through TrashProject
            // resets CompletedAt to zero, so it then leaves this list.
            List<DataAccess.Task> results;
            using (RalviniaEntity entity = CreateDb())
            {
                string type = DataType.project.ToString();
                var query = from p in entity.Task
                            where (p.DataType == type
                                        && p.TrashedAt == 0
                                        && p.DeletedAt == 0
                                        && p.CompletedAt != 0
                                        && p.ArchivedAt == 0)
                            orderby p.Pos
                            select p;

                results = query.ToList<DataAccess.Task>();
            }

            return results;
        }

        // Get all Transhed projects, and not-Deleted.
        public static List<DataAccess.Task> GetallTrasnehProjects()
        {
            // CompletedAt is not tested here, but TrashProject zeroes it when trashing, so
            // projects trashed that way are not also marked completed.
            List<DataAccess.Task> results;
            using (RalviniaEntity entity = CreateDb())
            {
                string type = DataType.project.ToString();
                var query = from p in entity.Task
                            where (p.DataType == type
                                        && p.TrashedAt != 0
                                        && p.DeletedAt == 0
                                        && p.ArchivedAt == 0)
                            orderby p.Pos
                            select p;

                results = query.ToList<DataAccess.Task>();
            }

            return results;
        }


        // Get all Completed and Archived projects
        public static List<DataAccess.Task> GetallCompletedAndArchivedProjects()
        {
            // Includes a project that is archived, completed or both, provided it is not trashed,
            // deleted or hidden. The two CompletedAndArchived queries are the only ones here that
            // test HiddenAt.
            List<DataAccess.Task> results;
            using (RalviniaEntity entity = CreateDb())
            {
                string type = DataType.project.ToString();
                var query = from p in entity.Task
                            where (p.DataType == type
                                        && p.TrashedAt == 0
                                        && p.DeletedAt == 0
                                        && p.HiddenAt == 0
                                        && (p.ArchivedAt != 0 || p.CompletedAt != 0))
                            orderby p.Pos
                            select p;

                results = query.ToList<DataAccess.Task>();
            }

            return results;
        }


        // Get all Completed and Archived tasks
        public static List<DataAccess.Task> GetallCompletedAndArchivedTasks()
        {
            // Same filter as the project version, applied to rows whose DataType is "task".
            List<DataAccess.Task> results;
            using (RalviniaEntity entity = CreateDb())
            {
                string type = DataType.task.ToString();
                var query = from p in entity.Task
                            where (p.DataType == type
                                        && p.TrashedAt == 0
                                        && p.DeletedAt == 0
                                        && p.HiddenAt == 0
                                        && (p.ArchivedAt != 0 || p.CompletedAt != 0))
                            orderby p.Pos
                            select p;

                results = query.ToList<DataAccess.Task>();
            }

            return results;
        }

        /// <summary>
        /// Goals whose four state columns are all zero.
        /// </summary>
        public static List<DataAccess.Goal> GetAllLiveGoals()
        {
            using (RalviniaEntity entity = CreateDb())
            {
                var query = from g in entity.Goal
                            where g.Trashed == 0 && g.deleted == 0 && g.Completed == 0 && g.Archived == 0
                            orderby g.Pos
                            select g;

                return query.ToList<DataAccess.Goal>();
            }
        }

        /// <summary>
        /// Excludes only deleted goals; trashed, completed and archived goals are all included.
        /// </summary>
        public static List<DataAccess.Goal> GetAllGoals()
        {
            using (RalviniaEntity entity = CreateDb())
            {
                var query = from g in entity.Goal
                            where g.deleted == 0
                            orderby g.Pos
                            select g;

                return query.ToList<DataAccess.Goal>();
            }
        }

        /// <summary>
        /// Guides not soft-deleted. DeleteGuides sets Deleted to the current time, which removes a
        /// guide from this list.
        /// </summary>
        public static List<DataAccess.Guide> GetAllGuides()
        {
            using (RalviniaEntity entity = CreateDb())
            {
                var query = from g in entity.Guide
                            where g.Deleted == 0
                            orderby g.Pos
                            select g;

                return query.ToList<DataAccess.Guide>();
            }
        }


        /// <summary>
        /// Completed goals that are neither trashed, deleted nor archived.
        /// </summary>
        public static List<DataAccess.Goal> GetCompletedGoals()
        {
            using (RalviniaEntity entity = CreateDb())
            {
                var query = from g in entity.Goal
                            where g.Trashed == 0 && g.deleted == 0 && g.Completed != 0 && g.Archived == 0
                            orderby g.Pos
                            select g;

                return query.ToList<DataAccess.Goal>();
            }
        }


        /// <summary>
        /// Completed must be zero as well. TranshGoal and TranshGoals clear Completed when
        /// trashing, so goals trashed through them qualify here, while a trashed goal that is also
        /// archived does not.
        /// </summary>
        public static List<DataAccess.Goal> GetTranshedGoals()
        {
            using (RalviniaEntity entity = CreateDb())
            {
                var query = from g in entity.Goal
                            where g.Trashed != 0 && g.deleted == 0 && g.Completed == 0 && g.Archived == 0
                            orderby g.Pos
                            select g;

                return query.ToList<DataAccess.Goal>();
            }
        }



        //Get all not-Trashed or Deleted or Archived projects
        public static List<DataAccess.Task> GetAllLiveOrCompleteProjects()
        {
            // Like GetAllLiveProjects but without the CompletedAt and null-UUID tests, so live and
            // completed projects come back together, with trashed ones left out.
            List<DataAccess.Task> results;
            using (RalviniaEntity entity = CreateDb())
            {
                string type = DataType.project.ToString();
                var query = from p in entity.Task
                            where (p.DataType == type
                                        && p.TrashedAt == 0
                                        && p.DeletedAt == 0
                                        && p.ArchivedAt == 0)
                            orderby p.Pos
                            select p;

                results = query.ToList<DataAccess.Task>();
            }

            return results;
        }


    }
}

/*
 * Read-only lookups for boxes, tasks, subtasks, comments, goals, reviews, filters and the user.
 * Each method opens its own context through CreateDb, runs one query and disposes the context when
 * the using block ends, so every caller gets objects whose context is already closed. Single-row
 * lookups return the first match or null. List methods call ToList inside the using block.
 * GetInActivedProjects also stores its result in a shared static field.
 */
using Pelrovel.DataAccess;
using System.Collections.Generic;
using System.Linq;
using Pelrovel.Business.Model;

namespace Pelrovel.Business
{
    public partial class Service
    {
        /// <summary>
        /// Holds the result of the most recent GetInActivedProjects call. It is null until that
        /// method first runs, and each later call replaces it.
        /// </summary>
        private static List<Task> InActivedProjects;

        /// <summary>
        /// Gives a new context on every call. Each method here wraps it in using, so whoever calls
        /// CreateDb owns its disposal.
        /// </summary>
        public static RalviniaEntity CreateDb()
        {
            var db = new RalviniaEntity(Default.connString);
            return db;
        }

        /// <summary>
        /// Returns null if no box has this Type. If several do, the query sets no order for which
        /// one is returned.
        /// </summary>
        public static Box GetPelrovelNowBox()
        {
            using (var db = CreateDb())
            {
                return db.Box.Where(b => b.Type == "doitnow").FirstOrDefault();
            }
        }

        public static List<Task> GetInActivedProjects()
        {
            using (var db = CreateDb())
            {
                // The enum name is turned into a string before the query, so the lambda only
                // compares the column with a captured string.
                var dataType = DataType.project.ToString();
                // A project counts only when all five timestamps are zero and Status equals
                // INACTIVE. A project that is hidden but otherwise inactive is left out.
                InActivedProjects = db.Task.Where(t => t.DataType == dataType && t.DeletedAt == 0 && t.CompletedAt == 0 && t.ArchivedAt == 0 && t.TrashedAt == 0 && t.HiddenAt == 0 && t.Status == Default.INACTIVE).ToList();
            }
            return InActivedProjects;
        }

        public static DUser GetUser()
        {
            using (var db = CreateDb())
            {
                // The identity Select changes nothing: this returns the first DUser row, or null
                // when the table is empty.
                return db.DUser.Select(u => u).FirstOrDefault();
            }
        }

        public static List<Box> GetAllNotDeletedAndSystemBoxes()
        {
            using (var db = CreateDb())
            {
                // Keeps hidden boxes and leaves out only user-type boxes and deleted ones. The
                // list is sorted by POS, smallest first.
                var list = db.Box.Where(b => b.DeletedAt == 0 && b.Type != Default.BoxType_User).OrderBy(b => b.POS).ToList();
                return list;
            }
        }

        public static List<Box> GetAllNotDeletedAndNotHiddenAndUserBoxes()
        {
            using (var db = CreateDb())
            {
                // Unlike the system list, this one also drops boxes whose HiddenAt is nonzero.
                var list = db.Box.Where(b => b.DeletedAt == 0 && b.HiddenAt == 0 && b.Type == Default.BoxType_User).OrderBy(b => b.POS).ToList();
                return list;
            }
        }

        public static List<Box> GetAllUserBoxes()
        {
            using (var db = CreateDb())
            {
                // No DeletedAt or HiddenAt filter here, so deleted and hidden user boxes are
                // included.
                var list = db.Box.Where(b =>  b.Type == Default.BoxType_User).OrderBy(b => b.POS).ToList();
                return list;
            }
        }

        public static Box GetBoxByUUID(string uuid)
        {
            using (var db = CreateDb())
            {
                return db.Box.Where(b => b.UUID == uuid).FirstOrDefault();
            }
        }

        public static TComment GetCommentByUUID(string uuid)
        {
            using (var db = CreateDb())
            {
                return db.TComment.Where(c => c.UUID == uuid).FirstOrDefault();
            }
        }

        public static List<SubTask> GetAllLiveSubtasks()
        {
            using (var db = CreateDb())
            {
                // Only builds the query; ToList below runs it while the context is still open.
                var subs = db.SubTask.Where(s => s.DeletedAt == 0);
                return subs.ToList();
            }
        }

        public static SubTask GetUnDeletedSubtaskByUUID(string uuid)
        {
            using (var db = CreateDb())
            {              
                return db.SubTask.Where(s => s.UUID == uuid && s.DeletedAt == 0).FirstOrDefault();
            }
        }

        public static SubTask GetSubtaskByUUID(string uuid, string repeatno)
        {
            using (var db = CreateDb())
            {
                // Null, empty or whitespace repeatno all choose the branch that matches a null
                // Repeat_No. For example, a row stored with Repeat_No "" is not found when
                // repeatno is " ".
                if (string.IsNullOrWhiteSpace(repeatno))
                {
                    return db.SubTask.Where(s => s.UUID == uuid && s.Repeat_No == null).FirstOrDefault();
                }
                else
                {
                    return db.SubTask.Where(s => s.UUID == uuid && s.Repeat_No == repeatno).FirstOrDefault();
                }              
            }
        }

        public static Goal GetGoalByUUID(string uuid)
        {
            using (var db = CreateDb())
            {
                return db.Goal.Where(g => g.UUID == uuid).FirstOrDefault();
            }
        }

        public static Goal GetGoalByName(string name)
        {
            using (var db = CreateDb())
            {
                // Matches by exact name and returns the first hit, so duplicate names yield just
                // one goal.
                return db.Goal.Where(g => g.Name == name).FirstOrDefault();
            }
        }

        public static DailyReview GetDailyReviewByUUID(string uuid)
        {
            using (var db = CreateDb())
            {
                return db.DailyReview.Where(dr => dr.UUID == uuid).FirstOrDefault();
            }
        }

        public static Filter GetFilterByUUID(string uuid)
        {
            using (var db = CreateDb())
            {
                return db.Filter.Where(f => f.UUID == uuid).FirstOrDefault();
            }
        }
    }
}

/*
 * Records a new update sequence number on one stored record, one method per entity kind: task,
 * subtask, comment, context, goal, user, daily review, box and guide. Each method reads the record
 * through Service, sets its USN field, attaches it to a fresh RalviniaEntity context, marks it
 * Modified and saves. Because the whole entity is marked Modified, every column of the row is
 * written back, not only the sequence number. Each call opens and disposes its own context, so the
 * methods share no state and need no particular calling order.
 */
using System;
using Pelrovel.DataAccess;

namespace Pelrovel.Business
{
    /// <summary>
    /// Usn操作类
    /// </summary>
    public class UsnOp
    {
        /// <param name="id"></param>
        /// <param name="usn"></param>
        public static void UpdateTaskUsn(Guid id, long usn)
        {
            // The task is read through Service rather than through ctx, which is why it has to be
            // attached before its state can change. An Id with no matching task leaves task null,
            // and setting USN then throws before anything is saved.
            using (RalviniaEntity ctx = Service.CreateDb())
            {
                Task task = Service.GetTaskById(id);
                task.USN = usn;
                ctx.Task.Attach(task);
                // Attach alone leaves the entity Unchanged and SaveChanges would write nothing;
                // switching it to Modified is what produces the UPDATE.
                ctx.ObjectStateManager.ChangeObjectState(task, System.Data.EntityState.Modified);
                ctx.SaveChanges();
            }
        }
        /// <summary>
        /// 子任务更改值
        /// </summary>
        /// <param name="uuid"></param>
        /// <param name="repeatno"></param>
        /// <param name="usn"></param>
        public static void UpdateSubtaskUsn(string uuid, string repeatno, long usn)
        {
            using (RalviniaEntity ctx = Service.CreateDb())
            {
                // The subtask is found by the pair of uuid and repeatno, so only the row matching
                // both receives the new value.
                SubTask subtask = Service.GetSubtaskByUUID(uuid, repeatno);
                subtask.USN = usn;
                ctx.SubTask.Attach(subtask);
                ctx.ObjectStateManager.ChangeObjectState(subtask, System.Data.EntityState.Modified);
                ctx.SaveChanges();
            }
        }
        /// <summary>
        /// 更改任务评论
        /// </summary>
        /// <param name="uuid"></param>
        /// <param name="usn"></param>
        public static void UpdateCommentUsn(string uuid, long usn)
        {
            using (RalviniaEntity ctx = Service.CreateDb())
            {
                // Comments, like the other kinds below, are found by UUID rather than by the local
                // Guid that UpdateTaskUsn takes.
                TComment comment = Service.GetCommentByUUID(uuid);
                comment.USN = usn;
                ctx.TComment.Attach(comment);
                ctx.ObjectStateManager.ChangeObjectState(comment, System.Data.EntityState.Modified);
                ctx.SaveChanges();
            }
        }
        /// <summary>
        /// 更改项目类型usn值
        /// </summary>
        /// <param name="uuid"></param>
        /// <param name="usn"></param>
        public static void UpdateContext(string uuid, long usn)
        {
            using (RalviniaEntity ctx = Service.CreateDb())
            {
                TContext context = Service.GetContextByUUID(uuid);
                // Contexts, goals, users, daily reviews and boxes name the field Usn, while tasks,
                // subtasks, comments and guides use USN.
                context.Usn = usn;
                ctx.TContext.Attach(context);
                ctx.ObjectStateManager.ChangeObjectState(context, System.Data.EntityState.Modified);
                ctx.SaveChanges();
            }
        }
        /// <summary>
        /// 更改目标usn值
        /// </summary>
        /// <param name="uuid"></param>
        /// <param name="usn"></param>
        public static void UpdateGoal(string uuid, long usn)
        {
            using (RalviniaEntity ctx = Service.CreateDb())
            {
                Goal goal = Service.GetGoalByUUID(uuid);
                goal.Usn = usn;
                ctx.Goal.Attach(goal);
                ctx.ObjectStateManager.ChangeObjectState(goal, System.Data.EntityState.Modified);
                ctx.SaveChanges();
            }
        }
        public static void UpdateUser(long usn)
        {
            using (RalviniaEntity ctx = Service.CreateDb())
            {
                // No key is passed; whatever user record Service.GetUser returns is the one that
                // receives the value.
                DUser user = Service.GetUser();
                user.Usn = usn;
                ctx.DUser.Attach(user);
                ctx.ObjectStateManager.ChangeObjectState(user, System.Data.EntityState.Modified);
                ctx.SaveChanges();
            }
        }
        /// <summary>
        /// 更改回顾的
        /// </summary>
        /// <param name="uuid"></param>
        /// <param name="usn"></param>
        public static void UpdateDailyReview(string uuid, long usn)
        {
            using (RalviniaEntity ctx = Service.CreateDb())
            {
                // Same read, set, attach and mark-modified sequence as the other methods, keyed by
                // the review's uuid.
                DailyReview dailyReview = Service.GetDailyReviewByUUID(uuid);
                dailyReview.Usn = usn;
                ctx.DailyReview.Attach(dailyReview);
                ctx.ObjectStateManager.ChangeObjectState(dailyReview, System.Data.EntityState.Modified);
                ctx.SaveChanges();
            }
        }
        /// <summary>
        /// 更新Box
        /// </summary>
        /// <param name="uuid"></param>
        /// <param name="usn"></param>
        public static void UpdateBox(string uuid, long usn)
        {
            using (RalviniaEntity ctx = Service.CreateDb())
            {
                // A uuid that matches no box leaves box null, so the assignment throws and nothing
                // is saved.
                Box box = Service.GetBoxByUUID(uuid);
                box.Usn = usn;
                ctx.Box.Attach(box);
                ctx.ObjectStateManager.ChangeObjectState(box, System.Data.EntityState.Modified);
                ctx.SaveChanges();
            }
        }

        /// <summary>
        /// 更新Guide
        /// </summary>
        /// <param name="uuid"></param>
        /// <param name="usn"></param>
        public static void UpdateGuide(string uuid, long usn)
        {
            using (RalviniaEntity ctx = Service.CreateDb())
            {
                // Guides store the sequence number in USN, as tasks do, so this sets USN rather
                // than Usn.
                Guide guide = Service.GetGuideByUUID(uuid);
                guide.USN = usn;
                ctx.Guide.Attach(guide);
                ctx.ObjectStateManager.ChangeObjectState(guide, System.Data.EntityState.Modified);
                ctx.SaveChanges();
            }
        }
    }
}

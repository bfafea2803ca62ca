/*
 * Each mutation opens its own RalviniaEntity from CreateDb and loads one task, project, subtask or
 * goal. It stamps a timestamp column with DateUtils.Now() or clears it to 0, saves, and then
 * records the change through the matching OpLog method with an OpType. A value of 0 means not
 * completed, not trashed, not archived or not deleted, and the cascade helpers filter on exactly
 * these zeros. The cascade helpers load the tasks of a project or goal and call the single-task
 * methods one at a time, so each affected task gets its own context, save and log entry.
 * Completing or trashing a single task also broadcasts a TaskChangedMessage through the MVVM Light
 * messenger.
 */
using Pelrovel.DataAccess;
using Pelrovel.DataAccess.Util;
using Pelrovel.im;
using Pelrovel.im.Application.Messages;
using GalaSoft.MvvmLight.Messaging;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlServerCe;
using System.Linq;

namespace Pelrovel.Business
{
    public partial class Service
    {
        //公共的服务
        public static TContext GetContextByName(string name)
        {
            // Only contexts whose DeletedAt is 0 and whose name matches exactly are considered;
            // the first match is returned, or null when there is none.
            using (RalviniaEntity db = CreateDb())
            {
                return db.TContext.Where(c => c.Name == name && c.DeletedAt == 0).FirstOrDefault();
            }
        }

        /// <summary>
        /// Only the name is matched here; no deleted filter is applied, and null comes back when no
        /// box has this name.
        /// </summary>
        public static Box GetUserBoxByName(string name)
        {
            using (RalviniaEntity db = CreateDb())
            {
                return db.Box.Where(b => b.Name == name).FirstOrDefault();
            }
        }

        /////////////////////////////////////////////////////////////////////////////////////
        /// 任务相关Service
        /////////////////////////////////////////////////////////////////////////////////////
        #region 任务

        public static void CompleteTask(Guid id)
        {
            using (Pelrovel.DataAccess.RalviniaEntity db = CreateDb())
            {
                var task = LoadTaskById(id, db);

                // Completing overwrites CompletedAt with the current time and leaves UpdatedAt as
                // it is, unlike the archive and delete methods below.
                task.CompletedAt = Pelrovel.DataAccess.Util.DateUtils.Now();
                db.SaveChanges();
                // The log entry for a task carries RepeatNo along with the UUID; projects and
                // goals are logged by UUID alone.
                Service.OpLogTask(task.UUID, task.RepeatNo, OpType.complete);

                // The message is sent inside the using block, so receivers get the task while its
                // context is still open; of the methods here, only CompleteTask and TrashTask send
                // it.
                Messenger.Default.Send<TaskChangedMessage>(new TaskChangedMessage() { task = task });
            }
        }

        /// <summary>
        /// Projects are rows of the same Task set and are loaded through LoadTaskById, but they are
        /// logged with OpLogProject, which takes no repeat number, and no message is sent.
        /// </summary>
        public static void CompleteProject(Guid id)
        {
            using (Pelrovel.DataAccess.RalviniaEntity db = CreateDb())
            {
                var task = LoadTaskById(id, db);

                task.CompletedAt = Pelrovel.DataAccess.Util.DateUtils.Now();
                db.SaveChanges();
                Service.OpLogProject(task.UUID, OpType.complete);
            }
        }

        public static void CompleteSubtask(Guid id)
        {
            using (Pelrovel.DataAccess.RalviniaEntity db = CreateDb())
            {
                var task = LoadSubtask(id, db);

                task.CompletedAt = Pelrovel.DataAccess.Util.DateUtils.Now();
                db.SaveChanges();
                Service.OpLogSubtask(task.UUID, task.Repeat_No, OpType.complete);
            }
        }

        public static void CompleteGoal(Guid id)
        {
            using (Pelrovel.DataAccess.RalviniaEntity db = CreateDb())
            {
                var g = LoadGoal(id, db);

                // Goals keep their own column names: Completed, Archived, Updated, Trashed and
                // deleted instead of the ...At names that tasks use.
                g.Completed = Pelrovel.DataAccess.Util.DateUtils.Now();
                db.SaveChanges();
                Service.OpLogGoal(g.UUID, OpType.complete);
            }
        }

        public static void UnCompleteSubtask(Guid id)
        {
            using (Pelrovel.DataAccess.RalviniaEntity db = CreateDb())
            {
                var task = LoadSubtask(id, db);

                // Setting CompletedAt back to 0 is what marks the subtask open again.
                task.CompletedAt = 0;
                db.SaveChanges();
                Service.OpLogSubtask(task.UUID, task.Repeat_No, OpType.uncomplete);
            }
        }

        public static void UnCompleteGoal(Guid id)
        {
            using (Pelrovel.DataAccess.RalviniaEntity db = CreateDb())
            {
                var g = LoadGoal(id, db);
                g.Completed = 0;
                db.SaveChanges();
                Service.OpLogGoal(g.UUID, OpType.uncomplete);
            }
        }

        /// <summary>
        /// The subtask passed in is attached to a fresh context and marked Modified as a whole, so
        /// SaveChanges writes every column from s, not only the ones that changed; s must therefore
        /// carry its Id and all of its current values.
        /// </summary>
        public static void UpdateSubtask(SubTask s, bool isDownload)
        {
            using (Pelrovel.DataAccess.RalviniaEntity db = CreateDb())
            {
                s.UpdatedAt = Pelrovel.DataAccess.Util.DateUtils.Now();
                db.SubTask.Attach(s);
                db.ObjectStateManager.ChangeObjectState(s, EntityState.Modified);
                db.SaveChanges();
            }

            // When isDownload is true, the row is saved without an op log entry; otherwise the
            // update is logged after the context has been closed.
            if (!isDownload)
            {
                Service.OpLogSubtask(s.UUID, s.Repeat_No, OpType.update);
            }
        }

        public static void DeleteSubtask(Guid id)
        {
            using (Pelrovel.DataAccess.RalviniaEntity db = CreateDb())
            {
                var task = LoadSubtask(id, db);

                // Deletion is soft: the row stays in the table, and GetSubtasksByTaskUUID leaves
                // it out because it filters on DeletedAt == 0.
                task.DeletedAt = Pelrovel.DataAccess.Util.DateUtils.Now();
                task.UpdatedAt = Pelrovel.DataAccess.Util.DateUtils.Now();

                db.SaveChanges();
                Service.OpLogSubtask(task.UUID, task.Repeat_No, OpType.delete);
            }
        }

        public static bool SubtaskIsDeleted(SubTask subtask)
        {
            using (Pelrovel.DataAccess.RalviniaEntity db = CreateDb())
            {
                // The subtask is read again by Id, so the answer reflects the stored row rather
                // than the DeletedAt held by the object passed in.
                var s = LoadSubtask(subtask.Id, db);
                return (s.DeletedAt != 0);
            }
        }

        public static void UnCompleteTask(Guid id)
        {
            using (Pelrovel.DataAccess.RalviniaEntity db = CreateDb())
            {
                var task = LoadTaskById(id, db);

                task.CompletedAt = 0;
                db.SaveChanges();
                Service.OpLogTask(task.UUID, task.RepeatNo, OpType.uncomplete);
            }
        }

        public static void UnCompleteProject(Guid id)
        {
            using (Pelrovel.DataAccess.RalviniaEntity db = CreateDb())
            {
                var task = LoadTaskById(id, db);

                task.CompletedAt = 0;
                db.SaveChanges();
                Service.OpLogProject(task.UUID, OpType.uncomplete);
            }
        }

        //放入垃圾箱
        public static void TrashTask(Guid id)
        {
            using (Pelrovel.DataAccess.RalviniaEntity db = CreateDb())
            {
                var task = LoadTaskById(id, db);

                // Trashing also clears CompletedAt. UnTrashTask does not touch that column, so a
                // task that was completed before trashing comes back from the trash open.
                task.CompletedAt = 0;
                task.TrashedAt = Pelrovel.DataAccess.Util.DateUtils.Now();
                db.SaveChanges();
                Service.OpLogTask(task.UUID, task.RepeatNo, OpType.trash);

                //删除通知
                Messenger.Default.Send<TaskChangedMessage>(new TaskChangedMessage() { task = task });
            }
        }

        /// <summary>
        /// All tasks are loaded in one query and written by a single SaveChanges, and each
        /// OpLogTask call runs inside the loop before that save. No message is sent. An empty id
        /// list loads nothing.
        /// </summary>
        public static void TranshTasks(List<Guid> ids)
        {
            using (Pelrovel.DataAccess.RalviniaEntity db = CreateDb())
            {
                var tasks = LoadTasks(ids, db);
                tasks.ForEach(t =>
                {
                    t.CompletedAt = 0;
                    t.TrashedAt = Pelrovel.DataAccess.Util.DateUtils.Now();
                    Service.OpLogTask(t.UUID, t.RepeatNo, OpType.trash);
                });
                db.SaveChanges();
            }
        }

        //从垃圾箱恢复
        public static void UnTrashTask(Guid id)
        {
            using (Pelrovel.DataAccess.RalviniaEntity db = CreateDb())
            {
                var task = LoadTaskById(id, db);

                // When no task has this id, the method returns without saving or logging.
                if (task == null)
                {
                    return;
                }

                task.TrashedAt = 0;
                // If the task's project is found and is itself in the trash, the project link and
                // its cached name are cleared, so the restored task does not point into the trash.
                // A project that cannot be found leaves the link unchanged.
                if (!string.IsNullOrWhiteSpace(task.ProjectId))
                {
                    var t = LoadProjectByUUID(task.ProjectId, db);
                    if (t != null && t.TrashedAt != 0)
                    {
                        task.ProjectId = string.Empty;
                        task.ProjectName = string.Empty;
                    }
                }

                // The goal is checked the same way, using its Trashed column instead of TrashedAt.
                if (!string.IsNullOrWhiteSpace(task.GoalId))
                {
                    var tt = LoadGoalByUUID(task.GoalId, db);
                    if (tt != null && tt.Trashed != 0)
                    {
                        task.GoalId = string.Empty;
                        task.GoalName = string.Empty;
                    }
                }

                db.SaveChanges();
                Service.OpLogTask(task.UUID, task.RepeatNo, OpType.untrash);
            }
        }

        //归档
        public static void ArchiveTask(Guid id)
        {
            using (Pelrovel.DataAccess.RalviniaEntity db = CreateDb())
            {
                var task = LoadTaskById(id, db);
                // ArchiveTask, ArchiveProject and ArchiveGoal each stamp the archive time and the
                // update time together; tasks are found by their Guid Id, projects and goals by
                // their UUID string.
                task.ArchivedAt = Pelrovel.DataAccess.Util.DateUtils.Now();
                task.UpdatedAt = Pelrovel.DataAccess.Util.DateUtils.Now();
                db.SaveChanges();

                Service.OpLogTask(task.UUID, task.RepeatNo, OpType.archive);
            }
        }

        public static void ArchiveProject(string uuid)
        {
            using (Pelrovel.DataAccess.RalviniaEntity db = CreateDb())
            {
                var project = LoadProjectByUUID(uuid, db);
                project.ArchivedAt = Pelrovel.DataAccess.Util.DateUtils.Now();
                project.UpdatedAt = Pelrovel.DataAccess.Util.DateUtils.Now();
                db.SaveChanges();

                Service.OpLogProject(project.UUID, OpType.archive);
            }
        }

        public static void ArchiveGoal(string uuid)
        {
            using (Pelrovel.DataAccess.RalviniaEntity db = CreateDb())
            {
                var goal = LoadGoalByUUID(uuid, db);
                goal.Archived = Pelrovel.DataAccess.Util.DateUtils.Now();
                goal.Updated = Pelrovel.DataAccess.Util.DateUtils.Now();
                db.SaveChanges();

                Service.OpLogGoal(goal.UUID, OpType.archive);
            }
        }


        //真正删除(从垃圾箱真正删除，不可恢复)
        public static void DeleteTask(Guid id)
        {
            using (Pelrovel.DataAccess.RalviniaEntity db = CreateDb())
            {
                var task = LoadTaskById(id, db);
                // Task deletion is soft as well: DeletedAt is stamped and the row stays in the
                // table.
                task.DeletedAt = Pelrovel.DataAccess.Util.DateUtils.Now();
                task.UpdatedAt = Pelrovel.DataAccess.Util.DateUtils.Now();
                task.TrashedAt = 0;  //如果是从回收站里删除则将重设回收站字段的值(为非回收站内)，否则father是回收站内的项目，复原时会出问题
                db.SaveChanges();

                Service.OpLogTask(task.UUID, task.RepeatNo, OpType.delete);
            }
        }

        public static void DeleteGoal(string uuid)
        {
            using (Pelrovel.DataAccess.RalviniaEntity db = CreateDb())
            {
                var task = LoadGoalByUUID(uuid, db);
                // DeleteGoal follows the same steps as DeleteTask, applied to the goal's deleted,
                // Updated and Trashed columns.
                task.deleted = Pelrovel.DataAccess.Util.DateUtils.Now();
                task.Updated = Pelrovel.DataAccess.Util.DateUtils.Now();
                task.Trashed = 0;  //如果是从回收站里删除则将重设回收站字段的值(为非回收站内)，否则father是回收站内的项目，复原时会出问题
                db.SaveChanges();

                Service.OpLogGoal(task.UUID, OpType.delete);
            }
        }

        public static void DeleteProject(string uuid)
        {
            using (Pelrovel.DataAccess.RalviniaEntity db = CreateDb())
            {
                var task = LoadProjectByUUID(uuid, db);
                task.DeletedAt = Pelrovel.DataAccess.Util.DateUtils.Now();
                task.UpdatedAt = Pelrovel.DataAccess.Util.DateUtils.Now();
                task.TrashedAt = 0;  //如果是从回收站里删除则将重设回收站字段的值(为非回收站内)，否则father是回收站内的项目，复原时会出问题
                db.SaveChanges();

                Service.OpLogProject(task.UUID, OpType.delete);
            }
        }

        /// <summary>
        /// Returns null when no task has this Id; LoadSubtask and LoadGoal below behave the same
        /// way.
        /// </summary>
        private static Pelrovel.DataAccess.Task LoadTaskById(Guid id, RalviniaEntity db)
        {
            var taskQuery = from t in db.Task
                            where t.Id == id
                            select t;
            return taskQuery.FirstOrDefault<Pelrovel.DataAccess.Task>();
        }

        /// <summary>
        /// ids.Contains becomes a membership filter in the query, so a duplicate id still yields
        /// its task once and an id with no row is skipped.
        /// </summary>
        private static List<Pelrovel.DataAccess.Task> LoadTasks(List<Guid> ids, RalviniaEntity db)
        {
            return (from t in db.Task
                    where ids.Contains(t.Id)
                    select t).ToList<Pelrovel.DataAccess.Task>();
        }

        public static void ModifyTaskByTrashProject(string projectId)
        {
            var tasks = GetTasksByProject(projectId);
            foreach (var task in tasks)
            {
                // Only tasks with no trash, archive or delete stamp are passed to UpdateTask, with
                // isDownload false. Completed tasks are included here, unlike in the complete
                // cascade.
                if (task.TrashedAt == 0 && task.ArchivedAt == 0 && task.DeletedAt == 0)
                {
                    UpdateTask(task, false);
                }
            }
        }

        public static void CompleteTaskByCompleteProject(string projectId)
        {
            var tasks = GetTasksByProject(projectId);
            foreach (var task in tasks)
            {
                // Already completed tasks are skipped, so they keep their original CompletedAt.
                // Example: for a project with one trashed task, one completed task and one open
                // task, only the open task reaches CompleteTask.
                if (task.TrashedAt == 0 && task.CompletedAt == 0 && task.ArchivedAt == 0 && task.DeletedAt == 0)
                {
                    // CompleteTask reloads the task by Id in its own context, then saves, logs and
                    // sends a message, so n open tasks cause n separate saves and n messages.
                    CompleteTask(task.Id);
                }
            }
        }

        public static void UncompleteTaskByCompleteProject(string projectId)
        {
            var tasks = GetTasksByProject(projectId);
            foreach (var task in tasks)
            {
                // This is the reverse filter: only tasks that are completed and otherwise active
                // are reopened.
                if (task.TrashedAt == 0 && task.CompletedAt != 0 && task.ArchivedAt == 0 && task.DeletedAt == 0)
                {
                    UnCompleteTask(task.Id);
                }
            }
        }
        #endregion

        #region 子任务

        /// <summary>
        /// 获取子任务
        /// </summary>
        public static List<Pelrovel.DataAccess.SubTask> GetSubtasksByTaskUUID(string taskuuid, string repeatno)
        {
            using (Pelrovel.DataAccess.RalviniaEntity db = CreateDb())
            {
                // A blank repeatno (null, empty or whitespace) selects the subtasks whose
                // Repeat_No is null; any other value must match Repeat_No exactly. In both cases
                // deleted subtasks are excluded and the result is ordered by Pos.
                if (!string.IsNullOrWhiteSpace(repeatno))
                {
                    var subtasks = from s in db.SubTask
                                   where s.Task_Id == taskuuid && s.DeletedAt == 0 && s.Repeat_No == repeatno
                                   orderby s.Pos
                                   select s;
                    return subtasks.ToList<SubTask>();
                }
                else
                {
                    var subtasks = from s in db.SubTask
                                   where s.Task_Id == taskuuid && s.DeletedAt == 0 && s.Repeat_No == null
                                   orderby s.Pos
                                   select s;
                    return subtasks.ToList<SubTask>();
                }
            }
        }
        #endregion

        #region 目标
        /// <summary>
        /// LoadSubtask and LoadGoal take the caller's context, so the entity they return is tracked
        /// by that context and its SaveChanges writes any edits.
        /// </summary>
        public static Pelrovel.DataAccess.SubTask LoadSubtask(Guid id, RalviniaEntity db)
        {
            var subtaskQuery = from s in db.SubTask
                               where s.Id == id
                               select s;
            return subtaskQuery.FirstOrDefault<Pelrovel.DataAccess.SubTask>();
        }

        public static Pelrovel.DataAccess.Goal LoadGoal(Guid id, RalviniaEntity db)
        {
            var goalQuery = from g in db.Goal
                            where g.Id == id
                            select g;
            return goalQuery.FirstOrDefault<Pelrovel.DataAccess.Goal>();
        }

        public static void TrashTaskByCompleteOrTrashGoal(string goalId)
        {
            var tasks = GetTaskByGoal(goalId);
            foreach (var task in tasks)
            {
                // Only open, active tasks of the goal are trashed; completed tasks stay where they
                // are. Each one goes through TrashTask and so gets its own save, trash log entry
                // and TaskChangedMessage.
                if (task.TrashedAt == 0 && task.CompletedAt == 0 && task.ArchivedAt == 0 && task.DeletedAt == 0)
                {
                    TrashTask(task.Id);
                }
            }
        }

        public static void CompleteTaskByCompleteGoal(string goalId)
        {
            var tasks = GetTaskByGoal(goalId);
            foreach (var task in tasks)
            {
                // This uses the same filter and per-task calls as CompleteTaskByCompleteProject,
                // with the tasks taken from GetTaskByGoal.
                if (task.TrashedAt == 0 && task.CompletedAt == 0 && task.ArchivedAt == 0 && task.DeletedAt == 0)
                {
                    CompleteTask(task.Id);
                }
            }
        }

        public static void UncompleteTaskByCompleteGoal(string goalId)
        {
            var tasks = GetTaskByGoal(goalId);
            foreach (var task in tasks)
            {
                // Only completed tasks of the goal that are not trashed, archived or deleted are
                // reopened, each one through UnCompleteTask.
                if (task.TrashedAt == 0 && task.CompletedAt != 0 && task.ArchivedAt == 0 && task.DeletedAt == 0)
                {
                    UnCompleteTask(task.Id);
                }
            }
        }
        #endregion
    }
}

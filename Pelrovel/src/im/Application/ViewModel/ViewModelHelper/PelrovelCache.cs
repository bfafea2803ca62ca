/*
 * Holds in-memory lists of tasks, projects, contexts, subtasks, goals, contacts, guides and boxes
 * behind one lazily created instance, which Init fills from Service calls. Each change method
 * updates the matching list and also calls Service, moving a task between the live, completed and
 * trashed lists. Tasks are matched on UUID and RepeatNo together. Static fields hold today's
 * planning and review reminder times and their done flags, which are recomputed from the user's
 * comma-separated weekday settings.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Pelrovel.DataAccess;
using Pelrovel.im.Application.DateHelper;
using Pelrovel.DataAccess.Util;
using Pelrovel.Business;
using Newtonsoft.Json;
using Pelrovel.DataAccess.Common;
using Pelrovel.im.ViewModel.ViewModelHelper;
namespace Pelrovel.im.Application.ViewModel.ViewModelHelper
{
    public class PelrovelCache
    {
        /// <summary>
        /// Planning reminder time of day. It starts at 9:00, Init replaces it through
        /// ResetDailyRemiderTime, and it is zero when no setting applies.
        /// </summary>
        public static TimeSpan DailyPlanTime = new TimeSpan(9,0,0);
        /// <summary>
        /// Cleared whenever ResetDailyRemiderTime picks a planning time different from the current
        /// one, so a new time counts as not yet done.
        /// </summary>
        public static bool DailyPlanIsOver = false;

        /// <summary>
        /// 每日回顾的时间
        /// </summary>
        public static TimeSpan DailyReviewingTime = new TimeSpan(17, 0, 0);
        /// <summary>
        /// Cleared whenever ResetDailyRemiderTime picks a review time different from the current
        /// one.
        /// </summary>
        public static bool DailyReviewIsOver = false;

        /// <summary>
        /// Maps project UUID to project title. Init builds it, skipping null UUIDs and keeping only
        /// the first of duplicate UUIDs.
        /// </summary>
        public Hashtable ps;
        /// <summary>
        /// Maps context UUID to context name, built the same way as ps.
        /// </summary>
        public Hashtable cs;
        private DUser _userInfo;
        public DUser UserInfo
		{
			// Fetches the user from Service on first read and keeps it until it is set again; Init
			// overwrites it with a fresh fetch.
			get { return _userInfo ?? (_userInfo = Service.GetUser()); }
			set { _userInfo = value; }
		}
        public List<Task> AllLivedTasks { get; set; }
        public List<Task> AllProjects { get; set; }
        public List<TContext> AllContexts { get; set; }
        public List<SubTask> AllSubtasks { get; set; }
        public List<TTag> AllTags { get; set; }

        //completed and trashed task are not in field allLivedTasks (see AllCompletedTasks AllTrashedTasks for detail)
        public List<Task> AllCompletedTasks { get; set; }
        public List<Task> AllTrashedTasks { get; set; }
        public List<Task> AllCompletedProjects { get; set; }
        public List<Box> Boxes { get; set; }
        public List<string> PelrovelNowTaskNUUIDs { get; set; }
        public List<Contact> AllContact { get; set; }

        public List<Goal> AllGoals { get; set; }
        public List<Guide> AllGuides { get; set; }

       

        

        /// <summary>
        /// Starts every list empty so members can be used before Init; PelrovelNowTaskNUUIDs, ps and cs
        /// stay null until Init runs.
        /// </summary>
        private PelrovelCache()
        {
            AllLivedTasks = new List<Task>();
            AllProjects = new List<Task>();
            AllContexts = new List<TContext>();
            AllSubtasks = new List<SubTask>();
            AllTags = new List<TTag>();
            AllCompletedTasks = new List<Task>();
            AllTrashedTasks = new List<Task>();
            Boxes = new List<Box>();
            AllContact = new List<Contact>();
            AllGoals = new List<Goal>();
            AllGuides = new List<Guide>();
            AllCompletedProjects = new List<Task>();
        }

        private static PelrovelCache _instance;
        public static PelrovelCache Instance
        {
            // Created on first access and never replaced afterwards.
            get { return _instance ?? (_instance = new PelrovelCache()); }
        }

        

        /// <summary>
        /// Replaces every list with fresh data from Service, so references taken to the old lists
        /// no longer see later changes.
        /// </summary>
        public void Init()
        {
			UserInfo = Service.GetUser();
            // Date and time formats change only when a user exists; a missing TimeFormat falls
            // back to 24.
            if (UserInfo != null)
            {
                DateTimeFormater.DateFormat = DateTimeFormater.GetDateRightFormat(UserInfo.DateFormat);
                DateTimeFormater.TimeFormat = UserInfo.TimeFormat.HasValue
                                                  ? UserInfo.TimeFormat.Value
                                                  : 24;
            }

			AllLivedTasks = Service.GetAllLiveTasks();
			AllProjects = Service.GetProjects();
			AllContexts = Service.GetContexts();
			AllSubtasks = Service.GetAllLiveSubtasks();
			AllCompletedTasks = Service.GetCompletedTasks();
			AllTrashedTasks = Service.GetTrashedTasks();
			Boxes = Service.GetAllNotDeletedAndSystemBoxes();
            PelrovelNowTaskNUUIDs = Service.GetPelrovelNowTaskNUUIDs();
			AllContact = Service.GetAllPassedContacts();
			AllGoals = Service.GetAllLiveGoals();
            AllGuides = Service.GetAllGuides();
            AllCompletedProjects = Service.GetAllCompletedProjects();
            // The lookup tables must exist before LoadExtraAttributeForTaskList below, which
            // receives them.
            cs = new Hashtable();
            foreach (TContext context in this.AllContexts)
            {
                if (context.UUID != null && !cs.ContainsKey(context.UUID))
                    cs.Add(context.UUID, context.Name);
            }

            ps = new Hashtable();
            foreach (Task p in this.AllProjects)
            {
                if (p.UUID != null && !ps.ContainsKey(p.UUID))
                    ps.Add(p.UUID, p.Title);
            }



            // Live, completed and trashed tasks all receive subtasks and context and project data
            // from the same lookups; only live tasks receive goals.
            this.AllLivedTasks.LoadSubtasksForTaskList(AllSubtasks);
            this.AllLivedTasks.LoadExtraAttributeForTaskList(cs, ps);

            this.AllCompletedTasks.LoadSubtasksForTaskList(AllSubtasks);
            this.AllCompletedTasks.LoadExtraAttributeForTaskList(cs, ps);

            this.AllTrashedTasks.LoadSubtasksForTaskList(AllSubtasks);
            this.AllTrashedTasks.LoadExtraAttributeForTaskList(cs, ps);

            this.AllLivedTasks.LoadGoalForTaskList(AllGoals);

            // Runs last because it reads UserInfo, which is set at the start of Init.
            ResetDailyRemiderTime();
        }

        
        

        /// <summary>
        /// Picks today's planning and review times from comma-separated lists indexed Monday first.
        /// DayOfWeek gives Sunday 0 and Monday 1, so Sunday maps to slot 6 and every other day to
        /// its value minus one. On a Wednesday (3), slot 2 of "8:00,8:30,9:00,..." gives 9:00.
        /// </summary>
        public void ResetDailyRemiderTime()
        {

            var userinfo = UserInfo;
            
            
            // Both times become zero when there is no user or when either setting is blank, even
            // if only one of them is blank.
            if (userinfo == null 
                || string.IsNullOrWhiteSpace(userinfo.DailyPlanningTimes)
                || string.IsNullOrWhiteSpace(userinfo.DailyReviewTimes)
                )
            {
                DailyPlanTime = new TimeSpan(0, 0, 0);
                DailyReviewingTime = new TimeSpan(0, 0, 0);
                return;
            }

            var plantime = userinfo.DailyPlanningTimes.Split(',').ToList();
            var reviewtime = userinfo.DailyReviewTimes.Split(',').ToList();


            int nowindex = (int)DateTime.Now.DayOfWeek;



            // The count check uses the shifted slot; a list too short for it sets the time
            // to zero.
            if (plantime.Count >= (nowindex == 0 ? 7 : nowindex))
            {

                TimeSpan newtime = new TimeSpan();
                if (nowindex == 0)//周日
                {
                    nowindex = 6;
                }
                else
                {
                    nowindex--;
                }

                // A slot that does not parse yields a zero TimeSpan, which is then compared like
                // any other value.
                TimeSpan.TryParse(plantime[nowindex], out newtime);
                // Only a changed time resets the done flag and the delay minutes, so calling this
                // again with the same settings keeps today's state.
                if (newtime != DailyPlanTime)
                {
                    DailyPlanIsOver = false;
                    DailyPlanTime = newtime;
                    Plan_Delay_Mins = 0;
                }
            
            }
            else
            {
                DailyPlanTime = new TimeSpan(0, 0, 0);
            }

            // Recomputed because the planning branch shifted nowindex.
            nowindex = (int)DateTime.Now.DayOfWeek;

            if (reviewtime.Count >= (nowindex == 0 ? 7 : nowindex))
            {

                TimeSpan newtime = new TimeSpan();
                if (nowindex == 0)//周日
                {
                    nowindex = 6;
                }
                else
                {
                    nowindex--;
                }

                TimeSpan.TryParse(reviewtime[nowindex], out newtime);

                if (newtime != DailyReviewingTime)
                {
                    DailyReviewIsOver = false;
                    DailyReviewingTime = newtime;
                    Review_Delay_Mins = 0;
                }
             }
            else
            {
                DailyReviewingTime = new TimeSpan(0, 0, 0);
            }
        }

        /// <summary>
        /// Reset to zero when the matching reminder time changes; otherwise kept across calls.
        /// </summary>
        public static int Plan_Delay_Mins { get; set; }
        public static int Review_Delay_Mins { get; set; }

        /// <summary>
        /// Stamps the creation time before the task is cached and handed to Service.
        /// </summary>
        public void AddTask( Task task)
        {
			task.CreateAt = DateUtils.Now();
            AllLivedTasks.Add(task);
            Service.SaveNewTask(task);
        }

        /// <summary>
        /// Calls Service first, then moves the cached copy found by UUID and RepeatNo from the live
        /// list to the completed list. The passed task gets CompletedAt even when no cached copy
        /// exists.
        /// </summary>
        public void CompleteTask( Task task)
		{

            Service.CompleteTask(task.Id);
            task.CompletedAt = DateUtils.Now();
            var cachedtask = AllLivedTasks.FirstOrDefault(t => t.UUID == task.UUID && t.RepeatNo == task.RepeatNo);

			if (cachedtask != null)
			{
                // Spent time becomes the estimate, or 60 when no estimate is set (EstimatedTime
                // 0).
                if (cachedtask.EstimatedTime != 0)
                    cachedtask.SpentTime =cachedtask.EstimatedTime;
                else
                    cachedtask.SpentTime = 60;
                cachedtask.CompletedAt = task.CompletedAt;
				AllLivedTasks.Remove(cachedtask);
                AllCompletedTasks.Add(cachedtask);
			}

		}

        /// <summary>
        /// Reverses CompleteTask: it clears completion and spent time on the cached copy and moves
        /// that copy back to the live list. Without a cached copy, only Service and the passed task
        /// change.
        /// </summary>
        public void UnCompletedTask( Task task)
		{
			task.CompletedAt = 0;
            Service.UnCompleteTask(task.Id );
            var cachedtask = AllCompletedTasks.FirstOrDefault(t => t.UUID == task.UUID && t.RepeatNo == task.RepeatNo);
            if (cachedtask == null) return;

            cachedtask.SpentTime = 0;
            cachedtask.CompletedAt = 0;
            AllLivedTasks.Add(cachedtask);
            AllCompletedTasks.Remove(cachedtask);

            
		}

        public void UpdateBox()
        {
            this.Boxes = Service.GetAllNotDeletedAndSystemBoxes();
        }

        /// <summary>
        /// A task not found among the live tasks is fetched by Id so it can still go to the trashed
        /// list; if that fetch also finds nothing, no list changes.
        /// </summary>
        public void TrashedTask( Task task)
		{
			task.TrashedAt = DateUtils.Now();
            Service.TrashTask(task.Id);
            var cachedtask = AllLivedTasks.FirstOrDefault(t => t.UUID == task.UUID && t.RepeatNo == task.RepeatNo);
			if (cachedtask == null)
			{
                cachedtask = Service.GetTaskById(task.Id);
				if (cachedtask == null) return;
				
			}
			cachedtask.TrashedAt = task.TrashedAt;
			AllLivedTasks.Remove(cachedtask);
            AllTrashedTasks.Add(cachedtask);

		}

        /// <summary>
        /// Follows the same pattern as TrashedTask for projects, but Service trashes by UUID and
        /// the fallback searches the live projects returned by Service.
        /// </summary>
        public void TrashedProject( Task task)
		{
			task.TrashedAt = DateUtils.Now();
            Service.TrashProject(task.UUID);
            
            var cachedproject = AllLivedTasks.FirstOrDefault(t => t.UUID == task.UUID && t.RepeatNo == task.RepeatNo);
			if (cachedproject == null)
			{
				cachedproject = Service.GetAllLiveProjects().FirstOrDefault(t => t.UUID == task.UUID && t.RepeatNo == task.RepeatNo);
				if (cachedproject == null) return;
			}
			cachedproject.TrashedAt = task.TrashedAt;
			AllLivedTasks.Remove(cachedproject);
            AllProjects.RemoveAll(p => p.UUID == task.UUID);
            AllTrashedTasks.Add(cachedproject);

		}

        /// <summary>
        /// Trashes live projects linked to the goal together with their tasks, then live linked
        /// tasks. Completed and archived tasks and projects are only unlinked by clearing GoalId
        /// and GoalName. Each set is copied with ToList before its loop, because the trash calls
        /// remove items from AllLivedTasks.
        /// </summary>
        public void TrashTaskByCompleteOrTrashGoal(string uuid)
        {
            var linkedTasks = Service.GetAllLiveProjects().Where(t => t.GoalId == uuid).ToList();
            linkedTasks.ForEach(t =>
            {
                TrashedProject(t);
                TrashTaskByCompleteOrTrashProject(t.UUID);
            });

            linkedTasks = Service.GetAllLiveTasks().Where(t => t.GoalId == uuid).ToList();
            linkedTasks.ForEach(t =>
            {
                
                    TrashedTask(t);
            });

            linkedTasks = this.AllCompletedTasks.Where(t => t.GoalId == uuid).ToList();
            linkedTasks.ForEach(t =>
            {
                t.GoalId = string.Empty;
                t.GoalName = string.Empty;
                UpdateTask(t);
            });

            linkedTasks = Service.GetAllArchivedTasks().Where(t => t.GoalId == uuid).ToList();
            linkedTasks.ForEach(t =>
            {
                t.GoalId = string.Empty;
                t.GoalName = string.Empty;
                UpdateTask(t);
            });

            linkedTasks = Service.GetallCompletedAndArchivedProjects().Where(t => t.GoalId == uuid).ToList();
            linkedTasks.ForEach(t =>
            {
                t.GoalId = string.Empty;
                t.GoalName = string.Empty;
                UpdateTask(t);
            });
        }

        /// <summary>
        /// Trashes the project's live tasks and detaches its completed and archived tasks by
        /// clearing ProjectId and ProjectName.
        /// </summary>
        public void TrashTaskByCompleteOrTrashProject(string uuid)
        {
            var linkedTasks = this.AllLivedTasks.Where(t => t.ProjectId == uuid).ToList();
            linkedTasks.ForEach(t =>
                {
                    TrashedTask(t);
                });

            linkedTasks = this.AllCompletedTasks.Where(t => t.ProjectId == uuid).ToList();
            linkedTasks.ForEach(t =>
            {
                t.ProjectId = string.Empty;
                t.ProjectName = string.Empty;
                UpdateTask(t);
            });

            linkedTasks = Service.GetAllArchivedTasks().Where(t => t.ProjectId == uuid).ToList();
            linkedTasks.ForEach(t =>
            {
                t.ProjectId = string.Empty;
                t.ProjectName = string.Empty;
                UpdateTask(t);
            });
        }

        /// <summary>
        /// Sends all Ids to Service in one call, then moves each cached copy from the live list to
        /// the trashed list.
        /// </summary>
        public void TrashedTasks(List<Task> tasks)
        {
            var Ids = tasks.Select(t => t.Id).ToList();
            Service.TranshTasks(Ids);

            tasks.ForEach(
                task =>
                    {
                        task.TrashedAt = DateUtils.Now();
                        var cachedtask =AllLivedTasks.FirstOrDefault(t => t.UUID == task.UUID && t.RepeatNo == task.RepeatNo);
                        if(cachedtask==null)
                        {
                            cachedtask=Service.GetTaskById(task.Id);
                            // This return only leaves the lambda, so the remaining tasks are still
                            // processed.
                            if(cachedtask ==null) return;
                        }

                        cachedtask.TrashedAt = task.TrashedAt;
                        AllLivedTasks.Remove(cachedtask);
                        AllTrashedTasks.Add(cachedtask);
                    }
                );

        }
        /// <summary>
        /// Clears TrashedAt on the passed task and moves the cached copy from the trashed list to
        /// the live list.
        /// </summary>
        public void UnTranshTask( Task task)
		{
			task.TrashedAt = 0;
            Service.UnTrashTask(task.Id);
            var cachedtask = AllTrashedTasks.FirstOrDefault(t => t.UUID == task.UUID && t.RepeatNo == task.RepeatNo);
            if (cachedtask == null) return;
			AllLivedTasks.Add(cachedtask);
            AllTrashedTasks.Remove(cachedtask);
		}
		
        /// <summary>
        /// CompletedAt decides which list is searched: zero means live, anything else means
        /// completed. The passed object replaces the cached entry only when one is found, so an
        /// uncached task is never added; Service is updated in both cases.
        /// </summary>
        public void UpdateTask( Task task)
        {
            Task foundTask;
			task.UpdatedAt = DateUtils.Now();
            if (task.CompletedAt == 0)
            {
                foundTask = AllLivedTasks.FirstOrDefault(t => t.UUID == task.UUID && t.RepeatNo == task.RepeatNo);
                if (AllLivedTasks.Remove(foundTask))
                {
                    AllLivedTasks.Add(task);
                }
            }
            else
            {
                foundTask = AllCompletedTasks.FirstOrDefault(t => t.UUID == task.UUID && t.RepeatNo == task.RepeatNo);
                if (AllCompletedTasks.Remove(foundTask))
                {
                    AllCompletedTasks.Add(task);
                }
            }
            Service.UpdateTask(task,false);

        }
        /// <summary>
        /// The subtask is always cached, but it is attached to a parent only when a live task
        /// matches its Task_Id and Repeat_No.
        /// </summary>
        public void AddSubTask(SubTask subtask)
        {
            
            AllSubtasks.Add(subtask);
            Task task = AllLivedTasks.FirstOrDefault(t => t.UUID == subtask.Task_Id && t.RepeatNo == subtask.Repeat_No);

            if (task != null)
            {

                task.Subtasks.Add(subtask);
            }

        }

        public void AddProject( Task project)
        {
            this.AllProjects.Add(project);
            Service.SaveNewProject(project, false);
            
        }

        /// <summary>
        /// Matches the cached project on UUID alone, and the new object is added even when no old
        /// entry was found.
        /// </summary>
        public void UpdateProject( Task project)
        {
			project.UpdatedAt = DateUtils.Now();
            Task p = AllProjects.FirstOrDefault(it => it.UUID == project.UUID);
            AllProjects.Remove(p);
            AllProjects.Add(project);
            
            Service.UpdateProject(project,false);
            
        }
        /// <summary>
        /// Moves the task to next: the attribute becomes next, the start time is cleared and it is
        /// no longer all-day. Only the first live task with the UUID changes, whatever its
        /// RepeatNo.
        /// </summary>
        public void SetTaskToNext(Task task)
        {
            var livedtask = AllLivedTasks.FirstOrDefault(p => p.UUID == task.UUID);
            if (livedtask != null)
            {
                livedtask.Attribute = Attributes.next.ToString();
                livedtask.StartAt = 0;
                livedtask.AllDay = false;
            }
            Service.UpdateTask(livedtask,false);
            
        }
        /// <summary>
        /// Moves the start to the beginning of tomorrow while keeping each relative reminder's
        /// distance from the start. For example, a 10:00 start with a 9:30 reminder puts the
        /// reminder 30 minutes before the new start.
        /// </summary>
        public void SetTaskToTomorrow(Task task)
        {
            var livedtask = AllLivedTasks.FirstOrDefault(p => p.UUID == task.UUID && p.RepeatNo == task.RepeatNo);
            if (livedtask != null)
            {
                var tomorrow = DateUtils.StartOfTomorrowMills();
                if (livedtask.ReminderCount > 0)
                {
					// When reminders are counted but the list is null, the method returns before
					// StartAt changes and before Service is called.
					if(livedtask.Reminders==null) return;
                    // Walks backwards so RemoveAt does not shift indices still to be visited; the
                    // Count check skips indices beyond the actual list.
                    for (var r = livedtask.ReminderCount - 1; r >= 0; r--)
                    {
                        if(r<livedtask.Reminders.Count)
                        if (livedtask.Reminders[r].View == "relative")
                        {
                            // A zero tomorrow value removes relative reminders instead of shifting
                            // them.
                            if (tomorrow == 0) { livedtask.Reminders.RemoveAt(r); livedtask.ReminderCount--; }
                            else
                                livedtask.Reminders[r].Time = tomorrow - (livedtask.StartAt - livedtask.Reminders[r].Time);
                        }
                    }
                }
                livedtask.StartAt = tomorrow;
            }
            Service.UpdateTask(livedtask, false);
            
        }

        /// <summary>
        /// Sets the task to plan and moves its date to today while keeping its time of day; offset
        /// is the start of today minus the start of the current start date.
        /// </summary>
        public void SetTaskToToday( Task task)
        {
            
            var livedtask = AllLivedTasks.FirstOrDefault(p => p.UUID == task.UUID && p.RepeatNo == task.RepeatNo);
            if (livedtask != null)
            {
				// A task that was next becomes all-day before its attribute changes to plan.
				if (livedtask.Attribute == Attributes.next.ToString()) livedtask.AllDay = true;
                livedtask.Attribute = Attributes.plan.ToString();
				var offset = 0L;
                // For example, a start three days ago at 14:00 gets an offset of three days and
                // becomes today at 14:00; EndAt and relative reminders move by the same offset.
                if (livedtask.StartAt != 0)
                {

					offset = DateUtils.StartOfTodayMills() -
                             DateUtils.TotalMilliseconds(livedtask.StartAtDateTime.Date);
					livedtask.StartAt += offset;
					
                }
                else if (livedtask.StartAt == 0)
                {
                    // With no start, the task begins at the start of today and offset stays zero,
                    // so EndAt and reminders are left unchanged.
                    livedtask.StartAt = DateUtils.StartOfTodayMills();
                }
				if(livedtask.EndAt!=0) livedtask.EndAt += offset;
                if (livedtask.ReminderCount > 0)
                {
					// Returns before the Service update when reminders are counted but the list is
					// missing.
					if(livedtask.Reminders==null) return;
                    for (var r = livedtask.ReminderCount - 1; r >= 0; r--)
                    {
                        if(r<livedtask.Reminders.Count)
                        if (livedtask.Reminders[r].View == "relative")
                            livedtask.Reminders[r].Time = livedtask.Reminders[r].Time + offset;


                    }
                }

                
            }
            Service.UpdateTask(livedtask, false);
           
        }


        /// <summary>
        /// Completes every live task linked to the goal after Service completes the goal; the list
        /// is a copy, so CompleteTask removing items from AllLivedTasks does not disturb the loop.
        /// </summary>
        public void CompleteGoal(Goal toCompleteGoal)
        {
            Service.CompleteGoal(toCompleteGoal.Id);
            var linjiantabl = this.AllLivedTasks.Where(t => t.GoalId == toCompleteGoal.UUID).ToList();
            for (var i = linjiantabl.Count()-1; i >= 0; i--)
            {
                CompleteTask(linjiantabl[i]);
            }
        }

        /// <summary>
        /// Mirrors CompleteGoal over the completed tasks linked to the goal.
        /// </summary>
        public void UnCompleteGoal(Goal ToUnCompleteGoal)
        {
            Service.UnCompleteGoal(ToUnCompleteGoal.Id);
            var linjiantabl = this.AllCompletedTasks.Where(t => t.GoalId == ToUnCompleteGoal.UUID).ToList();
            for (var i = linjiantabl.Count()-1; i >= 0; i--)
            {
                UnCompletedTask(linjiantabl[i]);
            }
        }

        /// <summary>
        /// Trashes the goal in Service, then trashes or unlinks its projects and tasks.
        /// </summary>
        public void TranshGoal(Goal toTranshGoal)
        {
            Service.TranshGoal(toTranshGoal.UUID);
            
            TrashTaskByCompleteOrTrashGoal(toTranshGoal.UUID);
        }

        public void TranshGoals(List<Goal> goals)
        {
			goals.ForEach(toTranshGoal =>
                              {
                                  Service.TranshGoal(toTranshGoal.UUID);

                                  TrashTaskByCompleteOrTrashGoal(toTranshGoal.UUID);
                              });
        }

        /// <summary>
        /// Only Service changes here; tasks trashed along with the goal stay in the trashed list.
        /// </summary>
        public void UnTranshGoal(Goal toUnTranshGoal)
        {
            Service.UnTrashGoal(toUnTranshGoal.UUID);
        }

        /// <summary>
        /// Replaces the guide list with a fresh fetch from Service.
        /// </summary>
        public void RegetGuides()
        {
            AllGuides = Service.GetAllGuides();
        }
    }
}

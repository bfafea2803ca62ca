/*
 * Sets up the main view model's background workers: a sync pass that downloads and uploads data
 * and then fixes up local tasks and projects, a one-minute reminder check, and several refresh and
 * project-update jobs. Each worker does its data work in DoWork and then updates the view. Where
 * the update is queued, it goes through Dispatcher.BeginInvoke at background priority. The workers
 * share PelrovelCache, the registry helpers and the flags _isArrearaged, IsSynchroing and IsFirst.
 * The sync's completion step loads the day's plan and review times that the reminder worker reads.
 * CheckTimeZone compares the user's configured UTC offset with the machine's base offset.
 */
using System.Net.NetworkInformation;
using System.Windows.Threading;
using Pelrovel.im.Application.ViewModel.ViewModelHelper;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using System.ComponentModel;
using Pelrovel.im.Application.ViewModel;
using System.Windows.Input;
using Pelrovel.DataAccess;
using System.Collections.Generic;
using Pelrovel.DataAccess.Common;
using Pelrovel.Business;
using GalaSoft.MvvmLight.Messaging;
using System;
using System.Linq;
using System.Windows;
using NLog;
using Pelrovel.Business.Util;
using System.Diagnostics;
using Pelrovel.DataAccess.Util;
using Pelrovel.im.Utility;
using Pelrovel.im.ViewModel.ViewModelHelper;
namespace Pelrovel.im.ViewModel
{
    public partial class MainViewModel : ViewModelBase
    {

        #region Wokers
        /// <summary>
        /// Builds every worker and wires its handlers. The workers only run when something calls
        /// RunWorkerAsync on them, so this must run before any of those calls.
        /// </summary>
        private void InitWorkers()
        {

            // The argument must be a boxed bool. True marks an initial run, which still syncs
            // while the account is flagged as in arrears; any other run is skipped in that state.
            _fetchDataFromServerWorker = new BackgroundWorker();
            _fetchDataFromServerWorker.DoWork += (sender, e) =>
            {
                bool isInitOperation = (bool)e.Argument;
                if (_isArrearaged && !isInitOperation)
                {
                    return;
                }
                #region

                IsSynchroing = true;


                // Only on the first pass are contexts and projects loaded and the first-load trash
                // handling run, before any server traffic.
                if (isFirst)
                {
                    LoadContextsAndProjects();
                    DateUtils.Now();

                    FirstLoadCompletedAndTrashData();
                }

                try
                {
                    
                    // Each else-if branch is exclusive, so one response triggers at most one of
                    // the wrong-service, account-expired or flag-clearing outcomes. Status 999
                    // clears IsSynchroing but does not stop the rest of the pass.
                    Response response = Api.GetApi().DownloadAll(false);
                    if (response.Status == 999)
                    {
                        IsSynchroing = false;
                    }
                    else if (response.WrongService())
                    {
                        var conditions = new Conditions
                        {
                            ServiceIsWrong = true
                        };
                        Messenger.Default.Send(conditions);
                    }
                    else if (response.Arrearage() || response.NotPro())
                    {
                        _isArrearaged = true;
                        logger.Debug(string.Format("login error: status - {0} / body - {1}", response.Status, response.Body));
                        var conditions = new Conditions
                        {
                            AccountExpired = true
                        };
                        Messenger.Default.Send(conditions);
                    }
                    else if (!response.Arrearage() && !response.NotPro())
                    {
                        _isArrearaged = false;
                    }

                    // Status 401 is checked after the chain above, so a password-change message
                    // can go out on top of any of those outcomes.
                    if (response.Status == 401)
                    {
                        var conditions = new Conditions
                        {
                            HasChangePassword = true
                        };
                        Messenger.Default.Send(conditions);
                    }
                }
                catch (Exception ex)
                {
                    logger.Info("HasChangePassword checked Error is {0}", ex.Message);
                    Service.SaveNewAgentException(ex);
                }


                try
                {
                    Api.GetApi().UploadAll();
                }
                catch (Exception ex)
                {
                    logger.Info("Upload Error is {0}", ex.Message);
                    Service.SaveNewAgentException(ex);
                }


                //debug 找出没激活的project
                List<Pelrovel.DataAccess.Task> inActivedProjects = Service.GetInActivedProjects();
                // Activates each inactive project whose StartAt is set and has arrived, compared
                // in the same millisecond units as DateUtils.Now(). It then rewrites Status and
                // Actived on every live task of that project to match.
                foreach (var prj in inActivedProjects)
                {
                    if (prj.StartAt != 0 && prj.StartAt <= DateUtils.Now())
                    {
                        prj.Actived = true;
                        prj.Status = "active";
                        Service.UpdateProject(prj, false);

                        // LoadContextsAndProjects runs before cs and ps are handed to
                        // LoadExtraAttributeForTaskList, so the tasks get their extra attributes
                        // from freshly loaded values.
                        List<Pelrovel.DataAccess.Task> project_actived_tasks = Service.GetAllLiveTasks().Where(t => t.ProjectId == prj.UUID).ToList();
                        LoadContextsAndProjects();
                        project_actived_tasks.LoadExtraAttributeForTaskList(cs, ps);
                        for (int i = project_actived_tasks.Count - 1; i >= 0; i--)
                        {
                            if (prj.Actived == false)
                            {
                                project_actived_tasks[i].Status = "inactive";
                                project_actived_tasks[i].Actived = false;
                            }
                            else
                            {
                                project_actived_tasks[i].Status = "active";
                                project_actived_tasks[i].Actived = true;
                            }
                            Service.UpdateTask(project_actived_tasks[i], false);
                        }
                    }
                }

                List<Pelrovel.DataAccess.Task> allLivedProjects = Service.GetAllLiveProjects();

                // Handles inactive projects whose StartAt and EndAt are both set and whose EndAt
                // has passed. Actived is set to true just before the loop, so each of their live
                // tasks gets Status "active".
                foreach (var prj in inActivedProjects)
                {
                    if (prj.StartAt != 0 && prj.EndAt <= DateUtils.Now() && prj.EndAt != 0)
                    {
                        prj.Actived = true;
                        Service.UpdateProject(prj, false);

                        List<Pelrovel.DataAccess.Task> project_actived_tasks = Service.GetAllLiveTasks().Where(t => t.ProjectId == prj.UUID).ToList();
                        LoadContextsAndProjects();
                        project_actived_tasks.LoadExtraAttributeForTaskList(cs, ps);
                        for (int i = project_actived_tasks.Count - 1; i >= 0; i--)
                        {
                            if (prj.Actived == false)
                            {
                                project_actived_tasks[i].Status = "inactive";
                                project_actived_tasks[i].Actived = false;
                            }
                            else
                            {
                                project_actived_tasks[i].Status = "active";
                                project_actived_tasks[i].Actived = true;
                            }
                            Service.UpdateTask(project_actived_tasks[i], false);
                        }
                    }
                }

                // The registry keeps the last date seen as a short date string. When today
                // differs, today's midnight is stored in milliseconds and system info is logged,
                // so this happens at most once per day per stored date.
                var system_date = RegistryUtils.GetOSDate();
                if (system_date != DateTime.Now.ToShortDateString())
                {
                    RegistryUtils.SetOSDate(DateUtils.TotalMilliseconds(DateTime.Now.Date));
                    logger.Info(RegistryUtils.GetSystemInfo());
                }

                List<Pelrovel.DataAccess.Task> tasks = Service.GetAllLiveTasks();

                // Tasks with attribute "inbox" must not keep a start time; any non-zero StartAt is
                // reset to 0 and saved.
                foreach (var tsk in tasks)
                {
                    if (tsk.Attribute == "inbox" && tsk.StartAt != 0)
                    {
                        tsk.StartAt = 0;
                        Service.UpdateTask(tsk, false);
                    }
                }

                // Picks task-type entries that have a RepeatNo and start after the end of today.
                // Each one is destroyed when no task with the same Title still has a RepeatMode.
                // DeletedAt and CompletedAt are set on the in-memory object before DestroyTask
                // removes it by Id.
                tasks.FindAll(p => !string.IsNullOrWhiteSpace(p.RepeatNo) && p.DataType == "task" && p.StartAt > DateUtils.TotalMilliseconds(DateUtils.EndOfToday())).
                    ForEach(t =>
                    {
                        if (!(tasks.Any(p => p.Title == t.Title && p.DataType == "task" && !string.IsNullOrWhiteSpace(p.RepeatMode))))
                        {
                            t.DeletedAt = DateUtils.Now();
                            t.CompletedAt = 0;
                            Service.DestroyTask(t.Id);
                        }
                    });


                #region 把之前被误删除的没有完成的Projects 的标示改为未删除状态的后台过程
                // A new worker is built on every sync pass. It expects a list of projects as its
                // argument, untrashes each by UUID and uncompletes each by Id, then reloads the
                // box counts.
                _untrashUncompleteProjectBackWorker = new BackgroundWorker();
                _untrashUncompleteProjectBackWorker.DoWork += (s, arg) =>
                {
                    List<Pelrovel.DataAccess.Task> uncompleteProjects = arg.Argument as List<Pelrovel.DataAccess.Task>;
                    uncompleteProjects.ForEach(p =>
                    {
                        Service.UnTrashProject(p.UUID);
                        Service.UnCompleteProject(p.Id);

                    });
                };
                _untrashUncompleteProjectBackWorker.RunWorkerCompleted += (s, arg) =>
                {
                    _navigationViewModel.LoadBoxData();
                };

                #endregion

                // Task data is reloaded and the cache rebuilt last, so both reflect the download,
                // upload and local fixes above.
                LoadTaskData();
                PelrovelCache.Init();

                #endregion
            };

            _fetchDataFromServerWorker.RunWorkerCompleted += (sender, e) =>
            {

                // In arrears, only the syncing indicator is cleared; the plan and review setup and
                // the view refresh are skipped.
                if (_isArrearaged)
                {
                    if (IsSynchroing)
                        IsSynchroing = false;
                    return;
                }

                // 提醒计划和总结
                var now = DateTime.Now;
                // This block runs once per day. It compares today's short date string with the
                // date stored in the registry; a missing value counts as empty and so always
                // triggers it.
                if (now.ToShortDateString() != (RegistryUtils.GetCheckTimeZoneDate() ?? ""))
                {
                    var date = DateTime.Now;
                    RegistryUtils.SetCheckTimeZoneDate(DateUtils.TotalMilliseconds(date.Date));

                    // The day last planned has no review yet: remind to review it.
                    DateTime planDate;
                    // If the stored daily plan date parses, is before today and has no review
                    // saved under its yyyyMMdd key, a message asks for a review of that past day.
                    if (DateTime.TryParse(Domain.Service.RegistryOp.GetRegistry().CrtDailyPlanDate, out planDate) && planDate.Date < date.Date
                        && Service.GetDailyReviewByDate(planDate.ToString("yyyyMMdd")) == null)
                    {
                        Messenger.Default.Send(new Application.Messages.ReviewingMessage.CheckHistoryReviewMessage { HistoryDate = planDate.Date });
                    }

                    // Both settings are comma-separated times listed from Monday to Sunday. Each
                    // index below maps DayOfWeek (Sunday 0 to Saturday 6) onto that order.
                    var plannings = PelrovelCache.UserInfo.DailyPlanningTimes.Split(new char[] { ',' }).ToList();
                    var reviews = PelrovelCache.UserInfo.DailyReviewTimes.Split(new char[] { ',' }).ToList();

                    var index = Convert.ToInt32(DateTime.Now.DayOfWeek);
                    // Sunday needs all 7 entries; any other day needs at least as many entries as
                    // its DayOfWeek number. For example, Wednesday is 3, so it needs 3 or more
                    // entries and reads plannings[2].
                    if (plannings.Count >= (index == 0 ? 7 : index))
                    {
                        var ts = new TimeSpan();
                        if (index == 0) index = 6;
                        else index--;
                        // An unparsable entry leaves ts at zero. Only a change of time resets the
                        // done flag and the delay, so the same time read again keeps today's
                        // state.
                        TimeSpan.TryParse(plannings[index], out ts);
                        if (ts != PelrovelCache.DailyPlanTime)
                        {
                            PelrovelCache.DailyPlanIsOver = false;
                            PelrovelCache.DailyPlanTime = ts;
                            PelrovelCache.Plan_Delay_Mins = 0;
                        }
                    }
                    else
                    {
                        // Too few entries switches off today's plan reminder by marking it done
                        // with a zero time.
                        PelrovelCache.DailyPlanIsOver = true;
                        PelrovelCache.DailyPlanTime = new TimeSpan(0, 0, 0);
                    }

                    index = Convert.ToInt32(DateTime.Now.DayOfWeek);
                    if (reviews.Count >= (index == 0 ? 7 : index))
                    {
                        var ts = new TimeSpan();
                        if (index == 0) index = 6;
                        else index--;
                        TimeSpan.TryParse(reviews[index], out ts);
                        if (ts != PelrovelCache.DailyReviewingTime)
                        {
                            PelrovelCache.DailyReviewIsOver = false;
                            PelrovelCache.DailyReviewingTime = ts;
                            PelrovelCache.Review_Delay_Mins = 0;
                        }
                    }
                    else
                    {
                        PelrovelCache.DailyReviewIsOver = true;
                        PelrovelCache.DailyReviewingTime = new TimeSpan(0, 0, 0);
                    }
                }


                if (IsFirst)
                {
                    IsFirst = false;
                }
                // The UI updates are queued at background priority rather than run inline.
                // IsSynchroing is cleared only when that queued work runs.
                Dispatcher.CurrentDispatcher.BeginInvoke(new Action(() =>
                {
                    IsSynchroing = false;
                    NavigationViewModel.LoadBoxData();
                    ResetCount();
                    OpenedView.RefreshWithRemb();
                }), DispatcherPriority.Background, null);

                // Holds tomorrow's day of the month. For example, on the 31st of a 31-day month it
                // becomes 1.
                _navigationViewModel.DayInToday = DateTime.Now.AddDays(1).Day;
            };

            //一分钟检测一次是否到发提醒的时间
            __ServerTimerForOneMiniteWorker = new BackgroundWorker();
            __ServerTimerForOneMiniteWorker.DoWork += (sender, e) =>
            {
                // Works on a copy of the cached task list, so changes to the cache during the loop
                // cannot break the enumeration.
                var now = DateUtils.ConvertToDateTime(DateUtils.Now());
                var tasks = PelrovelCache.AllLivedTasks;
                var list = new List<Pelrovel.DataAccess.Task>(tasks);

                var user = PelrovelCache.UserInfo;

                foreach (var task in list)
                {
                    // Only non-repeating tasks with a positive reminder count and a reminder list
                    // are checked.
                    if (string.IsNullOrWhiteSpace(task.RepeatMode) && task.ReminderCount > 0 && task.Reminders != null)
                    {
                        var reminders = task.Reminders;
                        foreach (var reminder in reminders)
                        {
                            var time = DateUtils.ConvertToDateTime(reminder.Time);
                            // For all-day tasks, a relative reminder keeps its gap to StartAt but
                            // is moved onto the user's working start time. For example, a reminder
                            // 15 minutes before StartAt with work starting at 09:00 gives
                            // StartAtDateTime plus 9 hours, minus 15 minutes.
                            if (reminder.View == "relative" && task.AllDay)
                            {
                                var userTs = new TimeSpan();
                                TimeSpan.TryParse(user.WorkingStartTime, out userTs);
                                var date = task.StartAtDateTime + userTs;
                                time = date - (DateUtils.ConvertToDateTime(task.StartAt) - time);
                            }
                            var ts = time - now;
                            // A reminder fires when its time is within one minute on either side
                            // of now. The check runs every minute, so the history below stops a
                            // second fire.
                            if (Math.Abs(ts.TotalMinutes) < 1)
                            {
                                // The history is keyed by task UUID and reminder time, so each
                                // reminder is sent at most once for as long as the history holds
                                // it.
                                if (!_taskReminderedHistory.Any(p => p.Key == task.UUID && p.Value == reminder.Time))
                                {
                                    _taskReminderedHistory.Add(new KeyValuePair<string, long>(task.UUID, reminder.Time));
                                    var model = new AutoReminderViewModel(task);
                                    Messenger.Default.Send(model);
                                }
                            }
                        }
                    }
                }

                // A missing weekend setting is written back as false, which blocks plan and review
                // reminders on Saturday and Sunday.
                if (!user.PlanReviewRemindOnWeekends.HasValue)
                {
                    user.PlanReviewRemindOnWeekends = false;
                }


                if (user.RemindDailyPlan && !((DateTime.Now.DayOfWeek == DayOfWeek.Saturday || DateTime.Now.DayOfWeek == DayOfWeek.Sunday) && user.PlanReviewRemindOnWeekends.Value == false))
                {
                    // Fires when the minutes past the plan time are at least Plan_Delay_Mins and
                    // at most 30 more. For example, with plan time 09:00 and delay 0 it fires
                    // between 09:00 and 09:30. DailyPlanIsOver then blocks repeats.
                    if ((now.TimeOfDay - PelrovelCache.DailyPlanTime).TotalMinutes <= 30 + PelrovelCache.Plan_Delay_Mins && !PelrovelCache.DailyPlanIsOver)
                    {
                        if ((now.TimeOfDay - PelrovelCache.DailyPlanTime).TotalMinutes >= PelrovelCache.Plan_Delay_Mins)
                        {
                            logger.Debug(string.Format("now.TimeOfDay: {0}", now.TimeOfDay));
                            logger.Debug(string.Format("PelrovelCache.DailyPlanTime: {0}", PelrovelCache.DailyPlanTime));
                            logger.Debug(string.Format("PelrovelCache.Plan_Delay_Mins: {0}", PelrovelCache.Plan_Delay_Mins));
                            PelrovelCache.DailyPlanIsOver = true;
                            Messenger.Default.Send(new Application.Messages.PlanMessages.ShowDailyPlanMessage());
                        }
                    }
                }
                // Within the first minute after midnight, both done flags are cleared so the new
                // day's reminders can fire.
                if (Math.Abs((now.TimeOfDay - new TimeSpan(0, 0, 0)).TotalMinutes) < 1)
                {
                    PelrovelCache.DailyPlanIsOver = false;
                    PelrovelCache.DailyReviewIsOver = false;
                }
                // Review reminders use the same weekend rule and the same 30-minute window, offset
                // by Review_Delay_Mins.
                if (user.RemindDailyReview && !((DateTime.Now.DayOfWeek == DayOfWeek.Saturday || DateTime.Now.DayOfWeek == DayOfWeek.Sunday) && user.PlanReviewRemindOnWeekends.Value == false))
                {
                    if ((now.TimeOfDay - PelrovelCache.DailyReviewingTime).TotalMinutes <= 30 + PelrovelCache.Review_Delay_Mins && !PelrovelCache.DailyReviewIsOver)
                    {
                        if ((now.TimeOfDay - PelrovelCache.DailyReviewingTime).TotalMinutes >= PelrovelCache.Review_Delay_Mins)
                        {
                            PelrovelCache.DailyReviewIsOver = true;
                            Messenger.Default.Send(new Application.Messages.ReviewingMessage.DailyReviewingMessage());
                        }
                    }
                }
            };


            //重新刷新main view
            _refreshMainViewWorker = new BackgroundWorker();
            // Reloads task data off the UI thread, then queues a rebuild of the task collection
            // and the counts.
            _refreshMainViewWorker.DoWork += (sender, e) =>
            {
                LoadTaskData();
            };
            _refreshMainViewWorker.RunWorkerCompleted += (sender, e) =>
            {
                Dispatcher.CurrentDispatcher.BeginInvoke(new Action(() =>
                {
                    InitTasksCollection();
                    ResetCount();
                }), DispatcherPriority.Background, null);
            };

            //重新刷新当前view内容为最新
            _RefreshOpenedViewWorker = new BackgroundWorker();
            // Expects a list of tasks and writes each into the cache before the opened view is
            // refreshed.
            _RefreshOpenedViewWorker.DoWork += (sender, e) =>
            {
                List<Pelrovel.DataAccess.Task> tasks = e.Argument as List<Pelrovel.DataAccess.Task>;
                tasks.ForEach(t =>
                {
                    PelrovelCache.UpdateTask(t);
                });
            };
            _RefreshOpenedViewWorker.RunWorkerCompleted += (sender, e) =>
            {
                OpenedView.RefreshWithRemb();
                // Tasks queued while a run was busy are passed as a copy, because the pending list
                // is cleared right after the next run starts.
                if (_refreshPendingTasks.Count > 0)
                {
                    _RefreshOpenedViewWorker.RunWorkerAsync(new List<Pelrovel.DataAccess.Task>(_refreshPendingTasks));
                    _refreshPendingTasks.Clear();
                }
            };


            _projectsTaskHandlerWorker = new BackgroundWorker();
            // Expects a project. The project is passed on as the result so the completion step can
            // select it and open its detail view.
            _projectsTaskHandlerWorker.DoWork += (send, e) =>
            {
                Pelrovel.DataAccess.Task project = e.Argument as Pelrovel.DataAccess.Task;

                HandlerProjectTasks(project);
                e.Result = project;
            };

            // A null result leaves ProjectTask unchanged, but the project view still opens with
            // that null.
            _projectsTaskHandlerWorker.RunWorkerCompleted += (send, e) =>
            {
                Pelrovel.DataAccess.Task prj = e.Result as Pelrovel.DataAccess.Task;
                if (prj != null)
                    ProjectTask = prj;
                NavigationViewModel.LoadProjectData();
                Open(BoxTypes.ProjectDetail, null, prj);
                InitTasksCollection();
                RefreshMainView();
            };

            _projectToTodayHandlerWorder = new BackgroundWorker();
            // Uses the same project handling as the worker above, but on completion refreshes only
            // the navigation boxes and the main view.
            _projectToTodayHandlerWorder.DoWork += (sender, e) =>
            {
                Pelrovel.DataAccess.Task task = e.Argument as Pelrovel.DataAccess.Task;

                HandlerProjectTasks(task);

            };
            _projectToTodayHandlerWorder.RunWorkerCompleted += (sender, e) =>
            {
                Dispatcher.CurrentDispatcher.BeginInvoke(new Action(() =>
                {
                    NavigationViewModel.LoadBoxData();
                    RefreshMainView();
                }), DispatcherPriority.Background, null);
            };

            _projectsTaskFrezeeHandlerWorker = new BackgroundWorker();
            _projectsTaskFrezeeHandlerWorker.DoWork += (send, e) =>
            {
                Pelrovel.DataAccess.Task project = e.Argument as Pelrovel.DataAccess.Task;
                // Saves the project first. Then each live task of the project gets Status and
                // Actived matching the project's Actived flag. A null argument does nothing and
                // leaves the result null.
                if (project != null)
                {
                    Service.UpdateProject(project, false);

                    var project_tasks = Service.GetAllLiveTasks().Where(t => t.ProjectId == project.UUID).ToList();
                    LoadContextsAndProjects();
                    project_tasks.LoadExtraAttributeForTaskList(cs, ps);
                    for (int i = project_tasks.Count - 1; i >= 0; i--)
                    {
                        if (project.Actived == false)
                        {
                            project_tasks[i].Status = "inactive";
                            project_tasks[i].Actived = false;
                        }
                        else
                        {
                            project_tasks[i].Status = "active";
                            project_tasks[i].Actived = true;
                        }
                        Service.UpdateTask(project_tasks[i], false);
                    }
                    e.Result = project;
                }
            };

            // The completion step also refreshes the all-projects view, so a frozen or unfrozen
            // project shows there at once.
            _projectsTaskFrezeeHandlerWorker.RunWorkerCompleted += (send, e) =>
            {
                Dispatcher.CurrentDispatcher.BeginInvoke(new Action(() =>
                {
                    Pelrovel.DataAccess.Task prj = e.Result as Pelrovel.DataAccess.Task;
                    if (prj != null)
                        ProjectTask = prj;

                    NavigationViewModel.LoadBoxData();
                    RefreshMainView();
                    AllProjectsViewModel.CreateInstance().RefreshWithRemb();
                }), DispatcherPriority.Background, null);
            };
        }
        #endregion

        /// <summary>
        /// Returns the alert text filled with the user's timezone and the local display name when
        /// the offsets differ, otherwise an empty string. BaseUtcOffset leaves out daylight saving,
        /// so the comparison uses standard time.
        /// </summary>
        private string CheckTimeZone()
        {
            //用户设置时区与本地时区不匹配
            var local_ts = TimeZoneInfo.Local.BaseUtcOffset;

            var user = PelrovelCache.UserInfo;
            var timeZone = user.UserTimezone;
            var h = 0;
            var m = 0;
            var f = false;
            // The '+' branch needs the sign after the first character. The two-digit hours follow
            // the sign and the two-digit minutes follow the ':'.
            if (timeZone.IndexOf('+') > 0)
            {
                f = true;
                h = Convert.ToInt32(timeZone.Substring(timeZone.IndexOf('+') + 1, 2));
                m = Convert.ToInt32(timeZone.Substring(timeZone.IndexOf(':') + 1, 2));
            }
            else
            {
                h = Convert.ToInt32(timeZone.Substring(timeZone.IndexOf('-') + 1, 2));
                m = Convert.ToInt32(timeZone.Substring(timeZone.IndexOf(':') + 1, 2));
            }

            // Minutes become a fraction of an hour. For example, "+05:30" gives 5 + 30/60 = 5.5,
            // and the '-' branch negates that to -5.5.
            double? hour = h + m / 60.0;
            if (!f)
                hour = -hour;
            logger.Debug("Check Time zone: user's offset {0} / local {1}", hour, local_ts.TotalHours);

            if (!hour.HasValue || Convert.ToDouble(hour) != local_ts.TotalHours)
            {
                return App.Message("AlertNote").Replace("{0}", PelrovelCache.UserInfo.UserTimezone).Replace("{1}", TimeZoneInfo.Local.DisplayName);
            }
            return "";
        }
    }
}

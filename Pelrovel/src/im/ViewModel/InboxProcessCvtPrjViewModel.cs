/*
 * Drives the screen for working on one project (a Task) and its child tasks. On construction it
 * turns the project's stored subtasks into new Task objects, broadcasts each through the MVVM
 * Light messenger, lists them, and deletes the stored subtask records. AddTaskToPrj parses one
 * line of typed text into a new task of the current project, broadcasts it and puts it at the top
 * of CurrentTaskList. CompleteProjectCommand toggles the project between completed and open,
 * persisting through Service. Both commands read and change the shared CurrentProject and
 * CurrentTaskList, so CurrentProject must be set before either command runs.
 */
using Pelrovel.Business;
using Pelrovel.DataAccess;
using Pelrovel.DataAccess.Common;
using Pelrovel.DataAccess.Util;
using Pelrovel.im.Application.Messages;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Messaging;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data.Entity;
using System.Linq;
using System.Windows.Input;
using Pelrovel.im.View;

namespace Pelrovel.im.ViewModel
{
    /// <summary>
    /// 草稿箱处理界面视图模型
    /// </summary>
    public class InboxProcessCvtPrjViewModel : PelrovelViewModelBase
    {
        /// <summary>
        /// 当前正在处理的Task
        /// </summary>
        private Task _currentProject;
        /// <summary>
        /// 追加任务文本
        /// </summary>
        private ICommand _addTaskToPrj;
        /// <summary>
        /// 标记项目完成
        /// </summary>
        private ICommand _completeProjectCommand;
        /// <summary>
        /// 代理人姓名
        /// </summary>
        private string _forwardContactorName;
        /// <summary>
        /// 子任务列表
        /// </summary>
        private ObservableCollection<Task> _currentTaskList;

        #region 构造器
        public InboxProcessCvtPrjViewModel(Task currProject)
        {
            //发送消息给NavigationViewModel，更新任务计数
            Messenger.Default.Send(new NavigationRefreshMessage() { type = NavigationBoxType.project});
            CurrentProject = currProject;
            //得到当前Task的子任务列表
            _currentTaskList = new ObservableCollection<Task>();
            // Subtasks are looked up by the project's UUID together with its RepeatNo, so only
            // those of that repeat of the project are converted.
            var subTaskList = Service.GetSubtasksByTaskUUID(currProject.UUID, currProject.RepeatNo);
            if (subTaskList != null && subTaskList.Count > 0)
            {
                // Each stored subtask is deleted right after its Task is built and broadcast, so
                // building this view model again for the same project finds none left and creates
                // no duplicates.
                foreach (var item in subTaskList)
                {
                    //根据子任务生成相应的Task并
                    Task task = new Task();
                    // Every converted task gets a fresh Guid, so its Id never matches the subtask
                    // record it came from.
                    task.Id = Guid.NewGuid();
                    task.Title = item.Title;
                    task.ProjectName = CurrentProject.Title;
                    task.UpdatedAt = item.UpdatedAt;
                    task.CompletedAt = item.CompletedAt;
                    task.RepeatNo = item.Repeat_No;
                    task.TagList = new List<string>();
                    // new int() is 0, so converted tasks start with priority 0.
                    task.Priority = new int();
                    task.StartAt = item.CreateAt;
                    task.BoxType = BoxTypes.Next;
                    // As in AddTaskToPrj, HandleBoxType is applied after BoxType is set and before
                    // the task is broadcast.
                    NewTaskViewModel.HandleBoxType(task);
                    task.DataType = "task";
                    Messenger.Default.Send(task);

                    // Converted tasks are appended in the order the service returned them, while
                    // tasks typed in later are inserted at the front.
                    CurrentTaskList.Add(task);

                    //删除子任务
                    Service.DeleteSubtask(item.Id);
                }
            }
        }
        #endregion

        #region 属性
        /// <summary>
        /// 当前正在处理的项目
        /// </summary>
        public Task CurrentProject
        {
            get
            {
                return _currentProject;
            }
            set
            {
                _currentProject = value;
                RaisePropertyChanged("CurrentProject");
            }
        }

        /// <summary>
        /// 代理人姓名
        /// </summary>
        public string ForwardContactorName
        {
            get
            {
                return _forwardContactorName;
            }
        }

        /// <summary>
        /// 子任务列表集合
        /// </summary>
        public ObservableCollection<Task> CurrentTaskList
        {
            get
            {
                return _currentTaskList;
            }
            set
            {
                _currentTaskList = value;
                RaisePropertyChanged("CurrentTaskList");
            }
        }

        /// <summary>
        /// 追加任务到项目
        /// </summary>
        public ICommand AddTaskToPrj
        {
            get
            {
                // The getter builds a new RelayCommand on every read and keeps the latest in the
                // field, unlike CompleteProjectCommand, which is created once.
                _addTaskToPrj = new RelayCommand<string>(result =>
                {
                    var currProject = CurrentProject;
                    string currCtx = "@";
                    string currTag = "&";
                    string currPri = "!";
                    string currDate = "^";

                    // Splitting on single spaces yields empty entries for repeated spaces; those
                    // are skipped below. For example "Call Bob @office &work &work ^Today" gives
                    // title "Call Bob", context "office", a single tag "work" and the box whose
                    // localized name is "today".
                    string[] values = result.Split(' ');
                    var argValueList = values.ToList<string>();
                    Task task = new Task();
                    for (int i = 0; i < argValueList.Count; i++)
                    {
                        //分离出Task类中的每个属性值并赋值
                        string value = argValueList[i];
                        if (string.IsNullOrWhiteSpace(value))
                        {
                            continue;
                        }
                        // ProjectName is set only once a non-blank token is seen, so an empty or
                        // all-space entry leaves it unset and skips the BoxType default below.
                        task.ProjectName = CurrentProject.Title;
                        
                        if (value.StartsWith(currCtx))
                        {
                            // A token holding only the prefix character gives an empty name.
                            string ctxName = value.Substring(1);
                            task.ContextName = ctxName;
                        }
                        else if (value.StartsWith(currTag))
                        {
                            if (task.TagList == null)
                            {
                                task.TagList = new List<string>();
                            }
                            string tagName = value.Substring(1);
                            // At most five distinct tags are kept; a sixth tag or a repeat of an
                            // existing one is ignored silently.
                            if (task.TagList.Count < 5 && !task.TagList.Contains(tagName))
                            {
                                task.TagList.Add(tagName);
                            }
                        }
                        else if (value.StartsWith(currPri))
                        {
                            string priName = value.Substring(1);
                            // Priority words are compared with the localized text of each
                            // PriorityEnum name, exactly and case-sensitively; a word that matches
                            // none leaves Priority unchanged.
                            if (priName == App.Message(Enum.GetName(typeof(PriorityEnum), PriorityEnum.None)))
                            {
                                task.Priority = (int)PriorityEnum.None;
                            }
                            else if (priName == App.Message(Enum.GetName(typeof(PriorityEnum), PriorityEnum.Low)))
                            {
                                task.Priority = (int)PriorityEnum.Low;
                            }
                            else if (priName == App.Message(Enum.GetName(typeof(PriorityEnum), PriorityEnum.Medium)))
                            {
                                task.Priority = (int)PriorityEnum.Medium;
                            }
                            else if (priName == App.Message(Enum.GetName(typeof(PriorityEnum), PriorityEnum.High)))
                            {
                                //高优先级
                                task.Priority = (int)PriorityEnum.High;
                            }
                        }
                        else if (value.StartsWith(currDate))
                        {
                            //计划时间 特殊处理
                            //年月日
                            string dateStr = value.Substring(1);
                            DateTime dt = new DateTime();
                            // TryParse uses the current culture, so which date forms parse depends
                            // on the machine's settings.
                            bool isDate = DateTime.TryParse(dateStr, out dt);
                            //年月日   2006年7月20日 等格式，都能被正确解析： 
                            if (isDate)
                            {
                                //年月日
                                task.StartAt = DateUtils.TotalMilliseconds(dt);
                                //根据计划时间设置项目的BoxType
                                task.BoxType = BoxTypes.Scheduled;
                            }
                            else
                            {
                                //今天、明天、以后、将来
                                string boxTypeName = value.Substring(1).ToLower();
                                // Box names are matched case-insensitively against the localized
                                // enum names; an unmatched word leaves BoxType as it was.
                                if (App.Message(Enum.GetName(typeof(BoxTypes), BoxTypes.Today)).ToLower() == boxTypeName)
                                {
                                    task.BoxType = BoxTypes.Today;

                                }
                                else if (App.Message(Enum.GetName(typeof(BoxTypes), BoxTypes.Next)).ToLower() == boxTypeName)
                                {
                                    task.BoxType = BoxTypes.Next;

                                }
                                else if (App.Message(Enum.GetName(typeof(BoxTypes), BoxTypes.Tomorrow)).ToLower() == boxTypeName)
                                {
                                    //明天
                                    task.BoxType = BoxTypes.Tomorrow;

                                }
                                else if (App.Message(Enum.GetName(typeof(BoxTypes), BoxTypes.Someday)).ToLower() == boxTypeName)
                                {
                                    task.BoxType = BoxTypes.Someday;
                                }
                                else if (App.Message(Enum.GetName(typeof(BoxTypes), BoxTypes.Waiting)).ToLower() == boxTypeName)
                                {
                                    task.BoxType = BoxTypes.Waiting;
                                }
                            }
                        }
                        else
                        {
                            //其他部分为标题
                            task.Title = string.IsNullOrEmpty(task.Title) ? value : task.Title + string.Format(" {0}", value);
                        }
                    }

                    if (!string.IsNullOrWhiteSpace(task.ProjectName))
                    {
                        //没有BoxType或为等待状态时，设置BoxType为BoxTypes.Next
                        if ((task.BoxType == default(BoxTypes) || task.BoxType == BoxTypes.Waiting))
                        {
                            task.BoxType = BoxTypes.Next;
                        }
                    }

                    // A line made only of prefixed tokens has no title and is dropped: nothing is
                    // broadcast or listed.
                    if (!string.IsNullOrWhiteSpace(task.Title))
                    {
                        task.Id = Guid.NewGuid();
                        NewTaskViewModel.HandleBoxType(task);
                        task.DataType = "task";
                        Messenger.Default.Send(task);

                        // Inserting at index 0 shows the newest typed task first.
                        CurrentTaskList.Insert(0, task);
                    }
                    });
                return _addTaskToPrj;
            }
        }

        /// <summary>
        /// 标记项目完成
        /// </summary>
        public ICommand CompleteProjectCommand
        {
            get
            {
                if (_completeProjectCommand == null)
                {
                _completeProjectCommand = new RelayCommand(() =>
                {
                    // CompletedAt of zero or less is treated as not completed.
                    if (CurrentProject.CompletedAt <= 0)
                    {       
                        //存在未完成的项目时显示警告
                        if (MainViewModel.PelrovelCache.AllProjects != null && MainViewModel.PelrovelCache.AllProjects.Where(t => t.CompletedAt == 0).Count() > 0)
                        {
                            // This raises a change notice for CompletedAt without changing its
                            // value, so bound controls read the still-unset value again.
                            RaisePropertyChanged(() => CurrentProject.CompletedAt);
                            ProjectCompleteWarningView projectCompleteWarningView = new ProjectCompleteWarningView(CurrentProject);
                            // When the warning window raises HandlerNavigation, this view is
                            // refreshed.
                            projectCompleteWarningView.HandlerNavigation += (object o, ProjectEventArgs e) => {
                                //刷新视图
                                RefreshView();
                            };
                            //发送消息显示警告窗体
                            Messenger.Default.Send(projectCompleteWarningView);
                        }
                        else
                        {
                            // The local CompletedAt is set before persisting, so the screen shows
                            // the project as done even before the service calls return. The
                            // project is completed by Id, but its tasks are completed by UUID.
                            CurrentProject.CompletedAt = DateUtils.Now();
                            //将项目标记为已完成
                            Service.CompleteProject(CurrentProject.Id);
                            //更新项目下的任务
                            Service.CompleteTaskByCompleteProject(CurrentProject.UUID);
                        }
                        
                    }
                    else
                    {
                        // Reopening is refused if another cached project, one with a different
                        // UUID, has the same title as the trimmed current title. Cached titles are
                        // compared as stored.
                        var projects = MainViewModel.PelrovelCache.AllProjects;
                        foreach (var project in projects)
                        {

                            //check the old project with same title
                            if (project.Title == CurrentProject.Title.Trim() &&
                                project.UUID != CurrentProject.UUID)
                            {
                                // The localized alert text is sent through the messenger, and the
                                // return leaves both the project and the store unchanged.
                                Messenger.Default.Send(App.Message("alert_msg_project_same_name_exists"));
                                return;
                            }

                        }
                        // Zero is the open marker that the check above tests for; the change
                        // notice then updates bound controls before the store is changed.
                        CurrentProject.CompletedAt = 0;
                        RaisePropertyChanged(() => CurrentProject.CompletedAt);
                        
                        //将项目标记为未完成
                        Service.UnCompleteProject(CurrentProject.Id);

                    }
                }
            );
                }
                return _completeProjectCommand;
            }
        }
        #endregion
       
        /// <summary>
        /// 搜索处理
        /// </summary>
        /// <param name="key"></param>
        /// <returns></returns>
        public override Dictionary<string, List<Task>> Search(string key)
        {
            // Search always returns an empty dictionary, so this screen adds no search results.
            return new Dictionary<string, List<Task>>();
        }
        /// <summary>
        /// 刷新视图
        /// </summary>
        public override void RefreshView()
        {
            // Only the base refresh runs; CurrentTaskList is not rebuilt here.
            base.RefreshView();
        }
    }
}

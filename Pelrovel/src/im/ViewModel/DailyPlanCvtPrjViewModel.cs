/*
 * Turns a project into a list of standalone tasks and lets the user add more tasks to it from one
 * typed line. The constructor takes each stored subtask of the project, builds a new Task with its
 * own Guid from it, broadcasts that task through the MvvmLight Messenger, adds it to
 * CurrentTaskList and then deletes the subtask. The AddTaskToPrj command parses prefixed words
 * into task fields, stamps the project's title on the task, and sends and inserts it the same way.
 * CurrentProject must be set before the command runs, because every parsed word reads its Title.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GalaSoft.MvvmLight;
using System.Collections.ObjectModel;
using Pelrovel.im.Domain.Service;
using Pelrovel.DataAccess;
using Pelrovel.Business;
using Pelrovel.DataAccess.Common;
using Pelrovel.DataAccess.Util;
using System.Windows.Input;
using GalaSoft.MvvmLight.Command;
using Pelrovel.Business.Util;
using GalaSoft.MvvmLight.Messaging;

namespace Pelrovel.im.ViewModel
{
    /// <summary>
    /// View model shown by DailyPlanViewModel.Open for BoxTypes.CvtProject; CurrentTaskList holds
    /// the tasks converted or added during this visit, newest additions first.
    /// </summary>
    public class DailyPlanCvtPrjViewModel : PelrovelViewModelBase
    {
        /// <summary>
        /// Looks up subtasks by the project's UUID together with its RepeatNo, so only subtasks of
        /// that repeat are converted. Each one becomes a Task in the Next box with priority 0, no
        /// tags, and StartAt taken from the subtask's creation time.
        /// </summary>
        public DailyPlanCvtPrjViewModel(Task currProject, DailyPlanViewModel mainPlanView)
        {
            this.CurrentProject = currProject;
            this._currentTaskList = new ObservableCollection<Task>();

            List<SubTask> subtaskList = Service.GetSubtasksByTaskUUID(currProject.UUID, currProject.RepeatNo);

            // A null or empty result converts nothing and leaves CurrentTaskList empty.
            if (subtaskList != null && subtaskList.Count != 0)
            {
                foreach (var sub in subtaskList)
                {
                    Task t = new Task();
                    t.Id = Guid.NewGuid();
                    t.Title = sub.Title;
                    t.ProjectName = this.CurrentProject.Title;

                    t.UpdatedAt = sub.UpdatedAt;
                    t.CompletedAt = sub.CompletedAt;
                    t.RepeatNo = sub.Repeat_No;
                    t.TagList = new List<string>();
                    t.Priority = 0;
                    t.StartAt = sub.CreateAt;
                    t.BoxType = BoxTypes.Next;

                    NewTaskViewModel.HandleBoxType(t);

                    t.DataType = "task";
                    // The task is broadcast and listed before its subtask is deleted, so a subtask
                    // is removed only once its replacement has been sent out.
                    Messenger.Default.Send<Task>(t);
                    CurrentTaskList.Add(t);
                    Service.DeleteSubtask(sub.Id);
                }
            }
        }

        #region 属性

        private Task _currentProject;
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

        private string _forwardContactorName;
        public string ForwardContactorName
        {
            get
            {
                return _forwardContactorName;
            }
        }

        /// <summary>
        /// Created empty in the constructor, so it is never null for the command's Insert.
        /// </summary>
        private ObservableCollection<Task> _currentTaskList;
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

        #endregion
        private ICommand _addTaskToPrj;
        public ICommand AddTaskToPrj
        {
            get
            {
                // Grammar of the typed line: @word sets the context, &word adds a tag, !word sets
                // the priority, ^word sets a date or box, and any other word goes into the title.
                // For example, "Buy milk @shop &home &home" gives the title "Buy milk", the
                // context "shop" and one tag "home".
                _addTaskToPrj = new RelayCommand<string>
                    ((result) =>
                    {
                            string ps_atSymbol = @"@";
                            string ps_vsSymbol = @"&";
                            string ps_emSymbol = @"!";
                            string ps_cvSymbol = @"^";

                            // Splits on single spaces only, so two spaces in a row give an empty
                            // entry, which the blank check below skips.
                            List<String> WordsForAddTasks = result.Split(' ').ToList();


                            Task t = new Task();

                            for (int i = 0; i < WordsForAddTasks.Count; i++)
                            {
                                string keyWord = WordsForAddTasks[i];
                                if (!string.IsNullOrWhiteSpace(keyWord))
                                {
                                    // ProjectName is set only when a non-blank word is found, so
                                    // an all-blank line leaves it null and the task untitled.
                                    t.ProjectName = CurrentProject.Title;

                                    if (keyWord.StartsWith(ps_atSymbol))
                                    {
                                        string context = keyWord.Substring(1);
                                        t.ContextName = context;
                                    }
                                    else if (keyWord.StartsWith(ps_vsSymbol))
                                    {
                                        if (t.TagList == null) t.TagList = new List<string>();
                                        string tag = keyWord.Substring(1);
                                        // The list is capped at five tags, and any repeat of an
                                        // earlier tag is ignored.
                                        if (t.TagList.Count < 5 && !t.TagList.Contains(tag))
                                            t.TagList.Add(tag);
                                    }
                                    else if (keyWord.StartsWith(ps_emSymbol))
                                    {
                                        string priority = keyWord.Substring(1);
                                        // Priority words are compared with the localized names
                                        // from App.Message, giving None 0, Low 1, Medium 2 and
                                        // High 3; a word that matches none of them leaves the
                                        // priority unchanged.
                                        if (priority == App.Message(PriorityEnum.None.GetEnumName<PriorityEnum>()))
                                        {
                                            t.Priority = 0;
                                        }
                                        else if (priority == App.Message(PriorityEnum.Low.GetEnumName<PriorityEnum>()))
                                        {
                                            t.Priority = 1;
                                        }
                                        else if (priority == App.Message(PriorityEnum.Medium.GetEnumName<PriorityEnum>()))
                                        {
                                            t.Priority = 2;
                                        }
                                        else if (priority == App.Message(PriorityEnum.High.GetEnumName<PriorityEnum>()))
                                        {
                                            t.Priority = 3;
                                        }
                                    }
                                    else if (keyWord.StartsWith(ps_cvSymbol))
                                    {
                                        string startPlace = keyWord.Substring(1);

                                        DateTime date;
                                        // Parsing as a date comes first, so a ^word that parses as
                                        // a date schedules the task at that time instead of naming
                                        // a box.
                                        if (DateTime.TryParse(startPlace, out date))
                                        {
                                            t.StartAt = date.TotalMilliseconds();
                                            t.BoxType = BoxTypes.Scheduled;
                                        }
                                        else
                                        {
                                            // Box names are compared in lower case on both sides,
                                            // so ^TODAY and ^today pick the same box; an unknown
                                            // name leaves BoxType as it was.
                                            string keyString = keyWord.Substring(1).ToLower();
                                            if (App.Message(BoxTypes.Today.GetEnumName<BoxTypes>()).ToLower() == keyString)
                                            {
                                                t.BoxType = BoxTypes.Today;
                                            }
                                            else if (App.Message(BoxTypes.Next.GetEnumName<BoxTypes>()).ToLower() == keyString)
                                            {
                                                t.BoxType = BoxTypes.Next;
                                            }
                                            else if (App.Message(BoxTypes.Tomorrow.GetEnumName<BoxTypes>()).ToLower() == keyString)
                                            {
                                                t.BoxType = BoxTypes.Tomorrow;
                                            }
                                            else if (App.Message(BoxTypes.Someday.GetEnumName<BoxTypes>()).ToLower() == keyString)
                                            {
                                                t.BoxType = BoxTypes.Someday;
                                            }
                                            else if (App.Message(BoxTypes.Waiting.GetEnumName<BoxTypes>()).ToLower() == keyString)
                                            {
                                                t.BoxType = BoxTypes.Waiting;
                                            }
                                        }
                                    }
                                    else
                                    {
                                        // Plain words are joined with one space in their typed
                                        // order, e.g. "Buy", "milk" gives "Buy milk".
                                        t.Title = string.IsNullOrEmpty(t.Title) ? keyWord : t.Title + string.Format(" {0}", keyWord);
                                    }

                                }
                            }

                            if (!string.IsNullOrWhiteSpace(t.ProjectName))
                            {
                                // When the task has a project, the Unknow and Waiting boxes both
                                // become Next, so a ^waiting word has no lasting effect here.
                                if (t.BoxType == BoxTypes.Unknow || t.BoxType == BoxTypes.Waiting)
                                    t.BoxType = BoxTypes.Next;
                            }
                            // A line with no title words creates nothing, even when it set a
                            // context, tags or a box.
                            if (!string.IsNullOrWhiteSpace(t.Title))
                            {
                                t.Id = Guid.NewGuid();
                                NewTaskViewModel.HandleBoxType(t);

                                t.DataType = "task";

                                Messenger.Default.Send<Task>(t);
                                // Inserting at index 0 shows the newest task first.
                                CurrentTaskList.Insert(0,t);
                            }
                    });
                return _addTaskToPrj;
            }
        }


        /// <summary>
        /// Returns an empty dictionary for every key, so this view produces no search results.
        /// </summary>
        public override Dictionary<string, List<Task>> Search(string key)
        {
            return new Dictionary<string, List<Task>>();
        }

        public override void RefreshView()
        {
            base.RefreshView();
        }
    }
}

/*
 * Turns a saved Filter or a Box definition into a FilterQuery, which holds the flags and parsed
 * values that the Filter* predicates test tasks against. Both constructors read the user's week
 * start from PelrovelCache, split comma lists with Regex.Split and turn date strings into
 * inclusive millisecond ranges through DateUtils. TaskListHolder and ProjectMatcher let a project
 * lookup over a shared task list be passed as a predicate. NextBoxDropHandler renumbers the Pos of
 * dropped tasks, goals and contexts into one consecutive run and saves each through
 * Pelrovel.Business.Service.
 */
using Pelrovel.DataAccess;
using Pelrovel.DataAccess.Common;
using Pelrovel.DataAccess.Util;
using Pelrovel.im.Utility;
using GalaSoft.MvvmLight;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text.RegularExpressions;
namespace Pelrovel.im.ViewModel
{
    public partial class MainViewModel : ViewModelBase
    {
        private static DefaultMainViewModelBase _defaultVM = new DefaultMainViewModelBase();
        private static NLog.Logger logger = NLog.LogManager.GetCurrentClassLogger();
        /// <summary>
        /// Group captions are looked up by key through ResourceHandler once, during static
        /// initialization, so every instance sees the same strings.
        /// </summary>
        internal static String GROUPSTRING_UNGROUPED = Utility.ResourceHandler.GetMessage("GroupUngrouped");
        internal static String GROUPSTRING_CONTEXT = Utility.ResourceHandler.GetMessage("GroupContext");
        internal static String GROUPSTRING_PROJECT = Utility.ResourceHandler.GetMessage("GroupProject");
        internal static String GROUPSTRING_STARTTIME = Utility.ResourceHandler.GetMessage("GroupStartTime");
        internal static String GROUPSTRING_DEADLINE = Utility.ResourceHandler.GetMessage("GroupDeadline");
        internal static String GROUPSTRING_PRIORITY = Utility.ResourceHandler.GetMessage("GroupPriority");
        internal static String GROUPSTRING_CONTACT = Utility.ResourceHandler.GetMessage("GroupContact");
        internal static String GROUPSTRING_COMPLETION = Utility.ResourceHandler.GetMessage("GroupCompletion");
        internal static String GROUPSTRING_STATUS = Utility.ResourceHandler.GetMessage("GroupStatus");
        internal static String GROUPSTRING_BOX = Utility.ResourceHandler.GetMessage("GroupBox");
        /// <summary>
        /// These are the group-by choices for projects and contexts. readonly fixes only the list
        /// references, so the shared lists themselves can still be changed.
        /// </summary>
        public static readonly List<GroupByTypes> GROUPBYS_PROJECT = new List<GroupByTypes>() { GroupByTypes.Box, GroupByTypes.Context, GroupByTypes.Priority, GroupByTypes.StartAt, GroupByTypes.EndAt };
        /// <summary>
        /// This list differs from GROUPBYS_PROJECT: it starts with GroupByTypes.Null instead of Box
        /// and lists Project where that list has Context.
        /// </summary>
        public static readonly List<GroupByTypes> GROUPBYS_CONTEXT = new List<GroupByTypes>() { GroupByTypes.Null, GroupByTypes.Project, GroupByTypes.Priority, GroupByTypes.StartAt, GroupByTypes.EndAt };
        #region 记录最近的几个提醒
        /// <summary>
        /// Because it is static, one history list is shared by every MainViewModel instance.
        /// </summary>
        private static List<KeyValuePair<String, long>> _taskReminderedHistory = new List<KeyValuePair<String, long>>();
        #endregion

        private static Hashtable cs = new Hashtable();
        private static Hashtable ps = new Hashtable();

        #region FilterQuery
        /// <summary>
        /// Every field is set only in a constructor and read through a getter. Each criterion has a
        /// NeedFilter flag that starts false, and its value fields stay null or 0 unless the flag
        /// is set, so readers must check the flag first. The arrays are returned as they are, so a
        /// caller that changes an element changes the query.
        /// </summary>
        public class FilterQuery
        {
            private bool needFilterStatus = false;
            private bool isCompleted = false;
            /// <summary>
            /// The start and end ranges are inclusive millisecond bounds from
            /// DateUtils.TotalMilliseconds. Each runs from the start of the first day to the end of
            /// the last day of its range.
            /// </summary>
            private Int64 startOfStart;
            private Int64 endOfStart;
            private bool needFilterStart = false;
            private Int64 startOfEnd;
            private Int64 endOfEnd;
            private bool needFilterEnd = false;
            private bool needFilterPriority = false;
            private int[] priorities;
            private bool needFilterContext = false;
            private string[] contextIds;
            private bool needFilterProject = false;
            private string[] projectIds;
            private bool needFilterForwardedBy = false;
            private string[] forwardedEmails;
            /// <summary>
            /// This is the action word for the sender list. The predicates treat "in" as include
            /// and any other value as exclude.
            /// </summary>
            private string forwardedAction;

            private bool needFilterTag = false;
            private string[] tags;

            private bool needFilterAssign = false;
            private string[] assignEmails;
            private String assignAction;
            public bool NeedFilterTag 
            {
                get { return needFilterTag;} 
            }
            public string[] Tags
            {
                get { return tags; }
            }
            public bool NeedFilterAssign 
            {
                get { return needFilterAssign;} 
            }
            public string[] AssignEmails
            {
                get { return assignEmails; }
            }
            public String AssignAction
            {
                get { return assignAction; }
            }
            public bool NeedFilterForwardedBy
            {
                get { return needFilterForwardedBy; }
            }
            public String[] ForwardedEmails
            {
                get { return forwardedEmails; }
            }
            public string ForwardedAction 
            { 
                get { return forwardedAction;} 
            }
            public bool NeedFilterContext 
            {
                get { return needFilterContext;} 
            }
            public string[] ContextIds
            {
                get { return contextIds; }
            }
            public bool NeedFilterProject 
            {
                get { return needFilterProject;} 
            }
            public string[] ProjectIds
            {
                get { return projectIds; }
            }
            public bool NeedFilterStatus 
            {
                get { return needFilterStatus;} 
            }
            public bool IsCompleted
            {
                get { return isCompleted; }
            }
            public Int64 StartOfStart
            {
                get { return startOfStart; }
            }
            public Int64 EndOfStart
            {
                get { return endOfStart; }
            }
            public bool NeedFilterStart 
            {
                get { return needFilterStart;} 
            }
            public Int64 StartOfEnd
            {
                get { return startOfEnd; }
            }
            public Int64 EndOfEnd
            {
                get { return endOfEnd; }
            }
            public bool NeedFilterEnd 
            {
                get { return needFilterEnd;} 
            }
            public bool NeedFilterPriority 
            {
                get { return needFilterPriority;} 
            }
            public int[] Priorities
            {
                get { return priorities; }
            }
            //Filter
            public FilterQuery(Filter filter)
            {
                // The week starts on Sunday only for the exact string "Sunday". Any other value,
                // null included, gives Monday. The chosen day goes to DateUtils, so the StartAt
                // and EndAt ranges depend on it.
                String weekStart = MainViewModel.PelrovelCache.UserInfo.WeekStart;
                DayOfWeek ds = DayOfWeek.Monday;
                if ("Sunday".Equals(weekStart)) 
                {
                    ds = DayOfWeek.Sunday;
                }
                #region //status
                // Any non-blank status turns status filtering on. Only the exact value "completed"
                // selects completed tasks, and every other value selects uncompleted ones.
                if (!String.IsNullOrWhiteSpace(filter.Status)) 
                {
                    this.needFilterStatus = true;
                    if ("completed".Equals(filter.Status)) 
                    {
                        this.isCompleted = true;
                    }
                }
                #endregion
                #region //priority
                if (!String.IsNullOrWhiteSpace(filter.Prioritys)) 
                {
                    this.needFilterPriority = true;
                    // Blank entries are kept. int.TryParse stores 0 for an entry it cannot read
                    // and accepts surrounding spaces, so "1, 3,x" gives [1, 3, 0] and also passes
                    // priority-0 tasks.
                    String[] priArray = Regex.Split(filter.Prioritys, ",");
                    this.priorities = new int[priArray.Length];
                    for (int n = 0; n < priArray.Length; n++) 
                    {
                        int.TryParse(priArray[n], out this.priorities[n]);
                    }
                }
                #endregion
                #region //start
                if (!String.IsNullOrWhiteSpace(filter.StartAt)) 
                {
                    // GetBoxStartAt and GetBoxEndAt give the first and last day for the StartAt
                    // string. Widening them to the start and end of those days makes both days
                    // count in full.
                    this.needFilterStart = true;
                    DateTime endat = DateUtils.GetBoxEndAt(filter.StartAt, ds);
                    DateTime startat = DateUtils.GetBoxStartAt(filter.StartAt, ds);
                    this.startOfStart = DateUtils.TotalMilliseconds(DateUtils.StartOfDate(startat));
                    this.endOfStart = DateUtils.TotalMilliseconds(DateUtils.EndOfDate(endat));
                }
                #endregion
                #region  //End
                if (!String.IsNullOrWhiteSpace(filter.EndAt))
                {
                    // The range is built the same way as for StartAt and tested against the task
                    // end date.
                    this.needFilterEnd = true;
                    DateTime endat = DateUtils.GetBoxEndAt(filter.EndAt, ds);
                    DateTime startat = DateUtils.GetBoxStartAt(filter.EndAt, ds);
                    this.startOfEnd = DateUtils.TotalMilliseconds(DateUtils.StartOfDate(startat));
                    this.endOfEnd = DateUtils.TotalMilliseconds(DateUtils.EndOfDate(endat));
                }
                #endregion
                #region  //Project
                if (!String.IsNullOrWhiteSpace(filter.Projects))
                {
                    this.needFilterProject = true;
                    // Entries keep their literal text. "null" matches a task without a project,
                    // and an empty entry, as from "p1,,p2", matches a blank project id.
                    this.projectIds = Regex.Split(filter.Projects, ",");
                }
                #endregion
                #region //Context
                if (!String.IsNullOrWhiteSpace(filter.Contexts))
                {
                    this.needFilterContext = true;
                    this.contextIds = Regex.Split(filter.Contexts, ",");
                }
                #endregion
                #region //ForwardedBy
                if (!String.IsNullOrWhiteSpace(filter.Senders)) 
                {
                    // Senders puts the action word in front of the emails: "in,a@x,b@x" gives
                    // action "in" and emails [a@x, b@x]. A value with no comma leaves the email
                    // array empty, so "in" then passes no task and any other action passes all.
                    String[] sendersA = Regex.Split(filter.Senders, ",");
                    this.needFilterForwardedBy = true;
                    this.forwardedAction = sendersA[0];
                    this.forwardedEmails = new String[sendersA.Length - 1];
                    for (int k = 1; k < sendersA.Length; k++) 
                    {
                        this.forwardedEmails[k - 1] = sendersA[k];
                    }
                }
                #endregion
                #region //Tag
                if (!String.IsNullOrWhiteSpace(filter.Tags)) 
                {
                    this.needFilterTag = true;
                    this.tags = Regex.Split(filter.Tags, ",");
                }
                #endregion
                #region //AssignTo
                if (!String.IsNullOrWhiteSpace(filter.AssignTo)) 
                {
                    // This uses the same layout as Senders: the first element is the action and
                    // the rest are emails.
                    String[] sendersA = Regex.Split(filter.AssignTo, ",");
                    this.needFilterAssign = true;
                    this.assignEmails = new String[sendersA.Length - 1];
                    for (int k = 1; k < sendersA.Length; k++)
                    {
                        this.assignEmails[k - 1] = sendersA[k];
                    }
                    this.assignAction = sendersA[0];
                }
                #endregion
            }
            //Box
            public FilterQuery(Box box) 
            {
                // The week-start rule is the same as in the Filter constructor. Unlike that
                // constructor, priorities, projects, contexts and tags are checked only for null,
                // so an empty string still turns their filter on.
                String weekStart = MainViewModel.PelrovelCache.UserInfo.WeekStart;
                DayOfWeek ds = DayOfWeek.Monday;
                if ("Sunday".Equals(weekStart))
                {
                    ds = DayOfWeek.Sunday;
                }
                #region //status
                if (!String.IsNullOrWhiteSpace(box.Status))
                {
                    this.needFilterStatus = true;
                    if ("completed".Equals(box.Status))
                    {
                        this.isCompleted = true;
                    }
                }
                #endregion
                #region //priority
                // An empty Priorities string splits to [""], which TryParse stores as 0, so the
                // query then passes only priority-0 tasks.
                if (box.Priorities != null)
                {
                    this.needFilterPriority = true;
                    String[] priArray = Regex.Split(box.Priorities, ",");
                    this.priorities = new int[priArray.Length];
                    for (int n = 0; n < priArray.Length; n++)
                    {
                        int.TryParse(priArray[n], out this.priorities[n]);
                    }
                }
                #endregion
                #region //start
                if (!String.IsNullOrWhiteSpace(box.Start))
                {
                    this.needFilterStart = true;
                    DateTime endat = DateUtils.GetBoxEndAt(box.Start, ds);
                    DateTime startat = DateUtils.GetBoxStartAt(box.Start, ds);
                    this.startOfStart = DateUtils.TotalMilliseconds(DateUtils.StartOfDate(startat));
                    this.endOfStart = DateUtils.TotalMilliseconds(DateUtils.EndOfDate(endat));
                }
                #endregion
                #region  //End
                if (!String.IsNullOrWhiteSpace(box.End))
                {
                    this.needFilterEnd = true;
                    DateTime endat = DateUtils.GetBoxEndAt(box.End, ds);
                    DateTime startat = DateUtils.GetBoxStartAt(box.End, ds);
                    this.startOfEnd = DateUtils.TotalMilliseconds(DateUtils.StartOfDate(startat));
                    this.endOfEnd = DateUtils.TotalMilliseconds(DateUtils.EndOfDate(endat));
                }
                #endregion
                #region  //Project
                // An empty Projects string splits to one empty entry, which passes only tasks
                // whose ProjectId is null or blank.
                if (box.Projects != null)
                {
                    this.needFilterProject = true;
                    this.projectIds = Regex.Split(box.Projects, ",");
                }
                #endregion
                #region //Context
                // Like Projects, this is checked only for null, so an empty string turns the
                // filter on.
                if (box.Contexts != null)
                {
                    this.needFilterContext = true;
                    this.contextIds = Regex.Split(box.Contexts, ",");
                }
                #endregion
                #region //ForwardedBy
                // Box keeps the action in ForWordedByAction, so every element of the split string
                // is treated as an email and none is dropped.
                if (!String.IsNullOrWhiteSpace(box.ForWordedByEmails))
                {
                    this.needFilterForwardedBy = true;
                    this.forwardedAction = box.ForWordedByAction;
                    this.forwardedEmails = Regex.Split(box.ForWordedByEmails, ",");
                }
                #endregion
                #region //Tag
                // An empty Tags string gives the single entry "", which passes tasks whose
                // TagCount is 0.
                if (box.Tags != null)
                {
                    this.needFilterTag = true;
                    this.tags = Regex.Split(box.Tags, ",");
                }
                #endregion
                #region //AssignTo
                // As with senders, the action comes from its own property and every split element
                // is an email.
                if (!String.IsNullOrWhiteSpace(box.AssignToEmails))
                {
                    this.needFilterAssign = true;
                    this.assignEmails = Regex.Split(box.AssignToEmails, ",");
                    assignAction = box.AssignToAction;
                }
                #endregion
            }
        }
        #endregion
        #region 查询 
        /// <summary>
        /// Holds a task list by reference, so a ProjectMatcher can look up the task at its index.
        /// </summary>
        private sealed class TaskListHolder
        {
            internal List<Pelrovel.DataAccess.Task> tasks;
            public TaskListHolder()
            {
            }
        }

        /// <summary>
        /// IsProjectOf takes one task and returns a bool, so it can be handed to list searches as a
        /// predicate. holder and index must be set first, and index must lie within holder.tasks.
        /// </summary>
        private sealed class ProjectMatcher
        {
            internal MainViewModel.TaskListHolder holder;

            internal int index;
            public ProjectMatcher()
            {
            }

            internal bool IsProjectOf(Pelrovel.DataAccess.Task p)
            {
                return p.UUID == this.holder.tasks[this.index].ProjectId;
            }
        }
        #endregion

        /// <summary>
        /// message must be set before Run, which reads its Items.
        /// </summary>
        private sealed class NextBoxDropHandler
        {
            internal Ralvinia.Resources.Helpers.NextBoxDropMessage message;

            public NextBoxDropHandler()
            {
            }

            /// <summary>
            /// Gives each dropped Task, Goal and TContext a new Pos, in the order they appear in
            /// message.Items, so they form one run starting at the smallest Pos among them, then
            /// saves each one. Example: items with Pos 5, 2 and 9 in that order get 2, 3 and 4.
            /// </summary>
            internal void Run()
            {
                MainViewModel.NextBoxDropHandler.MinPosFinder finder = new MainViewModel.NextBoxDropHandler.MinPosFinder();
                finder.owner = this;

                List<Object> list = new List<Object>();

                #region 更新进入的节点
                // Copying the items into a list lets the minimum be found in one pass and the
                // items be updated in a second pass in the same order.
                foreach (Object i in message.Items)
                {
                    list.Add(i);
                }
                #endregion
                #region 生成pos 最小值
                // Starting at long.MaxValue makes any real Pos smaller, and items of other types
                // leave it unchanged.
                finder.pos = long.MaxValue;
                list.ForEach(new Action<Object>(finder.UpdateMinPos));
                if (list.Count == 0)
                {
                    finder.pos = 1;
                }
                #endregion
                #region 根据drag系列对象进行 Update
                // Items of other types keep their Pos and do not advance the counter.
                foreach (Object i in list)
                {
                    if (i is Pelrovel.DataAccess.Task)
                    {
                        Pelrovel.DataAccess.Task task = i as Pelrovel.DataAccess.Task;
                        if (task != null)
                        {
                            task.Pos = finder.pos;
                            // A Task whose DataType is not exactly "task" is saved as a project.
                            if (task.DataType == "task")
                            {
                                Pelrovel.Business.Service.UpdateTask(task, false);
                            }
                            else {
                                Pelrovel.Business.Service.UpdateProject(task, false);
                            }
                            finder.pos++;
                        }
                    }
                    else if (i is Pelrovel.DataAccess.Goal)
                    {
                        Pelrovel.DataAccess.Goal goal = i as Pelrovel.DataAccess.Goal;
                        if (goal != null)
                        {
                            goal.Pos = finder.pos;
                            Pelrovel.Business.Service.UpdateGoal(goal, false);
                            finder.pos++;
                        }
                    }
                    else if (i is Pelrovel.DataAccess.TContext)
                    {
                        Pelrovel.DataAccess.TContext context = i as Pelrovel.DataAccess.TContext;
                        if (context != null)
                        {
                            context.Pos = finder.pos;
                            Pelrovel.Business.Service.UpdateContext(context, false);
                            finder.pos++;
                        }
                    }
                }
                #endregion
            } //run



            /// <summary>
            /// Keeps the smallest Pos seen so far in pos across calls to UpdateMinPos, so the
            /// caller must seed pos before the first call.
            /// </summary>
            internal sealed class MinPosFinder
            {
                internal MainViewModel.NextBoxDropHandler owner;

                internal long pos;
                public MinPosFinder()
                {
                }

                /// <summary>
                /// Null items and items that are not a Task, Goal or TContext fail every is test
                /// and are ignored.
                /// </summary>
                internal void UpdateMinPos(Object p)
                {
                    if (p is Pelrovel.DataAccess.Task)
                    {
                        Pelrovel.DataAccess.Task task = p as Pelrovel.DataAccess.Task;
                        if (task.Pos < pos) { pos = task.Pos; }
                    }
                    else if (p is Pelrovel.DataAccess.Goal)
                    {
                        Pelrovel.DataAccess.Goal goal = p as Pelrovel.DataAccess.Goal;
                        if (goal.Pos < pos) { pos = goal.Pos; }
                    }
                    else if (p is Pelrovel.DataAccess.TContext)
                    {
                        Pelrovel.DataAccess.TContext context = p as Pelrovel.DataAccess.TContext;
                        if (context.Pos < pos) { pos = context.Pos; }
                    }

                }
            }
        }

    } //c
} //ns

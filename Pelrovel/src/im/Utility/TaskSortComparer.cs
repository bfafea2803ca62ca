/*
 * Comparers that each order Task items for one list view, chained so that each key is checked only
 * while the earlier keys tie. Every comparer is a lazily created singleton reached through
 * GetInstance. Several delegate field comparisons to SortUtils, passing a flag per key.
 * TaskTodayComparer, TaskTodayAllDayComparer and TaskProjectTodayBoxComparer read shared static
 * data that only GetInstance refreshes, so call GetInstance right before each sort to get current
 * data. TaskTodayComparer falls back to TaskPriorityComparer when its own index cannot decide.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Pelrovel.DataAccess;
using System.Text.RegularExpressions;

namespace Pelrovel.im.Utility
{
    //优先级
    public class TaskPriorityComparer : IComparer<Task>
    {
        static private TaskPriorityComparer _self;
        private TaskPriorityComparer() {}
        /// <summary>
        /// Creates the single instance on first call and returns that same object on every later
        /// call.
        /// </summary>
        public static TaskPriorityComparer GetInstance()
        {
            if (_self == null)
            {
                _self = new TaskPriorityComparer();
            }
            return _self;
        }

        /// <summary>
        /// Keys in order: repeating or not, Priority, EndAt, StartAt, then UpdatedAt. Each later
        /// step runs only while result is still 0, so a later key only breaks ties left by the
        /// earlier ones.
        /// </summary>
        public int Compare(Task x, Task y)
        {
            int result = 0;

            //重复任务排到最后
            if(x.RepeatMode != null && y.RepeatMode == null)
            {
                // x repeats and y does not, so x goes after y. For example, a task with any
                // RepeatMode set sorts below one with RepeatMode null, whatever their priorities.
                result = 1;
            }
            // The result == 0 guard keeps this mirror case from overwriting the value set just
            // above.
            if (result == 0 && x.RepeatMode == null && y.RepeatMode != null)
            {
                result = -1;
            }

            //优先级
            if (result == 0)
            {
                result = SortUtils.compareInt(x.Priority, y.Priority, true);
            }

            //截至时间
            if (result == 0)
            {
                result = SortUtils.compareDate(x.EndAt, y.EndAt, false);
            }

            //开始时间
            if (result == 0)
            {
                result = SortUtils.compareDate(x.StartAt, y.StartAt, false);
            }

            //更新时间
            if (result == 0)
            {
                // The result is negated, so this last tie-break runs opposite to what compareDate
                // returns for this flag. NextSchduleWaitingOrderComparer differs here: it uses
                // flag false and does not negate.
                result = -SortUtils.compareDate(x.UpdatedAt, y.UpdatedAt, true);
            }

            return result;
        }
    }

    //下一步 等待 按修改时间倒顺排序
    public class NextSchduleWaitingOrderComparer : IComparer<Task>
    {
        static private NextSchduleWaitingOrderComparer _self;
        private NextSchduleWaitingOrderComparer() { }
        public static NextSchduleWaitingOrderComparer GetInstance()
        {
            if (_self == null)
            {
                _self = new NextSchduleWaitingOrderComparer();
            }
            return _self;
        }

        /// <summary>
        /// Same chain as TaskPriorityComparer down to StartAt; only the final UpdatedAt step
        /// differs.
        /// </summary>
        public int Compare(Task x, Task y)
        {
            int result = 0;

            //重复任务排到最后
            if (x.RepeatMode != null && y.RepeatMode == null)
            {
                result = 1;
            }
            if (result == 0 && x.RepeatMode == null && y.RepeatMode != null)
            {
                result = -1;
            }

            //优先级
            if (result == 0)
            {
                result = SortUtils.compareInt(x.Priority, y.Priority, true);
            }

            //截至时间
            if (result == 0)
            {
                result = SortUtils.compareDate(x.EndAt, y.EndAt, false);
            }

            //开始时间
            if (result == 0)
            {
                result = SortUtils.compareDate(x.StartAt, y.StartAt, false);
            }

            //更新时间
            if (result == 0)
            {
                result = SortUtils.compareDate(x.UpdatedAt, y.UpdatedAt, false);
            }

            return result;
        }
    }

    //优先级TODAY
    public class TaskTodayComparer : IComparer<Task>
    {
        static private TaskTodayComparer _self = null;
        private TaskTodayComparer() {}
        /// <summary>
        /// Filled by every GetInstance call and read by Compare. It stays null until GetInstance
        /// has run at least once.
        /// </summary>
        private static Box pelrovelNowBox;
        

        public static TaskTodayComparer GetInstance()
        {
            // Runs on every call, not just the first, so each sort sees the current box even
            // though the comparer object is reused.
            pelrovelNowBox = Business.Service.GetPelrovelNowBox();

            if (_self == null)
            {
                _self = new TaskTodayComparer();
            }
            return _self;
        }

        /// <summary>
        /// Null tasks go last. Tasks named in the box's comma-separated NowIndex come first, in
        /// that list's order. Everything else is ordered by TaskPriorityComparer.
        /// </summary>
        public int Compare(Task x, Task y)
        {
            if (x == null && y == null)
            {
                return 0;
            }
            if (x == null)
            {
                return 1;
            }
            if (y == null)
            {
                return -1;
            }
            // With no box there is no manual order, so the default priority ordering applies.
            if (pelrovelNowBox == null)
            {
                return TaskPriorityComparer.GetInstance().Compare(x, y);
            }
            if (!string.IsNullOrWhiteSpace(pelrovelNowBox.NowIndex))
            {
                int x_index;
                int y_index;

                string sx = x.GetNUUID();
                string sy = y.GetNUUID();

                // The index is split afresh on every comparison, and positions are matched against
                // each task's GetNUUID value.
                List<string> nowIndexList = Regex.Split(pelrovelNowBox.NowIndex, ",").ToList<string>();
                if (nowIndexList != null && nowIndexList.Count > 0)
                {
                    // Both listed: their positions decide. With NowIndex "a,b,c", x = "c" and y =
                    // "a" give indices 2 and 0, so the result is 1 and x goes after y.
                    if (nowIndexList.Contains(sx) && nowIndexList.Contains(sy))
                    {
                        x_index = nowIndexList.IndexOf(sx);
                        y_index = nowIndexList.IndexOf(sy);
                        if (x_index == y_index)
                        {
                            return 0;
                        }
                        if (x_index >= y_index)
                        {
                            return 1;
                        }
                        else
                        {
                            return -1;
                        }
                    }
                    else if(nowIndexList.Contains(sx))
                    {
                        // Only x is listed, so x goes ahead of any unlisted task.
                        return -1;
                    }
                    else if (nowIndexList.Contains(sy))
                    {
                        return 1;
                    }
                }
            }

            // Reached when neither task is listed or NowIndex is blank.
            var ret = TaskPriorityComparer.GetInstance().Compare(x, y);
            return ret;
        }
    }

    //全天按情境分组显示排序
    public class TaskTodayAllDayComparer : IComparer<Task>
    {
        static private TaskTodayAllDayComparer _self = null;
        /// <summary>
        /// Live contexts loaded by GetInstance. Compare looks tasks up here by ContextId, so
        /// GetInstance must have been called before any comparison.
        /// </summary>
        static List<TContext> _contexts;
        private TaskTodayAllDayComparer() { }
        public static TaskTodayAllDayComparer GetInstance()
        {
            if (_self == null)
            {
                _self = new TaskTodayAllDayComparer();
            }
            // Refreshed on every call, so contexts added or removed since the last sort are picked
            // up.
            _contexts = Business.Service.GetAllLiveContexts();
            return _self;
        }

        public int Compare(Task x, Task y)
        {
            Task task1 = x as Task;
            Task task2 = y as Task;

            if (task1 == null && task2 == null)
            {
                return 0;
            }
            if (task1 == null)
            {
                return 1;
            }
            if (task2 == null)
            {
                return -1;
            }

            // A task whose ContextId matches no live context gets null here and is treated as
            // having no context.
            var context1 = _contexts.FirstOrDefault(c => c.UUID == task1.ContextId);
            var context2 = _contexts.FirstOrDefault(c => c.UUID == task2.ContextId);

            // Declared long so it can hold the compareLong result on context Pos. The branches
            // below reduce it to -1, 0 or 1 for the int return.
            long result = 0;
            int result2 = 0;
            // Neither task has a context: order by Priority, then by CreateAt. CreateAt is used
            // here, unlike the UpdatedAt tie-break in the context branch below.
            if (context1 == null && context2 == null)
            {
                if (result == 0)
                {
                    result = SortUtils.compareInt(task1.Priority, task2.Priority, true);
                }

                if (result == 0)
                {
                    result = SortUtils.compareDate(task1.CreateAt, task2.CreateAt, false);
                }

                if (result < 0)
                {
                    return -1;
                }
                else if (result == 0)
                {
                    return 0;
                }
                else if (result > 0)
                {
                    return 1;
                }

                return result2;
            }

            // A task without a context sorts after any task that has one.
            if (context1 == null)
            {
                return 1;
            }
            if (context2 == null)
            {
                return -1;
            }

            // Both have contexts, so tasks are grouped by their context's Pos first, then ordered
            // by Priority and UpdatedAt within a group.
            result = SortUtils.compareLong(context1.Pos, context2.Pos, false);

            if (result == 0)
            {
                result = SortUtils.compareInt(task1.Priority, task2.Priority, true);
            }

            if (result == 0)
            {
                result = SortUtils.compareDate(task1.UpdatedAt, task2.UpdatedAt, false);
            }

            if (result < 0)
            {
                return -1;
            }
            else if (result == 0)
            {
                return 0;
            }
            else if (result > 0)
            {
                return 1;
            }

            return result2;
        }
    }

    //上午下午有时间的按时间排序
    public class TaskTodayAMPMComparer : IComparer<Task>
    {
        static private TaskTodayAMPMComparer _self;
        private TaskTodayAMPMComparer() { }
        public static TaskTodayAMPMComparer GetInstance()
        {
            if (_self == null)
            {
                _self = new TaskTodayAMPMComparer();
            }
            return _self;
        }

        public int Compare(Task x, Task y)
        {
            Task task1 = x as Task;
            Task task2 = y as Task;

            if (task1 == null && task2 == null)
            {
                return 0;
            }
            if (task1 == null)
            {
                return 1;
            }
            if (task2 == null)
            {
                return -1;
            }
            int result;
            result = SortUtils.compareDate(task1.StartAt, task2.StartAt, false);
            if (result == 0)
            {
                result = SortUtils.compareDate(task1.UpdatedAt, task2.UpdatedAt, true);
            }
            return result;
        }
    }

    /// <summary>
    /// Orders a day box by StartAt first. All-day pairs that tie on StartAt are then grouped by
    /// context Pos, then Priority, then UpdatedAt. Other tied pairs break the tie by UpdatedAt
    /// alone.
    /// </summary>
    public class TaskProjectTodayBoxComparer : IComparer<Task>
    {
        static private TaskProjectTodayBoxComparer _self = null;
        static List<TContext> _contexts;
        private TaskProjectTodayBoxComparer() { }
        public static TaskProjectTodayBoxComparer GetInstance()
        {
            if (_self == null)
            {
                _self = new TaskProjectTodayBoxComparer();
            }
            _contexts = Business.Service.GetAllLiveContexts();
            return _self;
        }

        public int Compare(Task x, Task y)
        {
            Task task1 = x as Task;
            Task task2 = y as Task;

            if (task1 == null && task2 == null)
            {
                return 0;
            }
            if (task1 == null)
            {
                return 1;
            }
            if (task2 == null)
            {
                return -1;
            }

            // isAlly starts false and is set true only when both tasks are all-day. A pair with
            // one all-day task and one timed task therefore takes the timed branch.
            bool isAlly = false;
            int result = 0;

            //按时间排
            result = SortUtils.compareDate(task1.StartAt, task2.StartAt, false);

            if (task1.AllDay && task2.AllDay)
            {
                isAlly = true;
            }
            else if (!task1.AllDay && !task2.AllDay)
            {
                isAlly = false;
            }

            // Only all-day pairs with equal StartAt use the context grouping; a non-zero StartAt
            // result is returned unchanged.
            if (result == 0 && isAlly != false)
            {
                //如果相等判断 情境 ，都全天 按情境pos字段排
                var context1 = task1.ContextId != null ? _contexts.FirstOrDefault(c => c.UUID == task1.ContextId) : null;
                // A null ContextId skips the lookup and counts as no context. A context-less task
                // is placed after one with a context.
                var context2 = task2.ContextId != null ? _contexts.FirstOrDefault(c => c.UUID == task2.ContextId) : null;
                if (context1 == null && context2 == null)
                {
                    result = 0;
                }
                else if (context1 == null)
                {
                    return 1;
                }
                else if (context2 == null)
                {
                    return -1;
                }
                else
                {
                    // Math.Sign turns the long from compareLong into -1, 0 or 1 so it fits the int
                    // result.
                    result = Math.Sign(SortUtils.compareLong(context1.Pos, context2.Pos, false));
                }
                //结果相等 按优先级降排
                if (result == 0)
                {
                    result = SortUtils.compareInt(task1.Priority, task2.Priority, true);
                }

                //结果相等，按修改时间降排
                if (result == 0)
                {
                    result = SortUtils.compareDate(task1.UpdatedAt, task2.UpdatedAt, false);
                }
            }
            else if (result == 0 && isAlly == false)
            {
                // This repeats the StartAt comparison already known to be 0 on this branch, so in
                // effect only the UpdatedAt step below can change the result.
                result = SortUtils.compareDate(task1.StartAt, task2.StartAt, false);

                if (result == 0)
                {
                    result = SortUtils.compareDate(task1.UpdatedAt, task2.UpdatedAt, true);
                }
            }
            return result;
        }
    }

    //按开始时间排序
    public class TaskProjectSchduleComparer : IComparer<Task>
    {
        static private TaskProjectSchduleComparer _slef;
        private TaskProjectSchduleComparer() { }
        public static TaskProjectSchduleComparer GetInstance()
        {
            if (_slef == null)
            {
                _slef = new TaskProjectSchduleComparer();
            }
            return _slef;
        }

        public int Compare(Task x, Task y)
        {
            Task task1 = x as Task;
            Task task2 = y as Task;

            if (task1 == null && task2 == null)
            {
                return 0;
            }
            if (task1 == null)
            {
                return 1;
            }
            if (task2 == null)
            {
                return -1;
            }
            int result;
            // Keys in order: StartAt, Priority, EndAt, UpdatedAt. Null tasks go last, as in the
            // other comparers.
            result = SortUtils.compareDate(task1.StartAt, task2.StartAt, false);
            if (result == 0)
            {
                result = SortUtils.compareInt(task1.Priority, task2.Priority, true);
            }
            if (result == 0)
            {
                result = SortUtils.compareDate(task1.EndAt, task2.EndAt, false);
            }
            if (result == 0)
            {
                result = SortUtils.compareDate(task1.UpdatedAt, task2.UpdatedAt, false);
            }
            return result;
        }
    }

    //按优先级排序
    public class TaskProjectSomadayComparer : IComparer<Task>
    {
        static private TaskProjectSomadayComparer _slef;
        private TaskProjectSomadayComparer() { }
        public static TaskProjectSomadayComparer GetInstance()
        {
            if (_slef == null)
            {
                _slef = new TaskProjectSomadayComparer();
            }
            return _slef;
        }

        public int Compare(Task x, Task y)
        {
            Task task1 = x as Task;
            Task task2 = y as Task;

            if (task1 == null && task2 == null)
            {
                return 0;
            }
            if (task1 == null)
            {
                return 1;
            }
            if (task2 == null)
            {
                return -1;
            }
            int result;
            // Keys in order: Priority, EndAt, UpdatedAt. StartAt is not used.
            result = SortUtils.compareInt(task1.Priority, task2.Priority, true);
            if (result == 0)
            {
                result = SortUtils.compareDate(task1.EndAt, task2.EndAt, false);
            }
            if (result == 0)
            {
                //按 修改时间
                result = SortUtils.compareDate(task1.UpdatedAt, task2.UpdatedAt, false);
            }
            return result;
        }
    }

    //按优先级排序
    public class TaskProjectWaitingComparer : IComparer<Task>
    {
        static private TaskProjectWaitingComparer _slef;
        private TaskProjectWaitingComparer() { }
        public static TaskProjectWaitingComparer GetInstance()
        {
            if (_slef == null)
            {
                _slef = new TaskProjectWaitingComparer();
            }
            return _slef;
        }

        public int Compare(Task x, Task y)
        {
            Task task1 = x as Task;
            Task task2 = y as Task;

            if (task1 == null && task2 == null)
            {
                return 0;
            }
            if (task1 == null)
            {
                return 1;
            }
            if (task2 == null)
            {
                return -1;
            }
            //下一步--等待
            int result;
            // Uses the same key chain as TaskProjectSomadayComparer.
            result = SortUtils.compareInt(task1.Priority, task2.Priority, true);
            if (result == 0)
            {
                result = SortUtils.compareDate(task1.EndAt, task2.EndAt, false);
            }
            if (result == 0)
            {
                //按 修改时间
                result = SortUtils.compareDate(task1.UpdatedAt, task2.UpdatedAt, false);
            }
            return result;
        }
    }

    //周期性任务排序
    public class TaskProjectRepeatComparer : IComparer<Task>
    {
        /// <summary>
        /// The RepeatMode values that compareRepeatMode ranks, from shortest period to longest.
        /// </summary>
        public const string DAILY = "daily";
        public const string WEEKLY = "weekly";
        public const string MONTHLY = "monthly";
        public const string YEARLY = "yearly";

        static private TaskProjectRepeatComparer _slef;
        private TaskProjectRepeatComparer() { }
        public static TaskProjectRepeatComparer GetInstance()
        {
            if (_slef == null)
            {
                _slef = new TaskProjectRepeatComparer();
            }
            return _slef;
        }

        public int Compare(Task x, Task y)
        {
            Task task1 = x as Task;
            Task task2 = y as Task;

            if (task1 == null && task2 == null)
            {
                return 0;
            }
            if (task1 == null)
            {
                return 1;
            }
            if (task2 == null)
            {
                return -1;
            }
            int result = 0;
            // Equal modes, including both null, skip the mode ranking and go straight to the
            // StartAt and UpdatedAt tie-breaks.
            if (task1.RepeatMode == task2.RepeatMode)
            {
                result = 0;
            }
            else
            {
                // Reached only when the two modes differ, so compareRepeatMode never sees an equal
                // pair.
                result = compareRepeatMode(task1, task2);
            }

            if (result == 0)
            {
                result = SortUtils.compareDate(task1.StartAt, task2.StartAt, false);
            }
            if (result == 0)
            {
                //按 修改时间
                result = SortUtils.compareDate(task1.UpdatedAt, task2.UpdatedAt, false);
            }

            return result;
        }

        /// <summary>
        /// Ranks by task1's mode against task2's: daily &lt; weekly &lt; monthly &lt; yearly. For
        /// example, weekly vs monthly gives -1 and monthly vs daily gives 1. Daily always returns
        /// -1 and yearly always returns 1, since the two modes are known to differ.
        /// </summary>
        private int compareRepeatMode(Task task1, Task task2)
        {
            if (task1.RepeatMode == DAILY)
            {
                return -1;
            }
            else if (task1.RepeatMode == WEEKLY)
            {
                return task2.RepeatMode == DAILY ? 1 : -1;
            }
            else if (task1.RepeatMode == MONTHLY)
            {
                return (task2.RepeatMode == DAILY || task2.RepeatMode == WEEKLY) ? 1 : -1;
            }
            else if (task1.RepeatMode == YEARLY)
            {
                return 1;
            }
            // A task1 mode outside the four constants, null included, yields 0, so StartAt and
            // UpdatedAt decide the order.
            return 0;
        }
    }
}

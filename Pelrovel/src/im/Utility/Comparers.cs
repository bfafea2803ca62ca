/*
 * Supplies the orderings used to sort tasks, goals and contexts in list views. Most comparers are
 * stateless singletons reached through GetInstance; TaskCustomComparer is built per use with a key
 * name and a direction, and TaskEndAtComparer is created directly with new. Each Compare runs a
 * chain of keys through SortUtils and moves to the next key only on a tie. In
 * SortUtils.compareDate a time of 0 counts as unset and sorts after every real time in ascending
 * order. The Pos-based list comparers put items with a position (Pos not -1) ahead of those
 * without, and Conditions is a plain property holder with no logic.
 */
using Pelrovel.DataAccess;
using System;
using System.Collections;
using System.Collections.Generic;
using Pelrovel.DataAccess.Util;

namespace Pelrovel.im.Utility
{
    /// <summary>
    /// Sort key chain: StartAt ascending, then Priority descending, then EndAt ascending, then
    /// UpdatedAt ascending, with unset (0) times after set ones at each date step. Null tasks go to
    /// the end. Pairs equal on all four keys compare as 0, so their relative order is left to the
    /// sort algorithm.
    /// </summary>
    public class TaskTodayOtherComparer : IComparer<Task>
    {
        /// <summary>
        /// Shared instance created on the first GetInstance call; the private constructor leaves
        /// GetInstance as the only way to obtain one. The class has no instance state, so every
        /// caller can share it.
        /// </summary>
        private static TaskTodayOtherComparer _slef = null;

        private TaskTodayOtherComparer()
        {
        }

        public static TaskTodayOtherComparer GetInstance()
        {
            if (_slef == null)
            {
                _slef = new TaskTodayOtherComparer();
            }
            return _slef;
        }
        
        /// <summary>
        /// Example: x starts at 100 and y at 0 (unset); compareDate maps 0 to long.MaxValue, so x
        /// sorts first and Priority is never consulted.
        /// </summary>
        public int Compare(Task x, Task y)
        {
            Task xTask = x as Task;
            Task yTask = y as Task;
            if (xTask == null && yTask == null)
            {
                return 0;
            }
            // A null x sorts after any task, and a null y puts x before it, so nulls collect at
            // the end of the list.
            if (xTask == null)
            {
                return 1;
            }
            if (yTask == null)
            {
                return -1;
            }

            int ret = SortUtils.compareDate(xTask.StartAt, yTask.StartAt, false);
            if (ret == 0)
            {
                // isDesc is true here, so priority 2 sorts before priority 1.
                ret = SortUtils.compareInt(xTask.Priority, yTask.Priority, true);
            }
            if (ret == 0)
            {
                ret = SortUtils.compareDate(xTask.EndAt, yTask.EndAt, false);
            }
            if (ret == 0)
            {
                ret = SortUtils.compareDate(xTask.UpdatedAt, yTask.UpdatedAt, false);
            }
            return ret;
        }
    }

    /// <summary>
    /// Applies exactly the same key chain and null handling as TaskTodayOtherComparer; the two are
    /// separate classes, so a change to one does not affect the other.
    /// </summary>
    public class TaskScheduledComparer : IComparer<Task>
    {
        private static TaskScheduledComparer _slef = null;
        private TaskScheduledComparer()
        {
        }
        public static TaskScheduledComparer GetInstance()
        {
            if (_slef == null)
            {
                _slef = new TaskScheduledComparer();
            }
            return _slef;
        }
        
        public int Compare(Task x, Task y)
        {
            Task xTask = x as Task;
            Task yTask = y as Task;
            if (xTask == null && yTask == null)
            {
                return 0;
            }
            if (xTask == null)
            {
                return 1;
            }
            if (yTask == null)
            {
                return -1;
            }

            int ret = SortUtils.compareDate(xTask.StartAt, yTask.StartAt, false);
            if (ret == 0)
            {
                ret = SortUtils.compareInt(xTask.Priority, yTask.Priority, true);
            }
            if (ret == 0)
            {
                ret = SortUtils.compareDate(xTask.EndAt, yTask.EndAt, false);
            }
            if (ret == 0)
            {
                ret = SortUtils.compareDate(xTask.UpdatedAt, yTask.UpdatedAt, false);
            }

            return ret;
        }
    }

    /// <summary>
    /// Non-generic IComparer over object, for APIs such as ArrayList.Sort. Same StartAt, Priority
    /// and EndAt chain as TaskTodayOtherComparer, but UpdatedAt sorts newest first and a final
    /// NUUID comparison breaks remaining ties.
    /// </summary>
    public class TaskStartAtComparer : IComparer
    {
        private static TaskStartAtComparer _self = null;
        private TaskStartAtComparer()
        {
        }

        public static TaskStartAtComparer getInstance()
        {
            if (_self == null)
            {
                _self = new TaskStartAtComparer();
            }
            return _self;
        }
        
        public int Compare(object xObject, object yObject)
        {
            // The as-casts turn any non-Task argument into null, so such objects are ordered like
            // null and sent to the end.
            Task xTask = xObject as Task;
            Task yTask = yObject as Task;
            if (xTask == null && yTask == null)
            {
                return 0;
            }
            if (xTask == null)
            {
                return 1;
            }
            if (yTask == null)
            {
                return -1;
            }

            int ret = SortUtils.compareDate(xTask.StartAt, yTask.StartAt, false);
            if (ret == 0)
            {
                ret = SortUtils.compareInt(xTask.Priority, yTask.Priority, true);
            }
            if (ret == 0)
            {
                ret = SortUtils.compareDate(xTask.EndAt, yTask.EndAt, false);
            }
            if (ret == 0)
            {
                // Descending here: with isDesc true, a 0 UpdatedAt ends up first, because
                // compareDate negates the result after mapping 0 to long.MaxValue.
                ret = SortUtils.compareDate(xTask.UpdatedAt, yTask.UpdatedAt, true);
            }
            if (ret != 0)
            {
                return ret;
            }
            // Last tie-breaker: the NUUID values' own CompareTo result is reduced to -1, 0 or 1,
            // so two tasks tie only when every key and their NUUID are equal.
            int uuidRet = xTask.GetNUUID().CompareTo(yTask.GetNUUID());
            if (uuidRet == 0)
            {
                return 0;
            }
            if (uuidRet > 0)
            {
                return 1;
            }

            return -1;
        }
    }

    /// <summary>
    /// Orders tasks by Pos alone, ascending, with nulls last; no tie-breaker follows.
    /// </summary>
    public class TaskNextComparer : IComparer<Task>
    {
        private static TaskNextComparer _self = null;
        private TaskNextComparer()
        {
        }

        public static TaskNextComparer GetInstance()
        {
            if (_self == null)
            {
                _self = new TaskNextComparer();
            }
            return _self;
        }
        
        public int Compare(Task xObject, Task yObject)
        {
            Task xTask = xObject as Task;
            Task yTask = yObject as Task;
            if (xTask == null && yTask == null)
            {
                return 0;
            }
            if (xTask == null)
            {
                return 1;
            }
            if (yTask == null)
            {
                return -1;
            }

            // Pos goes through compareDate, so a Pos of 0 is treated like an unset time and sorts
            // after every nonzero Pos; -1 gets no special handling and sorts before 0 and before
            // positive values.
            int ret = SortUtils.compareDate(xTask.Pos, yTask.Pos, false);
            return ret;
        }
    }

    /// <summary>
    /// Ignores StartAt: Priority descending, EndAt ascending with unset last, UpdatedAt descending,
    /// then NUUID. Nulls go to the end.
    /// </summary>
    public class TaskSomedayComparer : IComparer<Task>
    {
        private static TaskSomedayComparer _self = null;
        private TaskSomedayComparer()
        {
        }

        public static TaskSomedayComparer GetInstance()
        {
            if (_self == null)
            {
                _self = new TaskSomedayComparer();
            }
            return _self;
        }

        public int Compare(Task x, Task y)
        {
            Task xTask = x as Task;
            Task yTask = y as Task;
            if (xTask == null && yTask == null)
            {
                return 0;
            }
            if (xTask == null)
            {
                return 1;
            }
            if (yTask == null)
            {
                return -1;
            }


            int ret = SortUtils.compareInt(xTask.Priority, yTask.Priority, true);
            if (ret == 0)
            {
                ret = SortUtils.compareDate(xTask.EndAt, yTask.EndAt, false);
            }
            if (ret == 0)
            {
                ret = SortUtils.compareDate(xTask.UpdatedAt, yTask.UpdatedAt, true);
            }
            if (ret != 0)
            {
                return ret;
            }
            int uuidRet = xTask.GetNUUID().CompareTo(yTask.GetNUUID());
            if (uuidRet == 0)
            {
                return 0;
            }
            if (uuidRet > 0)
            {
                return 1;
            }
            return -1;
        }
    }

    /// <summary>
    /// Same key chain, directions and NUUID tie-break as TaskSomedayComparer, kept as a separate
    /// class.
    /// </summary>
    public class TaskWaitingComparer : IComparer<Task>
    {
        private static TaskWaitingComparer _self = null;
        private TaskWaitingComparer()
        {
        }

        public static TaskWaitingComparer GetInstance()
        {
            if (_self == null)
            {
                _self = new TaskWaitingComparer();
            }
            return _self;
        }

        public int Compare(Task x, Task y)
        {
            Task xTask = x as Task;
            Task yTask = y as Task;
            if (xTask == null && yTask == null)
            {
                return 0;
            }
            if (xTask == null)
            {
                return 1;
            }
            if (yTask == null)
            {
                return -1;
            }


            int ret = SortUtils.compareInt(xTask.Priority, yTask.Priority, true);
            if (ret == 0)
            {
                ret = SortUtils.compareDate(xTask.EndAt, yTask.EndAt, false);
            }
            if (ret == 0)
            {
                ret = SortUtils.compareDate(xTask.UpdatedAt, yTask.UpdatedAt, true);
            }
            if (ret != 0)
            {
                return ret;
            }
            int uuidRet = xTask.GetNUUID().CompareTo(yTask.GetNUUID());
            if (uuidRet == 0)
            {
                return 0;
            }
            if (uuidRet > 0)
            {
                return 1;
            }

            return -1;
        }
    }

    /// <summary>
    /// Manual ordering for project lists: tasks with a Pos (anything but -1) come first in
    /// ascending Pos order, tasks without one follow in ascending UpdatedAt order, and nulls go
    /// last.
    /// </summary>
    public class ProjectListComparer : IComparer<Task>
    {

        private static ProjectListComparer _self = null;
        private ProjectListComparer()
        {
        }
        public static ProjectListComparer GetInstance()
        {
            if (_self == null)
            {
                _self = new ProjectListComparer();
            }
            return _self;
        }
        
        public int Compare(Task x, Task y)
        {
            Task xTask = x as Task;
            Task yTask = y as Task;
            if (xTask == null && yTask == null)
            {
                return 0;
            }
            if (xTask == null)
            {
                return 1;
            }
            if (yTask == null)
            {
                return -1;
            }
            // -1 marks a task with no position. Pos is compared only when both tasks have one, and
            // equal positions return 0 at once without consulting UpdatedAt.
            if (xTask.Pos != -1L && yTask.Pos != -1L)
            {
                var ret = SortUtils.compareLong(xTask.Pos, yTask.Pos, false);
                if (ret > 0)
                {
                    return 1;
                }
                else if (ret < 0)
                {
                    return -1;
                }
                else if (ret == 0)
                {
                    return 0;
                }
                return 0;
            }
            else if (yTask.Pos != -1L)
            {
                // Here x has no position but y does, so x goes after y.
                return 1;
            }
            else if (xTask.Pos != -1L)
            {
                return -1;
            }
            // Both are unpositioned, so UpdatedAt decides in ascending order, with a 0 time after
            // any set time. Example: 500 sorts before 900, and 0 sorts after both.
            return SortUtils.compareDate(xTask.UpdatedAt,yTask.UpdatedAt,false);
        }
    }

    /// <summary>
    /// Same position-first rules as ProjectListComparer, applied to Goal and using its Updated time
    /// for goals without a position.
    /// </summary>
    public class GoalListComparer : IComparer<Goal>
    {

        private static GoalListComparer _self = null;
        private GoalListComparer()
        {
        }
        public static GoalListComparer GetInstance()
        {
            if (_self == null)
            {
                _self = new GoalListComparer();
            }
            return _self;
        }
        
        public int Compare(Goal x, Goal y)
        {
            Goal xGoal = x as Goal;
            Goal yGoal = y as Goal;
            if (xGoal == null && yGoal == null)
            {
                return 0;
            }
            if (xGoal == null)
            {
                return 1;
            }
            if (yGoal == null)
            {
                return -1;
            }
            if (xGoal.Pos != -1L && yGoal.Pos != -1L)
            {
                var ret = SortUtils.compareLong(xGoal.Pos, yGoal.Pos, false);
                if (ret < 0)
                {
                    return -1;
                }
                else if (ret > 0)
                {
                    return 1;
                }
                return 0;
            }
            else if (yGoal.Pos != -1L)
            {
                return 1;
            }
            else if (xGoal.Pos != -1L)
            {
                return -1;
            }
            return SortUtils.compareDate(xGoal.Updated, yGoal.Updated, false);
        }
    }

    /// <summary>
    /// Same position-first rules again, for TContext items, with UpdatedAt deciding for those
    /// without a position.
    /// </summary>
    public class ContextListComparer : IComparer<TContext>
    {

        private static ContextListComparer _self = null;
        private ContextListComparer()
        {
        }
        public static ContextListComparer GetInstance()
        {
            if (_self == null)
            {
                _self = new ContextListComparer();
            }
            return _self;
        }
        
        public int Compare(TContext x, TContext y)
        {
            TContext xV = x as TContext;
            TContext yV = y as TContext;
            if (xV == null && yV == null)
            {
                return 0;
            }
            if (xV == null)
            {
                return 1;
            }
            if (yV == null)
            {
                return -1;
            }
            if (xV.Pos != -1L && yV.Pos != -1L)
            {
                var ret = SortUtils.compareLong(xV.Pos,yV.Pos,false);
                if (ret < 0)
                {
                    return -1;
                }
                else if (ret > 0)
                {
                    return 1;
                }
                return 0;
            }
            else if (yV.Pos != -1L)
            {
                return 1;
            }
            else if (xV.Pos != -1L)
            {
                return -1;
            }
            return SortUtils.compareDate(xV.UpdatedAt,yV.UpdatedAt,false);
        }
    }

    /// <summary>
    /// Plain holder of settable auto-properties with no logic; unset flags read false and unset
    /// references read null.
    /// </summary>
    public class Conditions
    {
        public bool HasChangePassword { get; set; }
        public bool ServiceIsWrong { get; set; }
        public bool AccountExpired { get; set; }
        public string FreezonTaskNames { get; set; }
        public Task task { get; set; }
        public bool AddFilter { get; set; }
        public Box BoxEntity { get; set; }

        public bool WebError { get; set; }

        public string ErrorMessage { get; set; }
    }

    /// <summary>
    /// Orders tasks by CompletedAt, most recent first, and hands ties to TaskPriorityComparer.
    /// Unlike most comparers in this file, a null task sorts before a non-null one.
    /// </summary>
    public class TaskCompleteComparer : IComparer<Task>
    {
        private static TaskCompleteComparer _self = null;

        private TaskCompleteComparer()
        {
        }

        public static TaskCompleteComparer GetInstance()
        {
            if (_self == null)
            {
                _self = new TaskCompleteComparer();
            }
            return _self;
        }
        public int Compare(Task x, Task y)
        {
            if (x==null&&y==null)
            {
                return 0;
            }
            if (x==null)
            {
                return -1;
            }
            if (y==null)
            {
                return 1;
            }
            // isDesc is true, so a 0 CompletedAt, mapped to long.MaxValue and then negated, sorts
            // before every completed time. Example: CompletedAt 300 sorts before 200.
            var sortFlag = SortUtils.compareDate(x.CompletedAt, y.CompletedAt, true);
            if (sortFlag==0)
            {
                 // Only tied completion times reach the shared TaskPriorityComparer instance.
                 return TaskPriorityComparer.GetInstance().Compare(x, y);
            }
            return sortFlag;
        }
    }

    /// <summary>
    /// Orders by a key chosen at construction, then by a fixed tie-break chain. Unlike the
    /// singletons here, each instance holds its own key and direction.
    /// </summary>
    public class TaskCustomComparer : IComparer<Task>
    {
        private string orderByType;
        private bool asc;
        /// <summary>
        /// orderbyValue is matched case-sensitively against "start_at", "end_at" and "priority";
        /// any other value, including null, leaves the primary key unused, so only the tie-break
        /// chain applies.
        /// </summary>
        public TaskCustomComparer(string orderbyValue,bool asc)
        {
            this.orderByType=orderbyValue;
            this.asc=asc;
        }
        /// <summary>
        /// Neither argument is null-checked, so both tasks must be non-null.
        /// </summary>
        public int Compare(Task x, Task y)
        {
           int ret=0;
           //开始，截止，优先
           if ("start_at".Equals(orderByType))
           {
               ret=SortUtils.compareDate(x.StartAt,y.StartAt,false);
           }
           else if ("end_at".Equals(orderByType))
           {
               ret=SortUtils.compareDate(x.EndAt, y.EndAt, false);
           }
           else if ("priority".Equals(orderByType))
           {
               // Priority is compared ascending here, so asc=true puts lower priorities first,
               // while the tie-break chain below puts higher priorities first.
               ret=SortUtils.compareInt(x.Priority,y.Priority,false);
           }
           //如果不相等，直接返回
           if (ret!=0)
           {
               // The asc flag reverses only this primary key. Example: end_at with asc=false,
               // x.EndAt=100 and y.EndAt=200 gives ret -1, which is negated to 1, so x sorts after
               // y.
               if (asc)
               {
                   return ret;
               }
               return -ret;
           }
           //如果是相等，则
           //首先按照优先级排序
           ret=SortUtils.compareInt(x.Priority,y.Priority,true);
           if (ret!=0)
           {
               // The tie-break keys keep fixed directions whatever asc is.
               return ret;
           }
           //优先级相同按照截止日期排序
           ret=SortUtils.compareDate(x.EndAt,y.EndAt,false);
           if (ret!=0)
           {
               return ret;
           }
           //截止时间相同按照开始时间顺序
           ret=SortUtils.compareDate(x.StartAt, y.StartAt, false);
           if (ret!=0)
           {
               return ret;
           }
           //开始时间相同按照修改时间升序
           ret=SortUtils.compareDate(x.UpdatedAt, y.UpdatedAt, false);
           if (ret!=0)
           {
               return ret;
           }
           return SortUtils.compareDate(x.StartAt, y.StartAt, false);
        }
    }

    /// <summary>
    /// Orders by UpdatedAt, most recent first with 0 first of all, then hands ties to
    /// TaskPriorityComparer.
    /// </summary>
    public class TaskCreatedComparer: IComparer<Task>
    {

        private static TaskCreatedComparer _self = null;
        private TaskCreatedComparer()
        {
        }
        public static TaskCreatedComparer GetInstance()
        {
            if (_self==null)
            {
                _self=new TaskCreatedComparer();
            }
            return _self;
        }
        public int Compare(Task x, Task y)
        {
            // A null x sorts first without looking at y; a null y sorts after x.
            if (x == null )
            {
                return -1;
            }
            if (y == null)
            {
                return 1;
            }
            var sortflag = SortUtils.compareDate(x.UpdatedAt, y.UpdatedAt, true);
            if (sortflag == 0)
            {
                return TaskPriorityComparer.GetInstance().Compare(x, y);
            }
            return sortflag;
        }
    }

    public class TaskTrashComparer:IComparer<Task>
    {
        private static TaskTrashComparer _self = null;
        private TaskTrashComparer()
        {
        }
        public static TaskTrashComparer GetInstance()
        {
            if (_self==null)
            {
                _self=new TaskTrashComparer();
            }
            return _self;
        }
        
        public int Compare(Task x, Task y)
        {
            //垃圾筒按照垃圾筒日期排序其次是按照优先级排序
            if (x==null||y==null)
            {
                // A null on either side makes the pair compare equal, so nulls get no fixed place
                // in the list.
                return 0;
            }
            // isDesc is true: a later TrashedAt sorts first, and 0 maps to long.MaxValue before
            // negation, so it comes first of all.
            var dateFlag=SortUtils.compareDate(x.TrashedAt,y.TrashedAt,true);
            if (dateFlag!=0)
            {
                return dateFlag;
            }
          return TaskPriorityComparer.GetInstance().Compare(x,y);
        }
    }
    
    /// <summary>
    /// ProjectListComparer's ordering with one extra first key: when statuses differ, a task whose
    /// Status equals the string form of Default.INACTIVE sorts after the other.
    /// </summary>
    public class ProjectListForEditDialogComparer : IComparer<Task>
    {
        private static ProjectListForEditDialogComparer _self = null;

        private ProjectListForEditDialogComparer()
        {
        }

        public static ProjectListForEditDialogComparer GetInstance()
        {
            if (_self == null)
            {
                _self = new ProjectListForEditDialogComparer();
            }
            return _self;
        }
        
        public int Compare(Task x, Task y)
        {
            
        if (x==null&&y==null)
            {
                return 0;
            }
            if (x==null)
            {
                return 1;
            }
            if (y==null)
            {
                return -1;
            }
            // If the statuses differ but neither is INACTIVE, nothing is decided here and the
            // position rules below apply.
            if (x.Status!=y.Status)
            {
                if (x.Status==Pelrovel.DataAccess.Default.INACTIVE.ToString())
                {
                  return 1;
                }
                else if (y.Status==Pelrovel.DataAccess.Default.INACTIVE.ToString())
                {
                    return -1;
                }
            }
            // From here the rules match ProjectListComparer: positioned tasks (Pos not -1) first
            // by ascending Pos, then unpositioned ones by ascending UpdatedAt.
            if (x.Pos!=-1L&&y.Pos!=-1L)
            {
               var ret= SortUtils.compareLong(x.Pos,y.Pos,false);
               if (ret>0)
               {
                   return 1;
               }
               else if (ret<0)
               {
                   return -1;
               }
               else if (ret==0)
               {
                   return 0;
               }
                   return 0;
            }
            else if (y.Pos!=-1L)
            {
                return 1;
            }
            else if (x.Pos!=-1L)
            {
                return -1;
            }
            return SortUtils.compareDate(x.UpdatedAt,y.UpdatedAt,false);

        }
    }

    /// <summary>
    /// Compares raw long times in ascending order with 0 treated as unset and placed last; it has
    /// no singleton, so callers create it with new.
    /// </summary>
    public class TaskEndAtComparer : IComparer<long>
    {
        public int Compare(long x, long y)
        {
            if ( x == 0L && x == y)
            {
                return 0;
            }
            // Example: Compare(0, 50) returns 1 and Compare(50, 0) returns -1, so zeros end up
            // after every set time.
            if (x == 0L)
            {
                return 1;
            }
            if (y==0L)
            {
                return -1;
            }
            var ret = x < y ? -1 : x == y ? 0 : 1;
            return ret;
        }
    }
}

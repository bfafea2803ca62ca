/*
 * Sorts small in-memory lists with each comparer the views use and checks the resulting UUID
 * order. It also checks the positions PosHelperForSubtask gives appended subtasks. The helpers T
 * and Order reduce each case to a list literal and one expected string.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Pelrovel.DataAccess;
using Pelrovel.im.Application.ViewModel.ViewModelHelper;
using Pelrovel.im.Utility;
using Xunit;

namespace Pelrovel.Tests
{
    // The view-side rules that run without WPF: how each list orders its rows and where a new
    // subtask goes. (TaskDateExtention and the saved-filter match live in methods that name App or
    // MainViewModel, which Mono cannot load, so they are not reached here.)
    public class ViewRulesTests
    {
        /// <summary>
        /// Sets only the fields the comparers read; times left at 0 count as unset, and the cases
        /// below expect such tasks last in ascending orders.
        /// </summary>
        private static Task T(string uuid, int priority = 0, long startAt = 0, long endAt = 0, long updatedAt = 0, string repeatMode = null)
        {
            return new Task { UUID = uuid, Priority = priority, StartAt = startAt, EndAt = endAt, UpdatedAt = updatedAt, RepeatMode = repeatMode };
        }

        private static string Order(List<Task> tasks, IComparer<Task> comparer)
        {
            // List.Sort isn't stable, so each expected order must be fully decided by the
            // comparer; sorting is in place, which changes the caller's list.
            tasks.Sort(comparer);
            return string.Join(",", tasks.Select(t => t.UUID));
        }

        // The Next box lists its tasks in the order they were dragged into.
        [Fact]
        public void NextBoxListsTasksInTheirDraggedOrder()
        {
            var tasks = new List<Task> { T("c"), T("a"), T("b") };
            // c has Pos 0 yet is expected last, so this comparer puts a Pos of 0 behind placed
            // tasks: a (100), b (300), then c.
            tasks[0].Pos = 0;
            tasks[1].Pos = 100;
            tasks[2].Pos = 300;
            Assert.Equal("a,b,c", Order(tasks, TaskNextComparer.GetInstance()));
        }

        // A new subtask goes after the last one, leaving room for later moves.
        [Fact]
        public void NewSubtasksGoAfterTheLastWithRoomBetween()
        {
            var helper = new PosHelperForSubtask();
            var subtasks = new List<SubTask>();
            // 2^30 = 1,073,741,824; each step must lie between a fifth (214,748,364) and four
            // fifths (858,993,459) of it.
            long gap = 1L << 30;
            for (int i = 0; i < 20; i++)
            {
                // The test adds each returned position itself, so every call sees the list one
                // longer; the first call, on an empty list, gives 0.
                long pos = helper.Append(subtasks);
                if (i == 0)
                {
                    Assert.Equal(0, pos);
                }
                else
                {
                    long step = pos - subtasks.Last().Pos;
                    Assert.InRange(step, gap / 5, gap * 4 / 5);
                }
                subtasks.Add(new SubTask { Pos = pos });
            }
        }

        // The context view's waiting lists order by deadline, with tasks that have none last.
        [Fact]
        public void DeadlineOrderPutsTasksWithoutDeadlineLast()
        {
            var endAts = new List<long> { 0, 5, 3 };
            endAts.Sort(new TaskEndAtComparer());
            // 0 means no deadline and sorts after 3 and 5 rather than first.
            Assert.Equal(new List<long> { 3, 5, 0 }, endAts);
        }

        [Fact]
        public void PriorityOrderPutsRepeatingTasksLastThenHigherPriorityEarlierDeadlineEarlierStart()
        {
            var tasks = new List<Task>
            {
                T("repeat", priority: 3, repeatMode: "daily"),
                T("low", priority: 1),
                T("noDeadline", priority: 3),
                T("deadline", priority: 3, endAt: 5000),
                T("deadlineAndStart", priority: 3, endAt: 5000, startAt: 1000),
            };
            // The repeating task goes last despite priority 3; among the rest priority 3 precedes
            // 1; within priority 3 a deadline beats none, and with equal deadlines a start beats
            // no start.
            Assert.Equal("deadlineAndStart,deadline,noDeadline,low,repeat", Order(tasks, TaskPriorityComparer.GetInstance()));
        }

        [Fact]
        public void ScheduledListRunsByStartThenPriorityWithUnscheduledLast()
        {
            var tasks = new List<Task>
            {
                T("later", startAt: 2000, priority: 3),
                T("unscheduled", priority: 3),
                T("lowFirst", startAt: 1000, priority: 0),
                T("highFirst", startAt: 1000, priority: 2),
            };
            // Equal starts of 1000 are split by priority, 2 before 0; start 0 goes last though its
            // priority is 3.
            Assert.Equal("highFirst,lowFirst,later,unscheduled", Order(tasks, TaskScheduledComparer.GetInstance()));
        }

        [Fact]
        public void SomedayListShowsNewestFirstAndBreaksTiesByTaskId()
        {
            var tasks = new List<Task>
            {
                T("b", priority: 1, updatedAt: 100),
                T("c", priority: 1, updatedAt: 200),
                T("a", priority: 1, updatedAt: 100),
                T("d", priority: 2, updatedAt: 50),
            };
            // d leads on priority 2 although least recently updated; among priority 1, c (200)
            // precedes the two at 100, and a precedes b by UUID.
            Assert.Equal("d,c,a,b", Order(tasks, TaskSomedayComparer.GetInstance()));
            // List.Sort may compare a task with itself; anything but 0 makes it throw.
            Assert.Equal(0, TaskSomedayComparer.GetInstance().Compare(tasks[0], tasks[0]));
        }

        [Fact]
        public void CompletedAndTrashListsShowTheLatestFirstThenByPriority()
        {
            var completed = new List<Task> { T("old", priority: 3), T("new"), T("sameTimeHigh", priority: 2), T("sameTimeLow") };
            completed[0].CompletedAt = 100;
            completed[1].CompletedAt = 300;
            completed[2].CompletedAt = 200;
            completed[3].CompletedAt = 200;
            // Latest CompletedAt first: 300, then the two at 200 with priority 2 before 0, then
            // 100 despite priority 3.
            Assert.Equal("new,sameTimeHigh,sameTimeLow,old", Order(completed, TaskCompleteComparer.GetInstance()));

            var trashed = new List<Task> { T("old"), T("new") };
            trashed[0].TrashedAt = 100;
            trashed[1].TrashedAt = 300;
            // Latest TrashedAt first.
            Assert.Equal("new,old", Order(trashed, TaskTrashComparer.GetInstance()));
        }

        [Fact]
        public void SidebarListsFollowTheStoredPositionWithUnplacedOnesLast()
        {
            var projects = new List<Task> { T("unplaced"), T("second"), T("first") };
            projects[0].Pos = -1;
            projects[1].Pos = 20;
            projects[2].Pos = 10;
            // Pos -1 sorts after any placed position; placed ones ascend, 10 before 20.
            Assert.Equal("first,second,unplaced", Order(projects, ProjectListComparer.GetInstance()));

            var contexts = new List<TContext> { new TContext { UUID = "unplaced", Pos = -1 }, new TContext { UUID = "placed", Pos = 7 } };
            contexts.Sort(ContextListComparer.GetInstance());
            Assert.Equal("placed", contexts[0].UUID);

            var goals = new List<Goal> { new Goal { UUID = "unplaced", Pos = -1 }, new Goal { UUID = "placed", Pos = 7 } };
            goals.Sort(GoalListComparer.GetInstance());
            Assert.Equal("placed", goals[0].UUID);

            // In the edit dialog's project list, frozen projects come after the active ones.
            var forDialog = new List<Task> { T("frozen"), T("active") };
            forDialog[0].Status = Default.INACTIVE;
            forDialog[0].Pos = 1;
            forDialog[1].Status = Default.ACTIVE;
            forDialog[1].Pos = 5;
            // frozen has the smaller Pos (1 against 5) yet comes second, so status outranks Pos
            // here.
            Assert.Equal("active,frozen", Order(forDialog, ProjectListForEditDialogComparer.GetInstance()));
        }

        [Fact]
        public void RepeatingTasksGoDailyWeeklyMonthlyYearlyThenByStart()
        {
            var tasks = new List<Task>
            {
                T("yearly", repeatMode: "yearly"),
                T("monthly", repeatMode: "monthly"),
                T("dailyLater", repeatMode: "daily", startAt: 2000),
                T("weekly", repeatMode: "weekly"),
                T("daily", repeatMode: "daily", startAt: 1000),
            };
            // Mode order is daily, weekly, monthly, yearly, not alphabetical; the two daily tasks
            // split by start, 1000 before 2000.
            Assert.Equal("daily,dailyLater,weekly,monthly,yearly", Order(tasks, TaskProjectRepeatComparer.GetInstance()));
        }

        // A saved filter's results are sorted by the field and direction the filter names; ties
        // fall back to priority, high first, whichever the direction.
        [Fact]
        public void FilterResultsSortByTheChosenFieldInEitherDirection()
        {
            // A factory gives each Order call a fresh, unsorted list, since Order sorts in place.
            Func<List<Task>> tasks = () => new List<Task>
            {
                T("late", startAt: 3000),
                T("unset"),
                T("earlyLow", startAt: 1000, priority: 1),
                T("earlyHigh", startAt: 1000, priority: 3),
            };
            Assert.Equal("earlyHigh,earlyLow,late,unset", Order(tasks(), new TaskCustomComparer("start_at", true)));
            // Descending reverses the start order, so unset (0) comes first and 3000 before 1000,
            // but the tie at 1000 still puts priority 3 before 1.
            Assert.Equal("unset,late,earlyHigh,earlyLow", Order(tasks(), new TaskCustomComparer("start_at", false)));

            var byPriority = new List<Task> { T("high", priority: 3), T("none"), T("low", priority: 1) };
            // Ascending priority puts none (0) first, then 1, then 3.
            Assert.Equal("none,low,high", Order(byPriority, new TaskCustomComparer("priority", true)));
        }
    }
}

/*
 * Fills display-only fields on tasks after loading: context and project names from id-to-name
 * tables, tag names, reminders, assignment items, subtasks and goal names. The single-task method
 * queries Service per task. The list methods fetch each related set once and filter it in memory
 * by task id and repeat number. Fields are assigned only when a task's count or id says data
 * exists; otherwise they keep whatever value they had.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Pelrovel.Business;
using Pelrovel.DataAccess;
using NLog;
using System.Collections.ObjectModel;

namespace Pelrovel.im.ViewModel.ViewModelHelper
{
    public  static  class Extensions
    {
        static Logger logger = LogManager.GetCurrentClassLogger();
        public static void LoadExtraAttribute(this Task item, Hashtable cs, Hashtable ps)
        {
            if (!String.IsNullOrWhiteSpace(item.ContextId))
            {
                // A Hashtable returns null for a missing key, so an unknown id leaves the name
                // null instead of throwing.
                item.ContextName = (String)cs[item.ContextId];
            }
            if (!String.IsNullOrWhiteSpace(item.ProjectId))
            {
                item.ProjectName = (String)ps[item.ProjectId];
            }

            // Related rows are fetched only when the stored count is positive, so a task with a
            // zero count makes no query.
            if (item.TagCount > 0)
            {
                var tags = Service.GetTagsByTask(item.UUID, item.RepeatNo);
                item.TagList = new List<String>();
                foreach (var tag in tags)
                {
                    item.TagList.Add(tag.Name);
                }   
            }
            if (item.ReminderCount > 0)
            {
                item.Reminders = Service.GetRemindersByTask(item.UUID, item.RepeatNo);
            }

            if (item.AssignmentCount > 0)
            {
                item.AssignmentItems = Service.GetAssignmentItemsByTask(item.UUID, item.RepeatNo);
            }
        }
        public static void LoadExtraAttributeForTaskList(this List<Task> items, Hashtable cs, Hashtable ps)
        {
                // All tags, reminders and assignments are read once before the loop, so a list of
                // N tasks costs three queries instead of up to 3N.
                var allTags = Service.GetTTags();
                var allReminders = Service.GetReminders();
                var allAssignments = Service.GetAssignmentItems();
                items.ForEach(item => 
                {
                    if (!String.IsNullOrWhiteSpace(item.ContextId))
                    {
                        item.ContextName = (String)cs[item.ContextId];
                    }
                    if (!String.IsNullOrWhiteSpace(item.ProjectId))
                    {
                        item.ProjectName = (String)ps[item.ProjectId];
                    }
                    if (item.TagCount > 0)
                    {
                        // Rows match on both task UUID and RepeatNo, so each repeat instance of a
                        // task gets only its own tags. The same rule filters reminders and
                        // assignments below.
                        var tags = allTags.Where(t => t.TaskUuid == item.UUID && item.RepeatNo == t.RepeatNo).ToList();
                        item.TagList = new List<String>();
                        foreach (var tag in tags)
                        {
                            item.TagList.Add(tag.Name);
                        }
                    }
                    if (item.ReminderCount > 0)
                    {
                        item.Reminders = allReminders.Where(t => t.TaskUuid == item.UUID && item.RepeatNo == t.RepeatNo).ToList();
                    }
                    if (item.AssignmentCount > 0)
                    {
                        item.AssignmentItems = allAssignments.Where(t => t.TaskUuid == item.UUID && item.RepeatNo == t.RepeatNo).ToList();
                    }
                });
        }

        public static void LoadSubtasksForTaskList(this List<Task> items)
        {
            var allSubtasks = Service.GetAllLiveSubtasks();
            items.ForEach(item =>
            {
                // Each task gets a new collection, replacing any previous one.
                item.Subtasks = new ObservableCollection<SubTask>();
                // A blank RepeatNo matches subtasks by task id alone; otherwise Repeat_No must
                // match too. Results are ordered by Pos, and equal positions are ordered by
                // UpdatedAt.
                var tempSubtasks = String.IsNullOrWhiteSpace(item.RepeatNo) ?  allSubtasks.Where(p => p.Task_Id == item.UUID).OrderBy(p=>p.Pos).ThenBy(p=>p.UpdatedAt).ToList()
                    : allSubtasks.Where(p => p.Task_Id == item.UUID && p.Repeat_No == item.RepeatNo).OrderBy(p=>p.Pos).ThenBy(p=>p.UpdatedAt).ToList();
                foreach (var subtask in tempSubtasks)
                {
                    item.Subtasks.Add(subtask);
                }
            });
        }

        public static void LoadSubtasksForTaskList(this List<Task> items, List<SubTask> subtasks)
        {
            var allSubtasks = subtasks;
            items.ForEach(item =>
            {
                // Unlike the overload above, this empties the existing collection instead of
                // replacing it, so anything bound to that instance sees the update. Subtasks must
                // already be non-null.
                item.Subtasks.Clear();
                var tempSubtasks = String.IsNullOrWhiteSpace(item.RepeatNo) ? allSubtasks.Where(p => p.Task_Id == item.UUID).OrderBy(p => p.Pos).ThenBy(p => p.UpdatedAt).ToList()
                    : allSubtasks.Where(p => p.Task_Id == item.UUID && p.Repeat_No == item.RepeatNo).OrderBy(p => p.Pos).ThenBy(p => p.UpdatedAt).ToList();
                foreach (var subtask in tempSubtasks)
                {
                    item.Subtasks.Add(subtask);
                }
            });
        }


        public static void LoadGoalForTaskList(this List<Task> items, List<Goal> goals)
        {
            var allGoals = goals;
            items.ForEach(item => 
            {
                if (!String.IsNullOrWhiteSpace(item.GoalId))
                {
                    // The first goal with a matching UUID supplies the name; when none matches,
                    // GoalName keeps its previous value.
                    var goal = allGoals.FirstOrDefault(p => p.UUID == item.GoalId);
                    if (goal != null)
                    {
                        item.GoalName = goal.Name;
                    }
                }
            });
        }

    }
}

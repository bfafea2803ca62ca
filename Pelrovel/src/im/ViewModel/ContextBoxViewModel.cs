/*
 * Shows the live tasks of one context, grouped by box. CreateInstance keeps a single instance but
 * reloads it for the given context key on every call, and RefreshView reloads it for the key it
 * last received. Group buckets the tasks with GetGroupByBox and installs that function as
 * _currentGroupByFunc. Search applies it to its filtered tasks, so search results are grouped the
 * same way the view is.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Pelrovel.Business;
using Pelrovel.DataAccess;
using Pelrovel.im.ViewModel.ViewModelHelper;
using Ralvinia.Resources.Controls;

namespace Pelrovel.im.ViewModel
{
	public class ContextBoxViewModel : PelrovelViewModelBase
	{
		/// <summary>
		/// Group titles are resolved once, when the type is first initialized, so they keep the
		/// language in effect at that moment.
		/// </summary>
		private static string _inboxBox = App.Message("Inbox");
		private static string _todayBox = App.Message("Today");
		private static string _nextBox = App.Message("Next");
		private static string _tomorrowBox = App.Message("Tomorrow");
		private static string _scheduledBox = App.Message("Scheduled");
		private static string _somedayBox = App.Message("Someday");
		private static string _waitingBox = App.Message("Waiting");
		private static string _repeatGroup = App.Message("GroupTitleDeadlineRepeated");
		private static string _frozenProjectGroup = App.Message("GroupTitleFrorzenProject");
		private static ContextBoxViewModel _instance = null;
		private string _contextKey;

		public static ContextBoxViewModel CreateInstance(string contextKey)
		{
			if (_instance == null)
			{
				_instance = new ContextBoxViewModel();
			}
			_instance.LoadData(contextKey);
			return _instance;
		}
		private void LoadData(string contextKey)
		{
			_contextKey = contextKey;
			TasksGroups.Clear();
			
			LoadContextsAndProjectsAndSubtasks();
			// string.Equals here is ordinal and case-sensitive, and tasks with no ContextId are
			// excluded.
			_tasks = Service.GetAllLiveTasks().Where(t=>!string.IsNullOrEmpty(t.ContextId) && t.ContextId.Equals(contextKey)).ToList();
            				
			// Runs after filtering, so only this context's tasks get subtasks and extra
			// attributes.
			_tasks.LoadSubtasksForTaskList();
			_tasks.LoadExtraAttributeForTaskList(contexts, projects);
			Sort();
        }

		private Dictionary<string, List<Task>> GetGroupByBox(List<Task> tasks)
		{

			var inboxTasks = new List<Task>();
			var todayTasks = new List<Task>();
			var nextTasks = new List<Task>();
			var tomorrowTasks = new List<Task>();
			var scheduleTasks = new List<Task>();
			var somedayTasks = new List<Task>();
			var waitingTasks = new List<Task>();
			var deadlineRepeatedTasks = new List<Task>();
			var frozenTasks = new List<Task>();

			var groupList = new Dictionary<string, List<Task>>();

			// Each task lands in at most one group, and all inactive tasks go to the frozen group.
			// An active task takes the first matching box in the order below. Inbox, today, next
			// and tomorrow accept only tasks with an empty RepeatMode, while scheduled, someday
			// and waiting accept any task. A repeating task in none of those boxes goes to the
			// repeat group, and a non-repeating task in no box is left out. Example: an active
			// task in the today box with a non-empty RepeatMode skips today and, if it is in no
			// later box, ends in the repeat group.
			foreach (var t in tasks)
			{
				if (t.Actived)
				{
					if (t.IsInInboxBox && string.IsNullOrEmpty(t.RepeatMode))
					{
						inboxTasks.Add(t);
					}
					else if (t.IsInTodayBox && string.IsNullOrEmpty(t.RepeatMode))
					{
						todayTasks.Add(t);
					}
					else if (t.IsInNextBox && string.IsNullOrEmpty(t.RepeatMode))
					{
						nextTasks.Add(t);
					}
					else if (t.IsInTomorrowBox && string.IsNullOrEmpty(t.RepeatMode))
					{
						tomorrowTasks.Add(t);
					}
					else if (t.IsInScheduledBox)
					{
						scheduleTasks.Add(t);
					}
					else if (t.IsInSomeDayBox)
					{
						somedayTasks.Add(t);
					}
					else if (t.IsInWaitBox)
					{
						waitingTasks.Add(t);
					}
					else if (!string.IsNullOrEmpty(t.RepeatMode))
					{
						deadlineRepeatedTasks.Add(t);
					}
				}
				else
				{
					frozenTasks.Add(t);
				}
			}

			// Groups appear in this fixed order, and only when they are non-empty.
			if (inboxTasks.Count > 0)
			{
				groupList.Add(_inboxBox, inboxTasks);
			}
			if (todayTasks.Count > 0)
			{
				groupList.Add(_todayBox, todayTasks);
			}
			if (nextTasks.Count > 0)
			{
				groupList.Add(_nextBox, nextTasks);
			}
			if (tomorrowTasks.Count > 0)
			{
				groupList.Add(_tomorrowBox, tomorrowTasks);
			}
			if (scheduleTasks.Count > 0)
			{
				groupList.Add(_scheduledBox, scheduleTasks);
			}
			if (somedayTasks.Count > 0)
			{
				groupList.Add(_somedayBox, somedayTasks);
			}
			if (waitingTasks.Count > 0)
			{
				groupList.Add(_waitingBox, waitingTasks);
			}
			//重复事项组
			if (deadlineRepeatedTasks.Count > 0)
			{
				groupList.Add(_repeatGroup, deadlineRepeatedTasks);
			}
			if (frozenTasks.Count > 0)
			{
				groupList.Add(_frozenProjectGroup, frozenTasks);
			}
			return groupList;
		}
		


		#region Overrides of ViewModelBase
		protected override PopupCommand GetGroupByCommand()
		{
			return new PopupCommand()
			{
			};
		}

		/// <summary>
		/// A null or empty key returns every task; otherwise titles and notes are matched
		/// case-insensitively before being grouped.
		/// </summary>
		public override Dictionary<string, List<Task>> Search(string key)
		{
			//先获得列表中所有task
			var tasks = string.IsNullOrEmpty(key) ? _tasks : _tasks.Where(P => P.Title.ToLower().Contains(key.ToLower()) || (P.Note != null && P.Note.ToLower().Contains(key.ToLower()))).ToList();
			return _currentGroupByFunc(tasks);
			
		}
		
		public override void Group(string groupName)
		{
			this.TasksGroups.Clear();
			_currentGroupByFunc = GetGroupByBox;
			var groups = GetGroupByBox(_tasks);
			foreach (KeyValuePair<string, List<Task>> kv in groups)
			{
				// Each group gets its own ObservableCollection copy of its bucket.
				TasksGroup group = new TasksGroup(kv.Key, new ObservableCollection<object>(kv.Value));
				this.TasksGroups.Add(group);
			}
		}

		public override void RefreshView()
		{
			this.LoadData(_contextKey);
			base.RefreshView();
		}

		#endregion
	}
}

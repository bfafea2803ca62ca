/*
 * Lists all live projects under two headers, active and inactive, and reports both counts to the
 * top bar. RefreshView loads projects from Service, fills each one's ContextName from the cached
 * contexts and calls the base Sort. GroupByActivite splits a list by Status into two static lists;
 * both Group and Search call it, and RefreshView reads those lists for its counts. The inactive
 * header starts collapsed until the user expands it, which is tracked through _isInactiveExpand,
 * _collapsedHeaders and _isFirst.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Pelrovel.Business;
using Pelrovel.DataAccess;
using Pelrovel.im.Model;
using Pelrovel.im.Utility;
using Ralvinia.Resources.Controls;
using GalaSoft.MvvmLight.Messaging;
using Msg = Pelrovel.im.Messages;

namespace Pelrovel.im.ViewModel
{
	public class AllProjectsViewModel : PelrovelViewModelBase
	{
		private bool _isFirst;
		private static List<Task> projects_activite;
		private static List<Task> projects_inactivite;

		public static AllProjectsViewModel CreateInstance()
		{
			if (_instance == null)
			{
				_instance = new AllProjectsViewModel();
			}
			return _instance;
		}

		#region Overrides of ViewModelBase
		bool _isInactiveExpand = false;
		public AllProjectsViewModel()
		{

		}

		/// <summary>
		/// Headers are matched by their localized text, so only the inactive header's expanded
		/// state is remembered for the next regrouping.
		/// </summary>
		protected override void ExpandGroup(string groupName)
		{
			base.ExpandGroup(groupName);
			if (groupName == App.Message("AllProjects_InactiveProjects"))
			{
				_isInactiveExpand = true;
			}
		}
		protected override void CollapseGroup(string groupName)
		{
			base.CollapseGroup(groupName);
			if (groupName == App.Message("AllProjects_InactiveProjects"))
			{
				_isInactiveExpand = false;
			}
		}
		public override void Group(string groupName)
		{
			AllTaskList.Clear();
			_groupCacheDic = GroupByActivite(_tasks);

			foreach (var kv in _groupCacheDic)
			{
				// Because && binds tighter than ||, a header listed in _collapsedHeaders is
				// collapsed when either _isCollapsed or _isFirst is set. A collapsed header shows
				// its count but none of its projects.
				if (_isCollapsed && _collapsedHeaders.Any(h => h == kv.Key) || (_isFirst && _collapsedHeaders.Any(h=> h== kv.Key)))
				{
					AllTaskList.Add(new TaskGroupHeaderItem()
					{
						GroupHeaderName = kv.Key,
						IsCollapse = true,
						GroupNumber = kv.Value.Count()
					});
				}
				else
				{
					AllTaskList.Add(new TaskGroupHeaderItem()
					{
						GroupHeaderName = kv.Key,
						GroupNumber = kv.Value.Count()
					});

					kv.Value.ForEach(t => AllTaskList.Add(t));
				}
			}
			// GroupByActivite, called at the top of this method, sets _isFirst whenever inactive
			// projects exist, so the flag holds for that whole call and is reset here.
			_isFirst = false;
		}

		protected override PopupCommand GetGroupByCommand()
		{
			return new PopupCommand()
			{
			};
		}

		public override Dictionary<string, List<Task>> Search(string key)
		{
			// Matching is case-insensitive on the title or, when present, the note. For example,
			// the key "Web" matches a project titled "New website".
			List<Task> filteredProjects = _tasks.Where(P => P.Title.ToLower().Contains(key.ToLower()) || (P.Note != null && P.Note.ToLower().Contains(key.ToLower()))).ToList();
			Dictionary<string, List<Task>> groups = GroupByActivite(filteredProjects);
			return groups;
		}

		public override void RefreshView()
		{
			this.TasksGroups.Clear();
			this.LoadProjectGroups();
			int nActive = 0;
			if(projects_activite!=null)
				nActive = projects_activite.Count();
			int	nInactive = 0;
			if (projects_inactivite != null)
				nInactive = projects_inactivite.Count();
			// The counts come from the static lists last filled by GroupByActivite, so a Search
			// with a filter also changes them.
			Messenger.Default.Send(new Msg.TopBarMessage { count = nActive + nInactive, TopText = string.Format(App.Message("topbar_project_list_both_items_formatter"), nActive, nInactive) });
		}

		/// <summary>
		/// Example: statuses "active", "done", "active" give an active group of 2 and an inactive
		/// group of 1. Any Status other than exactly "active" counts as inactive, and an empty
		/// group gets no header. This method uses the static _instance, so CreateInstance must have
		/// run before inactive projects are grouped.
		/// </summary>
		private static Dictionary<string, List<Task>> GroupByActivite(List<Task> projects)
		{
			Dictionary<string, List<Task>> dic = new Dictionary<string, List<Task>>();
			projects_activite = new List<Task>();
			projects_inactivite = new List<Task>();

			foreach(Task task in projects)
			{
				if (task.Status == "active")
					projects_activite.Add(task);
				else
					projects_inactivite.Add(task);
			}

			projects_activite.Sort(ProjectListComparer.GetInstance());
			projects_inactivite.Sort(ProjectListComparer.GetInstance());

			if (projects_activite.Count > 0)
				dic.Add(App.Message("AllProjects_ActiveProjects"), projects_activite);

			if (projects_inactivite.Count > 0)
			{
				dic.Add(App.Message("AllProjects_InactiveProjects"), projects_inactivite);

				if (_instance._isInactiveExpand == false)
					_instance._collapsedHeaders.Add(App.Message("AllProjects_InactiveProjects"));
				_instance._isFirst = true;
			}

			return dic;
		}

		#endregion

		private void LoadProjectGroups()
		{
			_tasks = Service.GetAllLiveProjects();
			_tasks.ForEach(proj =>
			{
				// A project whose ContextId matches no cached context keeps its current
				// ContextName.
				if (!string.IsNullOrWhiteSpace(proj.ContextId))
				{
					TContext context = MainViewModel.PelrovelCache.AllContexts.FirstOrDefault(P => P.UUID == proj.ContextId);
					if (context != null)
						proj.ContextName = context.Name;
				}
			}
			);
			this.Sort();
		}

		private static AllProjectsViewModel _instance = null;

	}
}

/*
 * Rebuilds the main task list for the current view in one pass. InitTasksCollection picks source
 * tasks for the open project or the current box type. It draws them from the cached live,
 * completed and trashed lists, or from the service during a search that is not in Current mode. It
 * then sorts them, narrows them by search keyword and by the selected tags, and groups them into
 * sortedTasks through one of the GroupBy methods. Those methods take no list argument and run
 * after tempTaskList and sortedTasks are filled. The result is copied into the bound Tasks
 * collection, and the method also rebuilds the Tags choices, per-project child counts and the set
 * of collapsed group names.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Pelrovel.im.Utility;
using Pelrovel.Business;
using Pelrovel.DataAccess;
using Pelrovel.DataAccess.Util;
using Pelrovel.DataAccess.Common;
using Pelrovel.im.Model;

namespace Pelrovel.im.ViewModel
{
	public partial class MainViewModel : GalaSoft.MvvmLight.ViewModelBase
	{
#region logic filter
		/// <summary>
		/// Builds everything from scratch on every call: tempTaskList and sortedTasks are replaced
		/// and Tasks is cleared. Callers such as the IsCommentsOpen setter and the grouping command
		/// simply call it again after changing state.
		/// </summary>
		internal void InitTasksCollection()
		{
			#region Use Linq
			int jj = 0;
			
			tempTaskList = new List<DataAccess.Task>();
			sortedTasks = new List<object>();
			// The type values and the tomorrow bounds are computed once here. The Today, Tomorrow
			// and Scheduled filters reuse them, and so does GroupByBox later, so all of them judge
			// against the same moment.
			String type = TaskType();
			string projectType = ProjectType();
			long startOfTomorrowMills = DateUtils.StartOfTomorrowMills();
			long endOfTomorrowMills = DateUtils.StartOfDayAfterTomorrowMills();
			// An open project outside search takes precedence over the box type. The list is the
			// project's children, taken from the trash cache when the project itself has TrashedAt
			// set and from the live cache otherwise. This branch also skips the keyword filter
			// further down.
			if (IsProjectOpen && !isSearch) {//获取Project视图中的任务
				if (ProjectTask.TrashedAt != 0) {
					tempTaskList = _trashTaskList.Where<DataAccess.Task>(t => ProjectTask.UUID.Equals(t.ProjectId)).ToList();
				}
				else {
					tempTaskList = _taskList.Where<DataAccess.Task>(t => ProjectTask.UUID.Equals(t.ProjectId)).ToList();
				}
			}
			else {
				// A search whose mode is not Current looks across all live tasks from the service
				// rather than the current box, and leaves out project rows.
				if (searchMode != "Current" && isSearch) {

					tempTaskList = Service.GetAllLiveTasks().Where<DataAccess.Task>(p => p.DataType != "project").ToList();
				}


				else if (_currentBoxType == BoxTypes.Completed) {
					//已完成的任务
					tempTaskList = _completedTaskList.ToList<DataAccess.Task>();
					// Each box applies its own comparer. Tomorrow, Project and Context keep the
					// order of the cached source list.
					tempTaskList.Sort(Pelrovel.im.Utility.TaskCompleteComparer.GetInstance());
				}
				else if (_currentBoxType == BoxTypes.Trash) {
					//回收站的任务
					tempTaskList = _trashTaskList.ToList<DataAccess.Task>();
					tempTaskList.Sort(Pelrovel.im.Utility.TaskTrashComparer.GetInstance());
				}
				else if (_currentBoxType == BoxTypes.Inbox) {//获取Inobox视图中的任务


					tempTaskList = _taskList.Where<DataAccess.Task>(t => IsAtInbox(t)).ToList();
					tempTaskList.Sort(Pelrovel.im.Utility.TaskCreatedComparer.GetInstance());
				}
				else if (_currentBoxType == BoxTypes.Today) {//获取TODAY视图中的任务


					tempTaskList = _taskList.Where<DataAccess.Task>(t => IsAtToday(type, startOfTomorrowMills, t)).ToList();
					tempTaskList.Sort(Pelrovel.im.Utility.TaskTodayComparer.GetInstance());
				}
				else if (_currentBoxType == BoxTypes.Next) {//获取Next视图中的任务


					tempTaskList = _taskList.Where<DataAccess.Task>(t => (t.Attribute == "next" && t.Actived)).ToList();
					tempTaskList.Sort(Pelrovel.im.Utility.NextSchduleWaitingOrderComparer.GetInstance());
				}
				else if (_currentBoxType == BoxTypes.Tomorrow) {//获取Tomorrow视图中的任务


					tempTaskList = _taskList.Where<DataAccess.Task>(t => IsAtTomorrow(type, startOfTomorrowMills, endOfTomorrowMills, t)).ToList();
				}
				else if (_currentBoxType == BoxTypes.Scheduled) {//获取Schedule视图中的任务
					tempTaskList = _taskList.Where<DataAccess.Task>(t => IsAtSchedule(type, projectType, endOfTomorrowMills, t)).ToList();
					tempTaskList.Sort(Pelrovel.im.Utility.NextSchduleWaitingOrderComparer.GetInstance());
				}
				else if (_currentBoxType == BoxTypes.Someday) {//获取Someday视图中的任务


					tempTaskList = _taskList.Where<DataAccess.Task>(t => SomedayTask(t) || SomeDayProject(t)).ToList();
					tempTaskList.Sort(Pelrovel.im.Utility.TaskPriorityComparer.GetInstance());
				}
				else if (_currentBoxType == BoxTypes.Waiting) {//获取Waiting视图中的任务


					tempTaskList = _taskList.Where<DataAccess.Task>(t => IsAtWaiting(t)).ToList();
					tempTaskList.Sort(Pelrovel.im.Utility.NextSchduleWaitingOrderComparer.GetInstance());
				}
				else if (_currentBoxType == BoxTypes.Project) {//获取Project视图中的任务

					// Unlike the open-project branch above, this uses the UUID of the box selected
					// in navigation.
					tempTaskList = _taskList.Where<DataAccess.Task>(t => CurrentNavigation.Box.UUID.Equals(t.ProjectId)).ToList();
				}
				else if (_currentBoxType == BoxTypes.Context) {//获取Context视图中的任务
					// Plain tasks tagged with the context are kept as they are. A project in the
					// context is kept only if an entry of the same context list names it as
					// ProjectId, or if its Status is not active. An active project with no child
					// in this context is dropped; the same project with one child here stays.
					bool isHave=false;
					List<Pelrovel.DataAccess.Task> tempContextGroupList=_taskList.Where<DataAccess.Task>(t => CurrentNavigation.Box.UUID.Equals(t.ContextId)).ToList();

					foreach (var item in tempContextGroupList)
					{
						if(item.DataType=="project")
						{
							isHave=false;
							foreach (var project in tempContextGroupList)
							{
								if(project.ProjectId==item.UUID)
								{
									isHave=true;
									break;
								}
							}
							if(isHave)
							{
								tempTaskList.Add(item);
							}
							else if(item.Status!="active")
							{
								tempTaskList.Add(item);
							}
							continue;
						}
						tempTaskList.Add(item);
					}
				}
				else if (_currentBoxType == BoxTypes.Filter) {
					// A filter box is reloaded from the service by UUID to build its FilterQuery.
					// Both live and completed tasks that fit are included, live ones first, before
					// the sort.
					DataAccess.Box filter=Service.GetBoxByUUID(CurrentNavigation.Box.UUID);
					FilterQuery fiq = new FilterQuery(filter);

					tempTaskList = _taskList.Where<DataAccess.Task>(t => IsFitThisFilter(t, fiq)).ToList();
					foreach (var item in _completedTaskList) {
						if (IsFitThisFilter(item, fiq)) {
							tempTaskList.Add(item);
						}
					}
					// Only the first field of the comma-separated OrderBy is used, together with
					// the box's Asc flag. For example, OrderBy priority,start_at with Asc false
					// sorts by priority descending and ignores start_at.
					List<string> orderby= filter.OrderBy.Split(',').ToList<string>();
					string content=orderby[0];
					string Sort=filter.Asc ? "asc" : "desc";
					tempTaskList.Sort(new TaskCustomComparer(content,Sort=="asc"));//filter做任务排序

				}
				// Keyword search runs over whatever the box branch produced. The combined
				// condition tests the lowercased keyword against title, note and project name,
				// with a null check before each nullable field.
				if (taskConditions != "" && isSearch) {
					// A copy is taken before narrowing so that any task whose title holds the
					// keyword is put back if the condition dropped it. A task counts as already
					// present when an entry with the same UUID and StartAt is in the list.
					List<DataAccess.Task> contanTitle = new List<Task>(tempTaskList);//包含关键字的task
					tempTaskList = tempTaskList.Where<DataAccess.Task>(t => t.Note == null ? t.ProjectName == null ? t.Title.ToLower().Contains(taskConditions.ToLower()) : t.Title.ToLower().Contains(taskConditions.ToLower())
                        || t.ProjectName.ToLower().Contains(taskConditions.ToLower()) : t.Title.ToLower().Contains(taskConditions.ToLower()) || t.ProjectName == null ? t.Note.ToLower().Contains(taskConditions.ToLower())
                        : t.Note.ToLower().Contains(taskConditions.ToLower()) || t.ProjectName.ToLower().Contains(taskConditions.ToLower())).ToList();
					foreach (DataAccess.Task each in contanTitle) {
						if (each.Title.ToLower().Contains(taskConditions.ToLower())) {

							if (!tempTaskList.Any( p => (p.UUID == each.UUID && p.StartAt ==
								each.StartAt))) {
									tempTaskList.Add(each);
							}
						}
					}
				} 
				#endregion	
			}

			// Snapshot taken before tag filtering. The Tags list rebuilt near the end is drawn
			// from it, so every tag in the box stays selectable even while a tag filter hides
			// tasks.
			currentBoxAllTaskList = new List<Pelrovel.DataAccess.Task>(tempTaskList);

			// The filter mode comes from the localized All and UnTagged entries of CurrentSelTags.
			// The removal loops run from the end so that RemoveAt does not shift entries not yet
			// visited.
			if (CurrentSelTags.Contains(ResourceHandler.GetMessage("All"))) {
				//过滤task,选中的tag为“全部”(无需过滤)
			}
			else if (CurrentSelTags.Contains(ResourceHandler.GetMessage("UnTagged"))) {
				//过滤task,选中的tag为“无标签”(过滤掉有tag的task)
				for (var k = tempTaskList.Count - 1; k >= 0; k--) {
					if (tempTaskList[k] != null) {
						Pelrovel.DataAccess.Task removetask = tempTaskList[k];
						if (removetask.TagCount != 0) {
							tempTaskList.RemoveAt(k);
						}
					}

				}
			}
			else {//过滤task,选中的tag为具体的某一个
				// Selected tags no longer present in Tags are dropped first; Tags still holds the
				// values from the previous call at this point. A task then stays only if its
				// TagList holds every remaining selected tag: with work and home selected, a task
				// tagged only work is removed.
				for (int k = CurrentSelTags.Count - 1; k >= 0; k--)
				{
					if (!Tags.Contains(CurrentSelTags[k]))
					{
						CurrentSelTags.RemoveAt(k);
					}
				}
				for (var k = tempTaskList.Count - 1; k >= 0; k--) {
					if (tempTaskList[jj] != null) {
						Pelrovel.DataAccess.Task removetask = tempTaskList[k];
						if (removetask.TagList == null) {
							tempTaskList.RemoveAt(k);
						}
						else {
							foreach (String tag in CurrentSelTags) {
								if (!removetask.TagList.Contains(tag)) {
									tempTaskList.RemoveAt(k);
									break;
								}
							}
						}
					}
				}

			}

			// CountOfTasks and the top bar text count the tag-filtered list, before any task is
			// moved into a Do it Now group. The top bar is left alone while the inbox processing
			// view is open.
			CountOfTasks = tempTaskList.Count;
			if (!(OpenedView is InboxProcessViewModel)) {
				if (CountOfTasks == 0)
				{
					TopText = string.Empty;
				}
				else
				{
					TopText = string.Format(App.Message("Topbar_NumberOftasks"), CountOfTasks);
				}
				
			}
			// The Do it Now identifiers are fetched from the service on every call and kept in
			// _pelrovelNowNUUIDS.
			_pelrovelNowNUUIDS = Service.GetPelrovelNowTaskNUUIDs();

			// In the Today box, tasks whose NUUID is in that set get Now set and move from
			// tempTaskList into a header group at the top of sortedTasks. When the view is
			// ungrouped and sortedTasks is already filled, the remaining tasks go under a Today
			// others header. tempTaskList is then emptied, so the grouping step below receives no
			// tasks.
			if (_currentBoxType == BoxTypes.Today && _pelrovelNowNUUIDS.Count > 0) {
				List<DataAccess.Task> pelroVelNowTaskList = new List<DataAccess.Task>();

				foreach (Pelrovel.DataAccess.Task task in tempTaskList) {
					if (_pelrovelNowNUUIDS.Contains(task.GetNUUID())) {
						task.Now = true;
						pelroVelNowTaskList.Add(task);
					}
				}

				if (pelroVelNowTaskList.Count > 0) {
					//add "Do it Now" group task.
					TaskGroupItem pelrovelNowGroupItem = new TaskGroupItem();
					pelrovelNowGroupItem.GroupName = ResourceHandler.GetMessage("GroupTitlePelrovelNow");
					sortedTasks.Add(pelrovelNowGroupItem);

					foreach (DataAccess.Task task in pelroVelNowTaskList) {
						sortedTasks.Add(task);
						tempTaskList.Remove(task);
					}
				}

				if (CurrentGroupBy == GROUPSTRING_UNGROUPED && tempTaskList.Count > 0 && sortedTasks.Count > 0) {
					//add "Today others" group task.
					TaskGroupItem todayOthersGroupItem = new TaskGroupItem();
					todayOthersGroupItem.GroupName = ResourceHandler.GetMessage("GroupTitleTodayOthers");
					sortedTasks.Add(todayOthersGroupItem);

					foreach (DataAccess.Task t in tempTaskList) {
						sortedTasks.Add(t);
					}

					tempTaskList.Clear();
				}

			}
			//如果是搜索的状态，那么就是默认通过盒子类型分组列出任务
			//如果不是search的情况，我们不需要改变对应的分组；

			if (searchMode != "Current" && isSearch) {
				// A search outside Current mode groups by box, and the assignment leaves
				// CurrentGroupBy set that way for later calls too.
				CurrentGroupBy = GROUPSTRING_BOX;
			}
			if (CurrentGroupBy == GROUPSTRING_CONTEXT) {
				GroupByContext();
			}
			else if (CurrentGroupBy == GROUPSTRING_PROJECT) {
				GroupByProject();
			}
			else if (CurrentGroupBy == GROUPSTRING_UNGROUPED) {
				GroupByNone();
			}
			else if (CurrentGroupBy == GROUPSTRING_STARTTIME) {
				GroupByStartTime();
			}
			else if (CurrentGroupBy == GROUPSTRING_DEADLINE) {
				GroupByDeadline();
			}
			else if (CurrentGroupBy == GROUPSTRING_PRIORITY) {
				GroupByPriority();
			}
			else if (CurrentGroupBy == GROUPSTRING_BOX) {
				GroupByBox(type, projectType, startOfTomorrowMills, endOfTomorrowMills);
			}
			else if (CurrentGroupBy == GROUPSTRING_COMPLETION) {
				GroupByCompletetion();
            }
            else if (CurrentGroupBy == GROUPSTRING_CONTACT)
            {
                GroupByContact();
            }
			else {

				// An unlisted grouping key keeps the current order and skips tasks that
				// sortedTasks already holds, such as the Do it Now rows.
				foreach (DataAccess.Task task in tempTaskList) {
					if (!sortedTasks.Contains(task)) sortedTasks.Add(task);
				}

				tempTaskList.Clear();
			}
			// Tasks is cleared and refilled in place rather than replaced. Outside search each
			// task gets the current box type. In the Completed and Trash boxes a task whose
			// project is also listed is skipped, so trashing project P together with its child T
			// shows only P.
			Tasks.Clear();
			foreach (var each in sortedTasks) {
				//拿到task是属于哪个盒子类型的
				if (each is DataAccess.Task && !isSearch) {
					(each as DataAccess.Task).BoxType = _currentBoxType;
				}
				if (_currentBoxType == BoxTypes.Completed && each is DataAccess.Task && !(string.IsNullOrWhiteSpace((each as DataAccess.Task).ProjectId))) {//显示跟进
					if (sortedTasks.Any(t => t is Pelrovel.DataAccess.Task && (t as Pelrovel.DataAccess.Task).UUID == (each as Pelrovel.DataAccess.Task).ProjectId)) {
						continue;
					}
				}
				if (_currentBoxType == BoxTypes.Trash && each is DataAccess.Task && !(string.IsNullOrWhiteSpace((each as DataAccess.Task).ProjectId))) {//显示跟进
					if (sortedTasks.Any(t => t is Pelrovel.DataAccess.Task && (t as Pelrovel.DataAccess.Task).UUID == (each as Pelrovel.DataAccess.Task).ProjectId)) {
						continue;
					}
				}

				Tasks.Add(each);
			}



			#region 这里专门抽出来实现project的分组
			// Tags starts with the localized All and UnTagged entries, followed by each distinct
			// tag from the unfiltered snapshot in first-seen order.
			Tags.Clear();
			Tags.Add(ResourceHandler.GetMessage("All"));
			Tags.Add(ResourceHandler.GetMessage("UnTagged"));

			foreach (Pelrovel.DataAccess.Task tag in currentBoxAllTaskList) {
				if (tag != null) {
					Pelrovel.DataAccess.Task tempTag = tag;
					if (tempTag.TagList != null) {
						foreach (String eachtag in tempTag.TagList) {
							if (!Tags.Contains(eachtag)) {
								Tags.Add(eachtag);
							}
						}
					}
				}
			}
			// For an open project, the completed and archived children are appended after the
			// grouped rows as their own headed sections. A section is added only when it has
			// tasks, and its header stays collapsed if a group of that name was collapsed before.
			// Each child in those sections gets IsPackup set.
			if (CurrentBoxType == BoxTypes.Project && ProjectTask != null && !isSearch) {
				//如果是processing，则应同时显示completed task和archived task
				List<Pelrovel.DataAccess.Task> projCompletedTaskList = _completedTaskList.Where<DataAccess.Task>(t => t.ProjectId == ProjectTask.UUID).ToList<DataAccess.Task>();
				List<Pelrovel.DataAccess.Task> projArchivedTaskList = Service.GetAllArchivedTasks().Where<DataAccess.Task>(t => t.ProjectId == ProjectTask.UUID).ToList<DataAccess.Task>();
				
				if (projCompletedTaskList.Count > 0) {
					//add "Completed" group task.
					TaskGroupItem completedGroupItem = new TaskGroupItem();
					if (_packupGroupList.Any(p => p.GroupName == App.Message("GroupTitleCompleted"))) {
						completedGroupItem.IsPackup = true;
					}
					completedGroupItem.GroupName = App.Message("GroupTitleCompleted");
					Tasks.Add(completedGroupItem);

					foreach (DataAccess.Task task in projCompletedTaskList) {
						task.IsPackup = true;
						Tasks.Add(task);
					}
					CurrBoxNoTask = false;
				}
				if (projArchivedTaskList.Count > 0) {
					//add "Archived" group task.
					TaskGroupItem archivedGroupItem = new TaskGroupItem();
					if (_packupGroupList.Any(p => p.GroupName == App.Message("GroupTitleArchived"))) {
						archivedGroupItem.IsPackup = true;
					}
					archivedGroupItem.GroupName = App.Message("GroupTitleArchived");
					Tasks.Add(archivedGroupItem);

					foreach (DataAccess.Task task in projArchivedTaskList) {
						task.IsPackup = true;
						Tasks.Add(task);
					}
					CurrBoxNoTask = false;
				}
			}
			else if (CurrentBoxType == BoxTypes.Project && ProjectTask != null && isSearch) {
				//如果是processing，则应同时显示completed task和archived task
				List<Pelrovel.DataAccess.Task> projCompletedTaskList = _completedTaskList.Where<DataAccess.Task>(t => t.ProjectId == ProjectTask.UUID).ToList<DataAccess.Task>();
				List<Pelrovel.DataAccess.Task> projArchivedTaskList = Service.GetAllArchivedTasks().Where<DataAccess.Task>(t => t.ProjectId == ProjectTask.UUID).ToList<DataAccess.Task>();
				// In Current search mode, the completed and archived children are narrowed by the
				// keyword test over title, note and project name, combined with a DataType check
				// for task.
				if (searchMode == "Current" && isSearch) {

					projCompletedTaskList = projCompletedTaskList.Where<DataAccess.Task>(t => t.Note == null ? t.ProjectName == null ? t.Title.ToLower().Contains(taskConditions.ToLower()) : (t.Title.ToLower().Contains(taskConditions.ToLower())
                        || t.ProjectName.ToLower().Contains(taskConditions.ToLower())) && t.DataType == "task" : t.Title.ToLower().Contains(taskConditions.ToLower()) && t.DataType == "task" || (t.ProjectName == null ? t.Note.ToLower().Contains(taskConditions.ToLower())
                        : (t.Note.ToLower().Contains(taskConditions.ToLower()) || t.ProjectName.ToLower().Contains(taskConditions.ToLower())) && t.DataType == "task")).ToList<DataAccess.Task>();


					projArchivedTaskList = projArchivedTaskList.Where<DataAccess.Task>(t => t.Note == null ? t.ProjectName == null ? t.Title.ToLower().Contains(taskConditions.ToLower()) : (t.Title.ToLower().Contains(taskConditions.ToLower())
                        || t.ProjectName.ToLower().Contains(taskConditions.ToLower())) && t.DataType == "task" : t.Title.ToLower().Contains(taskConditions.ToLower()) && t.DataType == "task" || (t.ProjectName == null ? t.Note.ToLower().Contains(taskConditions.ToLower())
                        : (t.Note.ToLower().Contains(taskConditions.ToLower()) || t.ProjectName.ToLower().Contains(taskConditions.ToLower())) && t.DataType == "task")).ToList<DataAccess.Task>();

				}
				if (projCompletedTaskList.Count > 0) {
					//add "Completed" group task.
					TaskGroupItem completedGroupItem = new TaskGroupItem();
					if (_packupGroupList.Any(p => p.GroupName == App.Message("GroupTitleCompleted"))) {
						completedGroupItem.IsPackup = true;
					}
					completedGroupItem.GroupName = App.Message("GroupTitleCompleted");
					Tasks.Add(completedGroupItem);

					foreach (DataAccess.Task task in projCompletedTaskList) {
						task.IsPackup = true;
						Tasks.Add(task);
					}
					CurrBoxNoTask = false;
				}
				if (projArchivedTaskList.Count > 0) {
					//add "Archived" group task.
					TaskGroupItem archivedGroupItem = new TaskGroupItem();
					if (_packupGroupList.Any(p => p.GroupName == App.Message("GroupTitleArchived"))) {
						archivedGroupItem.IsPackup = true;
					}
					archivedGroupItem.GroupName = App.Message("GroupTitleArchived");
					Tasks.Add(archivedGroupItem);

					foreach (DataAccess.Task task in projArchivedTaskList) {
						task.IsPackup = true;
						Tasks.Add(task);
					}
					CurrBoxNoTask = false;
				}
			}
			// Group headers count here too, so a list whose only rows are headers is not treated
			// as empty.
			if (Tasks.Count == 0) {
				CurrBoxNoTask = true;
				
			}
			else
				CurrBoxNoTask = false;

			// For each project row, CountOfUnCompleted counts live non-project children with
			// CompletedAt of zero. TotalCount counts all live non-project children plus
			// non-project children in the completed cache. A project with three live children, one
			// of them with CompletedAt set, and two completed children gets 2 and 5.
			int repricint = 0;
			int repricintTrue = 0;
			foreach (var each in Tasks) {
				if (each is DataAccess.Task)
				{
					Pelrovel.DataAccess.Task tempT = each as Pelrovel.DataAccess.Task;
					//查看project下还有任务数
					if (tempT.DataType == "project")
					{
						repricint = 0;
						repricintTrue = 0;
						foreach (Pelrovel.DataAccess.Task tempTr in _taskList)
						{
							if (tempTr.ProjectId == tempT.UUID && tempTr.DataType != "project")
							{
								if (tempTr.CompletedAt == 0)
								repricint++;
								repricintTrue++;
							}
						}
						repricintTrue = repricintTrue + _completedTaskList.Count(p => p.DataType != "project" && p.ProjectId == tempT.UUID);
						tempT.CountOfUnCompleted = repricint;
						tempT.TotalCount = repricintTrue;
					}
				}
			}

			// Collapsed state is carried by group name. Only the new header objects whose names
			// were collapsed before are kept in _packupGroupList, so vanished headers are dropped
			// and the new objects replace the old ones before PackupTasks runs.
			List<TaskGroupItem> tasksList = new List<TaskGroupItem>();
			foreach (var each in Tasks) {
				if (each is TaskGroupItem) {
					if (_packupGroupList.Any(p=> p.GroupName== (each as TaskGroupItem).GroupName)) {
						tasksList.Add(each as TaskGroupItem);
					}
				}
			}
			_packupGroupList.Clear();
			tasksList.ForEach(p => _packupGroupList.Add(p));


			#endregion

			PackupTasks();
			// An open inbox view is told to reload its own tasks after the shared list has been
			// rebuilt.
			if (OpenedView is InboxViewModel) {
				InboxViewModel ivm = OpenedView as InboxViewModel;
				ivm.RegetTask();
			}
		}
#endregion
	}
}

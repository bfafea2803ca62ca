/*
 * Shows all live goals as one flat list and lets the user complete or reopen them. RefreshView
 * reloads goals from Service, sorts them with GoalListComparer, calls the base Sort and posts the
 * count to the top bar. The completion command saves through MainViewModel.PelrovelCache and then
 * refreshes, so the list and the count follow every toggle.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using Pelrovel.Business;
using Pelrovel.DataAccess;
using Pelrovel.DataAccess.Util;
using Pelrovel.im.Utility;
using Ralvinia.Resources.Controls;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Messaging;
using Msg = Pelrovel.im.Messages;

namespace Pelrovel.im.ViewModel
{
	public		class AllGoalViewModel : PelrovelViewModelBase
	{
		/// <summary>
		/// Protected, so code outside the class hierarchy gets the shared instance through
		/// CreateInstance.
		/// </summary>
		protected AllGoalViewModel ()
		{
		}
		List<Goal> _oriGoals = new List<Goal>();
		private static AllGoalViewModel _instance;
		private ICommand _completeGoalCommand;
		
		public static AllGoalViewModel CreateInstance()
		{
			if (_instance == null)
				_instance = new AllGoalViewModel();
			return _instance;
		}
		

		public ICommand CompeteGoalCommand
		{
			get
			{
				if (_completeGoalCommand == null)
				{
					// Built once and cached. A Completed value of 0 marks an open goal: it gets
					// the current time from DateUtils.Now and is stored with CompleteGoal. Any
					// other value is reset to 0 and stored with UnCompleteGoal.
					_completeGoalCommand = new RelayCommand<Goal>(goal =>
					{
						if (goal.Completed == 0)
						{
							goal.Completed = DateUtils.Now();
							MainViewModel.PelrovelCache.CompleteGoal(goal);
						}
						else
						{
							goal.Completed = 0;
							MainViewModel.PelrovelCache.UnCompleteGoal(goal);
						}
						this.RefreshView();
					});
				}
				return _completeGoalCommand;
			}
		}
		
		public override void Group (string groupName)
		{
			this.AllTaskList.Clear();
			foreach (Goal task in _oriGoals)
				AllTaskList.Add(task);
		}
		
		#region Overrides of PelrovelViewModelBase
		public override void TagFilter(List<string> tags, bool showALL = false, bool showUnTag = false)
		{
			
		}
		
		
		protected override PopupCommand GetGroupByCommand()
		{
			return base.GetGroupByCommand();
		}

		/// <summary>
		/// Generic task search yields an empty result here; goal search goes through SearchGoal
		/// instead.
		/// </summary>
		public override Dictionary<string, List<Task>> Search(string key)
		{
			return new Dictionary<string, List<Task>>();
		}
		public List<Goal> SearchGoal(string key)
		{
			// Queries Service afresh rather than the cached list, and string.Contains is
			// case-sensitive, so "Plan" does not match "plan".
			List<Goal> list = Service.GetAllLiveGoals().Where(P => P.Name.Contains(key)).ToList();
			list.Sort(GoalListComparer.GetInstance());
			return list;
		}

		public override void RefreshView()
		{
			this.LoadGoals();
			Messenger.Default.Send(new Msg.TopBarMessage { count = _oriGoals.Count(), TopText = string.Format(App.Message("Topbar_NumberOftasks"), _oriGoals.Count()) });
		}
		
		private void LoadGoals()
		{
			this._oriGoals = Service.GetAllLiveGoals();
			this._oriGoals.Sort(GoalListComparer.GetInstance());
			this.Sort();
		}

		#endregion
	}
}

/*
 * Keeps one shared list of all contexts. RefreshView fetches them from Service, sorts them with
 * ContextListComparer, calls the base Sort and reports the count to the top bar, while Group
 * copies the cached list unchanged into AllTaskList.
 */
using System.Collections.Generic;
using System.Linq;
using Pelrovel.Business;
using Pelrovel.DataAccess;
using Pelrovel.im.Utility;
using Ralvinia.Resources.Controls;
using GalaSoft.MvvmLight.Messaging;
using Msg = Pelrovel.im.Messages;

namespace Pelrovel.im.ViewModel
{
	public class AllContextViewModel : PelrovelViewModelBase
	{
		private List<TContext> _oriContexts = new List<TContext>();
		private static AllContextViewModel _instance;

		public static AllContextViewModel CreateInstance()
		{
			if (_instance == null)
			{
				_instance = new AllContextViewModel();
			}
			return _instance;
		}

		/// <summary>
		/// Ignores groupName and shows the contexts as one flat list; clearing first keeps repeated
		/// calls from adding duplicates.
		/// </summary>
		public override void Group(string groupName)
		{
			AllTaskList.Clear();
			foreach (TContext context in _oriContexts)
			{
				AllTaskList.Add(context);
			}
		}

		public override void TagFilter(List<string> tags, bool showALL = false, bool showUnTag = false)
		{
		}

		protected override PopupCommand GetGroupByCommand()
		{
			return base.GetGroupByCommand();
		}

		/// <summary>
		/// Returns null, not an empty dictionary, whatever the key.
		/// </summary>
		public override Dictionary<string, List<Task>> Search(string key)
		{
			return null;
		}

		public override void RefreshView()
		{
			this.LoadGoals();
			Messenger.Default.Send(new Msg.TopBarMessage { count = _oriContexts.Count(), TopText = string.Format(App.Message("Topbar_NumberOftasks"), _oriContexts.Count()) });
		}

		private void LoadGoals()
		{
			this._oriContexts = Service.GetContexts();
			this._oriContexts.Sort(ContextListComparer.GetInstance());
			this.Sort();
		}
	}
}

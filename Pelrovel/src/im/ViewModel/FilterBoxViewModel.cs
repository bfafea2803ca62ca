/*
 * Supplies one shared filter view model: each creation or refresh stores the filter key and clears
 * the inherited task groups, and search always returns an empty result.
 */
using System.Collections.Generic;
using Pelrovel.DataAccess;
using GalaSoft.MvvmLight.Command;
using Pelrovel.im.ViewModel.ViewModelHelper;
using Pelrovel.im.Application.ViewModel.ViewModelHelper;
namespace Pelrovel.im.ViewModel
{
    /// <summary>
    /// Pairs an object with a long value; nothing in this file reads or writes either property.
    /// </summary>
    public class TaskOrGoalForDelete
    {
        public long Transhed { get; set; }
        public object obj { get; set; }
    }

	public class FilterBoxViewModel : PelrovelViewModelBase
	{
        private string _filterKey;
        private static FilterBoxViewModel _instance;




        /// <summary>
        /// Reuses one shared instance across calls, so every caller gets the same object and the
        /// newest key replaces the previous one.
        /// </summary>
        public static FilterBoxViewModel CreateInstance(string filterKey)
		{
            if (_instance == null)
			{
                _instance = new FilterBoxViewModel();
			}

            _instance.LoadData(filterKey);
			return _instance;

		}

        public FilterBoxViewModel()
		{
            
		}




        private void LoadData(string contextKey)
		{
			_filterKey = contextKey;
			
			TasksGroups.Clear();
		}

		public override Dictionary<string, List<DataAccess.Task>> Search(string key)
		{
			var searchResult = new Dictionary<string, List<Task>> {};
			return searchResult;
		}


        public override void RefreshView()
		{
			LoadData(_filterKey);
		}
	}
}

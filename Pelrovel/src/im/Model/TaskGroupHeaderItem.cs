/*
 * A header row for a collapsible task group, carrying the group's display name, item count,
 * collapsed state and whether the count is shown. The three state setters raise PropertyChanged
 * only when the value really changes, so bound views refresh without redundant notifications.
 * GroupHeaderName raises nothing, so a change made after binding is not pushed to the view.
 */
using System.ComponentModel;

namespace Pelrovel.im.Model
{
	public class TaskGroupHeaderItem : INotifyPropertyChanged
	{
		private bool _isCollapse;
		private int _groupNumber;
		private bool _isShowCount;
		public string GroupHeaderName { get; set; }

		public int GroupNumber
		{
			get { return _groupNumber; }
			set
			{
				if (_groupNumber != value)
				{
					_groupNumber = value;
					// Copying the handler first means a subscriber removed between the null check
					// and the call cannot cause a NullReferenceException.
					PropertyChangedEventHandler propertyChanged = PropertyChanged;
					if (propertyChanged != null)
					{
						propertyChanged(this, new PropertyChangedEventArgs("GroupNumber"));
					}
				}
			}
		}

		public bool IsCollapse
		{
			get { return _isCollapse; }
			set
			{
				if (_isCollapse != value)
				{
					_isCollapse = value;
					PropertyChangedEventHandler propertyChanged = PropertyChanged;
					if (propertyChanged != null)
					{
						propertyChanged(this, new PropertyChangedEventArgs("IsCollapse"));
					}
				}
			}
		}
		public bool IsShowCount
		{
			get { return _isShowCount; }
			set
			{
				if (_isShowCount != value)
				{
					_isShowCount = value;
					PropertyChangedEventHandler propertyChanged = PropertyChanged;
					if (propertyChanged != null)
					{
						propertyChanged(this, new PropertyChangedEventArgs("IsShowCount"));
					}
				}
			}
		}

		public TaskGroupHeaderItem()
		{
			this._isCollapse = false;
		}
		public event PropertyChangedEventHandler PropertyChanged;
	}
}

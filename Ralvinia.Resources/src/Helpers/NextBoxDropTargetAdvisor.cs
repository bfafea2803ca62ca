/*
 * Judges drops into next-action and subtask lists by asking the app over the default messenger.
 * After a drop it broadcasts the target list's ItemsSource so recipients can react to the list's
 * new contents. The same file defines the message types exchanged for these questions and notices.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using Ralvinia.Resources.Controls;
using Ralvinia.Resources.Helpers.DragDrop;
using GalaSoft.MvvmLight.Messaging;

namespace Ralvinia.Resources.Helpers
{
	public class NextBoxDropTargetAdvisor : IDropTargetAdvisor
	{
		UIElement _targetUI = null;

		public UIElement TargetUI
		{
			get { return _targetUI; }
			set { _targetUI = value; }
		}

		static DataFormat SupportedFormat = DataFormats.GetDataFormat("pelrovel_task");
		bool _applyMouseOffset = true;
		public bool ApplyMouseOffset
		{
			get { return _applyMouseOffset; }
		}

		/// <summary>
		/// res starts false and is set only through the callback. MVVM Light's Send runs recipients
		/// synchronously, so the callback has run by the return line. If nobody is registered, the
		/// drop is refused; if several recipients answer, the last one wins.
		/// </summary>
		public bool IsValidDataObject(IDataObject obj)
		{
			var item = obj.GetData(SupportedFormat.Name);
			var res = false;

			Messenger.Default.Send<DragDropIsAllowInsideGroupMessage>(new DragDropIsAllowInsideGroupMessage()
		   {
					item = item,
					callback = (bl => res=bl)
				});
			return res;
		}

		public void OnDropCompleted(IDataObject obj, object param)
		{
			//param is dragTarget
			if (param is SubTaskListBox)
			{
				var lst = param as SubTaskListBox;
				var items = lst.ItemsSource;
				Messenger.Default.Send<SubTaskDropMessage>(new SubTaskDropMessage { Items = items });
			}
			else
			{
				var lst = param as ListBox;
				// Targets that are neither a SubTaskListBox nor a ListBox complete silently and
				// send no message.
				if (lst != null)
				{
					var items = lst.ItemsSource;
					Messenger.Default.Send<NextBoxDropMessage>(new NextBoxDropMessage { Items = items });
				}
				
			}
			
		}

		public UIElement GetVisualFeedback(IDataObject obj)
		{
			return new Taskbar() { DataContext = obj.GetData(SupportedFormat.Name), Width = 660 };
		}

		public UIElement GetTopContainer()
		{
			return Application.Current.MainWindow.Content as UIElement;
		}

		public void OnDropEnter(object sender)
		{
			
		}

		public void OnDropLeave(object sender)
		{
			
		}

		public void OnDrop(object sender)
		{
			
		}
	}

	public class NextBoxDropMessage
	{
		public System.Collections.IEnumerable Items { get; set; }
	}

	public class SubTaskDropMessage
	{
		public System.Collections.IEnumerable Items { get; set; }
	}

	/// <summary>
	/// Asks whether an item may be dropped; the recipient answers by invoking callback.
	/// </summary>
	public class DragDropIsAllowInsideGroupMessage
	{
		public object item { get; set; }
		public Action<bool> callback { get; set; }
	}

	/// <summary>
	/// Carries an item and a list, with a callback that receives a pair of ints.
	/// </summary>
	public class DragDropCalcGroupIndex
	{
		public object item { get; set; }
		public System.Collections.IEnumerable list { get; set; }
		public Action<System.Collections.Generic.KeyValuePair<int, int>> callback { get; set; }
	}
}

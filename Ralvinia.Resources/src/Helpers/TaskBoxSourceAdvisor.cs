/*
 * Packages a dragged Taskbar's DataContext under "pelrovel_task". Before each drag, it asks the
 * app through a DragDropIsWaitingTaskMessage whether that task may be dragged at all.
 */
using System.Windows;
using Ralvinia.Resources.Controls;
using Ralvinia.Resources.Helpers.DragDrop;
using GalaSoft.MvvmLight.Messaging;
using System;

namespace Ralvinia.Resources.Helpers
{
	public class TaskBarDropSourceAdvisor : IDragSourceAdvisor
	{
		UIElement _sourceUI = null;

		public UIElement SourceUI
		{
			get { return _sourceUI; }
			set { _sourceUI = value; }
		}

		public DragDropEffects SupportedEffects
		{
			get { return DragDropEffects.Copy | DragDropEffects.Move; }
		}

		public DataObject GetDataObject(UIElement draggedElt)
		{
			var taskbar = draggedElt as Taskbar;
			var obj = new DataObject("pelrovel_task", taskbar.DataContext);
			return obj;
		}

		public void FinishDrag(UIElement draggedElt, DragDropEffects finalEffects)
		{

		}


		/// <summary>
		/// res defaults to true, so with no registered recipient every task bar is draggable. A
		/// recipient answers synchronously through the callback before the return, and the element
		/// must be a Taskbar or the cast's null dereference throws.
		/// </summary>
		public bool IsDraggable(UIElement dragElt)
		{
			var item = ((dragElt as Taskbar).DataContext);
			var res = true;
			Messenger.Default.Send<DragDropIsWaitingTaskMessage>(new DragDropIsWaitingTaskMessage()
			{
				item = item,
				callback = (bl => res = bl)
			});
			return res;
		}

		public UIElement GetTopContainer()
		{
			return Application.Current.MainWindow.Content as UIElement;
		}
	}

	/// <summary>
	/// Asks whether a task may be dragged; the recipient replies through callback.
	/// </summary>
	public class DragDropIsWaitingTaskMessage
	{
		public object item { get; set; }
		public Action<bool> callback { get; set; }
	}
}

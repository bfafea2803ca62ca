/*
 * Acts as a drop target that accepts every drag and ignores the enter, leave, drop and completed
 * events. Its only visible effect is the drag preview: a 660-wide Taskbar bound to the task the
 * data object holds under the "pelrovel_task" format.
 */
using System.Windows;
using System.Windows.Controls;
using Ralvinia.Resources.Controls;
using Ralvinia.Resources.Helpers.DragDrop;

namespace Ralvinia.Resources.Helpers
{
	public class InboxPrcDefaultDropTargetAdvisor : IDropTargetAdvisor
	{
		UIElement _targetUI = null;

		public UIElement TargetUI
		{
			get { return _targetUI; }
			set { _targetUI = value; }
		}

		static DataFormat SupportedFormat =DataFormats.GetDataFormat("Pelrovel");
		bool _applyMouseOffset = true;
		public bool ApplyMouseOffset
		{
			get { return _applyMouseOffset; }
		}

		/// <summary>
		/// Accepts any data object, so no drag is ever refused here.
		/// </summary>
		public bool IsValidDataObject(IDataObject obj)
		{
			return true;
		}

		public void OnDropCompleted(IDataObject obj, object param)
		{
			
		}

		public UIElement GetVisualFeedback(IDataObject obj)
		{
			return new Taskbar() { DataContext = obj.GetData("pelrovel_task"), Width = 660 };
		}

		public UIElement GetTopContainer()
		{
			// The `as` cast yields null if the main window's content is not a UIElement.
			return Application.Current.MainWindow.Content as UIElement;
		}

		UIElement ExtractElement(IDataObject obj)
		{
			var taskbar = obj.GetData("Pelrovel") as Taskbar;

			return taskbar;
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
}

/*
 * Accepts every drag and shows a 660-wide Taskbar bound to the task read under "pelrovel_task" as
 * the drag preview. Its drop-enter, drop-leave and drop handlers do nothing.
 */
using System.Windows;
using System.Windows.Controls;
using Ralvinia.Resources.Controls;
using Ralvinia.Resources.Helpers.DragDrop;
using Ralvinia.Resources.Helpers.InboxPrcViewDragDrop;

namespace Ralvinia.Resources.Helpers
{
	public class TaskDetailDropTargetAdvisor : IDropTargetAdvisor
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
		/// Always returns true, so every drag may be dropped here regardless of its format.
		/// </summary>
		public bool IsValidDataObject(IDataObject obj)
		{
			return true;
		}

		public void OnDropCompleted(IDataObject obj, object param)
		{
			var task = obj.GetData(SupportedFormat.Name);
			var button = param as Button;
		}

		public UIElement GetVisualFeedback(IDataObject obj)
		{
			// If the data object holds nothing under "pelrovel_task", the preview is bound to
			// null.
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
}

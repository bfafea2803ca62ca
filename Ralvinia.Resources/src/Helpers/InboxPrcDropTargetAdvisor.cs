/*
 * Accepts every drag and shows a 660-wide Taskbar bound to the dragged task as the preview. When a
 * drop completes, it sends an InboxPrcDragDropMessage through MVVM Light's default messenger. The
 * message pairs the task read under "pelrovel_task" with the DataContext of the Button it landed
 * on, and registered recipients carry out the move.
 */
using System.Windows;
using System.Windows.Controls;
using Ralvinia.Resources.Controls;
using Ralvinia.Resources.Helpers.DragDrop;
using Ralvinia.Resources.Helpers.InboxPrcViewDragDrop;
using GalaSoft.MvvmLight.Messaging;

namespace Ralvinia.Resources.Helpers
{
	public class InboxPrcDropTargetAdvisor : IDropTargetAdvisor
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

		public bool IsValidDataObject(IDataObject obj)
		{
			return true;
		}

		public void OnDropCompleted(IDataObject obj, object param)
		{
			var task = obj.GetData(SupportedFormat.Name);
			// The drop parameter must be a Button, because its DataContext is sent as the Box and
			// a null button would throw on the next line.
			var button = param as Button;
			Messenger.Default.Send<InboxPrcDragDropMessage>(new InboxPrcDragDropMessage { Task = task, Box = button.DataContext});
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
}

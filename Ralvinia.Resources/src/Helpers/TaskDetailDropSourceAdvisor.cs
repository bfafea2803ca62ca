/*
 * Starts drags from an Image whose Tag holds a task, packaging it under the "pelrovel_task" format
 * read by the task drop targets. Every element counts as draggable, and copy or move are offered.
 */
using System.Windows;
using System.Windows.Controls;
using Ralvinia.Resources.Controls;
using Ralvinia.Resources.Helpers.DragDrop;

namespace Ralvinia.Resources.Helpers
{
	public class TaskDetailDropSourceAdvisor : IDragSourceAdvisor
	{
		UIElement _sourceUI = null;

		public UIElement SourceUI
		{
			get { return _sourceUI; }
			set { _sourceUI = value;}
		}

		public DragDropEffects SupportedEffects
		{
			get { return DragDropEffects.Copy | DragDropEffects.Move; }
		}

		public DataObject GetDataObject(UIElement draggedElt)
		{
			// Precondition: the dragged element must be an Image, or reading Tag throws on null.
			var image = draggedElt as Image;
			var task = image.Tag;
			var obj = new DataObject("pelrovel_task", task);
			return obj;
		}

		public void FinishDrag(UIElement draggedElt, DragDropEffects finalEffects)
		{
	
		}

		public bool IsDraggable(UIElement dragElt)
		{
			return true;
		}

		public UIElement GetTopContainer()
		{
			return Application.Current.MainWindow.Content as UIElement;
		}
	}
}

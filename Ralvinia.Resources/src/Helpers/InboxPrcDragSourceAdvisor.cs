/*
 * Starts drags from an Image whose Tag holds a task. The task is packaged under the
 * "pelrovel_task" format, which the task drop target advisors read back. Every element is
 * draggable, and copy or move are offered.
 */
using System.Windows;
using System.Windows.Controls;
using Ralvinia.Resources.Controls;
using Ralvinia.Resources.Helpers.DragDrop;

namespace Ralvinia.Resources.Helpers
{
	public class InboxPrcDragSourceAdvisor : IDragSourceAdvisor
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
			// Precondition: the dragged element must be an Image, or the next line throws on a
			// null reference.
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

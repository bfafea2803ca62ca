/*
 * Starts subtask drags by packaging a SubTaskbar's DataContext under "pelrovel_task". This is the
 * same format task bars use, so drop targets read subtasks and tasks alike. Any element may be
 * dragged, with copy or move offered.
 */
using System.Windows;
using Ralvinia.Resources.Controls;
using Ralvinia.Resources.Helpers.DragDrop;

namespace Ralvinia.Resources.Helpers
{
	public class SubtaskSourceAdvisor : IDragSourceAdvisor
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
			// Precondition: the dragged element must be a SubTaskbar, otherwise the next line
			// throws on a null reference.
			var subbar = draggedElt as SubTaskbar;
			var obj = new DataObject("pelrovel_task", subbar.DataContext);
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

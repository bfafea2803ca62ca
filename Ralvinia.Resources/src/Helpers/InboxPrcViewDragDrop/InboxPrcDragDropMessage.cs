/*
 * Carries a dropped task and the box it was dropped on.
 */
namespace Ralvinia.Resources.Helpers.InboxPrcViewDragDrop
{
	public class InboxPrcDragDropMessage
	{
		public object Task { get; set; }
		public object Box { get; set; }
	}
}

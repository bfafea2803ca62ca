/*
 * A message with no data; sending it conveys only its type.
 */
namespace Ralvinia.Resources.Helpers.Messages
{
	public class DailyPlanCompleteTaskMessage
	{
		public DailyPlanCompleteTaskMessage()
		{
			
		}
	}
}

/*
 * Message that carries a single IsEdit flag and nothing else.
 */
namespace Pelrovel.im.Application.Messages.PlanMessages
{
    public class PlanViewEditTaskMessage
    {
        public bool IsEdit { get; set; }
    }
}

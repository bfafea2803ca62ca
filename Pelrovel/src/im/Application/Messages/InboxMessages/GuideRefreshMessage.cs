/*
 * Empty class whose type alone is the message; it carries no data.
 */
namespace Pelrovel.im.Application.Messages.InboxMessages
{
    public class GuideRefreshMessage
    {
    }
}

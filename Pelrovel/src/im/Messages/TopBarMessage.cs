/*
 * Message that pairs an integer count with a TopText string.
 */
namespace Pelrovel.im.Messages
{
    public class TopBarMessage
    {
        public int count { get; set; }

        public string TopText { get; set; }
    }
}

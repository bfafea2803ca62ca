/*
 * Message that carries one Task in CurrentTask and nothing else.
 */
using Pelrovel.DataAccess;

namespace Pelrovel.im.Messages
{
    public class InboxProcessViewMessage
    {
        public Task CurrentTask { get; set; }
    }
}

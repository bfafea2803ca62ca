/*
 * Message payload that carries a single Goal in its goal property.
 */
using Pelrovel.DataAccess;

namespace Pelrovel.im.Application.Messages
{
    public class EditGoalMessage
    {
        public Goal goal { get; set; }
    }
}

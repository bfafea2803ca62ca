/*
 * Four message classes: GroupByMessage carries a PopupCommand in GroupBy, and the other three are
 * empty marker types.
 */
using Ralvinia.Resources.Controls;

namespace Pelrovel.im.Application.Messages
{
    public class GroupByMessage
    {
        public PopupCommand GroupBy { get; set; }
    }

    public class NewProjectCommandMessage
    {
    }

    public class NewGoalCommandMessage
    {
    }

    public class NewContextCommandMessage
    {
    }
}

/*
 * Four daily-plan message classes; only DailyPlanEditTaskMessage carries data, a NewTaskViewModel
 * in VM, and the other three are empty.
 */
using Pelrovel.im.ViewModel;

namespace Pelrovel.im.Application.Messages.PlanMessages
{
    public class DailyPlanEditTaskMessage
    {
        public NewTaskViewModel VM { get; set; }
    }

    public class CloseDailyPlanMessage
    {

    }

    public class DailyPlanDoneMessage
    {

    }

    public class ShowDailyPlanMessage
    {

    }
}

using System;
using Pelrovel.DataAccess;
using Pelrovel.DataAccess.Common;
using Pelrovel.DataAccess.Util;
using Pelrovel.im.Application.ViewModel.ViewModelHelper;
using Pelrovel.im.ViewModel;
using Xunit;
using Box = Pelrovel.im.Model.Box;

namespace Pelrovel.Tests
{
    // The rules under projects, contexts and goals in the sidebar, the daily plan and review
    // prompts and the task reminders that run without WPF or a database.
    public class OrganizeTests
    {
        // A sidebar entry carries the kind of its record, which decides the view it
        // opens, and a frozen project is shown as inactive.
        [Fact]
        public void SidebarEntriesOpenTheViewOfTheirKind()
        {
            var project = Box.BuildBox(new Task { UUID = "p", Title = "Move", Status = "active" });
            var frozen = Box.BuildBox(new Task { UUID = "f", Title = "Old", Status = "inactive" });
            var context = Box.BuildBox(new TContext { UUID = "c", Name = "Home" });
            var goal = Box.BuildBox(new Goal { UUID = "g", Name = "Fit" });

            Assert.Equal(new object[] { BoxTypes.Project, "p", "Move", true }, new object[] { project.BoxType, project.UUID, project.Name, project.IsActive });
            Assert.False(frozen.IsActive);
            Assert.Equal(new object[] { BoxTypes.Context, "c", "Home" }, new object[] { context.BoxType, context.UUID, context.Name });
            Assert.Equal(new object[] { BoxTypes.Goal, "g", "Fit" }, new object[] { goal.BoxType, goal.UUID, goal.Name });
        }

        // The plan and review prompts come at today's entry of the user's
        // Monday-first lists.
        [Fact]
        public void PlanAndReviewPromptsUseTodaysEntryOfTheWeek()
        {
            var cache = PelrovelCache.Instance;
            cache.UserInfo = new DUser
            {
                DailyPlanningTimes = "01:00,02:00,03:00,04:00,05:00,06:00,07:00",
                DailyReviewTimes = "11:00,12:00,13:00,14:00,15:00,16:00,17:00"
            };
            int dayOfWeek = ((int)DateTime.Now.DayOfWeek + 6) % 7 + 1;

            cache.ResetDailyRemiderTime();

            Assert.Equal(TimeSpan.FromHours(dayOfWeek), PelrovelCache.DailyPlanTime);
            Assert.Equal(TimeSpan.FromHours(10 + dayOfWeek), PelrovelCache.DailyReviewingTime);
        }

        // The reminder shows the task's start and deadline, "/" where it has none.
        [Fact]
        public void ReminderShowsTheStartAndTheDeadline()
        {
            var start = new DateTime(2021, 3, 1);
            var end = new DateTime(2021, 3, 5);
            var task = new Task { Title = "Pay rent", AllDay = true, StartAt = DateUtils.TotalMilliseconds(start), EndAt = DateUtils.TotalMilliseconds(end) };

            var reminder = new AutoReminderViewModel(task);

            Assert.Equal("Pay rent", reminder.ReminderNote);
            Assert.Equal(start.ToShortDateString() + " - " + end.ToShortDateString(), reminder.ReminderTimeSpan);
            Assert.Equal("/ - /", new AutoReminderViewModel(new Task()).ReminderTimeSpan);
        }
    }
}

/*
 * Tests the sync layer without a server. It checks how Response's checks classify a status and
 * body, and how a download page parses into Many and maps to Task, TReminder, Guide and
 * DailyReview. It checks that a task's repeat rule, tags and assignments survive JsonTask.Build
 * and parsing back, and that PasswordEncrypt round-trips a password. Inputs are built as literals
 * or in-memory objects, and each test calls the code under test directly.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Pelrovel.Business;
using Pelrovel.Business.Model;
using Pelrovel.Business.Util;
using Pelrovel.DataAccess;
using Xunit;

namespace Pelrovel.Tests
{
    public class SyncTests
    {
        // Which check holds for which answer: ResponseUtils and MainViewModel act on them.
        [Theory]
        [InlineData(999, null, "Failed")]
        [InlineData(401, "{\"code\":\"unauthorized\"}", "Unauthorized")]
        [InlineData(402, "{\"code\":\"not_pro\"}", "NotPro")]
        [InlineData(402, "{\"code\":\"arrearage\"}", "Arrearage")]
        [InlineData(402, "<html>Payment Required</html>", "Arrearage")]
        [InlineData(402, null, "Arrearage")]
        [InlineData(404, null, "WrongService")]
        [InlineData(426, "{\"code\":\"low_version\"}", "LowVersion")]
        [InlineData(409, "{\"code\":\"conflict\",\"usn\":\"12\"}", "IsConflict")]
        [InlineData(200, "{}", "")]
        public void EachAnswerMatchesOneCheck(int status, string body, string expected)
        {
            // Status and Body are the only inputs the checks see.
            var response = new Response { Status = status, Body = body };
            var checks = new Dictionary<string, bool>
            {
                { "Failed", response.Failed() },
                { "Unauthorized", response.Unauthorized() },
                { "NotPro", response.NotPro() },
                { "Arrearage", response.Arrearage() },
                { "WrongService", response.WrongService() },
                { "LowVersion", response.LowVersion() },
                { "IsConflict", response.IsConflict() },
            };
            // Joins the names of the checks that returned true, so each case demands that exactly
            // its named check fires, or none for 200. Failed is thus false for every listed 4xx
            // answer, and a 402 with an HTML or empty body still counts as Arrearage, not NotPro.
            // No case expects two names, so the order the dictionary yields its entries never
            // matters.
            Assert.Equal(expected, string.Join(",", checks.Where(c => c.Value).Select(c => c.Key)));
        }

        // A download page as the server sends it maps into the entities DownloadAll stores.
        [Fact]
        public void DownloadPageMapsIntoEntities()
        {
            // Values arrive as JSON numbers except the notice's usn and the project's status,
            // which are strings; the project carries no datatype field.
            const string body = @"{
                ""usn"": 40, ""max_usn"": 90,
                ""user"": { ""nickname"": ""Al"", ""usn"": 7, ""daily_planning_times"": [""09:00"", ""09:30""] },
                ""projects"": [ { ""uuid"": ""p1"", ""usn"": 38, ""name"": ""House"", ""status"": ""1"", ""created"": 3, ""updated"": 5 } ],
                ""tasks"": [ {
                    ""uuid"": ""t1"", ""usn"": 39, ""title"": ""Paint"", ""project"": ""p1"", ""attribute"": ""next"",
                    ""priority"": 3, ""datatype"": ""task"", ""tags"": [""home"", ""diy""],
                    ""reminders"": [ { ""mode"": ""popup"", ""time"": 1000, ""view"": ""absolute"" } ] } ],
                ""guides"": [ { ""uuid"": ""g1"", ""usn"": 40, ""content"": ""Hello"", ""pos"": 2 } ],
                ""daily_reviews"": [ { ""uuid"": ""r1"", ""usn"": 36, ""date"": ""20240105"", ""rate"": 4 } ],
                ""notices"": [ { ""uuid"": ""n1"", ""notice_type"": ""task"", ""usn"": ""35"" } ]
            }";

            Many many = JsonParser.Parse(body);

            Assert.Equal(40, many.usn);
            Assert.Equal(90, many.max_usn);
            Assert.Equal(new[] { "09:00", "09:30" }, many.user.daily_planning_times);
            // The notice's usn keeps the string form it was sent in.
            Assert.Equal("35", many.notices.Single().usn);

            // ToProject supplies DataType "project" itself and maps usn and created to USN and
            // CreateAt.
            Task project = many.projects.Single().ToProject();
            Assert.Equal("project", project.DataType);
            Assert.Equal("House", project.Title);
            Assert.Equal(38, project.USN);
            Assert.Equal(3, project.CreateAt);

            Task task = many.tasks.Single().ToTask();
            Assert.Equal("task", task.DataType);
            Assert.Equal("Paint", task.Title);
            Assert.Equal("p1", task.ProjectId);
            Assert.Equal(3, task.Priority);
            Assert.Equal(39, task.USN);
            Assert.Equal(new[] { "home", "diy" }, task.TagList);
            // TagCount, ReminderCount and AssignmentCount follow the list lengths: two tags give
            // 2, one reminder gives 1, and a task with no assignments gives 0.
            Assert.Equal(2, task.TagCount);
            TReminder reminder = task.Reminders.Single();
            Assert.Equal(1, task.ReminderCount);
            // The reminder object has no task uuid; TaskUuid is filled from the owning task's
            // uuid.
            Assert.Equal("t1", reminder.TaskUuid);
            Assert.Equal(1000, reminder.Time);
            Assert.Equal(0, task.AssignmentCount);

            Guide guide = many.guides.Single().ToGuide();
            Assert.Equal("Hello", guide.Content);
            Assert.Equal(40, guide.USN);

            DailyReview review = many.daily_reviews.Single().ToDailyReview();
            // The date stays the eight-character string as sent.
            Assert.Equal("20240105", review.Date);
            Assert.Equal(4, review.Rate);
        }

        // Upload sends JsonTask.Build; the server's copy maps back to the same repeat columns as
        // the repeat dialog writes them.
        [Theory]
        [InlineData(null, 1, null, null, null, null, 0L)]
        [InlineData("daily", 3, null, null, null, null, 0L)]
        [InlineData("weekly", 1, "1,2,3,4,5", null, null, null, 0L)]
        [InlineData("monthly", 2, null, null, "-3", null, 0L)]
        [InlineData("monthly", 1, "4", "2", null, null, 1700000000000L)]
        [InlineData("yearly", 1, null, null, "17", "5", 0L)]
        public void TaskRoundTripKeepsRepeatRule(string mode, int cycle, string day, string week, string date, string month, long endsOn)
        {
            Task task = Task.CreateTask(Guid.NewGuid());
            task.UUID = "u-1";
            // RepeatNo is only set for repeating rows, so the null-mode row checks that a
            // non-repeating task keeps a null RepeatNo.
            task.RepeatNo = mode == null ? null : "20240105";
            task.Title = "Water the plants";
            task.StartAt = 1700000000000L;
            task.RepeatMode = mode;
            task.RepeatCycle = cycle;
            task.RepeatDay = day;
            task.RepeatWeek = week;
            task.RepeatDate = date;
            task.RepeatMonth = month;
            task.RepeatEndsOn = endsOn;
            task.TagList = new List<string> { "garden" };
            // The assignment has no TaskUuid; the round trip must fill it from the task's UUID,
            // which is why UUID is set explicitly.
            task.AssignmentItems = new List<TAssignmentItem> { new TAssignmentItem { Email = "bo@example.org", UserId = "42" } };

            string json = JsonParser.ToString(JsonTask.Build(task));
            // Wrapping the built JSON as a one-task download page lets the download parser read
            // the upload form back, so both directions are checked against each other.
            Task back = JsonParser.Parse("{\"tasks\":[" + json + "]}").tasks.Single().ToTask();

            Assert.Equal(mode, back.RepeatMode);
            Assert.Equal(cycle, back.RepeatCycle);
            Assert.Equal(day, back.RepeatDay);
            Assert.Equal(week, back.RepeatWeek);
            Assert.Equal(date, back.RepeatDate);
            Assert.Equal(month, back.RepeatMonth);
            Assert.Equal(endsOn, back.RepeatEndsOn);
            Assert.Equal(task.RepeatNo, back.RepeatNo);
            Assert.Equal(task.Title, back.Title);
            Assert.Equal(task.StartAt, back.StartAt);
            Assert.Equal(new[] { "garden" }, back.TagList);
            TAssignmentItem assignment = back.AssignmentItems.Single();
            Assert.Equal("bo@example.org", assignment.Email);
            Assert.Equal("42", assignment.UserId);
            Assert.Equal("u-1", assignment.TaskUuid);
            Assert.Equal(1, back.AssignmentCount);
        }

        // RegistryUtils stores the login and proxy passwords through these two.
        [Fact]
        public void StoredPasswordComesBack()
        {
            // Non-ASCII characters, spaces and a long length make the round trip cover multi-byte
            // text and longer inputs.
            const string password = "pässwört 密码 with spaces and a long tail to span several AES blocks";
            string stored = PasswordEncrypt.EncryptPassowrd(password);

            Assert.NotEqual(password, stored);
            // Encrypting the same password twice must give different strings, so stored values
            // can't be compared to tell whether two passwords match; only DecryptPassword recovers
            // the text.
            Assert.NotEqual(stored, PasswordEncrypt.EncryptPassowrd(password));
            Assert.Equal(password, PasswordEncrypt.DecryptPassword(stored));
        }
    }
}

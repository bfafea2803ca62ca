/*
 * The client of the sign-in and sync service, on HttpClient (paths relative to its base address,
 * Registry.Server). Init signs in and keeps one Api for the account (GetApi); DownloadAll stores
 * through Service what changed on the server since Registry.Current_Usn; UploadAll sends the queued
 * OpLogs and clears those the server took; Logout forgets the account and clears its data.
 *
 * Paths: GET version, GET users/me, GET sync/download?usn=N (answer: Many), POST sync/upload (one
 * queued op with the item's current state; answer: ResponseResult<TimestampForTask> with the
 * item's new usn), GET avatars/{user id}, POST agent/exceptions.
 * Synced here are the items the JSON classes carry: the user's settings (PartUser), projects,
 * tasks, daily reviews and guides, and notices downloaded; subtasks, comments, contexts, goals,
 * boxes and tags, which have no JSON class, go as EntityMap maps.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Objects.DataClasses;
using System.Linq;
using System.Reflection;
using Newtonsoft.Json;
using NLog;
using Pelrovel.Business.Model;
using Pelrovel.Business.Util;
using Pelrovel.DataAccess;
using Pelrovel.DataAccess.Util;
using Pelrovel.im.Domain.Model;

namespace Pelrovel.Business
{
    public class Api
    {
        private static Logger logger = LogManager.GetCurrentClassLogger();

        private static Api api;

        /// <summary>
        /// Download, upload and logout never run at the same time.
        /// </summary>
        private static readonly object syncLock = new object();

        /// <summary>
        /// Tables of the account's data that ClearDatabase empties; Box keeps its system rows.
        /// </summary>
        private static readonly string[] UserTables =
        {
            "Task", "SubTask", "TComment", "TTag", "Tag", "TReminder", "TAssignmentItem", "TContext", "Goal",
            "Contact", "ContactGroup", "DUser", "DailyReview", "Guide", "Notice", "Filter", "OpLog"
        };

        /// <summary>
        /// Set while an exception is being sent, so that a failure on the way is not sent again.
        /// </summary>
        [ThreadStatic]
        private static bool sendingException;

        private readonly HttpClient client;

        private Api(HttpClient client)
        {
            this.client = client;
        }

        /// <summary>
        /// The signed-in account's client; null before Init and after Logout.
        /// </summary>
        public static Api GetApi()
        {
            return api;
        }

        /// <summary>
        /// Signs in and keeps the client for this account, also when the server cannot be reached,
        /// so that the app works offline with the saved account and a changed password shows up as
        /// 401 on the next sync. Status 200 means the sign-in worked: the name and password are then
        /// saved and the account's user record stored. Any other answer: ResponseUtils.getErrorMessage
        /// tells why.
        /// </summary>
        public static Response Init(string username, string password)
        {
            var httpClient = new HttpClient(GetClientVersion(), username, password);
            api = new Api(httpClient);
            Response response = httpClient.Get("users/me");
            if (response.Status == 200)
            {
                RegistryUtils.WriteUsernameAndPassword(username, password);
                SaveAccount(JsonConvert.DeserializeObject<JsonAccount>(response.Body));
            }
            return response;
        }

        /// <summary>
        /// Forgets the account: no client, no saved password (the name stays for the login
        /// window), usn back to 0 and the account's data cleared, so the next sign-in downloads
        /// everything.
        /// </summary>
        public static void Logout()
        {
            lock (syncLock)
            {
                api = null;
                RegistryUtils.WriteUsernameAndPassword(RegistryUtils.GetUsername(), null);
                RegistryUtils.UpdateCurrentUSN(0);
                RegistryUtils.UpdateMaxUSN(0);
                using (RalviniaEntity db = Service.CreateDb())
                {
                    ClearDatabase(db);
                }
            }
        }

        /// <summary>
        /// Deletes the account's data: every row of its tables and the user's own boxes. The
        /// system boxes and the Registry row stay.
        /// </summary>
        public static void ClearDatabase(RalviniaEntity db)
        {
            foreach (string table in UserTables)
            {
                db.ExecuteStoreCommand("delete " + table);
            }
            db.ExecuteStoreCommand("delete Box where Type = {0}", Default.BoxType_User);
        }

        /// <summary>
        /// The newest client version the server offers; null when it gave none.
        /// </summary>
        public static CheckVersion GetVersion()
        {
            Response response = new HttpClient(GetClientVersion()).Get("version");
            if (response.Status != 200)
            {
                return null;
            }
            return JsonConvert.DeserializeObject<CheckVersion>(response.Body);
        }

        /// <summary>
        /// Fetches and stores, page by page, what changed on the server after Registry.Current_Usn
        /// (after usn 0 when fromStart), moving Current_Usn and Max_Usn along. Returns the last
        /// answer: not 200 when the server refused (unpaid, signed out ...) or did not answer.
        /// </summary>
        public Response DownloadAll(bool fromStart)
        {
            lock (syncLock)
            {
                long usn = fromStart ? 0 : RegistryUtils.GetCurrentUsn();
                while (true)
                {
                    Response response = client.Get("sync/download?usn=" + usn);
                    if (response.Status != 200)
                    {
                        logger.Info("Download refused: {0} {1}", response.Status, response.Body);
                        return response;
                    }
                    Many many = JsonParser.Parse(response.Body);
                    if (many == null)
                    {
                        return response;
                    }
                    SaveDownloaded(many);
                    RegistryUtils.UpdateMaxUSN(many.max_usn);
                    if (many.usn <= usn)
                    {
                        return response;
                    }
                    usn = many.usn;
                    RegistryUtils.UpdateCurrentUSN(usn);
                    if (usn >= many.max_usn)
                    {
                        return response;
                    }
                }
            }
        }

        /// <summary>
        /// Sends the queued ops one by one with the item's current state (none when the item is
        /// gone), the user's first, then contexts, goals, tags, boxes, projects, tasks, subtasks,
        /// comments, daily reviews and guides. An op the server
        /// took is deleted and the item gets the server's usn; the first refusal stops the upload
        /// and leaves the rest queued (after a conflict the next download brings the newer state).
        /// </summary>
        public void UploadAll()
        {
            lock (syncLock)
            {
                foreach (OpLog op in Service.GetUserLogs())
                {
                    DUser user = Service.GetUser();
                    if (!Upload(op, user == null ? null : BuildPartUser(user), usn => UsnOp.UpdateUser(usn)))
                    {
                        return;
                    }
                }
                // A tag keeps no usn.
                if (!UploadItems(Service.GetContextOpLogs(), op => Service.GetContextByUUID(op.ItemID), (context, usn) => UsnOp.UpdateContext(context.UUID, usn))
                    || !UploadItems(Service.GetGoalOpLogs(), op => Service.GetGoalByUUID(op.ItemID), (goal, usn) => UsnOp.UpdateGoal(goal.UUID, usn))
                    || !UploadItems(Service.GetTagOpLogs(), op => Service.GetTagByUUID(op.ItemID), (tag, usn) => { })
                    || !UploadItems(Service.GetBoxOpLogs(), op => Service.GetBoxByUUID(op.ItemID), (box, usn) => UsnOp.UpdateBox(box.UUID, usn)))
                {
                    return;
                }
                foreach (OpLog op in Service.GetProjectOpLogs())
                {
                    Task project = Service.GetProjectByUUID(op.ItemID);
                    if (!Upload(op, project == null ? null : JsonProject.Build(project), usn => UsnOp.UpdateTaskUsn(project.Id, usn)))
                    {
                        return;
                    }
                }
                foreach (OpLog op in Service.GetTaskOpLogs())
                {
                    Task task = Service.GetTaskByUUIDAndRepeatNo(op.ItemID, op.ExtraID);
                    if (task != null)
                    {
                        task.TagList = Service.GetTagsByTask(task.UUID, task.RepeatNo).Select(t => t.Name).ToList();
                        task.Reminders = Service.GetRemindersByTask(task.UUID, task.RepeatNo);
                        task.AssignmentItems = Service.GetAssignmentItemsByTask(task.UUID, task.RepeatNo);
                    }
                    if (!Upload(op, task == null ? null : JsonTask.Build(task), usn => UsnOp.UpdateTaskUsn(task.Id, usn)))
                    {
                        return;
                    }
                }
                if (!UploadItems(Service.GetSubtaskOpLogs(), op => Service.GetSubtaskByUUID(op.ItemID, op.ExtraID), (subtask, usn) => UsnOp.UpdateSubtaskUsn(subtask.UUID, subtask.Repeat_No, usn))
                    || !UploadItems(Service.GetCommentOpLogs(), op => Service.GetCommentByUUID(op.ItemID), (comment, usn) => UsnOp.UpdateCommentUsn(comment.UUID, usn)))
                {
                    return;
                }
                foreach (OpLog op in Service.GetDailyReviewLogs())
                {
                    DailyReview review = Service.GetDailyReviewByUUID(op.ItemID);
                    if (!Upload(op, review == null ? null : JsonDailyReview.Bluid(review), usn => UsnOp.UpdateDailyReview(review.UUID, usn)))
                    {
                        return;
                    }
                }
                foreach (OpLog op in Service.GetGuideLogs())
                {
                    Guide guide = Service.GetGuideByUUID(op.ItemID);
                    if (!Upload(op, guide == null ? null : JsonGuide.Build(guide), usn => UsnOp.UpdateGuide(guide.UUID, usn)))
                    {
                        return;
                    }
                }
            }
        }

        /// <summary>
        /// The picture of a user; Body is the image as Base64 when Status is 200.
        /// </summary>
        public Response GetAvatarByUserID(string userId)
        {
            return client.GetAvatar("avatars/" + Uri.EscapeDataString(userId));
        }

        /// <summary>
        /// Reports an exception of the app to the server.
        /// </summary>
        public void CreateAgentException(Exception e)
        {
            if (sendingException)
            {
                return;
            }
            sendingException = true;
            try
            {
                client.Post("agent/exceptions", JsonParser.ToString(new
                {
                    message = e.Message,
                    detail = e.ToString(),
                    created = DateUtils.Now()
                }));
            }
            finally
            {
                sendingException = false;
            }
        }

        private bool Upload(OpLog op, object data, Action<long> updateUsn)
        {
            long currentUsn = RegistryUtils.GetCurrentUsn();
            string json = JsonParser.ToString(new
            {
                item_type = op.ItemType,
                op_type = op.OpType,
                uuid = op.ItemID,
                repeat_no = op.ExtraID,
                usn = currentUsn,
                data = data
            });
            Response response = client.Post("sync/upload", json);
            if (response.Status != 200)
            {
                logger.Info("Upload of {0} {1} refused ({2}): {3}", op.ItemType, op.ItemID,
                    response.IsConflict() ? "conflict" : response.Status.ToString(), response.Body);
                return false;
            }
            var result = JsonConvert.DeserializeObject<ResponseResult<TimestampForTask>>(response.Body);
            if (result != null && result.data != null)
            {
                long usn = result.data.usn;
                if (data != null)
                {
                    updateUsn(usn);
                }
                // Nothing else changed on the server in between only when the new usn follows ours.
                if (usn == currentUsn + 1)
                {
                    RegistryUtils.UpdateCurrentUSN(usn);
                }
                if (usn > RegistryUtils.GetMaxUsn())
                {
                    RegistryUtils.UpdateMaxUSN(usn);
                }
            }
            Service.DeleteOpLog(op);
            return true;
        }

        private bool UploadItems<T>(List<OpLog> ops, Func<OpLog, T> find, Action<T, long> updateUsn) where T : EntityObject
        {
            foreach (OpLog op in ops)
            {
                T item = find(op);
                if (!Upload(op, item == null ? null : EntityMap.ToMap(item), usn => updateUsn(item, usn)))
                {
                    return false;
                }
            }
            return true;
        }

        private static void SaveDownloaded(Many many)
        {
            if (many.user != null)
            {
                DUser user = Service.GetUser();
                if (user != null && many.user.usn > user.Usn)
                {
                    ApplyPartUser(user, many.user);
                    Store(user, false);
                }
            }
            if (many.projects != null)
            {
                many.projects.ForEach(SaveDownloadedProject);
            }
            if (many.tasks != null)
            {
                many.tasks.ForEach(SaveDownloadedTask);
            }
            if (many.daily_reviews != null)
            {
                many.daily_reviews.ForEach(SaveDownloadedReview);
            }
            if (many.guides != null)
            {
                many.guides.ForEach(SaveDownloadedGuide);
            }
            if (many.notices != null)
            {
                many.notices.ForEach(SaveDownloadedNotice);
            }
            SaveDownloadedItems(many.contexts, (TContext c) => Service.GetContextByUUID(c.UUID), c => c.UpdatedAt, c => Service.SaveNewContext(c, true), c => Service.UpdateContext(c, true));
            SaveDownloadedItems(many.goals, (Goal g) => Service.GetGoalByUUID(g.UUID), g => g.Updated, g => Service.SaveNewGoal(g, true), g => Service.UpdateGoal(g, true));
            SaveDownloadedItems(many.tags, (Tag t) => Service.GetTagByUUID(t.UUID), t => t.UpdatedAt, t => Service.SaveNewTag(t, true), t => Store(t, false));
            // A box has no timestamp: its usn tells which copy is newer, as the user's does.
            SaveDownloadedItems(many.boxes, (Box b) => Service.GetBoxByUUID(b.UUID), b => b.Usn, b => Store(b, true), b => Store(b, false));
            SaveDownloadedItems(many.subtasks, (SubTask s) => Service.GetSubtaskByUUID(s.UUID, s.Repeat_No), s => s.UpdatedAt, s => Store(s, true), s => Service.UpdateSubtask(s, true));
            SaveDownloadedItems(many.comments, (TComment c) => Service.GetCommentByUUID(c.UUID), c => c.UpdatedAt, c => Store(c, true), c => Store(c, false));
        }

        // A stored item changed here later than the server's copy is kept: its queued op sends it.

        private static void SaveDownloadedProject(JsonProject jsonProject)
        {
            Task local = Service.GetProjectByUUID(jsonProject.uuid);
            if (local != null && local.UpdatedAt > jsonProject.updated)
            {
                return;
            }
            Task project = jsonProject.ToProject();
            if (local == null)
            {
                Service.SaveNewProject(project, true);
            }
            else
            {
                project.Id = local.Id;
                project.Actived = local.Actived;
                Service.UpdateProject(project, true);
            }
        }

        private static void SaveDownloadedTask(JsonTask jsonTask)
        {
            Task local = Service.GetTaskByUUIDAndRepeatNo(jsonTask.uuid, jsonTask.repeat_no);
            if (local != null && local.UpdatedAt > jsonTask.updated)
            {
                return;
            }
            Task task = jsonTask.ToTask();
            if (local == null)
            {
                using (RalviniaEntity db = Service.CreateDb())
                {
                    db.Task.AddObject(task);
                    Service.SaveTagsAndRemindersAndAssignments(task, db);
                    db.SaveChanges();
                }
            }
            else
            {
                task.Id = local.Id;
                Service.UpdateTask(task, true);
            }
        }

        private static void SaveDownloadedReview(JsonDailyReview jsonReview)
        {
            DailyReview local = Service.GetDailyReviewByUUID(jsonReview.uuid);
            if (local != null && local.Updated > jsonReview.updated)
            {
                return;
            }
            DailyReview review = jsonReview.ToDailyReview();
            review.Usn = jsonReview.usn;
            if (local == null)
            {
                Store(review, true);
            }
            else
            {
                review.Id = local.Id;
                Service.UpdateDailyReview(review, true);
            }
        }

        private static void SaveDownloadedGuide(JsonGuide jsonGuide)
        {
            Guide local = Service.GetGuideByUUID(jsonGuide.uuid);
            if (local != null && local.Updated > jsonGuide.updated)
            {
                return;
            }
            Guide guide = jsonGuide.ToGuide();
            if (local == null)
            {
                Service.SaveGuides(new List<Guide> { guide }, 0);
            }
            else
            {
                guide.Id = local.Id;
                Store(guide, false);
            }
        }

        private static void SaveDownloadedItems<T>(List<Dictionary<string, string>> maps, Func<T, T> findStored, Func<T, long> updated, Action<T> saveNew, Action<T> update) where T : EntityObject, new()
        {
            if (maps == null)
            {
                return;
            }
            foreach (Dictionary<string, string> map in maps)
            {
                T item = EntityMap.Apply(map, new T());
                T stored = findStored(item);
                if (stored == null)
                {
                    saveNew(item);
                }
                else if (updated(stored) <= updated(item))
                {
                    update(EntityMap.Apply(map, stored));
                }
            }
        }

        private static void SaveDownloadedNotice(JsonNotice jsonNotice)
        {
            using (RalviniaEntity db = Service.CreateDb())
            {
                Notice notice = db.Notice.Where(n => n.UUID == jsonNotice.uuid).FirstOrDefault();
                if (notice == null)
                {
                    notice = Notice.CreateNotice(jsonNotice.force_popup, jsonNotice.read, jsonNotice.created, jsonNotice.updated, jsonNotice.deleted, Guid.NewGuid());
                    db.Notice.AddObject(notice);
                }
                notice.NoticeType = jsonNotice.notice_type;
                notice.UUID = jsonNotice.uuid;
                notice.Usn = jsonNotice.usn;
                notice.TargetId = jsonNotice.target_id;
                notice.RepeatNo = jsonNotice.repeat_no;
                notice.Comment = jsonNotice.comment;
                notice.ForcePopup = jsonNotice.force_popup;
                notice.Result = jsonNotice.result;
                notice.Sender = jsonNotice.sender;
                notice.SenderEmail = jsonNotice.sender_email;
                notice.SenderNickname = jsonNotice.sender_nickname;
                notice.Title = jsonNotice.title;
                notice.Body = jsonNotice.body;
                notice.Read = jsonNotice.read;
                notice.Created = jsonNotice.created;
                notice.Updated = jsonNotice.updated;
                notice.Deleted = jsonNotice.deleted;
                db.SaveChanges();
            }
        }

        /// <summary>
        /// Stores the signed-in account's user record; its settings only when the record is new,
        /// later ones come with the downloads.
        /// </summary>
        private static void SaveAccount(JsonAccount account)
        {
            if (account == null)
            {
                return;
            }
            DUser user = Service.GetUser();
            bool isNew = user == null;
            if (isNew)
            {
                user = DUser.CreateDUser(Guid.NewGuid(), 0, 0, 0, DateUtils.Now(), 0, true, true);
                ApplyPartUser(user, account);
            }
            user.UserId = account.user_id;
            user.Username = account.username;
            user.Account = account.username;
            user.Email = account.email;
            user.UserTimezone = account.user_timezone;
            Store(user, isNew);
        }

        private static void ApplyPartUser(DUser user, PartUser part)
        {
            user.Nickname = part.nickname;
            user.Gender = part.gender;
            user.Usn = part.usn;
            user.WorkingStartTime = part.working_start_time;
            user.WorkingEndTime = part.working_end_time;
            user.LunchBreakStartTime = part.lunch_break_start_time;
            user.LunchBreakEndTime = part.lunch_break_end_time;
            user.DailyPlanningTimes = part.daily_planning_times == null ? null : string.Join(",", part.daily_planning_times);
            user.DailyReviewTimes = part.daily_review_times == null ? null : string.Join(",", part.daily_review_times);
            user.RemindDailyPlan = part.remind_daily_plan;
            user.RemindDailyReview = part.remind_daily_review;
            user.PlanReviewRemindOnWeekends = part.plan_review_remind_on_weekends;
            user.Birthday = part.birthday;
            user.DateFormat = part.date_format;
            user.TimeFormat = part.time_format;
        }

        private static PartUser BuildPartUser(DUser user)
        {
            return new PartUser
            {
                nickname = user.Nickname,
                gender = user.Gender,
                usn = user.Usn,
                working_start_time = user.WorkingStartTime,
                working_end_time = user.WorkingEndTime,
                lunch_break_start_time = user.LunchBreakStartTime,
                lunch_break_end_time = user.LunchBreakEndTime,
                daily_planning_times = user.DailyPlanningTimes == null ? null : user.DailyPlanningTimes.Split(',').ToList(),
                daily_review_times = user.DailyReviewTimes == null ? null : user.DailyReviewTimes.Split(',').ToList(),
                remind_daily_plan = user.RemindDailyPlan,
                remind_daily_review = user.RemindDailyReview,
                plan_review_remind_on_weekends = user.PlanReviewRemindOnWeekends ?? false,
                birthday = user.Birthday ?? 0,
                date_format = user.DateFormat,
                time_format = user.TimeFormat ?? 24
            };
        }

        /// <summary>
        /// Adds or overwrites one row without queuing an op (what came from the server is not sent
        /// back); the entity set is named like the entity type.
        /// </summary>
        private static void Store(EntityObject item, bool isNew)
        {
            using (RalviniaEntity db = Service.CreateDb())
            {
                string entitySet = item.GetType().Name;
                if (isNew)
                {
                    db.AddObject(entitySet, item);
                }
                else
                {
                    db.AttachTo(entitySet, item);
                    db.ObjectStateManager.ChangeObjectState(item, EntityState.Modified);
                }
                db.SaveChanges();
            }
        }

        private static string GetClientVersion()
        {
            return Assembly.GetExecutingAssembly().GetName().Version.ToString(3);
        }

        /// <summary>
        /// The answer to users/me: the account and its settings.
        /// </summary>
        private class JsonAccount : PartUser
        {
            public string user_id { get; set; }
            public string username { get; set; }
            public string email { get; set; }
            /// <summary>
            /// for example UTC+08:00
            /// </summary>
            public string user_timezone { get; set; }
        }
    }
}

/*
 * Static predicates that each test one Task against one criterion of a FilterQuery, plus the view
 * model's Cleanup. Each Filter* method returns true at once when the query's matching NeedFilter
 * flag is off, so a criterion that is not set never excludes a task. Otherwise the method checks
 * the task's fields against the values parsed into the query. The predicates read only their two
 * arguments, share no state and can run in any order.
 */
using System;
using System.Windows.Threading;
using System.Windows;



using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;

using System.Runtime.Serialization.Json;

using Pelrovel.DataAccess;

using System.Windows.Controls;

namespace Pelrovel.im.ViewModel
{
    public partial class MainViewModel : ViewModelBase
    {
        /// <summary>
        /// With AssignAction "in", a task passes when it is assigned to at least one listed email.
        /// With any other non-null action, it passes when it is assigned to none of them. An empty
        /// AssignEmails list passes nothing under "in" and everything otherwise. Example: with
        /// emails [a@x, b@x] and a task assigned only to b@x, the result is true for "in" and false
        /// for the other action.
        /// </summary>
        private static bool FilterAssignToEmails(Task each, FilterQuery q)
        {
            if (q.NeedFilterAssign)
            {
                if (q.AssignAction.Equals("in"))
                {
                    foreach (var email in q.AssignEmails)
                    {
                        // A task with no assignments can never match, so on the first listed email
                        // it fails the include case and passes the exclude case.
                        if (each.AssignmentCount == 0)
                        {
                            return false;
                        }

                        foreach (var aItem in each.AssignmentItems)
                        {
                            if (email.Equals(aItem.Email))
                            {
                                return true; // once found match, break out loop
                            }
                        }
                    }
                    return false;
                }
                else
                { // !in
                    foreach (var email in q.AssignEmails)
                    {
                        if (each.AssignmentCount == 0)
                        {
                            return true;
                        }

                        foreach (var aItem in each.AssignmentItems)
                        {
                            if (email.Equals(aItem.Email))
                            {
                                return false; // once found match, break out loop
                            }
                        }
                    }
                    return true;
                }
            }

            return true;
        }

        private static bool FilterTags(Task each, FilterQuery q)
        {
            if (q.NeedFilterTag)
            {
                // Query tags are alternatives, and the first one that matches returns true. The
                // literal "null" and an empty entry, as Regex.Split yields from "a,,b", both match
                // a task with no tags.
                foreach (var tag in q.Tags)
                {
                    if (tag.Equals("null"))
                    {
                            if (each.TagCount == 0)
                            {
                                return true; // once found match, break out loop
                            }
                    }
                    else
                    {
                        if (tag == string.Empty && each.TagCount == 0)
                        {
                            return true;
                        }

                        // Returning here ends the whole check, so later query tags are not tried.
                        // With Tags [work, null], an untagged task returns false at work before
                        // null is reached.
                        if (each.TagList == null)
                        {
                            return false;
                        }

                        if (each.TagCount == 0)
                        {
                            return false;
                        }

                        foreach (string tagInfo in each.TagList)
                        {
                            if (tagInfo.Equals(tag))
                            {
                                return true; // once found match, break out loop
                            }
                        }
                    }
                }
                return false;
            }

            return true;
        }

        private static bool FilterForWordedByEmails(Task each, FilterQuery q)
        {
            if (q.NeedFilterForwardedBy)
            {
                // This is the same include/exclude rule as for assignments, applied to the single
                // SenderEmail. A task with no sender fails "in" and passes the other action, as
                // long as at least one email is listed.
                if (q.ForwardedAction.Equals("in"))
                {
                    foreach (string email in q.ForwardedEmails)
                    {
                        if (each.SenderEmail == null)
                        {
                            return false;
                        }

                        if (email.Equals(each.SenderEmail))
                        {
                            return true;
                        }
                    }

                    return false;
                }
                else
                {// !in
                    foreach (string email in q.ForwardedEmails)
                    {
                        if (each.SenderEmail == null)
                        {
                            return true;
                        }

                        if (email.Equals(each.SenderEmail))
                        {
                            return false;
                        }
                    }

                    return true;
                }
            }

            return true;
        }

        private static bool FilterContexts(Task each, FilterQuery q)
        {
            if (q.NeedFilterContext)
            {
                foreach (String context in q.ContextIds)
                {
                    // A query entry can match in three ways. "null" matches only a null ContextId.
                    // An empty entry matches a null, empty or whitespace ContextId. Any other
                    // entry needs exact, case-sensitive equality. A single match passes the task.
                    if (context.Equals("null") && each.ContextId == null)
                    {
                        return true;
                    }

                    if (context == string.Empty && string.IsNullOrWhiteSpace(each.ContextId))
                    {
                        return true;
                    }

                    if (context.Equals(each.ContextId))
                    {
                        return true;
                    }
                }

                return false;
            }

            return true;
        }

        private static bool FilterProjects(Task each, FilterQuery q)
        {
            if (q.NeedFilterProject)
            {
                // These are the same three matching rules as in FilterContexts, applied to
                // ProjectId.
                foreach (String prj in q.ProjectIds)
                {
                    if (prj.Equals("null") && each.ProjectId == null)
                    {
                        return true;
                    }

                    if (prj == string.Empty && string.IsNullOrWhiteSpace(each.ProjectId))
                    {
                        return true;
                    }

                    if (prj.Equals(each.ProjectId))
                    {
                        return true;
                    }
                }

                return false;
            }

            return true;
        }

        private static bool FilterPriority(Task each, FilterQuery q)
        {
            if (q.NeedFilterPriority)
            {
                // Passes when Priority equals any listed value. Entries FilterQuery could not
                // parse were stored as 0, so they match priority 0.
                foreach (int prio in q.Priorities)
                {
                    if (each.Priority == prio)
                    {
                        return true;
                    }
                }

                return false;
            }

            return true;
        }

        private static bool FilterEnd(Task each, FilterQuery q)
        {
            if (q.NeedFilterEnd)
            {
                // Both bounds are inclusive milliseconds, so a task whose EndAt equals EndOfEnd
                // still passes.
                if (each.EndAt >= q.StartOfEnd && each.EndAt <= q.EndOfEnd)
                {
                    return true;
                }

                return false;
            }

            return true;
        }

        private static bool FilterStart(Task each, FilterQuery q)
        {
            if (q.NeedFilterStart)
            {
                // This is the same inclusive range test as in FilterEnd, applied to StartAt.
                if (each.StartAt >= q.StartOfStart && each.StartAt <= q.EndOfStart)
                {
                    return true;
                }

                return false;
            }

            return true;
        }

        private static bool FilterStatus(Task each, FilterQuery q)
        {
            if (q.NeedFilterStatus)
            {
                // A positive CompletedAt counts as completed and exactly 0 as not completed, so a
                // negative value fails both settings.
                if (q.IsCompleted)
                {
                    if (each.CompletedAt > 0)
                    {
                        return true;
                    }

                    return false;
                }

                if (each.CompletedAt == 0)
                {
                    return true;
                }

                return false;
            }

            return true;
        }

        #region cleanup

        /// <summary>
        /// Deselects _currentNavigation, stops both timers and disposes both workers, then calls
        /// Cleanup on CurrentNavigation.
        /// </summary>
        public override void Cleanup()
        {
            base.Cleanup();
            _currentNavigation.IsSelected = false;

            _fetchDataFromServerTimer.Stop();
            _ServerTimerForOneMinite.Stop();
            _fetchDataFromServerWorker.Dispose();
            _refreshTaskViewWorker.Dispose();

            CurrentNavigation.Cleanup();
        }

        #endregion
    }
}

/*
 * The boxes and views a task list can show. The member names double as language keys
 * (App.Message(BoxTypes.Inbox.ToString())), so they are written as the keys are.
 * A task whose box nobody chose has the default value, the inbox: callers test that default under
 * the names None, Unknown and Unknow, so these are other names of Inbox (0). Among the four,
 * Inbox is declared third so that the runtime's name lookup for 0 (a binary search over the 24
 * sorted values) gives "Inbox".
 */
namespace Pelrovel.DataAccess.Common
{
    public enum BoxTypes
    {
        None = 0,
        Unknown = 0,
        Inbox = 0,
        Unknow = 0,
        Today,
        Tomorrow,
        Next,
        Scheduled,
        Someday,
        Waiting,
        Completed,
        Trash,
        Project,
        Context,
        Goal,
        Filter,
        Search,
        AllContext,
        AllProject,
        AlllGoal,
        CvtProject,
        InboxProcess,
        ProjectDetail,
        TaskDetail
    }
}

/*
 * The kinds of item written to OpLog.ItemType (with ToString()) for the sync upload queue.
 */
namespace Pelrovel.DataAccess
{
    public enum ItemType
    {
        task,
        project,
        context,
        tag,
        box,
        goal,
        subtask,
        comment,
        user,
        dailyreview,
        guide
    }
}

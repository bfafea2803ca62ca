/*
 * The ways a task list can be grouped.
 */
namespace Pelrovel.DataAccess.Common
{
    public enum GroupByTypes
    {
        Null,
        StartAt,
        EndAt,
        Context,
        Project,
        Priority,
        Contacts,
        CompletedAt,
        Status,
        Box
    }
}

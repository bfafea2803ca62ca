/*
 * The operations written to OpLog.OpType (with ToString()) for the sync upload queue.
 */
namespace Pelrovel.DataAccess
{
    public enum OpType
    {
        create,
        update,
        delete,
        trash,
        untrash,
        complete,
        uncomplete,
        archive
    }
}

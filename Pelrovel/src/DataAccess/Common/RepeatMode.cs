/*
 * The repeat choices of the task dialog.
 */
namespace Pelrovel.DataAccess.Common
{
    public enum RepeatMode
    {
        Daily,
        Weekday,
        Weekly,
        Monthly,
        Yearly
    }
}

/*
 * Task priorities. The numbers are what Task.Priority stores; the names double as language keys.
 */
namespace Pelrovel.DataAccess.Common
{
    public enum PriorityEnum
    {
        None = 0,
        Low = 1,
        Medium = 2,
        High = 3
    }
}

/*
 * The values of Task.Attribute (stored with ToString()), which place a task in a box.
 */
namespace Pelrovel.DataAccess.Common
{
    public enum Attributes
    {
        inbox,
        plan,
        next,
        noplan,
        waiting
    }
}

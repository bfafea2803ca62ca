/*
 * Where a search looks: the current list, everything, or an area.
 */
namespace Pelrovel.DataAccess.Common
{
    public enum SearchMode
    {
        Current,
        Total,
        Area
    }
}

/*
 * Declares two search-box clearing messages, one carrying a SearchMode string, and in a second
 * namespace a navigation refresh message whose two-value enum selects goal or project.
 */
namespace Pelrovel.im.Messages
{
    public class ClearSearchBoxMessage
    {
        /// <summary>
        /// 对应navigteView中的NavigationViewTypes
        /// </summary>
        public string SearchMode { get; set; }
    }

    public class ClearSearchBoxDescMessage
    {
    }
}

namespace Pelrovel.im.Application.Messages
{
    public class NavigationRefreshMessage
    {
        public NavigationBoxType type { get; set; }
    }

    public enum NavigationBoxType
    {
        goal,
        project
    }
}

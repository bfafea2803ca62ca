/*
 * Message that carries a search string together with two mode strings.
 */
namespace Pelrovel.im.Messages
{
    public class TopSearchBoxMessage
    {
        public string SearchString { get; set; }

        public string SearchMode { get; set; }

        public string PriSearchMode { get; set; }
    }
}

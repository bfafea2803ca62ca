/*
 * One page of a download: the items that changed on the server after the usn the client sent.
 * usn is the highest usn in this page and max_usn the account's current highest usn; while usn is
 * below max_usn there is more to fetch. The items without a JSON class of their own come as
 * EntityMap maps (property name -> value, read as text).
 */
using System.Collections.Generic;
using Pelrovel.im.Domain.Model;

namespace Pelrovel.Business.Model
{
    public class Many
    {
        public long usn { get; set; }

        public long max_usn { get; set; }

        public PartUser user { get; set; }

        public List<JsonProject> projects { get; set; }

        public List<JsonTask> tasks { get; set; }

        public List<JsonDailyReview> daily_reviews { get; set; }

        public List<JsonGuide> guides { get; set; }

        public List<JsonNotice> notices { get; set; }

        public List<Dictionary<string, string>> subtasks { get; set; }

        public List<Dictionary<string, string>> comments { get; set; }

        public List<Dictionary<string, string>> contexts { get; set; }

        public List<Dictionary<string, string>> goals { get; set; }

        public List<Dictionary<string, string>> boxes { get; set; }

        public List<Dictionary<string, string>> tags { get; set; }
    }
}

/*
 * Three review message classes: two carry one DateTime each, and DailyReviewingMessage carries
 * nothing.
 */
using System;

namespace Pelrovel.im.Application.Messages.ReviewingMessage
{
    public class CloseReviewViewMessage
    {
        public DateTime ReviewDate { get; set; }
    }

    public class CheckHistoryReviewMessage
    {
        public DateTime HistoryDate { get; set; }
    }

    public class DailyReviewingMessage
    {
    }
}

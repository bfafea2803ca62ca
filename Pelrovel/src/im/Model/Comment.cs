/*
 * A task comment as the views show it: who wrote it (Name for display, Author for the user id),
 * when, and its text. Built from the TComment entities Service returns.
 */
using System;

namespace Pelrovel.im.Model
{
    public class Comment
    {
        public string Name { get; set; }

        public string Author { get; set; }

        public string Content { get; set; }

        public DateTime DateTime { get; set; }
    }
}

/*
 * Builds a fixed list of two Comment items once, in the constructor, and exposes it through a
 * settable property, so a view can bind to sample comments without any other data source.
 */
using System.Collections.Generic;
using Pelrovel.im.Model;

namespace Pelrovel.im.DesignDataService
{
    public class MockComments
    {
        public List<Comment> Comments { get; set; }

        public MockComments()
        {
            // Both entries share the same Name. Only the Content differs: one is a short fragment
            // and the other a long paragraph.
            Comments = new List<Comment>
                           {
                               new Comment
                               {
                                   Name = "sampleuser",
                                   Content = "ement represents the XAML TextBox control. This article discusses how to "
                               },
                               new Comment
                               {
                                   Name = "sampleuser",
                                   Content =
                                       "The Height and Width attributes sets the height and width of text box. Setting the position of a text box is little tricky. To set the position of the text box, you have to set the Top and Left positions of the parent XAML tag. For example, in our case, the parent tag for Tex"
                               }
                           };
        }
    }
}

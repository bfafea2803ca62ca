using System.Collections.ObjectModel;

namespace Pelrovel.im.Model
{
    /// <summary>
    /// The comments of the task opened in the main task list; added to that list as one item.
    /// </summary>
    public class CommentCollection : ObservableCollection<Comment>
    {
    }
}

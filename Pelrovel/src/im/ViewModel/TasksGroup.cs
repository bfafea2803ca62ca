/*
 * One group of a box's task list: the group's name and the tasks under it.
 */
using System.Collections.ObjectModel;

namespace Pelrovel.im.ViewModel
{
    public class TasksGroup
    {
        public string GroupName { get; set; }

        public ObservableCollection<object> Tasks { get; set; }

        public TasksGroup(string groupName, ObservableCollection<object> tasks)
        {
            GroupName = groupName;
            Tasks = tasks;
        }
    }
}

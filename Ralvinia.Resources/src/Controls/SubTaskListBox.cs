namespace Ralvinia.Resources.Controls
{
    using System.Windows.Controls;

    /// <summary>
    /// 子任务列表
    /// </summary>
    public class SubTaskListBox : ItemsControl
    {
    }
}

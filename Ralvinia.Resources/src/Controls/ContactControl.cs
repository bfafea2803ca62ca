using System.Windows.Controls;

namespace Ralvinia.Resources.Controls
{
    /// <summary>
    /// 联系人列表：选中的联系人即转发任务的对象
    /// </summary>
    public class ContactControl : ListBox
    {
    }
}

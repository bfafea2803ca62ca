/*
 * Pairs an integer key with the text shown for it in a list.
 */
namespace Ralvinia.Resources.Controls
{
    /// <summary>
    /// 键值对：快速添加栏的主题、项目、情境、标签、优先级和箱子列表项
    /// </summary>
    public class StringContentInfo
    {
        public int Key { get; set; }

        public string Value { get; set; }
    }
}

/*
 * Names the kinds of choice list that a quick-add popup can show.
 */
namespace Ralvinia.Resources.Controls
{
    /// <summary>
    /// 快速添加时弹出的选择列表的种类
    /// </summary>
    public enum PopupTypeEnum
    {
        Porject,
        Context,
        Tag,
        Priority,
        Box
    }
}

namespace Ralvinia.Resources.Controls
{
    /// <summary>
    /// 显示激励视图
    /// </summary>
    public class ShowEncourageMessage
    {
    }
}

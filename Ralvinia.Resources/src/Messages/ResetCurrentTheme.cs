namespace Ralvinia.Resources.Messages
{
    /// <summary>
    /// 主题列表改变了：快速添加栏回到第一个主题
    /// </summary>
    public class ResetCurrentTheme
    {
    }
}

namespace Ralvinia.Resources.Controls
{
    /// <summary>
    /// 预计或实际用时改变了（EstimatedTimeControl 发出）
    /// </summary>
    public class EstimedTimeMessage
    {
    }
}

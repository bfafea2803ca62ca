/*
 * Two message classes, each carrying one free-form string in param.
 */
namespace Pelrovel.im.Messages
{
    public class BottomBarButtonMessage
    {
        public string param { get; set; }
    }

    public class BottomBarMessage
    {
        public string param { get; set; }
    }
}

/*
 * Message that carries one string value in param and no other data.
 */
namespace Pelrovel.im.Messages
{
    public class GoBackToParentMessage
    {
        public string param { get; set; }
    }
}

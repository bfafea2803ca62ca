/*
 * Message that carries one string value in param and no other data.
 */
namespace Pelrovel.im.Messages
{
    public class TaskEditCompleteMessage
    {
        public string param { get; set; }
    }
}

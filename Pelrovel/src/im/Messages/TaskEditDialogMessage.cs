/*
 * Message that carries one string value in param and no other data.
 */
namespace Pelrovel.im.Messages
{
    public class TaskEditDialogMessage
    {
        public string param { get; set; }
    }
}

/*
 * Empty message type that carries no data, so its type alone is the signal.
 */
namespace Ralvinia.Resources.Messages
{
    public class HideSubtaskPopupMessage
    {
    }
}

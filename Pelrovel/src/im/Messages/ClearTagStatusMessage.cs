/*
 * An empty message class that carries no data beyond its type.
 */
namespace Pelrovel.im.Messages
{
    public class ClearTagStatusMessage
    {
    }
}

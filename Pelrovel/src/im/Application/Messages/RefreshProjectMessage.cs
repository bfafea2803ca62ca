/*
 * Empty message type; its type alone is the signal and it carries no data.
 */
using Pelrovel.im.ViewModel;

namespace Pelrovel.im.Application.Messages
{
    public class RefreshProjectMessage
    {
        
    }
}

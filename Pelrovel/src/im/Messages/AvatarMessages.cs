/*
 * Two empty message types that carry no data, only their type.
 */
using Pelrovel.DataAccess.Common;
using Pelrovel.im.ViewModel;

namespace Pelrovel.im.Messages
{
    public class RefreshUserAvatarMessage
    {
    }

    public class RefreshContactAvatarMessage
    {
    }
}

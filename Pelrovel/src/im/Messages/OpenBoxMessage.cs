/*
 * Message that carries a single BoxTypes value in boxType.
 */
using Pelrovel.DataAccess.Common;

namespace Pelrovel.im.Messages
{
    public class OpenBoxMessage
    {
        public BoxTypes boxType { get; set; }
    }
}

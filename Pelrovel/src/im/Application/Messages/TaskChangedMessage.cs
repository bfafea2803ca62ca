/*
 * Message payload that carries a single Task in its task property.
 */
using Pelrovel.DataAccess;
namespace Pelrovel.im.Application.Messages
{
    public class TaskChangedMessage
    {

        public Task task { get; set; }
    }
}

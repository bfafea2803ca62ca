/*
 * The two kinds of Task record; ToString() gives the value stored in Task.DataType.
 */
namespace Pelrovel.Business.Model
{
    public enum DataType
    {
        task,
        project
    }
}

namespace Pelrovel.im.Model
{
    /// <summary>
    /// Values of a project's Task.Status, compared and stored by name.
    /// </summary>
    public enum Status
    {
        active,
        inactive
    }
}

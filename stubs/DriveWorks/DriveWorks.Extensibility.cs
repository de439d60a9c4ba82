// Stand-in for DriveWorks' API, not the real library: the base of a project's rule functions.
namespace DriveWorks.Extensibility
{
    /// <summary>
    /// Base of a class whose [Udf] methods the host offers to a project's rules.
    /// </summary>
    public abstract class ProjectExtender
    {
    }
}

// Stand-in for the Composite Application Library, written for this project: only what ProLink's code calls.
namespace Microsoft.Practices.Composite.Logging
{
    /// <summary>
    /// The library's logging seam. ProLink logs through NLog/log4net and only imports this namespace, so
    /// nothing implements or calls this; it is here so that those imports resolve.
    /// </summary>
    public interface ILoggerFacade
    {
        void Log(string message, Category category, Priority priority);
    }

    public enum Category { Debug, Exception, Info, Warn }

    public enum Priority { None, High, Medium, Low }
}

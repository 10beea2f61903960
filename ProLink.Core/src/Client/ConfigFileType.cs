/*
 * Outcome codes for a configuration file job: done, failed or aborted, or still running.
 */
namespace ProLink.Core.Client
{
    public enum ConfigFileType
    {
        Ok = 0,
        ErrorOrAborted = 1,
        InProgress = 2
    }
}

using System;
using ProLink.Core.Configuration;
using ProLink.Core.Client;

namespace ProLink.Core
{
    /// <summary>
    /// Operations are complex units of work executed on Workstations.
    /// Implementers of this interface contain code needed to perform custom operations. Following
    /// are some examples of equipment operations;
    /// - Configuration taskes (calibration, verification etc)
    /// - Drive generation execution
    /// 
    /// Operations are "tasks" with explicit user interface that read/write with device(s) and
    /// have unique automation needs.
    /// </summary>
    public interface IOperation : IDisposable
    {
        /// <summary>
        /// Executes the operaton.
        /// 
        /// The method "execute" is called by a workstation when a user executes an operation
        /// from the user interface. 
        /// </summary>
        /// <returns></returns>
        bool Execute();

        /// <summary>
        /// Name, definition, device and resources are assigned before Execute runs.
        /// </summary>
        string Name
        {
            get;
            set;
        }

        OperationDefinition OperationDefinition
        {
            get;
            set;
        }

        /// <summary>
        /// The device the operation reads from and writes to.
        /// </summary>
        ClientNDDADevice Device
        {
            get;
            set;
        }

        /// <summary>
        /// Supplies the localised strings shown by the operation's interface.
        /// </summary>
        IResourceProvider ResourceProvider
        {
            get;
            set;
        }
    }
}

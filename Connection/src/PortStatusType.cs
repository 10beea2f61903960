/*
 * Internal enum of three port states: available, in use by server, in use.
 */
namespace Connection
{
    internal enum PortStatusType
    {
        Available = 0,
        InUseByServer = 1,
        InUse = 2
    }
}

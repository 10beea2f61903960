/*
 * Whether a session has an administrator, an operator or nobody logged in.
 */
namespace ProLink.Core
{
    public enum SessionStatus
    {
        Open,                       // Not logged
        AdminLoggedIn,
        OperatorLoggedIn
    }
}

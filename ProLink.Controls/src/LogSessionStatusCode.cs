/*
 * Status codes for a log session and its database save, stored as uint; no member is 0, so
 * default(LogSessionStatusCode) names none.
 */
namespace ProLink.Controls
{
    public enum LogSessionStatusCode : uint
    {
        SESSION_STARTED = 1,
        SESSION_IN_INPROGRESS = 2,
        SESSION_PAUSED = 3,
        SESSION_STOPPED = 4,
        SESSION_WAITING = 5,
        SESSION_DEACTIVATED = 7,
        ERROR_IN_READING = 8,

       

        /// <summary>
        /// Codes 203 to 207 lie between SAVE_TO_DB_SUCCEEDED (200) and SAVE_TO_DB_FAILED (300), so
        /// a numeric range test cannot tell a success from these errors.
        /// </summary>
        SAVE_TO_DB_SUCCEEDED = 200,
        SAVE_TO_DB_FAILED = 300,


        SESSION_STATUS_NONE = 1000,
        COULD_NOT_OPEN_DB = 203,
        DB_COMMUNICATION_FAILED = 204,
        DB_WRITE_FAILED = 205,
        ERROR_WHILE_WRITING = 206,
        ERROR_INVALID_FILEPATH = 207


    }
}

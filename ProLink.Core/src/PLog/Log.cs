/*
 * A static facade that prefixes each message with the calling file's name and forwards it to
 * PLog's shared Logger. CallerFilePath has the compiler supply the caller's source path, and
 * Path.GetFileNameWithoutExtension keeps only the file name. So Log.Info("started") called from
 * Startup.cs reaches Logger.Info as " Startup: started" and is written as "Info: Startup:
 * started". Every level has a message-only overload and a message-plus-exception overload.
 */
using System;
using System.Runtime.CompilerServices;
using System.IO;
namespace Prolink.Core.PLog
{
    public static class Log
    {
        /// <summary>
        /// Assigned once in the static constructor. LogManager returns the same Logger whatever
        /// name is requested, so "ProLink" does not select a separate logger.
        /// </summary>
        static readonly global::PLog.Logger _Log;

        static Log()
        {

            _Log = global::PLog.LogManager.GetLogger("ProLink");
        }
       
        public static void Info(string message, [CallerFilePath]string sourceFilePath = "")
        {
            string className = Path.GetFileNameWithoutExtension(sourceFilePath);
            _Log.Info(" " + className + ": " + message);
        }

        public static void Info(string message, Exception exception, [CallerFilePath] string sourceFilePath = "")
        {
            string className = Path.GetFileNameWithoutExtension(sourceFilePath);
            // Logger.Info appends the exception's ToString() text after the message.
            _Log.Info(" " + className + ": " + message, exception);
        }

        public static void Debug(string message, [CallerFilePath]string sourceFilePath = "")
        {
            string className = Path.GetFileNameWithoutExtension(sourceFilePath);
            // Debug and Info entries reach the console only, since the file target starts at Warn.
            _Log.Debug(" " + className + ": " + message);
        }

        public static void Debug(string message, Exception exception, [CallerFilePath]string sourceFilePath = "")
        {
            string className = Path.GetFileNameWithoutExtension(sourceFilePath);
            _Log.Debug(" " + className + ": " + message, exception);
        }

        public static void Error(string message, [CallerFilePath]string sourceFilePath="")
        {
            string className = Path.GetFileNameWithoutExtension(sourceFilePath);
            // Error and Fatal entries pass the Warn threshold, so they are written to plog.txt as
            // well as the console.
            _Log.Error(" " + className + ": " + message);
        }

        public static void Error(string message, Exception exception, [CallerFilePath]string sourceFilePath="")
        {
            string className = Path.GetFileNameWithoutExtension(sourceFilePath);
            _Log.Error(" " + className + ": " + message, exception);
        }

        public static void Fatal(string message, [CallerFilePath]string sourceFilePath = "")
        {
            string className = Path.GetFileNameWithoutExtension(sourceFilePath);
            _Log.Fatal(" " + className + ": " + message);
        }

        public static void Fatal(string message, Exception exception, [CallerFilePath]string sourceFilePath = "")
        {
            string className = Path.GetFileNameWithoutExtension(sourceFilePath);
            _Log.Fatal(" " + className + ": " + message, exception);
        }
    }
}

/*
 * Implements ILog on NLog. The constructor builds a new NLog configuration with two targets: a
 * console target for Trace and above, and a rolling file target for Warn and above. The file
 * target writes plog.txt in a Log folder under ProLinkPath.ApplicationStoragePath. The constructor
 * installs this as NLog's global configuration, replacing any earlier one, and each ILog method
 * then writes one string at the matching NLog level.
 */
using System;
using NLog;
using PLog;
using ProLink.Core.Util;
using System.IO;
using NLog.Targets;
using NLog.Config;
namespace PLog
{
    internal enum LoggerLevel { Debug, Info, Warn, Error, Fatal }

    public class Logger:ILog
    {
        private const string PLOG = "Log";
        private string name { get; set; }
        /// <summary>
        /// Created by the field initializer before the constructor installs its configuration.
        /// Assigning NLog's Configuration reconfigures existing loggers, so this one follows the
        /// new rules.
        /// </summary>
        private NLog.ILogger logger = NLog.LogManager.GetCurrentClassLogger();
        public Logger(string name)
        {
            this.name = name;
            var config = new LoggingConfiguration();

            // Targets where to log to: File and Console
            var consoleTarget = new ConsoleTarget();
            config.AddTarget("console", consoleTarget);
            var consoleRule = new LoggingRule("*", LogLevel.Trace, consoleTarget);
            config.LoggingRules.Add(consoleRule);

            var fileTarget = new FileTarget();
            // Creating the folder can throw, for example without write access. The exception
            // leaves the constructor, and because LogManager builds its Logger in a static field
            // initializer, it surfaces there as a TypeInitializationException.
            string directory = Path.Combine(ProLinkPath.ApplicationStoragePath, PLOG);
            if (!Directory.Exists(directory))
            {
                Directory.CreateDirectory(directory);
            }
            
            fileTarget.FileName = Path.Combine(directory,"plog.txt");
            // plog.txt is archived once it passes ArchiveAboveSize, 1048576 bytes (1 MiB), into a
            // file numbered by date and sequence. Only the 20 newest archives are kept.
            fileTarget.ArchiveFileName = Path.Combine(directory,"plog.{#####}.txt");
            fileTarget.ArchiveAboveSize = 1048576;
            fileTarget.MaxArchiveFiles = 20;
            fileTarget.ArchiveNumbering = ArchiveNumberingMode.DateAndSequence;
            fileTarget.ConcurrentWrites = true;
            fileTarget.KeepFileOpen = true;

            config.AddTarget("file", fileTarget);
            // Warn is the file target's lowest level, so Debug and Info calls appear only on the
            // console.
            var fileRule = new LoggingRule("*", LogLevel.Warn, fileTarget);
            config.LoggingRules.Add(fileRule);
            NLog.LogManager.Configuration = config;
        }
        private void WriteToConsole(string level,string message)
        {
        }


        #region ILog Members
        public void Debug(string message)
        {
            // Each method prefixes its level name, and any extra text follows after one space.
            // Exceptions are flattened with ToString() rather than passed to NLog as exception
            // objects.
            this.logger.Debug("Debug:" + message);
        }

        public void Debug(string message, string subMessage)
        {
            this.logger.Debug("Debug:" + message + " " + subMessage);
        }

        public void Debug(string message, FileNotFoundException e)
        {
            this.logger.Debug("Debug:" + message + " " + e.ToString());
        }

         public void Debug(string message, Exception e)
        {
            this.logger.Debug("Debug:" + message + " " + e.ToString());
        }

        public void Info(string message)
        {
            this.logger.Info("Info:" + message);
        }

        public void Info(string message, Exception e)
        {
            this.logger.Info("Info:" + message + " " + e.ToString());
        }

        public void Warn(string message)
        {
            this.logger.Warn("Warn:" + message);
        }

        public void Warn(string message, string subMessage)
        {
            this.logger.Warn("Warn:" + message + " " + subMessage);
        }

        public void Warn(string message, Exception e)
        {
            this.logger.Warn("Warn:" + message + " " + e.ToString());
        }

        public void Error(string message)
        {
            this.logger.Error("Error:" + message);
        }
        public void Error(object message)
        {
            // A null message throws NullReferenceException here, since ToString() is called on it.
            this.logger.Error("Error:" + message.ToString());
        }
        public void Error(Exception e)
        {
            // There is no "Error:" prefix here: e.ToString() becomes the message format and
            // e.Message its one argument.
            this.logger.Error(e.ToString(), e.Message);
        }

        public void Error(string message, string subMessage)
        {
            this.logger.Error("Error:" + message + " " + subMessage);
        }

        public void Error(string message, FileNotFoundException e)
        {
            this.logger.Error("Error:" + message + " " + e.ToString());
        }

        public void Error(string message, Exception e)
        {
            this.logger.Error("Error:" + message + " " + e.ToString());
        }

        public void Fatal(string message)
        {
            this.logger.Fatal("Fatal:" + message);
        }

        public void Fatal(string message, Exception e)
        {
            this.logger.Fatal("Fatal:" + message + " " + e.ToString());
        }
        #endregion
    }
}

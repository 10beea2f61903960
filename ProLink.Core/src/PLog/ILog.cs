/*
 * A logging contract implemented by PLog's Logger. Every level takes a message alone or with an
 * Exception. Debug, Warn and Error also take a second string, Debug and Error take a
 * FileNotFoundException, and Error also accepts a bare object or a bare Exception.
 */
using System;
using System.IO;

namespace PLog
{
    public interface ILog
    {
        void Debug(string message);
        void Debug(string message, string subMessage);
        void Debug(string message, FileNotFoundException e);
        void Debug(string message, Exception e);
        void Info(string message);
        void Info(string message, Exception e);
        void Warn(string message);
        void Warn(string message, string subMessage);
        void Warn(string message, Exception e);
        void Error(string message);
        void Error(object message);
        void Error(Exception e);
        void Error(string message, string subMessage);
        void Error(string message, FileNotFoundException e);
        void Error(string message, Exception e);
        void Fatal(string message);
        void Fatal(string message, Exception e);
    }
}

/*
 * A logging contract with six levels. Info, Debug, Trace and Warn each take a plain message or a
 * format string with params arguments. Error and Fatal add overloads that also take an Exception.
 */
using System;

namespace ProLink.Core
{
	public interface ILoggingService
	{
		void Info (string message);
		void Info (string format, params object[] args);
		void Error (string message);
		void Error (string format, params object[] args);    
		void Error (Exception e, string message);
		void Error (Exception e, string format, params object[] args);
		void Fatal (string message);
		void Fatal (string format, params object[] args);
		void Fatal (Exception e, string message);
		void Fatal (Exception e, string format, params object[] args);
		void Debug (string message);
		void Debug (string format, params object[] args);
		void Trace (string message);
		void Trace (string format, params object[] args);
		void Warn (string message);
		void Warn (string format, params object[] args);
	}
}

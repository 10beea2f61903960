/*
 * Task manager contract for log sessions: tasks are added, started, scheduled, found by name, and
 * removed either by object or by name.
 */
using System;

namespace ProLink.Controls
{
      public interface ILogSessionTaskManager 
      {
          void StartTask(LogSessionTask task);

          LogSessionTask GetTask(String name);

          void ScheduleTask(LogSessionTask task);

          void RemoveTask(LogSessionTask task);

          void RemoveTask(String name);

          void AddTask(LogSessionTask task);
      }
}

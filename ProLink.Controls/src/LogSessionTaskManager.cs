/*
 * Keeps log session tasks in a dictionary keyed by task name, and every access takes a lock on
 * that dictionary so calls from several threads don't interleave; adding a task whose name is
 * already present replaces the earlier task.
 */
using System;
using System.Collections.Generic;

namespace ProLink.Controls
{
    /// <summary>
    /// The log session tasks by name (the session's Id).
    /// </summary>
    public class LogSessionTaskManager : ILogSessionTaskManager
    {
        private readonly Dictionary<string, LogSessionTask> _Tasks = new Dictionary<string, LogSessionTask>();

        public void AddTask(LogSessionTask task)
        {
            lock (_Tasks)
            {
                _Tasks[task.Name] = task;
            }
        }

        public LogSessionTask GetTask(String name)
        {
            lock (_Tasks)
            {
                LogSessionTask task;
                // A null name gives null instead of letting TryGetValue throw; an unknown name
                // also gives null.
                return name != null && _Tasks.TryGetValue(name, out task) ? task : null;
            }
        }

        public void StartTask(LogSessionTask task)
        {
            // The task is registered before it starts, so it can be found by name while it runs.
            AddTask(task);
            task.Start();
        }

        /// <summary>
        /// Keeps the task; its start triggers start it.
        /// </summary>
        public void ScheduleTask(LogSessionTask task)
        {
            AddTask(task);
        }

        public void RemoveTask(LogSessionTask task)
        {
            RemoveTask(task.Name);
        }

        public void RemoveTask(String name)
        {
            lock (_Tasks)
            {
                _Tasks.Remove(name);
            }
        }
    }
}

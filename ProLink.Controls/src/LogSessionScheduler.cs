/*
 * Polls the registered triggers from a timer thread. AddTrigger, RemoveTrigger and CheckTriggers
 * all lock the same list because they can run on different threads. Nothing fires until Start
 * creates the timer, and later Start calls keep the first timer.
 */
using System.Collections.Generic;
using System.Threading;
using NLog;

namespace ProLink.Controls
{
    /// <summary>
    /// Checks the registered triggers once a second; a trigger whose Check is true is taken off the
    /// list and executed (a time trigger stays true after its time, so it fires once).
    /// </summary>
    public class LogSessionScheduler
    {
        private static readonly Logger log = LogManager.GetCurrentClassLogger();
        private readonly List<Trigger> _Triggers = new List<Trigger>();
        private Timer _Timer;

        public void AddTrigger(Trigger trigger)
        {
            lock (_Triggers)
            {
                // Duplicates are ignored, so a trigger is checked once per tick however often it
                // is added.
                if (!_Triggers.Contains(trigger))
                    _Triggers.Add(trigger);
            }
        }

        public void RemoveTrigger(Trigger trigger)
        {
            lock (_Triggers)
            {
                _Triggers.Remove(trigger);
            }
        }

        public void Start()
        {
            // The first tick comes 1000 ms after Start. A slow tick can overlap the next one, but
            // removal under the lock lets only one tick take a trigger.
            if (_Timer == null)
                _Timer = new Timer(state => CheckTriggers(), null, 1000, 1000);
        }

        private void CheckTriggers()
        {
            List<Trigger> due = new List<Trigger>();
            lock (_Triggers)
            {
                foreach (Trigger trigger in _Triggers)
                {
                    if (trigger.Check())
                        due.Add(trigger);
                }
                // Removal is a second loop because changing the list inside the foreach would
                // break its enumerator.
                foreach (Trigger trigger in due)
                    _Triggers.Remove(trigger);
            }
            // Execution happens outside the lock, so a long trigger does not hold up AddTrigger or
            // RemoveTrigger on other threads.
            foreach (Trigger trigger in due)
            {
                try
                {
                    trigger.Execute();
                }
                catch (System.Exception ex)
                {
                    // A failing trigger is logged and not re-added, and the remaining due triggers
                    // still run.
                    log.Error("LogSessionScheduler: trigger " + trigger.Name + " failed", ex);
                }
            }
        }
    }
}

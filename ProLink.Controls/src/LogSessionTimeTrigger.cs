/*
 * A trigger that fires on a fixed time. Check reports true once local time reaches the scheduled
 * time, and the base Trigger's Execute then raises Signaled.
 */
using NLog;

namespace ProLink.Controls
{
    public class LogSessionTimeTrigger : Trigger
    {
        
        #region Constructors

        /// <summary>
        /// Without a name, the base constructor gives this trigger a new GUID string as its name.
        /// </summary>
        public LogSessionTimeTrigger(System.DateTime scheduledTime)
        {
            log.Debug("LogSessionTimeTrigger Constructor" + scheduledTime.ToString());
            this._scheduledTime = scheduledTime;
        }
        /// <summary>
        /// The name given here becomes the key under which TriggerCollection stores this trigger.
        /// </summary>
        public LogSessionTimeTrigger(string name, System.DateTime scheduledTime)
            : base(name)
        {
            log.Debug("LogSessionTimeTrigger Constructor" + scheduledTime.ToString());
            this._scheduledTime = scheduledTime;
        }

        #endregion

        #region Properties

        /// <summary>
        /// Specifies time when the event is to be raised.
        /// </summary>
        private readonly System.DateTime _scheduledTime;

        #endregion
        
        #region Methods
        Logger log = LogManager.GetCurrentClassLogger();
        /// <summary>
        /// The check compares against local time from DateTime.Now. With 10:00 scheduled, a call at
        /// 9:59 returns false, and every call from 10:00 on returns true.
        /// </summary>
        public override bool Check()
        {
            // if the scheduled time has passed return true
            if (System.DateTime.Now >= _scheduledTime)
            {
                return true;
            }
            else
            {
                log.Debug("LogSessionTimeTrigger Check completed" + System.DateTime.Now.ToString());
                return false;
            }
        }
        
        #endregion
        
    }
}

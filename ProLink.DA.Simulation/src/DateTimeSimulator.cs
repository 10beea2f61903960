/*
 * Simulates a clock value that starts at the time of construction. Once Initialize finds a data
 * item definition, a one-second System.Timers.Timer adds one second per tick. Write replaces the
 * value, and the clock keeps advancing from the new one.
 */
using System;
using NLog;
using NLog.Config;
using System.Timers;
using ProLink.Core;
using ProLink.Core.Configuration;
namespace ProLink.DA.Simulation 
{
    public class DateTimeSimulator : DataSimulatorBase, IDataSimulator
    {
        private Timer _Timer = null;
        private DateTime _CurrentValue = DateTime.Now;

        public DateTimeSimulator()
        {

        }

        public object Read()
        {
            return this._CurrentValue;
        }

        public bool Write(object value)
        {
            // Convert.ToDateTime parses strings with the current culture; an unparsable value
            // throws rather than returning false.
            DateTime currentValue = Convert.ToDateTime(value);

            this._CurrentValue = currentValue;

            return true;
        }

        public void OnDataChanged(string itemName, object value)
        {
            throw new NotImplementedException();
        }

        public void Initialize()
        {
            InitializeDataItem();
            if (_DataItemDefinition == null) return;
            _Timer = new Timer(1000);
            // Elapsed is raised on a thread-pool thread, so _CurrentValue changes concurrently
            // with Read and Write.
            _Timer.Elapsed +=new ElapsedEventHandler(timer_Elapsed);
            _Timer.Start();
        }

        private void timer_Elapsed(object sender, ElapsedEventArgs e)
        {
            _CurrentValue = _CurrentValue.AddSeconds(1);
        }

        public object GetValue()
        {
            return Read();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (_DataItemDefinition != null)
                {
                    _DataItemDefinition.Dispose();
                    _DataItemDefinition = null;
                }

                if (_Timer != null)
                {
                    // Removing a new delegate instance works because delegates compare equal by
                    // target and method.
                    _Timer.Elapsed -= new ElapsedEventHandler(timer_Elapsed);
                    _Timer.Stop();
                    _Timer.Dispose();
                    _Timer = null;
                }
            }
            base.Dispose(disposing);
        }
    }
}

using System;
using ProLink.Core;
using NLog;
#pragma warning disable

namespace ProLink.DA.Simulation
{
    /// <summary>
    /// Accumulates the values reported through data changes into a totalizer inventory value
    /// </summary>
    public class TotalizerValueSimulator : DataSimulatorBase, IDataSimulator
    {
        private float _CurrentValue;
         /// <summary>
        /// Constructor
        /// </summary>
        public TotalizerValueSimulator()
        {
            
        }       

        /// <summary>
        /// Return current inventory value
        /// </summary>
        /// <returns>CurrentValue</returns>
        public object Read()
        {
            return _CurrentValue;
        }

        /// <summary>
        /// Read-only simulator, so writing to it is unsupported.
        /// </summary>
        /// <param name="value">New value to be written.</param>
        public bool Write(object value)
        {
            return false;    
        }

        public object GetValue()
        {
            return _CurrentValue;
        }

        /// <summary>
        /// handle when any item used by this simulator changes.
        /// </summary>
        /// <param name="itemName"></param>
        /// <param name="value"></param>
        public void OnDataChanged(string itemName, object value)
        {         
            try
            {
                // Each reported change is added to the running total, and the total is never reset
                // here. A value that cannot be converted is logged and skipped, leaving the total
                // unchanged.
                _CurrentValue += Convert.ToSingle(value);
            
            }
            catch (Exception e)
            {

                log.Error("Exception Captured", e);
            }
        }
        /// <summary>
        /// Perform simulation startup operations.
        /// </summary>
        public void Initialize()
        {
            InitializeDataItem();
        }

        private static readonly Logger log = LogManager.GetCurrentClassLogger();
    }
}

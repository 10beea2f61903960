/*
 * Presents two float items of the simulation data source, a flow calibration factor and a flow
 * temperature coefficient, as one 10-character string. Read formats the factor with four decimals
 * and the coefficient with two. It puts the first 6 and 4 characters of those texts side by side
 * in the shared FCFValue buffer. Write splits an incoming string at position 6 and writes each
 * part back to its item as text. Initialize feeds the configured simulation data through Write.
 */
using System;
using System.Text;

using ProLink.Core;
using ProLink.Core.Configuration;
using NLog;

namespace ProLink.DA.Simulation
{
    public class FCFVariableSimulator : DataSimulatorBase, IDataSimulator
    {
        private static readonly NLog.Logger log = NLog.LogManager.GetCurrentClassLogger();
        /// <summary>
        /// Each successful Read overwrites all 10 positions before building the string, so no
        /// characters from an earlier call remain.
        /// </summary>
        private readonly char[] FCFValue = new char[10];

        public FCFVariableSimulator()
            : base()
        {

        }


        public void Initialize()
        {
            try
            {
                InitializeDataItem();
                if (_DataItemDefinition == null)
                {
                    return;
                }
                Write(this.Definition.SimulationData);
            }
            catch (Exception ex)
            {
                log.Error("exception captured in FCFVariableSimulator: Initialize():: " + ex.Message);
            }
        }

        public object Read()
        {
            try
            { 
                ItemCollection items = new ItemCollection();                

                items.Add(new Item("AltusCompatibleFlowCalFactor"));
                items.Add(new Item("AltusCompatibleFlowTempCoeff"));

                DiagnosticInfoCollection diags;
                ItemValueResultCollection itemvalues;
                OperationContext context = new OperationContext();
                
                _SimulationDataSource.Read(context, items, out itemvalues, out diags);

                // Example: a factor of 1.5 formats as "1.5000" and a coefficient of 4.44 as
                // "4.44", giving "1.50004.44".
                string calFactor = string.Format("{0:0.0000}", Convert.ToSingle(itemvalues[0].Value));
                string tempCoefficient = string.Format("{0:0.00}", Convert.ToSingle(itemvalues[1].Value));

                // The "0.0000" format always yields at least 6 characters, and "0.00" at least 4,
                // so these loops never run short. Longer text is cut, e.g. 12.3456 becomes
                // "12.345".
                for (int i = 0; i < 6; i++)
                {
                    FCFValue[i] = calFactor[i];
                }

                int j = 0;
                for (int i = 6; i < 10; i++)
                {
                    FCFValue[i] = tempCoefficient[j++];
                }

                return new string(FCFValue);
            }
            catch (Exception ex)
            {
                log.Error(ex);
            }
            // Any exception makes Read return the int 0 instead of a string.
            return 0;
        }

        public bool Write(object value)
        {
            try
            {               
                // Positions past the input length stay 0. More than 11 characters, or a character
                // above 255, throws; the exception is logged and false is returned.
                byte[] len = new byte[11];
                string data = value.ToString();

                for (int i = 0; i <= data.Length - 1; i++)
                {
                    len[i] = Convert.ToByte(data[i]);
                }

                // The seventh byte stays 0, so the decoded factor text ends with a NUL character,
                // which is written along with it.
                byte[] originalCalFactor = new byte[7];
                for (int i = 0; i < 6; i++)
                {
                    originalCalFactor[i] = len[i];
                }
                originalCalFactor[6] = 0;
                string calFactr = Encoding.UTF8.GetString(originalCalFactor);

                ItemResult node;
                DiagnosticInfo diag;
                OperationContext context = new OperationContext();
                // When the factor write fails, the coefficient is not written and false is
                // returned; the factor item keeps whatever that write left.
                if (!StatusCode.IsGood(_SimulationDataSource.Write(context, new ItemValue("AltusCompatibleFlowCalFactor", calFactr), out node, out diag)))
                {
                    return false;
                }

                byte[] originalFlowTempCoeff = new byte[5];
                for (int i = 0; i < 4; i++)
                {
                    originalFlowTempCoeff[i] = len[i + 6];
                }
                originalFlowTempCoeff[4] = 0;
                string tempCoeff = Encoding.UTF8.GetString(originalFlowTempCoeff);

                // Input of 6 characters or fewer leaves the coefficient bytes all zero, so "0" is
                // written. Example: "1.5000" writes the factor "1.5000" and the coefficient "0".
                if (string.IsNullOrWhiteSpace(tempCoeff.Trim('\0')))
                {
                    tempCoeff = "0";
                }

                if (!StatusCode.IsGood(_SimulationDataSource.Write(new OperationContext(), new ItemValue("AltusCompatibleFlowTempCoeff", tempCoeff), out node, out diag)))
                {
                    return false;
                }

                return true;
            }
            catch (Exception ex)
            {
                log.Error(ex);
            }
            return false;
        }


        public object GetValue()
        {
            return Read();
        }

        public void OnDataChanged(string itemName, object value)
        {
            throw new NotImplementedException();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {

                base.Dispose(disposing);
            }
        }
    }
}

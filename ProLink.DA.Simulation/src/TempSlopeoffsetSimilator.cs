/*
 * Presents two float items, a temperature calibration slope and offset, as one 14-character
 * string. The string holds 7 characters of the slope, a literal 'T', then 6 characters of the
 * offset. Read builds that string in the shared FCFValue buffer, dropping a leading zero from the
 * offset. Write cuts characters 0–6 and 8–13 out of the incoming string, skips position 7, and
 * writes each part to its item as text. Initialize feeds the configured simulation data through
 * Write.
 */
using System;
using System.Text;

using ProLink.Core;
using ProLink.Core.Configuration;
using NLog;

namespace ProLink.DA.Simulation
{
    public class TempSlopeoffsetSimilator : DataSimulatorBase, IDataSimulator
    {
        private static readonly NLog.Logger log = NLog.LogManager.GetCurrentClassLogger();
        private readonly char[] FCFValue = new char[14];

        public TempSlopeoffsetSimilator()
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
                log.Error(ex);
            }
        }

        public object Read()
        {
            try
            {
                ItemCollection items = new ItemCollection();

                items.Add(new Item("AltusCompatibleTempCalSlope"));
                items.Add(new Item("AltusCompatibleTempCalOffset"));

                DiagnosticInfoCollection diags;
                ItemValueResultCollection itemvalues;
                OperationContext context = new OperationContext();

                _SimulationDataSource.Read(context, items, out itemvalues, out diags);

                // Example: slope 1.0 gives "1.00000" and offset 0.5 gives "0.5000". The buffer
                // first holds "1.00000T0.5000", and after the leading-zero step it returns
                // "1.00000T.50000".
                string tempSlope = string.Format("{0:0.00000}", Convert.ToSingle(itemvalues[0].Value));
                string tempOffset = string.Format("{0:0.0000}", Convert.ToSingle(itemvalues[1].Value));

                // The "0.00000" format yields at least 7 characters, so this loop never runs
                // short; a larger slope is cut, e.g. 12.34567 becomes "12.3456".
                for (int i = 0; i < 7; i++)
                {
                    FCFValue[i] = tempSlope[i];
                }

                FCFValue[7] = 'T';

                int j = 0;
                if (tempOffset == "0.0000")
                {
                    tempOffset = "0.00000";
                }
                // The "0.0000" format yields at least 6 characters. A negative offset keeps its
                // sign first, e.g. "-0.500", so the leading-zero step below does not apply to it.
                for (int i = 8; i < 14; i++)
                {
                    FCFValue[i] = tempOffset[j++];
                }

                // A leading "0" of the offset is dropped and the rest shifted left, padded with "0".
                // For example, "0.5000" is shown as ".50000".
                if (FCFValue[8] == '0')
                {
                    for (int i = 8; i < 14; i++)
                    {
                        FCFValue[i] = (i - 7 < tempOffset.Length) ? tempOffset[i - 7] : '0';
                    }
                }

                string resultValue = new string(FCFValue);

                return resultValue.Trim('\0');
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
                byte[] len = new byte[14];
                string data = value.ToString();

                // Exactly 14 characters are read. Shorter input, or a character above 255, throws;
                // the exception is logged and false is returned.
                for (int i = 0; i <= 13; i++)
                {
                    len[i] = Convert.ToByte(data[i]);
                }

                byte[] originalSlope = new byte[7];
                for (int i = 0; i < 7; i++)
                {
                    originalSlope[i] = len[i];
                }
                string calSlope = Encoding.UTF8.GetString(originalSlope);

                ItemResult node;
                DiagnosticInfo diag;
                OperationContext context = new OperationContext();
                // When the slope write fails, the offset is not written and false is returned.
                if (!StatusCode.IsGood(_SimulationDataSource.Write(context, new ItemValue("AltusCompatibleTempCalSlope", calSlope), out node, out diag)))
                {
                    return false;
                }

                byte[] originalOffset = new byte[6];

                for (int i = 0; i < 6; i++)
                {
                    // Position 7, the separator, is skipped; the offset text is written as given,
                    // e.g. ".50000".
                    originalOffset[i] = len[i + 8];
                }
                string calOffset = Encoding.UTF8.GetString(originalOffset);

                // Since 14 characters are required, this applies only when the offset part is
                // blank or made of NUL characters; "0" is written instead.
                if (string.IsNullOrWhiteSpace(calOffset.Trim('\0')))
                {
                    calOffset = "0";
                }

                if (!StatusCode.IsGood(_SimulationDataSource.Write(new OperationContext(), new ItemValue("AltusCompatibleTempCalOffset", calOffset), out node, out diag)))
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

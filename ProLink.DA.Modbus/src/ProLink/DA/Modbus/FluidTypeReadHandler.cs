using System;
using ProLink.Core;

namespace ProLink.DA.Modbus
{
    /// <summary>
    /// Class that reads FluidType Params.
    /// </summary>
    public class FluidTypeReadHandler : ReadHandler
    {
        /// <summary>
        /// Construcor for class. 
        /// </summary>
        /// <param name="dataSource">IModbusDataSource</param>
        public FluidTypeReadHandler(IModbusDataSource dataSource)
            : base(dataSource)
        {
            
        }
        /// <summary>
        /// Function to read FluidType Params.
        /// </summary>
        public override StatusCode Read(OperationContext context, ItemCollection itemsToRead, out ItemValueResultCollection values, out DiagnosticInfoCollection diagnosticInfoCollection)
        {
            ItemCollection tempItems = new ItemCollection();
            ItemValueResultCollection tempResultCollection = null;
            DiagnosticInfoCollection tempDiagnosticInfoCollection = null;
            StatusCode tempStatusCode;

            values = new ItemValueResultCollection();
            diagnosticInfoCollection = new DiagnosticInfoCollection();

            // Only the first requested item is answered, and exactly one result is returned.
            ItemValueResult result = new ItemValueResult(itemsToRead[0].Name);

            tempItems.Add(new Item("OutputType"));
            // The status of the OutputType read is returned unchanged.
            tempStatusCode = base.Read(context, tempItems, out tempResultCollection, out tempDiagnosticInfoCollection);


            //convert back the actual value to the support item:
            if (tempResultCollection[0].Value != null)
            {
                // This maps OutputType to the value returned. Codes 0 through 6 become 1, 3, 0, 3,
                // 0, 2 and 4; so 1 and 3 both give 3, and 2 and 4 both give 0.
                switch (System.Convert.ToInt16(tempResultCollection[0].Value))
                {
                        //convert 4-20mA Mass Flow to no meaningful
                    case 0:
                        result.Value = 1;
                        break;
                        //convert 4-20mA Volume Flow to g/cm3
                    case 1:
                        result.Value = 3;
                        break;
                        //convert 4-20mA Density to USBPG
                    case 2:
                        result.Value = 0;
                        break;
                        //convert 4-20mA Temp to g/cm3
                    case 3:
                        result.Value = 3;
                        break;
                        //convert 4-20mA Event to USBPG
                    case 4:
                        result.Value = 0;
                        break;
                        //convert Event to 1/s
                    case 5:
                        result.Value = 2;
                        break;
                        //keep 4-20mA Drive to Drive %
                    case 6:
                        result.Value = 4;
                        break;
                }
            }

            values.Add(result);

            return tempStatusCode;
        }
    }
}

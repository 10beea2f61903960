using ProLink.Core;
using ProLink.Core.Client;
using System;


namespace ProLink.DeviceUI
{
    /// <summary>
    /// HartPrinterOperation being used for 5800/5700 both
    /// </summary>
    public class HartPrinterOperation :
        OperationBase
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="HartPrinterOperation"/> class.
        /// </summary>
        /// <param name="deviceDataConfiguration">The device data configuration.</param>
        public HartPrinterOperation(ProLink.Core.Client.IDeviceWidget deviceDataConfiguration)
            : base(deviceDataConfiguration)
        {
        }



        /// <summary>
        /// Executes this instance.
        /// </summary>
        public override bool Execute()
        {
            // Only pending screen values are in this collection. Without a StartNumberBOLHART
            // value, nothing is written and Execute returns true.
            ItemValueCollection myitemValueCollection = _DeviceWidget.GetHotItemsBySource("Screen");
            if (myitemValueCollection.Contains("StartNumberBOLHART"))
            {
                //1. get the StartNumber from the somewhere: HOT has this value
                if(myitemValueCollection["StartNumberBOLHART"].Value != null)
                {
                    int StartNumberOfBOLValue = 0;
                    // A value that does not parse leaves 0, so both halves are written as 0.
                    int.TryParse(myitemValueCollection["StartNumberBOLHART"].Value.ToString(), out StartNumberOfBOLValue);

                    long pointOUT = 0;

                    //Convert into Int32 then to  2 of uint16 (_HiWord and _LoWord)

                    pointOUT = (int)(StartNumberOfBOLValue >> 16) & 0xffff;
                    // This is the inverse of the mediator's join. For example, 131077 splits into
                    // hi 2 and lo 5.
                    long valueToWrite = (int)(StartNumberOfBOLValue) & 0xffff;

                    //writes into 2 uint16: StartNumber_HiWord and StartNumber_LoWord
                    ItemValueCollection itemValues = new ItemValueCollection();
                    ItemValue itemVal = new ItemValue();
                    itemVal.Name = "StartNumber_LoWord";
                    itemVal.Value = valueToWrite;
                    itemValues.Add(itemVal);

                    itemVal = new ItemValue();
                    itemVal.Name = "StartNumber_HiWord";
                    itemVal.Value = pointOUT;
                    itemValues.Add(itemVal);

                    //write it to the transmiter
                    ItemResultCollection itemResultCollection = null;
                    DiagnosticInfoCollection infoCollection = null;


                    // Both halves go to the device in one write call.
                    StatusCode status = Device.Write(new OperationContext(),
                        itemValues, out itemResultCollection,
                        out infoCollection);

                    return StatusCode.IsGood(status);    
                }      
            }

            // A failed write returns false, but returning true here covers the case where no write
            // is attempted.
            return true;    //the original code always return true.
        }
    }
}

/*
 * Keeps a printer settings screen in step with the device. Whenever the printer type code arrives,
 * whether from a device read or a user edit, the chars-per-second and buffer-size items are
 * enabled for type 3 and disabled for any other code. After every read it also fetches the two
 * 16-bit start-number words from the device and combines them into the single StartNumberBOLHART
 * widget item, so the screen shows one number that the device holds as two words.
 */
using ProLink.Core;
using ProLink.Core.Client;
using ProLink.Core.UI;

namespace ProLink.DeviceUI
{
    /// <summary>
    /// HartPrinterMediator class for both 5700 and 5800
    /// </summary>
    public class HartPrinterMediator :
    WidgetMediatorBase
    {       
        /// <summary>
        /// Initializes a new instance of the <see cref="HartPrinterMediator"/> class.
        /// </summary>
        /// <param name="name">The user friendly name of the mediator implementation.</param>
        /// <param name="dataConfiguration">The device data configuration.</param>
        /// <param name="widgetDefinition">The user interface definition.</param>
        public HartPrinterMediator(string name,
                                   IDeviceWidget dataConfiguration,
                                   WidgetDefinition widgetDefinition)
            : base(name, dataConfiguration, widgetDefinition)
        {
        }


        /// <summary>
        /// Runs after each batch read, once the base handler is done. The printer-type check
        /// applies only when the batch contains PrinterTypeCode, but the start-number read below
        /// happens on every call, as a separate synchronous device read.
        /// </summary>
        public override void AfterReadItems(object source, ResultValueItemsEventArgs eventArgs)
        {
            base.AfterReadItems(source, eventArgs);

            if(eventArgs.ItemValueResultCollection.Contains("PrinterTypeCode"))
            {
                ItemValue itemValuePrinterTypeCode = eventArgs.ItemValueResultCollection["PrinterTypeCode"];

                if(itemValuePrinterTypeCode != null && itemValuePrinterTypeCode.Value != null)
                {
                    int printerTypeCode = 0;
                    // A value that does not parse leaves the code at 0, which disables both items.
                    int.TryParse(itemValuePrinterTypeCode.Value.ToString(), out printerTypeCode);

                    // 3: Burst
                    bool enable = (printerTypeCode == 3);

                    EnableControl("PrinterCharsPerSecond", enable);
                    EnableControl("PrinterBufferSize", enable);
                }
            }

            //get the readonly value: StartNumberBOLHART
            ItemCollection itemCollection = new ItemCollection();
            // Both halves are requested in the same Device.Read call.
            Core.Item item = new Core.Item();
            item.Name = "StartNumber_HiWord";
            itemCollection.Add(item);

            item = new Core.Item();
            item.Name = "StartNumber_LoWord";
            itemCollection.Add(item);

            ItemValueResultCollection results = null;
            DiagnosticInfoCollection diag = null;

            // If the read fails, or either word is missing or null, StartNumberBOLHART keeps its
            // previous value.
            if (StatusCode.IsGood(Device.Read(new OperationContext(), itemCollection, out results, out diag)))
            {
                if(results.Contains("StartNumber_LoWord"))
                {
                    if (results.Contains("StartNumber_HiWord"))
                    {
                        if (results["StartNumber_LoWord"].Value != null && results["StartNumber_HiWord"].Value != null)
                        {
                            //1. parse it and then do the convert
                            int valueLowWordint = 0;
                            int valueHiWordint = 0;

                            int.TryParse(results["StartNumber_LoWord"].Value.ToString(), out valueLowWordint);
                            int.TryParse(results["StartNumber_HiWord"].Value.ToString(), out valueHiWordint);

                            // The high word is shifted up 16 bits and the low word is masked to 16
                            // bits. A high word of 1 and a low word of 2 give 65538, and a low
                            // value of 70000 would contribute only 4464.
                            long StartNumberOfBOL = (long)((valueHiWordint << 16) | (valueLowWordint & 0xffff));
                            //set the value to startNumberBOLHART
                            DataItem item1 = _DeviceWidget.GetItem("StartNumberBOLHART");
                            if (item1 != null)
                            {
                                //convert into long
                                item1.SetValue((object)StartNumberOfBOL);
                            }
                        }
                    }
                }
            }


        }

        public override void UserValueChanged(object sender, DataItemEventArgs eventArgs)
        {
            base.UserValueChanged(sender, eventArgs);

            // Mirrors the enabling rule in AfterReadItems for edits the user makes on screen, so
            // the two copies of the rule must be changed together.
            if (eventArgs.Item.Name == "PrinterTypeCode" && eventArgs.Item.Value != null)
            {
                int printerTypeCode = 0;
                int.TryParse(eventArgs.Item.Value.ToString(), out printerTypeCode);

                // 3: Burst
                bool enable = (printerTypeCode == 3);

                EnableControl("PrinterCharsPerSecond", enable);
                EnableControl("PrinterBufferSize", enable);
            }
        }

        /// <summary>
        /// Does nothing when the widget has no item of that name.
        /// </summary>
        private void EnableControl(string itemName, bool enable)
        {
            DataItem item = _DeviceWidget.GetItem(itemName);
            if (item != null)
            {
                item.Enabled = enable;
            }
        }
    }
}

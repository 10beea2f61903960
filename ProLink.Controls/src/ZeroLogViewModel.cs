/*
 * Reads up to twenty zero log records from the device on a worker thread and hands them to the
 * view. Each record is fetched by writing its slot number to the device's ZeroLogIndex item and
 * then reading nine items in one buffered request. The resulting strings become ZeroLog rows in a
 * list that the view binds once loading ends. The looping flag is true while a load runs, and the
 * view uses it to skip reloads triggered in the meantime.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Collections.ObjectModel;

using ProLink.Core;
using ProLink.Core.Client;
using System.Windows;
using ProLink.MessageBox;
using System.Threading;
using System.Windows.Threading;

namespace ProLink.Controls
{
    class ZeroLogViewModel
    {
        /// <summary>
        /// Exposes the backing list instance itself, which the view binds as the grid's items
        /// source.
        /// </summary>
        public List<ZeroLog> lstZerLog
        {
            get { return lstZeroLogProperty; }
            set { lstZeroLogProperty = value; }
        }

        readonly ZeroLogView View;
        string openBracket = "(";
        string closeBracket = ")";

        public ClientNDDADevice Device;
        /// <summary>
        /// Set at the start of LoadZeroLog and cleared after the view is updated; the view reads it
        /// to skip reloads.
        /// </summary>
        public bool looping = false;
        private List<ZeroLog> lstZeroLogProperty = new List<ZeroLog>();

        /// <summary>
        /// Create Instance of zero log
        /// </summary>
        /// <param name="NDDADevice"></param>
        /// <param name="LogView"></param>
        public ZeroLogViewModel(ClientNDDADevice NDDADevice,ZeroLogView LogView)
        {
            this.Device = NDDADevice;
            this.View = LogView;
        }

        /// <summary>
        /// Loads the collection in another thread.
        /// </summary>
        public void LoadCollection()
        {
            // Each call starts a new foreground thread running LoadZeroLog, and the caller does
            // not wait for it.
            Thread invokerThread;
            invokerThread = new Thread(this.LoadZeroLog);
            invokerThread.Start();
        }
        

        /// <summary>
        /// Load ZeroLogItems to the Collection
        /// </summary>
        private void LoadZeroLog()
        {
            this.looping = true;

            if (this.lstZeroLogProperty != null)
            {
                this.lstZeroLogProperty.Clear();
            }

            ProLink.Core.ItemCollection zeroLog = new ItemCollection();

            // The order must match the array positions that the ZeroLog constructor expects.
            string[] itemCollection = {  "ZeroLogIndex", 
                                         "ZeroLogAutoZeroValue", 
                                         "ZeroLogAutoZeroTime", 
                                         "ZeroLogMaxTemperature", 
                                         "ZeroLogMinTemperature",
                                         "ZeroLogMaxDensity", 
                                         "ZeroLogMinDensity", 
                                         "ZeroLogMaxDriveGain",
                                         "ZeroLogMinDriveGain"};

            foreach (string Item in itemCollection)
            {
                zeroLog.Add(new ProLink.Core.Item(Item));
            }


            // Slots 0 through 19, twenty in all. A slot whose index write or read fails is skipped
            // and adds no row.
            for (UInt16 uiCount = 0; uiCount <= 19; uiCount++)
            {
                if (StatusCode.IsGood(this.Device.Write("ZeroLogIndex", uiCount)))
                {

                    ItemValueResultCollection itemValueResult = new ItemValueResultCollection();
                    DiagnosticInfoCollection diagnosticInfo = null;



                    if (zeroLog != null && StatusCode.IsGood(this.Device.Read(new OperationContext(IOPriority.Buffered), zeroLog, out itemValueResult, out diagnosticInfo)))
                    {
                        // At least nine results are needed. They are taken by position, so result
                        // i belongs to itemCollection[i], and null values become empty strings.
                        if (itemValueResult != null && itemValueResult.Count > 8)
                        {
                            string[] zeroStr = new string[9];

                            if (zeroStr != null && zeroStr.Length > 8)
                            {
                                for (int i = 0; i <= 8; i++)
                                {
                                    zeroStr[i] = (itemValueResult[i].Value != null) ? itemValueResult[i].Value.ToString() : string.Empty;
                                }

                                // This local shares the field's name, and this. selects the field
                                // list it is added to.
                                ZeroLog lstZeroLogProperty = new ZeroLog(zeroStr);
                                if (this.lstZeroLogProperty != null)
                                {
                                    this.lstZeroLogProperty.Add(lstZeroLogProperty);
                                }
                            }
                        }
                    }
                }
            }

            if(this.View !=null)
            {
                // looping stays true until UpdatedataSource returns, which waits for the UI thread
                // to bind the list.
                this.View.UpdatedataSource();
                this.looping = false;
            }
        }
        

        /// <summary>
        /// Attaches the unit string.
        /// </summary>
        /// <param name="item">The item.</param>
        /// <param name="fixedUnit">The fixed unit (optional).</param>
        /// <returns>Formatted string.</returns>
        public string AttachUnitString(string item, string fixedUnit)
        {
            if (this.Device != null && this.Device.Context != null)
            {
                string sUnits = string.Empty;
                // A non-blank fixedUnit is a resource key used as given; otherwise the device's
                // unit for the item is looked up. For example, ZeroLogMaxDriveGain with PERCENTAGE
                // gives the localized name, a line break, then the localized percentage text in
                // parentheses. A blank unit gives the name alone.
                if (!string.IsNullOrWhiteSpace(fixedUnit))
                {
                    sUnits = this.Device.Context.ResourceProvider.GetString(fixedUnit);
                }
                else
                {
                        sUnits = this.Device.Context.ResourceProvider.GetString(this.Device.GetPrintItemUnit(item));
                }

                StringBuilder sItemString = new StringBuilder();
                sItemString.Append(this.Device.Context.ResourceProvider.GetString(item));
                if (!string.IsNullOrWhiteSpace(sUnits))
                {
                    sItemString.Append("\n");
                    sItemString.Append(this.openBracket);
                    sItemString.Append(sUnits);
                    sItemString.Append(this.closeBracket);
                }
                
                return sItemString.ToString();
            }

            // Without a device or a context the header text is empty.
            return string.Empty;
        }
    }
}

/*
 * Shows a printer-selection window for a device. The installed printers fill a sorted combo box
 * with the default printer preselected, and choosing a printer runs a WMI query that fills in its
 * status, driver, comment and port. Labels come from the device's resource provider, and the
 * menu-path group is shown only for vendor code 38. The Properties button passes the chosen
 * printer's DEVMODE to the native DocumentProperties sheet. The result is left in the public
 * _dialogResult and the static _menupathDisable fields, which OK and Cancel set just before
 * closing.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Runtime.InteropServices;
using System.Drawing.Printing;
using System.Runtime.ConstrainedExecution;
using System.Security.Permissions;
using System.Windows.Interop;
using System.Drawing;
using System.Management;
using Microsoft.Win32;
using System.Data;
using ProLink.Core.Client;
using NLog;
using System.Windows.Media;

namespace ProLink.Controls
{
    /// <summary>
    /// Interaction logic for CustomPrintDialog.xaml
    /// </summary>
    public partial class CustomPrintDialog : Window
    {
        private static readonly Logger log = LogManager.GetCurrentClassLogger();
        /// <summary>
        /// Set to OK or Cancel by the two buttons just before Close; if the window is closed any
        /// other way, it keeps its default, DialogResult.None.
        /// </summary>
        public System.Windows.Forms.DialogResult _dialogResult;
        /// <summary>
        /// Static, so every instance shares it and it outlives the dialog; the check handlers set
        /// it on each toggle, OK then overwrites it from menuPathDisable.IsChecked, and Cancel
        /// leaves the last toggled value.
        /// </summary>
        public static bool _menupathDisable = false;

        /// <summary>
        /// Builds the controls, fills the printer list and defaults, then sets the height and the
        /// localized labels; device must not be null, since its Identity and Context are read
        /// directly.
        /// </summary>
        public CustomPrintDialog(ClientNDDADevice device)
        {
            InitializeComponent();
            PrintComponentsInitialize();
            Loaded += new RoutedEventHandler(CustomPrintOption_Loaded);

            // Only VendorCode 38 keeps the menu-path group and a height of 500; every other vendor
            // collapses the group and gets a height of 395.
            if (device.Identity.VendorCode != 38)
            {
                MenuPath.Visibility = Visibility.Collapsed;
                this.Height = 395;
            }
            else
            {
                MenuPath.Visibility = System.Windows.Visibility.Visible;
                this.Height = 500;
            }

            ApplyLabels(device);
        }



        /// <summary>
        /// Puts the range, copies and collate controls into their starting state: all pages, one
        /// copy, collate off, copies and selection disabled. Any exception is logged and swallowed,
        /// so the dialog can open with only part of this state set.
        /// </summary>
        public void PrintComponentsInitialize()
        {
            try
            {
                PrinterSettings myPrinter = new PrinterSettings();
                PrintDialog printDlg = new PrintDialog();
                printDlg.PageRangeSelection = PageRangeSelection.AllPages;

                // InstalledPrinters yields names as strings, so the default printer's name from a
                // fresh PrinterSettings matches an item directly; the sort added next has an empty
                // property name, which orders the strings themselves ascending.
                printerNames.ItemsSource = PrinterSettings.InstalledPrinters;
                printerNames.SelectedItem = myPrinter.PrinterName;
                //Sort the printer combo box
                printerNames.Items.SortDescriptions.Add(new System.ComponentModel.SortDescription("", System.ComponentModel.ListSortDirection.Ascending));
                NumofcopiesBox.IsEnabled = false;
                myPrinter.Collate = false;
                collateBox.IsChecked = false;
                Colate.IsEnabled = false;
                AllPages.IsChecked = true;
                Pages.IsChecked = false;
                Selection.IsChecked = false;
                numofPages.Value = 1;
                myPrinter.Copies = 1;
                selectionArea.IsEnabled = false;
            }

            catch (Exception ex)
            {
                log.Error("CustomPrintDialog :: PrintComponentsInitialize() : Exception occured while initializing the Print Components" + ex.Message);
            }
        }

        /// <summary>
        /// Every caption, including the title and both buttons, is the string the device's resource
        /// provider returns for the given key.
        /// </summary>
        private void ApplyLabels(ClientNDDADevice device)
        {
            Title = device.Context.ResourceProvider.GetString("PrintMenu");
            groupBox1.Header = device.Context.ResourceProvider.GetString("Printer");
            NameCntrol.Text = device.Context.ResourceProvider.GetString("Nametext");
            Properties.Content = device.Context.ResourceProvider.GetString("propertiesText");
            statusText.Text = device.Context.ResourceProvider.GetString("statusText");
            typeText.Text = device.Context.ResourceProvider.GetString("typeText");
            locationText.Text = device.Context.ResourceProvider.GetString("whereText");
            PrintRange.Header = device.Context.ResourceProvider.GetString("printRangeText");
            Copies.Header = device.Context.ResourceProvider.GetString("copiesText");
            AllPages.Content = device.Context.ResourceProvider.GetString("allpagesText");
            Pages.Content = device.Context.ResourceProvider.GetString("pagesText");
            fromText.Text = device.Context.ResourceProvider.GetString("fromText");
            toText.Text = device.Context.ResourceProvider.GetString("toText");
            Selection.Content = device.Context.ResourceProvider.GetString("selectionText");
            copiesNumber.Text = device.Context.ResourceProvider.GetString("numbercopiesText");
            Colate.Text = device.Context.ResourceProvider.GetString("collateText");
            MenuPath.Header = device.Context.ResourceProvider.GetString("menuText");
            menuDisable.Text = device.Context.ResourceProvider.GetString("disablePathText");
            menuPathDisableText.Text = device.Context.ResourceProvider.GetString("menuPathDisableText");
            OKbutton.Content = device.Context.ResourceProvider.GetString("ok");
            cancelButton.Content = device.Context.ResourceProvider.GetString("Cancel");
        }

        /// <summary>
        /// Runs once the window has loaded and shows the collate-off image to match the unchecked
        /// collate box; FindResource throws on a missing key, which is logged.
        /// </summary>
        private void CustomPrintOption_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                ImgCollate.Source = System.Windows.Application.Current.FindResource("CollateOff") as ImageSource;
            }
            catch(Exception ex)
            {
                log.Error("Exception occured while loading resource", ex);
            }
        }

        /// <summary>
        /// The From value counts only if it parses as a short of zero or more, so an empty box,
        /// letters or 40000 are ignored.
        /// </summary>
        private void fromBox_TextChanged(object sender, RoutedEventArgs e)
        {
            string fromNumber = fromBox.Text;
            PrinterSettings printerSettings = new PrinterSettings();
            short fromPage;

            if (fromNumber != null && short.TryParse(fromNumber, out fromPage) && fromPage >= 0)
            {
                printerSettings.FromPage = fromPage;
            }
        }

        /// <summary>
        /// Same rule as fromBox_TextChanged: only a non-negative short is taken.
        /// </summary>
        private void ToBox_TextChanged(object sender, RoutedEventArgs e)
        {
            string toNumber = toBox.Text;
            var printerSettings = new PrinterSettings();
            short toPage;

            if (short.TryParse(toNumber, out toPage) && toPage >= 0)
            {
                printerSettings.ToPage = toPage;
            }
        }

        [DllImport("kernel32.dll")]
        static extern IntPtr GlobalLock(IntPtr hMem);
        [DllImport("kernel32.dll")]
        static extern bool GlobalUnlock(IntPtr hMem);
        [DllImport("kernel32.dll")]
        static extern bool GlobalFree(IntPtr hMem);
        [DllImport("winspool.Drv", EntryPoint = "DocumentPropertiesW", ExactSpelling = true, SetLastError = true,
           CallingConvention = CallingConvention.StdCall)]
        static extern int DocumentProperties(IntPtr hwnd,
           IntPtr hPrinter, [MarshalAs(UnmanagedType.LPWStr)]
          string pDeviceName, IntPtr pDevModeOutput, IntPtr pDevModeInput,
             int fMode);

        /// <summary>
        /// Given as fMode to the second DocumentProperties call, the one that shows the sheet and
        /// fills the output buffer.
        /// </summary>
        private const int DM_OUT_BUFFER = 14;
        /// <summary>
        /// Opens the driver's property sheet for the named printer, owned by the window pHandle.
        /// The current DEVMODE is locked as input, a first call with no output buffer returns the
        /// size to allocate, and the second call writes the edited DEVMODE into the new buffer,
        /// which is then loaded into both the printer settings and their default page settings
        /// before both native blocks are released.
        /// </summary>
        public void OpenPrinterPropertiesDialog(PrinterSettings printerSettings, IntPtr pHandle)
        {
            IntPtr hDevMode = printerSettings.GetHdevmode();
            IntPtr pDevMode = GlobalLock(hDevMode);

            // Call the DocumentProperties function to get the buffer size of the DEVMODE structure
            int returnValue = 0;
            int devModeSize = DocumentProperties(
                pHandle, IntPtr.Zero, printerSettings.PrinterName, IntPtr.Zero, pDevMode, returnValue);

            // Allocate some memory to receive the DEVMODE structure.
            IntPtr pNewDevMode = Marshal.AllocHGlobal(devModeSize);

            // Call the function again to present the Printer Property sheet.
            returnValue = DM_OUT_BUFFER;
            DocumentProperties(
                pHandle, IntPtr.Zero, printerSettings.PrinterName, pNewDevMode, pDevMode, returnValue);

            GlobalUnlock(hDevMode);
            printerSettings.SetHdevmode(pNewDevMode);
            printerSettings.DefaultPageSettings.SetHdevmode(pNewDevMode);
            GlobalFree(hDevMode);
            Marshal.FreeHGlobal(pNewDevMode);
        }

        /// <summary>
        /// Fills status, type, comment and location for the selected printer from the Win32_Printer
        /// WMI class; any failure, including no selection, is logged and leaves the fields as they
        /// were.
        /// </summary>
        private void printer_SelectionChanged(object sender, EventArgs e)
        {

            try
            {
                // Indexed by PrinterStatus minus one: status 1 shows Other, 3 shows Ready, 7 shows
                // Offline; a status of 0 or above 7 throws and lands in the catch.
                string[] printerstatuses = { "Other", "Offline", "Ready", "Ready", "WarmUp", "Stopped Printing", "Offline" };
                // WQL string literals treat backslash and single quote as special, so both are
                // escaped: a network name \\srv\lab becomes \\\\srv\\lab in the query, and Lab's
                // becomes Lab\'s.
                string printerName = printerNames.SelectedItem.ToString().Replace("\\", "\\\\").Replace("'", "\\'");
                ManagementObjectSearcher searcher = new ManagementObjectSearcher("SELECT * FROM Win32_Printer WHERE Name='" + printerName + "'");
                foreach (ManagementObject printer in searcher.Get())
                {
                    uint printerstate = (uint)printer.Properties["PrinterState"].Value;
                    ushort printerStatus = (ushort)printer.Properties["PrinterStatus"].Value;
                    StatusofPrinter.Text = printerstatuses[printerStatus - 1];
                    // GetPropertyValue turns a missing or null property into an empty string; the
                    // port name fills the location field.
                    TypeofPrinter.Text = GetPropertyValue(printer.Properties["DriverName"]);
                    printerComment.Text = GetPropertyValue(printer.Properties["Comment"]);
                    printerLocation.Text = GetPropertyValue(printer.Properties["PortName"]);
                    // Writes every WMI property of the printer to the console, with its value when
                    // that is not null.
                    foreach (PropertyData pt in printer.Properties)
                    {
                        string str = pt.Name;
                        if (pt.Value != null)
                        {
                            str = str + ": " + pt.Value.ToString();
                        }
                        Console.WriteLine(str);
                    }
                }
            }
            catch (Exception ex)
            {
                log.Error("Exception captured in CustomPrintDialog: printer_SelectionChanged(): " + ex.Message);
            }
        }
        /// <summary>
        /// To Return Property Value
        /// </summary>
        /// <param name="data"></param>
        /// <returns></returns>
        private string GetPropertyValue(PropertyData data)
        {
            // Empty string for a missing property or a null value, otherwise the value's ToString
            // text.
            return ((data == null || data.Value == null) ? "" : data.Value.ToString());
        }

        /// <summary>
        /// Opens the native sheet for the selected printer, owned by this window's Win32 handle;
        /// with no selection SelectedItem is null and the exception is logged.
        /// </summary>
        private void Properties_IsClick(object sender, EventArgs e)
        {
            try
            {
                PrinterSettings myPrinter = new PrinterSettings();
                myPrinter.PrinterName = printerNames.SelectedItem.ToString();
                OpenPrinterPropertiesDialog(myPrinter, new WindowInteropHelper(this).Handle);
            }
            catch (Exception ex)
            {
                log.Error("Exception captured in CustomPrintDialog: Properties_IsClick(): " + ex.Message);
            }
        }

        /// <summary>
        /// Turning on Pages enables the From and To boxes; Pages_IsUnCheck disables them again.
        /// </summary>
        private void Pages_IsCheck(object sender, EventArgs e)
        {
            fromBox.IsEnabled = true;
            toBox.IsEnabled = true;
            PrintDialog printDlg = new PrintDialog();
            printDlg.PageRangeSelection = PageRangeSelection.UserPages;
        }

        private void AllPages_IsCheck(object sender, EventArgs e)
        {
            PrintDialog printDlg = new PrintDialog();
            printDlg.PageRangeSelection = PageRangeSelection.AllPages;
        }

        private void Pages_IsUnCheck(object sender, EventArgs e)
        {
            PrintDialog printDlg = new PrintDialog();
            printDlg.PageRangeSelection = PageRangeSelection.AllPages;
            fromBox.IsEnabled = false;
            toBox.IsEnabled = false;
        }

        /// <summary>
        /// The shared flag changes on each toggle, before OK or Cancel is pressed.
        /// </summary>
        private void menuPath_Checked(object sender, EventArgs e)
        {
            _menupathDisable = true;
        }

        private void menuPath_Unchecked(object sender, EventArgs e)
        {
            _menupathDisable = false;
        }

        /// <summary>
        /// Records OK and copies the check box into the static flag, so it matches the box at the
        /// moment OK was pressed.
        /// </summary>
        private void OKbutton_Click(object sender, EventArgs e)
        {
            _dialogResult = System.Windows.Forms.DialogResult.OK;

            if (menuPathDisable.IsChecked == true)
            {
                _menupathDisable = true;
            }
            else
            {
                _menupathDisable = false;
            }
            Close();
        }

        /// <summary>
        /// Records Cancel and closes; _menupathDisable keeps whatever the check handlers last set.
        /// </summary>
        private void cancelbutton_Click(object sender, EventArgs e)
        {
            _dialogResult = System.Windows.Forms.DialogResult.Cancel;
            Close();
        }

        /// <summary>
        /// Shows the collate-on image; a missing resource is logged and the previous image stays.
        /// </summary>
        private void collateoption_Check(object sender, EventArgs e)
        {
            PrinterSettings prt = new PrinterSettings();
            prt.Collate = true;
            try
            {
                ImgCollate.Source = System.Windows.Application.Current.FindResource("CollateOn") as ImageSource;
            }
            catch (Exception ex)
            {
                log.Error("Collate Image Could not found", ex);
            }
        }

        private void collateoption_UnCheck(object sender, EventArgs e)
        {
            PrinterSettings prt = new PrinterSettings();
            prt.Collate = false;
            try
            {
                ImgCollate.Source = System.Windows.Application.Current.FindResource("CollateOff") as ImageSource;
            }
            catch (Exception ex)
            {
                log.Error("Collate Image Could not found", ex);
            }
        }

        /// <summary>
        /// Enables the copies box only for a count above one: 2 enables it, 1 disables it.
        /// </summary>
        private void numofpages_ValueChanged(object sender, EventArgs e)
        {
            PrinterSettings prt = new PrinterSettings();
            prt.Copies = Convert.ToInt16(numofPages.Value);
            // Covers a ValueChanged that arrives before NumofcopiesBox exists.
            if (NumofcopiesBox != null)
            {
                if (numofPages.Value > 1)
                {
                    NumofcopiesBox.IsEnabled = true;
                }
                else
                {
                    NumofcopiesBox.IsEnabled = false;
                }
            }
        }
    }
}

/*
 * Collects a marine bunker transfer's header texts and historical values from a connected device
 * and opens them in the report window, either once for preview or once per ticket for printing.
 * Preview and Print each build a fresh MarineBunkeringReportInfo. They fill its parameters through
 * UpdateTitle and its rows through UpdateHistoricalInfo, then hand it to
 * LaunchMarineBunkerReportView. UpdateHistoricalInfo turns raw device values into display text
 * with GetEnumerationItemName and GetUnit, both of which resolve names through the device
 * configuration. The device, string provider and transfer code are set once in the constructor and
 * shared by every later call.
 */
namespace ProLink.DeviceUI
{
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Configuration;
    using System.Linq;
    using System.Windows;
    using System.Windows.Input;

    using log4net;

    using Microsoft.Practices.Composite.Events;
    using Unity;

    using ProLink.Controls;

    using ProLink.Core;
    using ProLink.Core.Client;
    using ProLink.Core.Configuration;
    using ProLink.DataEntityLibrary;
    using ProLink.MessageBox;

    /// <summary>
    /// Builds the marine bunkering report data and launches the report window.
    /// </summary>
    public class MarineBunkerPreviewLauncher
    {
        #region Fields
        /// <summary>
        /// Gets or sets _StringProvider.
        /// </summary>
        IResourceProvider _StringProvider;

        /// <summary>
        /// Gets or sets _Device.
        /// </summary>
        ClientNDDADevice _Device;

        /// <summary>
        /// Gets or sets _Container.
        /// </summary>
        IUnityContainer _Container;

        /// <summary>
        /// Gets or sets MBHistoricalInformations.
        /// </summary>
        Dictionary<string, string> _MBHistoricalInformations;
        #endregion

        #region Prpperties

        /// <summary>
        /// Gets or sets _TransferCode.
        /// </summary>
        string _TransferCode;

        /// <summary>
        /// Gets or sets a Transfer code parameter.
        /// </summary>
        public string TransferCode
        {
            // Returns the code built in the constructor unless a caller has replaced it.
            get { return _TransferCode; }
            // A new value only affects report windows opened after it is set, since each window
            // receives the code when it is constructed.
            set { _TransferCode = value; }
        }

        /// <summary>
        /// Gets or sets Mbhistorical informations collection.
        /// </summary>
        public Dictionary<string, string> MBHistoricalInformations
        {
            get { return _MBHistoricalInformations; }
            set { _MBHistoricalInformations = value; }
        }

        /// <summary>
        /// Gets or sets ProLink DB entities servers.
        /// </summary>
        private ProLinkDBEntitiesService _ProLinkDBEntities;

        /// <summary>
        /// For logging purpose
        /// </summary>
        private ILog log = LogManager.GetLogger(typeof(MarineBunkerPreviewLauncher));

        /// <summary>
        /// File name to save Graph Image.
        /// </summary>
        private String _marineBunkerGraph = "MarineBunkerGraph.jpg";

        /// <summary>
        /// File name to save Bunker Report.
        /// </summary>
        private String _marineBunkerReport = "MarineBunkerReport.xps";

        /// <summary>
        /// Url of the data service, read from the application settings.
        /// </summary>
        private readonly string _serverUrl = ConfigurationSettings.AppSettings["ServiceUrl"];

        /// <summary>
        /// Collection of bindable data items.
        /// </summary>
        private DataItemCollection _bindableItemCollection = new DataItemCollection();
        #endregion

        #region Constructors and methods

        /// <summary>
        /// Initializes a new instance of the MarineBunkerPreviewLauncher class.
        /// </summary>
        /// <param name="device">a [device parameter.</param>
        /// <param name="stringProvider">String Provider parameter.</param>
        /// <param name="container">Container parameter.</param>
        /// <param name="eventAggregator">Event aggregator parameter.</param>
        public MarineBunkerPreviewLauncher(ClientNDDADevice device, IResourceProvider stringProvider, IUnityContainer container, IEventAggregator eventAggregator)
        {
            // The service url field is initialised before this body runs, so it is already read
            // from the application settings here; if the setting is absent, the Uri constructor
            // throws on the null string and no instance is created.
            _MBHistoricalInformations = new Dictionary<string, string>();
            _StringProvider = stringProvider;
            _Device = device;
            _Container = container;
            _ProLinkDBEntities = new ProLinkDBEntitiesService(new Uri(_serverUrl));

            // Both values are read from the device once, so a launcher reflects the transfer as it
            // stood when it was created.
            String meterSerialNumber = device.ReadValue<string>("700HartDevID_700");
            string tzTransferDateTime = device.ReadValue<string>("ResetTime");
            // The code joins the reset time and serial number with a hyphen, for example "T" and
            // "S" give "T-S"; it is passed to every report window opened by this instance.
            _TransferCode = tzTransferDateTime + "-" + meterSerialNumber;
        }

        /// <summary>
        /// Bunkers the print_ preview event.
        /// </summary>
        /// <param name="operation">The operation.</param>
        public void BunkerPrint_PreviewEvent(String operation)
        {
            // Matching is exact and case-sensitive; any other string, including null, opens
            // nothing.
            if (operation == "Print")
            {
                this.Print();
            }
            else if (operation == "Preview")
            {
                this.Preview();
            }
        }

        /// <summary>
        /// Open the preview screen
        /// </summary>
        public void Preview()
        {
            // Any exception while building the data or opening the window is logged, so the caller
            // never sees a failure.
            try
            {
                // Collapsed graph visibility makes the report window take its branch that shows
                // the warning text instead of the trend image.
                Visibility visibility = Visibility.Collapsed;
                MarineBunkeringReportInfo marineBunkeringReportInfo = new MarineBunkeringReportInfo();

                // UpdateTitle never adds a FooterNote key, so the Add below cannot collide with an
                // existing entry.
                marineBunkeringReportInfo.ReportParameters = UpdateTitle();
                marineBunkeringReportInfo.HistoricalInfos = UpdateHistoricalInfo();
                marineBunkeringReportInfo.GraphVisibility = visibility;
                // The footer text is trimmed here; if the device returns null, Trim throws, the
                // catch logs it and no window is opened.
                marineBunkeringReportInfo.ReportParameters.Add("FooterNote", _Device.ReadValue<string>("Footer_Str22").Trim());


                // The window is modal, so this call returns only after the user closes the
                // preview.
                LaunchMarineBunkerReportView(marineBunkeringReportInfo, Visibility.Collapsed);
            }
            catch (Exception ex)
            {
                log.Error(ex.Message);
            }
        }

        /// <summary>
        /// Opens the report once for each ticket to print.
        /// </summary>        
        public bool Print()
        {
            // Exceptions are swallowed without logging, so a failed print gives no trace here.
            try
            {
                Visibility visibility = Visibility.Collapsed;
                MarineBunkeringReportInfo marineBunkeringReportInfo = new MarineBunkeringReportInfo();

                marineBunkeringReportInfo.ReportParameters = UpdateTitle();
                marineBunkeringReportInfo.HistoricalInfos = UpdateHistoricalInfo();
                marineBunkeringReportInfo.GraphVisibility = visibility;

                // Unlike Preview, the footer text is passed untrimmed; the report window trims
                // whitespace and null characters from every parameter itself.
                marineBunkeringReportInfo.ReportParameters.Add("FooterNote", _Device.ReadValue<string>("Footer_Str22"));

                // With zero or a negative count the loop body never runs and no window opens.
                int noOfTickets = _Device.ReadValue<int>("NumberOfTickets");
                // Counting down from the ticket count gives one window per ticket, for example 3
                // opens the report three times; each is modal, so the next opens only after the
                // previous one is closed.
                for (int i = noOfTickets; i >= 1; i--)
                {
                    LaunchMarineBunkerReportView(marineBunkeringReportInfo, Visibility.Visible);
                }
            }
            catch (Exception)
            {
            }
            // The result is false on every path, so callers cannot tell success from failure by
            // it.
            return false;
        }

        /// <summary>
        /// Updates the report title.
        /// </summary>
        /// <returns>Returns updated report title.</returns>
        public Dictionary<string, string> UpdateTitle()
        {
            // The dictionary is created before the try so that the catch can return whatever
            // entries were added before a failure.
            Dictionary<string, string> title = new Dictionary<string, string>();
            try
            {
                // The main header is a fixed text and is always the first entry.
                title.Add("MainHeader", " Bunker Delivery Verification Northwind Flow Inc, Div of Fabrikam");

                ItemValue value;
                // Both header lines are read into a named collection so that each can be looked up
                // by its device item name below.
                ItemValueCollection deviceValues = new ItemValueCollection();

                value = new ItemValue();
                value.Name = "HeaderLine1_Str22";
                value.Value = _Device.ReadValue<string>(value.Name);

                deviceValues.Add(value);

                value = new ItemValue();
                value.Name = "HeaderLine2_Str22";
                value.Value = _Device.ReadValue<string>(value.Name);

                deviceValues.Add(value);

                // The collection was just created, so this test never returns early.
                if (deviceValues == null)
                {
                    return title;
                }
                if (deviceValues.Contains("HeaderLine1_Str22"))
                {
                    ItemValue deviceValue = deviceValues["HeaderLine1_Str22"];
                    string headerText = String.Empty;

                    // A value read as null becomes an empty header rather than an error, so
                    // Header1 and Header2 are both present whenever the device reads succeed.
                    if (deviceValue != null && deviceValue.Value != null)
                    {
                        headerText = deviceValue.Value.ToString();
                    }
                    title.Add("Header1", headerText.Trim());
                }
                if (deviceValues.Contains("HeaderLine2_Str22"))
                {
                    ItemValue deviceValue = deviceValues["HeaderLine2_Str22"];
                    string headerText = String.Empty;

                    if (deviceValue != null && deviceValue.Value != null)
                    {
                        headerText = deviceValue.Value.ToString();
                    }
                    title.Add("Header2", headerText.Trim());
                }

                return title;
            }
            catch (Exception ex)
            {
                log.Error(ex.Message);
                return title;
            }
        }

        /// <summary>
        /// Updates the Historical information
        /// </summary>
        /// <returns>Returns Observable Collection of ItemValue.</returns>
        public ObservableCollection<ItemValue> UpdateHistoricalInfo()
        {
            // Rows gathered before an exception are still returned by the catch, so a partial list
            // can reach the report.
            ObservableCollection<ItemValue> historicalInfos = new ObservableCollection<ItemValue>();
            try
            {
                var deviceDateTimeFormatter = new DeviceDateTimeFormatter();

                // Maps each display key to the text of the value read from the device; keys whose
                // read gave null are absent.
                Dictionary<string, string> includedHstVars = new Dictionary<string, string>();
                // Maps device item names to the display keys used in the rows; every display key
                // is distinct, which keeps the Add into the included values from throwing on
                // duplicates.
                Dictionary<string, string> printListCol = new Dictionary<string, string>();

                printListCol["BunkerBOL"] = "BOLNumber";
                printListCol["ResetTime"] = "ResetTime";
                printListCol["PrintTime"] = "PrintTime";
                printListCol["ValveOnTime"] = "ValveOnTime";
                printListCol["ValveOffTime"] = "ValveOffTime";
                printListCol["HistoricalMassTotal"] = "MassTotal";                
                printListCol["HistoricalMassInventory"] = "MassInventory";
                printListCol["HistoricalTemperature"] = "AverageTemperature";
                printListCol["HistoricalDensity"] = "HistoricalDensity";
                printListCol["AerationLimitExceeded"] = "AerationLimit";
                printListCol["MinimumMeasuredQuantityExceeded"] = "MinimumQuantity";
                printListCol["NoPowerInterrupt"] = "NoPowerInterrupt";
                printListCol["ActiveAlarmsDuringTicket"] = "AlarmsOccurred";
                printListCol["OverallOIMLRPassed"] = "OverallBunkerResult";
                printListCol["Percentage"] = "Percentage";

                // Each device item is read once; only non-null results are stored, under their
                // display key.
                foreach (string onreadItemList in printListCol.Keys)
                {
                    object obj = null;

                    this._Device.Read(onreadItemList, out obj);

                    if (obj != null)
                    {
                        includedHstVars.Add(printListCol[onreadItemList], obj.ToString());
                    }
                }

                // A totalization code of 98 or 99 marks the transfer as interrupted, which is the
                // only case in which the valve on and off rows are produced.
                int DIAStartStopAllTotalization = _Device.ReadValue<int>("DIAStartStopAllTotalization");
                Boolean wasInterrupted = false;
                int DIValveIndicationNoChange = 98;
                int DIValveIndicationAlarmOpen = 99;
                if (DIAStartStopAllTotalization == DIValveIndicationNoChange || DIAStartStopAllTotalization == DIValveIndicationAlarmOpen)
                {
                    wasInterrupted = true;
                }

                if (includedHstVars != null)
                {
                    // Rows are built in the order the map yields its entries; a row whose name
                    // stays empty is dropped at the end of the loop.
                    foreach (KeyValuePair<string, string> pair in printListCol)
                    {
                        ItemValue historicalInfo = new ItemValue();

                        historicalInfo.Name = string.Empty;
                        historicalInfo.Value = string.Empty;
                        historicalInfo.Unit = string.Empty;

                        if (pair.Key == "ValveOnTime")
                        {
                            // Without an interruption the name stays empty, so no valve-on row
                            // appears.
                            if (wasInterrupted)
                            {
                                historicalInfo.Name = pair.Value;
                                // The valve-on row takes its value from a separate device item,
                                // not from the value read in the first loop.
                                historicalInfo.Value = _Device.ReadValue<string>("DIOffTime_ValveOpen");
                            }
                        }
                        else if (pair.Key == "ValveOffTime")
                        {
                            // Same rule as the valve-on row: the row exists only for an
                            // interrupted transfer.
                            if (wasInterrupted)
                            {
                                historicalInfo.Name = pair.Value;
                                historicalInfo.Value = _Device.ReadValue<string>("DIOnTime_ValveClosed");
                            }
                        }
                        else if (pair.Key == "AerationLimitExceeded")
                        {
                            historicalInfo.Name = pair.Value;
                            // If AerationLimitExceeded could not be read, the display string is
                            // empty.
                            string exceedanceDisplayString = GetEnumerationItemName("PassFailEnumeration", includedHstVars.ContainsKey(pair.Value) ? includedHstVars[pair.Value] : null);

                            string maxAerationLimit = _Device.ReadValue<string>("PercentMaxAerationLimit");
                            // The argument is a string, so the numeric format leaves it as read;
                            // for example "12.5" with a pass result yields "12.5% " followed by
                            // the pass/fail item name.
                            historicalInfo.Value = string.Format("{0:0.00000}", maxAerationLimit) + "% " + exceedanceDisplayString;
                        }
                        else if (pair.Key == "OverallOIMLRPassed")
                        {
                            int MIDCertificateCode = _Device.ReadValue<int>("MIDCertificateNumber");
                            int OverallOIMLRPassed = _Device.ReadValue<int>("OverallOIMLRPassed");

                            // The name is localised here, before the final check, because the
                            // first branch below adds the row directly.
                            historicalInfo.Name = _StringProvider.GetString(pair.Value);
                            string resultValue = GetEnumerationItemName("PassFailEnumeration", includedHstVars.ContainsKey(pair.Value) ? includedHstVars[pair.Value] : null);
                            historicalInfo.Value = resultValue;
                            // When either code is zero the row shows the localised result name and
                            // pass/fail text; it is added here, so the final check finds it
                            // already in the list and does not localise its name a second time.
                            if (OverallOIMLRPassed == 0 || MIDCertificateCode == 0)
                            {                 
                                historicalInfos.Add(historicalInfo);
                            }
                            else
                            {
                                // The limit decides the accuracy text: below 28.5 gives "Accuracy
                                // within 0.5%", 28.5 up to but not including 100 gives "1%", and
                                // 100 or more leaves just "Accuracy within ".
                                float percentagelimit = _Device.ReadValue<int>("PercentMaxAerationLimit");
                                int FlowSwitchValueDefaultCode = _Device.ReadValue<int>("FlowSwitchDelay");

                                    historicalInfo.Name = "Accuracy within ";

                                    if (percentagelimit < 28.5)
                                    {
                                        historicalInfo.Name += "0.5%";
                                    }
                                    else if (percentagelimit >= 28.5 && percentagelimit < 100)
                                    {
                                        historicalInfo.Name += "1%";
                                    }
                                    // The accuracy row carries its meaning in the name, so its
                                    // value is cleared and it is added by the final check.
                                    historicalInfo.Value = string.Empty;
                            }
                        }
                        else
                        {
                            historicalInfo.Name = string.Empty;
                            // Rows whose device read returned null get no name and are dropped.
                            if (includedHstVars.ContainsKey(pair.Value))
                            {
                                historicalInfo.Name = pair.Value;

                                if (printListCol.Values.Contains(historicalInfo.Name) == false)
                                    continue;

                                historicalInfo.Value = string.Empty;
                                if (includedHstVars[historicalInfo.Name] != null)
                                {
                                    // These four values are codes that are shown as the matching
                                    // pass/fail item name, or as an empty string when no item
                                    // matches.
                                    if (historicalInfo.Name == "AerationLimit" || historicalInfo.Name == "MinimumQuantity" || historicalInfo.Name == "NoPowerInterrupt" || historicalInfo.Name == "OverallBunkerResult")
                                    {
                                        historicalInfo.Value = GetEnumerationItemName("PassFailEnumeration", includedHstVars[historicalInfo.Name]);
                                    }
                                    else if (historicalInfo.Name == "AlarmsOccurred")
                                    {
                                        historicalInfo.Value = string.Format("{0:0.00000}", (includedHstVars[historicalInfo.Name]));
                                        // Alarm occurrence is shown as the matching yes/no item
                                        // name; this assignment replaces the one on the line
                                        // above.
                                        historicalInfo.Value = GetEnumerationItemName("YesNoEnumeration", includedHstVars[historicalInfo.Name]);
                                    }
                                    else
                                    {
                                        // The value is a string, so the numeric format leaves it
                                        // as read from the device.
                                        historicalInfo.Value = string.Format("{0:0.00000}", (includedHstVars[historicalInfo.Name]));
                                    }
                                }
                                historicalInfo.Unit = string.Empty;
                                // The unit is looked up by display key in the device
                                // configuration; an empty result leaves the unit blank.
                                string uofm = GetUnit(historicalInfo.Name);
                                if (!string.IsNullOrEmpty(uofm))
                                {
                                    historicalInfo.Unit = _StringProvider.GetString(uofm);
                                }

                                if (historicalInfo.Name == "ResetTime" || historicalInfo.Name == "PrintTime")
                                {
                                    // The two timestamps are reformatted after the value has been
                                    // set, so they replace the raw device text.
                                    historicalInfo.Value = deviceDateTimeFormatter.DateTimeHoursFormat(historicalInfo.Value).ToString();
                                }
                            }
                        }

                        // The Contains test relies on ItemValue equality and is what stops the row
                        // already added in the pass/fail branch from being added twice.
                        if (!string.IsNullOrEmpty(historicalInfo.Name) && !historicalInfos.Contains(historicalInfo))
                        {
                            historicalInfo.Name = _StringProvider.GetString(historicalInfo.Name);
                            historicalInfos.Add(historicalInfo);
                        }
                    }
                }

                return historicalInfos;
            }
            catch (Exception ex)
            {
                log.Error(ex.Message);
                return historicalInfos;
            }
        }
        
        /// <summary>
        /// Gets enumeration Item Name
        /// </summary>
        /// <param name="enumeration">Enumeration.</param>
        /// <param name="enumItemValue">Item Value.</param>
        /// <returns>Item Name.</returns>
        private string GetEnumerationItemName(string enumeration, string enumItemValue)
        {
            // An empty string is returned when the value is null or no item in the enumeration has
            // a matching value.
            string enumeratedValue = string.Empty;

            // The enumeration named by the enumeration argument is looked up.
            EnumerationDefinition stringTypeEnum = this._Device.NDDADeviceConfiguration.GetEnumeration(enumeration);
            // Items are compared by their string value and the first match wins; for example a
            // value "1" returns the name of the first item whose value is "1".
            foreach (EnumItemDefinition enumItem in stringTypeEnum.Children)
            {
                if (enumItemValue == enumItem.Value)
                {
                    enumeratedValue = enumItem.Name;
                    break;
                }
            }

            return enumeratedValue;
        }

        /// <summary>
        /// Gets unit for 
        /// </summary>
        /// <param name="printItem">Print item.</param>
        /// <returns>Returns string with unit.</returns>
        private string GetUnit(string printItem)
        {
            // Every failure path, including any exception, yields this empty string.
            string unit = string.Empty;

            try
            {
                object unitName = null;
                // A data item's unit is given by another data item, named in its Unit element; the
                // unit's current value is read from the device.
                NDDADataItemDefinition itemTag = this._Device.NDDADeviceConfiguration.GetDataItemTag(printItem);
                if (itemTag != null && itemTag.ContainsElement("Unit"))
                {
                    PropertyDefinition unitProperty = itemTag.GetElement("Unit") as PropertyDefinition;
                    this._Device.Read(unitProperty.Value, out unitName);

                    // When the read gives nothing, the unit item's bindable value is used as the
                    // unit text as it stands, without enumeration lookup or localisation.
                    if (unitName == null)
                    {
                        DataItem bindable = this.GetOrCreateBindableDataItem(unitProperty.Value);
                        if (bindable == null || bindable.Value == null)
                        {
                            return unit;
                        }

                        return bindable.Value.ToString();
                    }

                    NDDADataItemDefinition unitDefinition = this._Device.NDDADeviceConfiguration.GetDataItemTag(unitProperty.Value);
                    // A unit item that names an enumeration has its read value matched against the
                    // enumeration items, and the matching item's label is localised; without an
                    // Enum element the result stays empty.
                    if (unitDefinition != null && unitDefinition.ContainsElement("Enum"))
                    {
                        PropertyDefinition enumDefinition = unitDefinition.GetElement("Enum") as PropertyDefinition;
                        EnumerationDefinition enumeration = this._Device.NDDADeviceConfiguration.GetEnumeration(enumDefinition.Value);
                        if (enumeration != null)
                        {
                            foreach (ElementDefinition element in enumeration.Children)
                            {
                                // Values are compared as strings, so a numeric unit code matches
                                // an item whose value prints the same way.
                                if (element.Value.ToString() == unitName.ToString())
                                {
                                    unit = this._StringProvider.GetString(element.Label);
                                    break;
                                }
                            }
                        }
                    }                           
                }
            }
            catch (Exception)
            {
            }
            return unit;
        }

        /// <summary>
        /// Gets Data Item by name.
        /// </summary>
        /// <param name="dataItemName">Data item name.</param>
        /// <returns>Returns Data Item
        /// </returns>
        private DataItem GetOrCreateBindableDataItem(string dataItemName)
        {
            // This delegates to the device; whether the item is created or reused is decided
            // there.
            return this._Device.CreateBindableDataItem(dataItemName);
        }

        /// <summary>
        /// Launchs the view of the marine bunkering report
        /// </summary>
        /// <param name="marineBunkeringReportInfo">Marine bunkering report info passed from Main window.</param>
        /// <param name="Print_ExportToCSVVisibility">Visibility parameter.</param>
        public void LaunchMarineBunkerReportView(MarineBunkeringReportInfo marineBunkeringReportInfo, Visibility Print_ExportToCSVVisibility)
        {
            try
            {
                // Each call builds a new window with the current transfer code, device and string
                // provider; the window loads the report from the info in its constructor.
                MarineBunkeringReport marineBunkeringReport = new MarineBunkeringReport(marineBunkeringReportInfo, Print_ExportToCSVVisibility, _Device, _StringProvider, _TransferCode);
                // ShowDialog is modal, so control returns only after the window is closed;
                // failures are logged at debug level.
                marineBunkeringReport.ShowDialog();
            }
            catch (Exception ex)
            {
                log.Debug("Error while launching MarineBunker monitor Preview screen", ex);
            }
        }

        public void LaunchMarineBunkerPrintView(MarineBunkeringReportInfo marineBunkeringReportInfo, Visibility Print_ExportToCSVVisibility)
        {
            try
            {
                // The same window is built as for the report view, but it is shown without
                // blocking.
                MarineBunkeringReport marineBunkeringReport = new MarineBunkeringReport(marineBunkeringReportInfo, Print_ExportToCSVVisibility, _Device, _StringProvider, _TransferCode);
                marineBunkeringReport.Show();
                // The calling thread waits three seconds between showing the window and opening
                // the print dialog, so anything else on that thread is held up for that time.
                System.Threading.Thread.Sleep(3000);
                // Printing goes through the window's own Print, which opens the report viewer's
                // print dialog and shows any error in a message box.
                marineBunkeringReport.Print();
            }
            catch (Exception ex)
            {
                log.Debug("Error while launching MarineBunker monitor Preview screen", ex);
            }
        }
        #endregion
    }
}

namespace ProLink.Controls
{
    using System;
    using System.Collections.Generic;
    using Microsoft.Reporting.WinForms;
    using ProLink.Core;
    using ProLink.Core.Client;
    using ProLink.Core.Configuration;
    using ProLink.Core.UI;
    using ProLink.Core.Util;

    /// <summary>
    /// What the device reports (print, PDF) share: the device context, the printable groups taken from
    /// the device's printable widgets, and the local report built from them.
    /// </summary>
    public class DeviceReportBase
    {
        /// <summary>The label ("As Found" / "As Left") the next report carries.</summary>
        public static string asParam;

        protected ReportViewer _Report;
        private int _Progress;

        public IDeviceContext Context { get; set; }

        public List<PrintGroup> PrintableGroups { get; set; }

        public string Title { get; set; }

        /// <summary>False once printing was stopped (device disconnected); collecting stops then.</summary>
        public bool CanPrintProgress { get; set; } = true;

        protected virtual void ReportStatus(int progress, string status)
        {
        }

        /// <summary>Advances the progress by the given step (at most 100) and reports the status.</summary>
        protected void IncrementBy(int step, string status)
        {
            _Progress = System.Math.Min(100, _Progress + step);
            ReportStatus(_Progress, status);
        }

        /// <summary>One group for each printable widget of the device's widget section.</summary>
        protected List<PrintGroup> GetPrintableGroups()
        {
            List<PrintGroup> groups = new List<PrintGroup>();
            Section widgetSection = Context.Device.DeviceConfiguration.GetSection("widgetSection");
            if (widgetSection == null)
                return groups;
            foreach (IConfigurationElement element in widgetSection.Children)
            {
                if (!CanPrintProgress)
                    break;
                WidgetDefinition definition = element as WidgetDefinition;
                if (definition == null || !definition.CanPrint)
                    continue;
                if (!string.IsNullOrEmpty(definition.IncludeIf) && !Context.Device.IsFeatureSetMatch(definition.IncludeIf))
                    continue;
                IncrementBy(2, Context.ResourceProvider.GetString("ProcessingPrintGroups") + ":  " + Context.ResourceProvider.GetString(definition.Label));
                PrintGroup group = new PrintGroup();
                group.Name = definition.Name;
                group.Label = Context.ResourceProvider.GetString(definition.Name);
                groups.Add(group);
                PrepareWidgetToPrint(group, "", definition.GetElement("Layout") as LayoutDefinition);
            }
            return groups;
        }

        /// <summary>
        /// Adds a print item for each visible control (not a button) of the layout bound to a device item, or printed through
        /// the print item (IPrintScreenItem) its printPath names: the item gets the control's name, label key,
        /// printValue and the device item's text as its Value, and prints its list (GetlistPrintableItem) or,
        /// when that is empty, its single item. A control with printDependent prints only when its item's
        /// DynamicPrint says so (a layout that has no item of its own then prints its children); a control or
        /// group whose printIf the device's features do not match does not print. Groups add " > label" to the
        /// labels of their children.
        /// </summary>
        protected void PrepareWidgetToPrint(PrintGroup printGroup, string labelPrefix, ControlDefinition controlDefinition)
        {
            if (controlDefinition == null)
                return;
            foreach (IConfigurationElement element in controlDefinition.Children)
            {
                ControlDefinition childControl = element as ControlDefinition;
                if (childControl == null)
                    continue;
                if (!string.IsNullOrEmpty(childControl.IncludeIf) && !Context.Device.IsFeatureSetMatch(childControl.IncludeIf))
                    continue;
                if (!string.IsNullOrEmpty(childControl.PrintIf) && !Context.Device.IsFeatureSetMatch(childControl.PrintIf))
                    continue;
                // A button runs an operation; it holds no value to print, though its name may be an item's.
                if (!childControl.Visible || childControl.LazyLoad || childControl is ButtonDefinition)
                    continue;
                IPrintScreenItem screenItem = string.IsNullOrEmpty(childControl.PrintPath) ? null : Activator.CreateInstance(TypeLoader.LoadType(childControl.PrintPath)) as IPrintScreenItem;
                if (screenItem != null)
                {
                    screenItem.Context = Context;
                    screenItem.Name = childControl.Name;
                    screenItem.Label = childControl.Label;
                    screenItem.printValue = childControl.PrintValue;
                    if (childControl.PrintDependent && !screenItem.DynamicPrint())
                        continue;
                }
                if (childControl is GroupControlDefinition)
                {
                    PrepareWidgetToPrint(printGroup, labelPrefix + " > " + Context.ResourceProvider.GetString(childControl.Label), childControl);
                    continue;
                }
                DataItem dataItem = Context.Device.GetDataItemDefinition(childControl.Name) != null ? ReadItem(childControl.Name) : null;
                if (dataItem == null && (screenItem == null || childControl is ContainerDefinition))
                {
                    PrepareWidgetToPrint(printGroup, labelPrefix, childControl);
                    continue;
                }
                List<PrintItem> items = new List<PrintItem>();
                if (screenItem != null)
                {
                    screenItem.Value = dataItem?.Text;
                    items = screenItem.GetlistPrintableItem();
                }
                if (items.Count == 0)
                {
                    PrintItem item = screenItem != null ? screenItem.GetPrintableItem() : new PrintItem { Name = childControl.Name, Value = dataItem.Text };
                    item.Label = Context.ResourceProvider.GetString(item.Label ?? childControl.Label);
                    item.Unit = "";
                    NDDADataItemDefinition tag = Context.Device.NDDADeviceConfiguration.GetDataItemTag(childControl.Name);
                    if (tag != null && !string.IsNullOrEmpty(tag.Unit) && Context.Device.GetDataItemDefinition(tag.Unit) != null)
                    {
                        DataItem uom = ReadItem(tag.Unit);
                        if (uom != null)
                            item.Unit = uom.Text;
                    }
                    items.Add(item);
                }
                foreach (PrintItem item in items)
                {
                    item.Label = (labelPrefix + " > " + item.Label).Trim();
                    if (item.Label.StartsWith(">"))
                        item.Label = item.Label.Substring(1).Trim();
                    printGroup.Items.Add(item);
                }
            }
        }

        /// <summary>A new bindable item of the device with the value read from the device, as a widget's read gives it.</summary>
        private DataItem ReadItem(string name)
        {
            DataItem dataItem = Context.Device.CreateBindableDataItem(name);
            if (dataItem != null && StatusCode.IsGood(Context.Device.Read(name, out object value)))
                dataItem.ForceSetDeviceValue(new ItemValueResult(name) { Value = value });
            return dataItem;
        }

        /// <summary>
        /// Builds the local report from the printable groups: the configuration report, or the smart meter
        /// verification field report.
        /// </summary>
        protected void GenerateReport(bool configurationReport, bool smvFieldReport)
        {
            _Report = new ReportViewer();
            _Report.LocalReport.ReportEmbeddedResource = smvFieldReport ? "ProLink.Controls.SMVFieldReport.rdlc" : "ProLink.Controls.DeviceReport.rdlc";
            List<PrintItem> rows = new List<PrintItem>();
            if (PrintableGroups != null)
            {
                foreach (PrintGroup group in PrintableGroups)
                {
                    rows.Add(new PrintItem { Name = group.Name, Label = group.Label });
                    rows.AddRange(group.Items);
                }
            }
            _Report.LocalReport.DataSources.Add(new ReportDataSource("DataSet1", rows));
            string title = Title;
            if (string.IsNullOrEmpty(title) && Context != null && Context.ResourceProvider != null)
                title = Context.ResourceProvider.GetString(configurationReport ? "TransmitterConfigurationReport" : "SMVFieldReport");
            _Report.LocalReport.SetParameters(new ReportParameter("Title", title ?? ""));
            _Report.LocalReport.SetParameters(new ReportParameter("AsParam", asParam ?? ""));
        }
    }
}

/*
 * Prints the strain-gauge calibration widget. It rebuilds PrintableGroups and looks up the
 * "SGMCalibrationWidget4" definition. If that definition is found and can print, one group with
 * the widget's layout is added and prepared. Output and Cleanup run only when the inherited
 * PrepareToOutput returns true. Any exception is logged and not shown.
 */
namespace ProLink.Controls
{
    using ProLink.Core;
    using System;
    using System.Collections.Generic;

    public class SGCalibrationPrint : DeviceReportPrint
    {
        public void Report()
        {
            try
            {
                // A fresh list each call keeps groups from an earlier run out of this one; when
                // the definition is missing or cannot print, output still proceeds with an empty
                // list.
                base.PrintableGroups = new List<PrintGroup>();
                WidgetDefinition definition = base.Context.Device.DeviceConfiguration.GetWidgetDefinition("SGMCalibrationWidget4");
                if (definition != null)
                {
                    // The "as" cast gives a null layout when the "Layout" element is absent or of
                    // another type.
                    LayoutDefinition layout = definition.GetElement("Layout") as LayoutDefinition;
                    if (definition.CanPrint)
                    {
                        // The message joins the localized "ProcessingPrintGroups" text, a colon
                        // and the localized widget label.
                        this.IncrementBy(2, base.Context.ResourceProvider.GetString("ProcessingPrintGroups") + ":  " + base.Context.ResourceProvider.GetString(definition.Label));
                        PrintGroup group2 = new PrintGroup();
                        group2.Name = "SGMCalibration";
                        group2.Label = base.Context.ResourceProvider.GetString("SGMCalibration");
                        PrintGroup item = group2;
                        base.PrintableGroups.Add(item);
                        base.PrepareWidgetToPrint(item, "", layout);
                    }
                }
                if (base.PrepareToOutput())
                {
                    base.Output();
                    this.Cleanup();
                }
            }
            catch (Exception exception)
            {
                // Only the exception message is logged, without the stack trace.
                log.Error("Exception captured in SGCalibrationPrint::  Report(): " + exception.Message);
            }
        }
    }
}

/*
 * Adapts the printer and ticket settings page to the printer type, world area code, license
 * features and device type. InitializeSubscription may swap in an alternate printer type
 * enumeration, and AfterReadItems and DeviceValueChanged then store values in fields and apply the
 * rules. Printer type 6 hides all printer items, the ticket groups and the print buttons; any
 * other type shows them, and HideOrShowControls then narrows visibility rule by rule. Later rules
 * there can override earlier ones, so their order decides the final state.
 */
using System;
using NLog;
using ProLink.Controls;
using ProLink.Core;
using ProLink.Core.Client;
using ProLink.Core.UI;

namespace ProLink.DeviceUI
{
    public class PrinterAndTicketMediator : WidgetMediatorBase
    {
        /// <summary>
        /// Set by AfterReadItems for any type and by DeviceValueChanged only for types other than
        /// 6; HideOrShowControls reads it.
        /// </summary>
        private int PrinterTypeCode;
        /// <summary>
        /// World area code stored at the last read; a printer type change reapplies the rules with
        /// this value rather than reading the item again.
        /// </summary>
        private int wordAreaCode;
        public PrinterAndTicketMediator(string name, IDeviceWidget dataConfiguration, WidgetDefinition widgetDefinition)
            : base(name, dataConfiguration, widgetDefinition)
        {
        }

        public override void InitializeSubscription()
        {
            base.InitializeSubscription();
            EnumerationDefinition NewPrinter_Enumeration = Device.NDDADeviceConfiguration.GetEnumeration("NewPrinterTypeCodeEnumeration");
            EnumDataItem PrinterTypeCode_Item = _DeviceWidget.GetItem("PrinterTypeCode") as EnumDataItem;
            if (NewPrinter_Enumeration != null && PrinterTypeCode_Item != null)
            {
                // The alternate enumeration is used in simulation or offline mode with software
                // revision 26 or later, or over Modbus on device type 72 with revision 267 or
                // later; otherwise the item keeps its own enumeration.
                if ((Device.IsFeatureSetMatch("IsSimulation Or IsOffline") && Device.Identity.SoftwareRevision >= 26)
                    || (Device.IsFeatureEnabled("IsModbus") && Device.Identity.SoftwareRevision >= 267
                    && Device.Identity.DeviceTypeCode == 72))
                {
                    PrinterTypeCode_Item.AttachEnumeration(NewPrinter_Enumeration);
                }
            }
        }

        public override void AfterReadItems(object source, ResultValueItemsEventArgs eventArgs)
        {
            base.AfterReadItems(source, eventArgs);
            var PrintTestPage = _DeviceWidget.GetControl("PrintTestPage") as ProLinkButton;
            var AbortPrint = _DeviceWidget.GetControl("AbortPrint") as ProLinkButton;
            if (eventArgs.ItemValueResultCollection.Contains("PrinterTypeCode")
                && eventArgs.ItemValueResultCollection["PrinterTypeCode"].Value != null)
            {
                // TryParse leaves 0 when parsing fails, and 0 then counts as a printer type other
                // than 6.
                int.TryParse((eventArgs.ItemValueResultCollection["PrinterTypeCode"].Value).ToString(), out PrinterTypeCode);
                // WorldAreaCode is read from the same results; a failed parse stores 0.
                int.TryParse((eventArgs.ItemValueResultCollection["WorldAreaCode"].Value).ToString(), out wordAreaCode);

                // Type 6 hides everything printer-related, including both buttons; the buttons
                // change only if both of them exist.
                if (PrinterTypeCode == 6)
                {
                    HideAllControls(false);
                    if (PrintTestPage != null && AbortPrint != null)
                    {
                        PrintTestPage.Visible = false;
                        AbortPrint.Visible = false;
                    }
                }
                else
                {
                    // Showing everything first gives HideOrShowControls a known starting state to
                    // narrow down.
                    HideAllControls(true);
                    HideOrShowControls(wordAreaCode);
                    if (PrintTestPage != null && AbortPrint != null)
                    {
                        PrintTestPage.Visible = true;
                        AbortPrint.Visible = true;
                    }
                }
            }
        }

        /// <summary>
        /// A true value shows, and false hides, the eight printer items and the eight ticket and
        /// action groups.
        /// </summary>
        private void HideAllControls(bool value)
        {
            var hideAndShowItems = new String[]
                                       {
                                           "PrinterIPAddr",
                                           "RS485BaudRateSetting",
                                           "RS485ParitySetting",
                                           "NumberOfDataBits",
                                           "RS485StopBitsSetting",
                                           "PrinterCharsPerSecond",
                                           "PrinterBufferSize",
                                            "DisablePaperOutDetection"
                                       };
            _DeviceWidget.ShowOrHideItems(value, hideAndShowItems);

            var hideAndShowGroups = new String[]
                                          {
                                              "Ticket", "HeaderLine1", "HeaderLine2", "HeaderLine3", "HeaderLine4",
                                              "Footer", "PTDActionAssignment", "PDActionAssignment"
                                          };
            if (value == false)
            {
                foreach (var hideAndShowGroup in hideAndShowGroups)
                {
                    _DeviceWidget.HideGroup(hideAndShowGroup);
                }
            }
            else
            {
                foreach (var showGroup in hideAndShowGroups)
                {
                    _DeviceWidget.ShowGroup(showGroup);
                }
            }
        }

        /// <summary>
        /// Applies the type- and license-dependent rules in order. DisablePaperOutDetection and the
        /// Ticket group are adjusted here after HideAllControls(true), and the marine bunker check
        /// runs last so it can hide an item the custody transfer rule has just shown.
        /// </summary>
        public void HideOrShowControls(int worldAreaCodeValue)
        {
            if (Device.Identity.DeviceTypeCode == 70)
            {
                // On device type 70, the paper-out option shows only for printer types 0 and 5.
                if (PrinterTypeCode == 0 || PrinterTypeCode == 5)
                {
                    _DeviceWidget.ShowOrHideItems(true, new string[] { "DisablePaperOutDetection" });
                }
                else
                {
                    _DeviceWidget.ShowOrHideItems(false, new string[] { "DisablePaperOutDetection" });
                }
            }
            if ((Device.Identity.DeviceTypeCode == 72) || (Device.Identity.DeviceTypeCode == 78))
            {
                var DisablePaperOutDetection = _DeviceWidget.GetControl("DisablePaperOutDetection") as ProLinkControl;
                //For dragonfly sensors - If Printer type is custom, 'Disable Paper Out Detection' checkbox is disabled because sensor only supports already defined hardcoded PortIDs 
                if (PrinterTypeCode == 3)
                {
                    _DeviceWidget.DisableControl(DisablePaperOutDetection);
                }
                else
                {
                    _DeviceWidget.EnableControl(DisablePaperOutDetection);
                }
            }

            // Types 2 and 3 hide the five font size items; every other type shows them.
            if (PrinterTypeCode == 2 || PrinterTypeCode == 3)
            {
                //no need to display the font size parameters
                _DeviceWidget.ShowOrHideItems(false, new String[] { "HeaderLine1FontSizeCode", "HeaderLine2FontSizeCode", "HeaderLine3FontSizeCode", "HeaderLine4FontSizeCode", "FooterFontSizeCode" });
            }
            else
            {
                _DeviceWidget.ShowOrHideItems(true, new String[] { "HeaderLine1FontSizeCode", "HeaderLine2FontSizeCode", "HeaderLine3FontSizeCode", "HeaderLine4FontSizeCode", "FooterFontSizeCode" });
            }

            // BatchCount needs both the discrete batch and custody transfer licenses together with
            // world area 0.
            if (Device.IsFeatureEnabled("IsDiscreteBatchFeatureLicensed") && Device.IsFeatureEnabled("IsCustodyTransferFeatureLicensed") && worldAreaCodeValue == 0)
            {
                _DeviceWidget.ShowOrHideItems(true, new String[] { "BatchCount" });
            }
            else
            {
                _DeviceWidget.ShowOrHideItems(false, new String[] { "BatchCount" });
            }

            if (Device.IsFeatureEnabled("IsCustodyTransferFeatureLicensed") && worldAreaCodeValue == 1)
            {
                _DeviceWidget.ShowOrHideItems(true, new String[] { "WMNumberOfTransferTickets", "StartNumberBOL", "WMPrintConditionCode", "EnablePrinterFormFeed", "PrintAlarmOccurred" });
            }
            else
            {
                _DeviceWidget.ShowOrHideItems(false, new String[] { "WMNumberOfTransferTickets", "StartNumberBOL", "WMPrintConditionCode", "EnablePrinterFormFeed", "PrintAlarmOccurred" });
            }

            // With world area 0 and custody transfer licensed but not discrete batch, the Ticket
            // group is hidden; any other combination shows it again.
            if (!Device.IsFeatureEnabled("IsDiscreteBatchFeatureLicensed") && Device.IsFeatureEnabled("IsCustodyTransferFeatureLicensed") && worldAreaCodeValue == 0)
            {
                _DeviceWidget.HideGroup("Ticket");
            }
            else
            {
                _DeviceWidget.ShowGroup("Ticket");
            }

            // Example: custody transfer licensed, world area 1 and a marine bunker license first
            // show the five transfer ticket items above, then hide WMPrintConditionCode here.
            if (Device.IsFeatureEnabled("IsCustodyTransferFeatureLicensed") && worldAreaCodeValue == 1)
            {
                if (Device.IsFeatureEnabled("IsMarineBunkerPermanentlyLicensed")
                    || Device.IsFeatureEnabled("IsMarineBunkerTemporarlyLicensed"))
                {
                    _DeviceWidget.HideItem("WMPrintConditionCode");
                }
            }
        }

        public override void UserValueChanged(object sender, DataItemEventArgs eventArgs)
        {
            base.UserValueChanged(sender, eventArgs);
        }

        public override void DeviceValueChanged(object sender, DataItemEventArgs eventArgs)
        {
            base.DeviceValueChanged(sender, eventArgs);
            var PrintTestPage = _DeviceWidget.GetControl("PrintTestPage") as ProLinkButton;
            // A new world area value reapplies the rules at once, and Convert.ToInt16 throws if
            // the value is not a number in range. The wordAreaCode field is left unchanged here.
            if ((eventArgs.Item).Name == "WorldAreaCode" && (eventArgs.Item).Value != null)
            {
                HideOrShowControls(Convert.ToInt16((eventArgs.Item).Value));
            }

            // A license key change reapplies the rules with the widget's current WorldAreaCode
            // item value.
            if ((eventArgs.Item.Name == "PermanentLicenseKeyString" || eventArgs.Item.Name == "PermanentLicenseKeyStringTWChar"
                || eventArgs.Item.Name == "TemporaryLicenseKeyString" || eventArgs.Item.Name == "TemporaryLicenseKeyStringTWChar") && (eventArgs.Item).Value != null)
            {
                var item = _DeviceWidget.GetItem("WorldAreaCode") as DataItem;
                if ((eventArgs.Item).Value != null)
                {
                    HideOrShowControls(Convert.ToInt16(item.Value));
                }
            }

            if ((eventArgs.Item).Name == "PrinterTypeCode" && (eventArgs.Item).Value != null)
            {
                // The value is compared as text, so it counts only if its string form is exactly
                // 6. Only PrintTestPage is toggled here; AbortPrint keeps its visibility from the
                // last read.
                if ((eventArgs.Item).Value.ToString() == "6")
                {
                    HideAllControls(false);
                    if (PrintTestPage != null)
                    {
                        PrintTestPage.Visible = false;
                    }
                }
                else
                {
                    HideAllControls(true);
                    // The new type must be stored before HideOrShowControls is called, because
                    // that method reads the field.
                    PrinterTypeCode = Convert.ToInt16((eventArgs.Item).Value);
                    HideOrShowControls(wordAreaCode);
                    if (PrintTestPage != null)
                    {
                        PrintTestPage.Visible = true;
                    }
                }
            }
            // An IP address change is passed to the IP control of the same name.
            if ((eventArgs.Item.Name).Equals("PrinterIPAddr"))
            {
                SetIPControlValue(eventArgs.Item.Name);
            }
        }

        /// <summary>
        /// Does nothing unless a control with the item's name exists and is an IPAddressControl;
        /// that control is given the item name to set its value.
        /// </summary>
        public void SetIPControlValue(string ItemName)
        {
            IProLinkControl control = _DeviceWidget.GetControl(ItemName);
            if (control != null)
            {
                var ipControl = control as IPAddressControl;
                if (ipControl != null)
                {
                    ipControl.SetIPAddressControlValue(ItemName);
                }
            }
        }
    }
}

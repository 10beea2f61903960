/*
 * Controls which special-equation groups ("QuarticEquation", "SpcEquation1", "SpcEquation2") and
 * the "Quartic" radio button the density widget shows. All groups start hidden at subscription.
 * After each read, and whenever one of the four selector items changes on the user or device side,
 * EnableDisableControls shows the group of the first selector holding "True". The Quartic radio
 * button's visibility and checked state come from one of three variants, chosen by device feature:
 * Viscomaster, fork density or any other device. These variants run again after each read and
 * whenever "FeatureKeyCode" or "InterfaceType" changes on the device.
 */
using System;
using ProLink.Core.Client;
using ProLink.DeviceUI;
using NLog;
using ProLink.Controls;
using ProLink.Core.UI;

namespace ProLink.Density
{
	internal class SpecialEquationMediator : WidgetMediatorBase
	{
		public SpecialEquationMediator(string name, ProLink.Core.Client.IDeviceWidget dataConfiguration, ProLink.Core.WidgetDefinition widgetDefinition)
			: base(name, dataConfiguration, widgetDefinition)
		{
		}
		public override void InitializeSubscription()
		{
			base.InitializeSubscription();
			// The three groups are hidden right after the base subscription setup, so none of them
			// appears before a read decides which one applies.
			this._DeviceWidget.ShowOrHideGroups(false, "QuarticEquation", "SpcEquation1", "SpcEquation2");
		}
		
		public override void AfterReadItems(object source, ProLink.Core.Client.ResultValueItemsEventArgs eventArgs)
        {
            // The order matters. Group selection runs first, the Orion override may then hide
            // everything, and the quartic variant runs last. That last step can show
            // "QuarticEquation" again when the variant offers Quartic and the "Quartic" item is
            // true.
            base.AfterReadItems(source, eventArgs);
            EnableDisableControls();
			if((base.Device.IsFeatureEnabled("IsOrionGasDensity") || base.Device.IsFeatureEnabled("IsOrionGasBasic") || base.Device.IsFeatureEnabled("IsOrionViscomaster") || base.Device.IsFeatureEnabled("IsOrionViscomasterDynamic") || base.Device.IsFeatureEnabled("IsOrionViscDradatia")))
			{
			// The result of the `as` cast is stored as a DataItem. The following `is` test
			// therefore rejects both a null item and a non-enum item before Value is read, and the
			// type is matched as the text "2".
			DataItem item1 = base._DeviceWidget.GetItem("DEN_SpecialEquationType") as ProLink.Core.Client.EnumDataItem;
			if (item1 is ProLink.Core.Client.EnumDataItem && item1.Value.ToString() == "2")
				{
				base._DeviceWidget.ShowOrHideGroups(false, "QuarticEquation", "SpcEquation1", "SpcEquation2");
				}
			}
			/*to disable and enable Radio button Quartic, hydra check is included*/
			if (base.Device.IsFeatureEnabled("IsOrionViscomaster")) {
				// Viscomaster is checked before fork density, so a device with both features takes
				// the HFVM variant. The same selection is repeated in DeviceValueChanged, and the
				// two places must stay in step.
				EnableDisableQuarticGroup_HFVM();
			}
			else if(base.Device.IsFeatureEnabled("IsOrionForkDensity")){
				EnableDisableQuarticGroup_FDM();
			}
			else
			{
				EnableDisableQuarticGroup();
			}
		}
		
		public override void DeviceValueChanged(object sender, ProLink.Core.Client.DataItemEventArgs eventArgs)
		{
			base.DeviceValueChanged(sender, eventArgs);
			// A changed feature key or interface type can change which variant applies and whether
			// Quartic is offered at all, so the quartic pass runs again.
			if (eventArgs.Item.Name == "FeatureKeyCode" || eventArgs.Item.Name == "InterfaceType")
			{
				if (base.Device.IsFeatureEnabled("IsOrionViscomaster"))
				{
					EnableDisableQuarticGroup_HFVM();
				}
				else if(base.Device.IsFeatureEnabled("IsOrionForkDensity")){
				EnableDisableQuarticGroup_FDM();
				}
			 else
			 {
				 EnableDisableQuarticGroup();
			 }
			}
			// Device-side changes to any of the four selector items re-run the group selection, in
			// the same way UserValueChanged does for user edits.
			if (eventArgs.Item.Name == "Type1" || eventArgs.Item.Name == "Type2" || eventArgs.Item.Name == "Quartic" || eventArgs.Item.Name == "SpecialNone")
			{
				EnableDisableControls();
			}
		}
		
		/// <summary>
		/// Variant for devices that are neither Viscomaster nor fork density. Quartic is offered
		/// only when "InterfaceType" is non-zero and "ED" is enabled. For example, InterfaceType 0
		/// goes to the else branch, which unchecks and hides the radio button and hides the group.
		/// When Quartic is offered, the group's visibility follows the "Quartic" item's Value,
		/// while the radio button's check follows the DeviceValue of "DEN_SpecialEquationType".
		/// </summary>
		private void EnableDisableQuarticGroup()
        {
            ProLink.Core.Client.DataItem dataItemForInterfaceType = base._DeviceWidget.GetItem("InterfaceType");
            if (((dataItemForInterfaceType != null) && (dataItemForInterfaceType.Value != null))&& (Convert.ToInt16(dataItemForInterfaceType.Value) != 0) && (base.Device.IsFeatureEnabled("ED")))
            {
                IProLinkControl quarticControl = base._DeviceWidget.GetControl("Quartic");
                {
                    if (quarticControl != null)
                    {
                        ProLinkRadioButton quarticRadioButton = quarticControl as ProLinkRadioButton;
                        base._DeviceWidget.ShowControl(quarticRadioButton);
                        //set the visb based on its value
                        DataItem item = base._DeviceWidget.GetItem("Quartic");
                        if ((item != null) && (item.Value != null) && Convert.ToBoolean(item.Value))
                        {
                            this._DeviceWidget.ShowGroup("QuarticEquation");
                        }
                        else
                        {
                            this._DeviceWidget.HideGroup("QuarticEquation");
                        }
                        //set the active chk of quartic radio
                        DataItem itemQuartic = base._DeviceWidget.GetItem("DEN_SpecialEquationType");
                        if ((itemQuartic != null) && ((itemQuartic.DeviceValue != null)))
                        {
                            // A device special equation type of 2 checks the quartic radio button,
                            // and any other value unchecks it. A null item or null DeviceValue
                            // leaves the check state as it was.
                            if (Convert.ToInt16(itemQuartic.DeviceValue) == 2)
                            {
                                quarticRadioButton.RadioButtonChecked(true);
                            }
                            else
                            {
                                quarticRadioButton.RadioButtonChecked(false);
                            }
                        }
                    }
                }
            }
            else
            {
                // The radio button is unchecked before it is hidden, so a hidden Quartic choice is
                // not left selected. The group is hidden even when the control is not found.
                IProLinkControl quarticControl = base._DeviceWidget.GetControl("Quartic");
                {
                    if (quarticControl != null)
                    {
                        ProLinkRadioButton quarticRadioButton = quarticControl as ProLinkRadioButton;
                        quarticRadioButton.RadioButtonChecked(false);
                        base._DeviceWidget.HideControl(quarticRadioButton);
                    }
                }
                this._DeviceWidget.HideGroup("QuarticEquation");
            }
        }
		
		/// <summary>
		/// Fork density variant. It works like EnableDisableQuarticGroup, except Quartic is offered
		/// for any "InterfaceType" other than 2, still only with ED enabled. For example,
		/// InterfaceType 0 offers Quartic here but hides it in the general variant.
		/// </summary>
		private void EnableDisableQuarticGroup_FDM()
        {
            ProLink.Core.Client.DataItem dataItemForInterfaceType = base._DeviceWidget.GetItem("InterfaceType");
            if (((dataItemForInterfaceType != null) && (dataItemForInterfaceType.Value != null))&& (Convert.ToInt16(dataItemForInterfaceType.Value) != 2) && (base.Device.IsFeatureEnabled("ED")))
            {
                IProLinkControl quarticControl = base._DeviceWidget.GetControl("Quartic");
                {
                    if (quarticControl != null)
                    {
                        ProLinkRadioButton quarticRadioButton = quarticControl as ProLinkRadioButton;
                        base._DeviceWidget.ShowControl(quarticRadioButton);
                        //set the visb based on its value
                        DataItem item = base._DeviceWidget.GetItem("Quartic");
                        if ((item != null) && (item.Value != null) && Convert.ToBoolean(item.Value))
                        {
                            this._DeviceWidget.ShowGroup("QuarticEquation");
                        }
                        else
                        {
                            this._DeviceWidget.HideGroup("QuarticEquation");
                        }
                        //set the active chk of quartic radio
                        DataItem itemQuartic = base._DeviceWidget.GetItem("DEN_SpecialEquationType");
                        if ((itemQuartic != null) && ((itemQuartic.DeviceValue != null)))
                        {
                            if (Convert.ToInt16(itemQuartic.DeviceValue) == 2)
                            {
                                quarticRadioButton.RadioButtonChecked(true);
                            }
                            else
                            {
                                quarticRadioButton.RadioButtonChecked(false);
                            }
                        }
                    }
                }
            }
            else
            {
                IProLinkControl quarticControl = base._DeviceWidget.GetControl("Quartic");
                {
                    if (quarticControl != null)
                    {
                        ProLinkRadioButton quarticRadioButton = quarticControl as ProLinkRadioButton;
                        quarticRadioButton.RadioButtonChecked(false);
                        base._DeviceWidget.HideControl(quarticRadioButton);
                    }
                }
                this._DeviceWidget.HideGroup("QuarticEquation");
            }
        }
		
		/// <summary>
		/// Viscomaster variant. There is no ED check, and Quartic is offered only when
		/// "InterfaceType" is exactly 1. Values 0 or 2, a missing item or a null value all uncheck
		/// and hide the radio button and hide the group.
		/// </summary>
		private void EnableDisableQuarticGroup_HFVM()
        {
            ProLink.Core.Client.DataItem dataItemForInterfaceType = base._DeviceWidget.GetItem("InterfaceType");
            if (((dataItemForInterfaceType != null) && (dataItemForInterfaceType.Value != null))&& (((Convert.ToInt16(dataItemForInterfaceType.Value) == 1) )  ))
            {
                IProLinkControl quarticControl = base._DeviceWidget.GetControl("Quartic");
                {
                    if (quarticControl != null)
                    {
                        ProLinkRadioButton quarticRadioButton = quarticControl as ProLinkRadioButton;
                        base._DeviceWidget.ShowControl(quarticRadioButton);
                        //set the visb based on its value
                        DataItem item = base._DeviceWidget.GetItem("Quartic");
                        if ((item != null) && (item.Value != null) && Convert.ToBoolean(item.Value))
                        {
                            this._DeviceWidget.ShowGroup("QuarticEquation");
                        }
                        else
                        {
                            this._DeviceWidget.HideGroup("QuarticEquation");
                        }
                        //set the active chk of quartic radio
                        DataItem itemQuartic = base._DeviceWidget.GetItem("DEN_SpecialEquationType");
                        if ((itemQuartic != null) && ((itemQuartic.DeviceValue != null)))
                        {
                            if (Convert.ToInt16(itemQuartic.DeviceValue) == 2)
                            {
                                quarticRadioButton.RadioButtonChecked(true);
                            }
                            else
                            {
                                quarticRadioButton.RadioButtonChecked(false);
                            }
                        }
                    }
                }
            }
            else
            {
                IProLinkControl quarticControl = base._DeviceWidget.GetControl("Quartic");
                {
                    if (quarticControl != null)
                    {
                        ProLinkRadioButton quarticRadioButton = quarticControl as ProLinkRadioButton;
                        quarticRadioButton.RadioButtonChecked(false);
                        base._DeviceWidget.HideControl(quarticRadioButton);
                    }
                }
                this._DeviceWidget.HideGroup("QuarticEquation");
            }
        }
		public override void UserValueChanged(object sender, DataItemEventArgs eventArgs)
		{
			base.UserValueChanged(sender, eventArgs);
			// User edits to any of the four selectors re-run the group selection at once. Other
			// items pass through to the base handling only.
			if (eventArgs.Item.Name == "Type1" || eventArgs.Item.Name == "Type2" || eventArgs.Item.Name == "Quartic" || eventArgs.Item.Name == "SpecialNone")
			{
				EnableDisableControls();
			}
		}
		
		/// <summary>
		/// The selectors are tested in a fixed priority: Quartic, then Type1, then Type2. The first
		/// whose Value text is "True" shows its own group, hides the other two and returns. For
		/// example, Quartic "False" with Type1 "True" shows SpcEquation1 and hides QuarticEquation
		/// and SpcEquation2, and Type2 is never read. If no selector is "True", all three groups
		/// end up hidden.
		/// </summary>
		public void EnableDisableControls()
		{
			DataItem item = base._DeviceWidget.GetItem("Quartic");
			if (item != null && item.Value != null)
			{
				// The test compares text, so a boolean true matches through its "True" string
				// form. A null Value falls through to the next selector.
				if (item.Value.ToString() == "True")
				{
					this._DeviceWidget.ShowGroup("QuarticEquation");
					this._DeviceWidget.ShowOrHideGroups(false, "SpcEquation1", "SpcEquation2");
					return;
				}
			}
			item = base._DeviceWidget.GetItem("Type1");
			if (item != null && item.Value != null)
			{
				if (item.Value.ToString() == "True")
				{
					this._DeviceWidget.ShowGroup("SpcEquation1");
					this._DeviceWidget.ShowOrHideGroups(false, "QuarticEquation", "SpcEquation2");
					return;
				}
			}
			item = base._DeviceWidget.GetItem("Type2");
			if (item != null && item.Value != null)
			{
				if (item.Value.ToString() == "True")
				{
					this._DeviceWidget.ShowGroup("SpcEquation2");
					this._DeviceWidget.ShowOrHideGroups(false, "QuarticEquation", "SpcEquation1");
					return;
				}
			}
			// Both branches hide all three groups, so the outcome here does not depend on whether
			// the SpecialNone item exists or has a value.
			item = base._DeviceWidget.GetItem("SpecialNone");
			if (item != null && item.Value != null)
			{
					this._DeviceWidget.ShowOrHideGroups(false, "QuarticEquation", "SpcEquation1", "SpcEquation2");
			}
			else
			{
					this._DeviceWidget.ShowOrHideGroups(false, "QuarticEquation", "SpcEquation1", "SpcEquation2");
			}
		}
	}
}

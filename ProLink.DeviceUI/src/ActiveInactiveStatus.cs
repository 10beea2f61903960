/*
 * Turns three correction factors read from the device into localized Active or Inactive labels.
 * After each read, AfterReadItems looks for each factor's key in the result collection, converts a
 * non-null value to double and compares it with 1.0. It then passes a state resource key to
 * ChangeState, which fetches the localized string through the device's resource provider and
 * writes it into the named static text block. A factor that is absent from a read, or whose value
 * is null, leaves its label as it was, so a label only changes on reads that carry its item.
 */
using ProLink.Controls;
using ProLink.Core;
using ProLink.Core.Client;
using System;
using System.Linq;
using System.Text;

namespace ProLink.DeviceUI
{
   /* Adding Active/Inactive as labels - <Start> */
    public class ActiveInactiveStatus : WidgetMediatorBase, IWidgetMediator
    {
        /// <summary>
        /// Each field keeps the last value converted in AfterReadItems and starts at 0; each read
        /// that carries the item overwrites it.
        /// </summary>
        private double pressureCorrection = 0;
        private double densityFactorCorrection = 0;
        private double correctionFactor = 0;
        public ActiveInactiveStatus(string name, IDeviceWidget dataConfiguration, WidgetDefinition widgetDefinition): base(name, dataConfiguration, widgetDefinition) { }

        // If pressure correction is below 1.0, the correction will display Active
        // Similarly, for others, If correction is below 1.0, the correction will display Active
        // Else correction will display Inactive.
        public override void AfterReadItems(object source, ResultValueItemsEventArgs eventArgs)
        {
            // The base handling runs first; the labels are then set from the same result
            // collection.
            base.AfterReadItems(source, eventArgs);
            if (eventArgs.ItemValueResultCollection.Contains("CurrentPressureCompEffectOnFlow"))
            {
                if (eventArgs.ItemValueResultCollection["CurrentPressureCompEffectOnFlow"].Value != null)
                {
                    pressureCorrection = Convert.ToDouble(eventArgs.ItemValueResultCollection["CurrentPressureCompEffectOnFlow"].Value);

                    if (pressureCorrection < 1.0)
                    {
                        ChangeState("PressureState", "Active");
                    }
                    else
                    {
                        ChangeState("PressureState", "Inactive");
                    }
                }
            }

            if (eventArgs.ItemValueResultCollection.Contains("DensityCorrectionFactor"))
            {
                if (eventArgs.ItemValueResultCollection["DensityCorrectionFactor"].Value != null)
                {
                    // DensityCorrectionFactor drives the SoundCorrectionState label, not a label
                    // named after the factor itself.
                    densityFactorCorrection = Convert.ToDouble(eventArgs.ItemValueResultCollection["DensityCorrectionFactor"].Value);
                    if (densityFactorCorrection < 1.0)
                    {
                        ChangeState("SoundCorrectionState", "Active");
                    }
                    else
                    {
                        ChangeState("SoundCorrectionState", "Inactive");
                    }
                }
            }

            if (eventArgs.ItemValueResultCollection.Contains("LDCorrectionFactor"))
            {
                if (eventArgs.ItemValueResultCollection["LDCorrectionFactor"].Value != null)
                {
                    correctionFactor = Convert.ToDouble(eventArgs.ItemValueResultCollection["LDCorrectionFactor"].Value);
                    if (correctionFactor < 1.0)
                    {
                        ChangeState("LDCorrectionState", "Active");
                    }
                    else
                    {
                        ChangeState("LDCorrectionState", "Inactive");
                    }
                }
            }            
        }

        /// <summary>
        /// The state argument is a resource key, not display text. If the control is missing or
        /// isn't a ProLinkStaticTextBlock, nothing is changed.
        /// </summary>
        public void ChangeState(string parameter, string state)
        {
            ProLink.Core.UI.IProLinkControl proLinkControl = _DeviceWidget.GetControl(parameter);
            if(proLinkControl != null)
            {
                ProLinkStaticTextBlock proLinkStaticTextBlock = proLinkControl as ProLinkStaticTextBlock;
                if(proLinkStaticTextBlock != null)
                {
                    proLinkStaticTextBlock.SetLabelText(_DeviceWidget.Device.Context.ResourceProvider.GetString(state));                
                }
            }            
        }
    }
    /* Adding Active/Inactive as labels - <End> */
}

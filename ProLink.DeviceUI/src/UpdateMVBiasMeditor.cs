#region Using

using System.Linq;
using System.Windows.Forms;
using System.Windows;
using ProLink.Infrastructure;
using ProLink.Core;
using ProLink.Core.Client;
using ProLink.Core.UI;
using ProLink.Controls;


#endregion

namespace ProLink.DeviceUI
{
    /// <summary>
    /// After each read, copies the LPO and RPO export stiffness bias values from the meter
    /// verification baseline collection into the new value fields.
    /// </summary>
    public class UpdateMVBiasMeditor : WidgetMediatorBase
    {
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="name">mediator name</param> 
        /// <param name="dataConfiguration">WidgetDataConfiguration instance (required, not optional)</param>
        /// <param name="widgetDefinition">WidgetDefinition instance</param>
        public UpdateMVBiasMeditor(string name, IDeviceWidget dataConfiguration, WidgetDefinition widgetDefinition)
            : base(name, dataConfiguration, widgetDefinition)
        {
        }

        /// <summary>
        /// After reads items event.
        /// </summary>
        /// <param name="source">sender</param>
        /// <param name="eventArgs">event arguments</param>
        public override void AfterReadItems(object source, ResultValueItemsEventArgs eventArgs)
        {
            base.AfterReadItems(source, eventArgs);
            UpdateMVBias();
        }

        /// <summary>
        /// To update the new stiffness bias values from the baseline collection.
        /// </summary>
        private void UpdateMVBias()
        {
         
            // Assumes the baseline collection is not null; a null collection would throw on the
            // Where call.
            ItemValueCollection myCollection = Device.GetMeterVerificationBaselineCollection.BaselineCollection;
           
            // Update LPO
            var item = myCollection.Where(col => col.Name == "MVLPOExportStiffnessBias").FirstOrDefault();
            // A missing entry or null value leaves LPOExpNewValue unchanged instead of clearing
            // it.
            if (item != null && item.Value != null)
            {
                _DeviceWidget.SetValue("LPOExpNewValue",item.Value);
            }
          
            // Update RPO
            item = myCollection.Where(col => col.Name == "MVRPOExportStiffnessBias").FirstOrDefault();
            // The RPO field is handled independently, so one side can update while the other keeps
            // its old value.
            if (item != null && item.Value != null)
            {
                _DeviceWidget.SetValue("RPOExpNewValue",item.Value);
            }
            
        }
    }
}

/*
 * Builds the dashboard's binding model: Initialize creates a DeviceTabViewModel, hands it the
 * current Context and initializes it, so Context must be assigned before Initialize.
 */
using ProLink.Core.Client;
using Unity;
using ProLink.Core.UI;
using Microsoft.Practices.Composite.Events;
using Microsoft.Practices.Composite;
using ProLink.Core.Configuration;
using System.Windows;

namespace ProLink.Controls
{
    public class DeviceMainViewModel
    {


        #region Device Tab
        public DeviceTabViewModel DeviceTab { get; set; }

        #endregion
        public IDeviceContext Context { get; set; }

        public void Initialize()
        {
            DeviceTab = new DeviceTabViewModel();
            DeviceTab.Context = Context;
            DeviceTab.Initilize();
        }
    }
}

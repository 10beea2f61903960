/*
 * A write operation whose Execute touches neither the device nor the widget and always returns
 * false.
 */
using System;
using ProLink.Core;
using ProLink.Core.Configuration;
using ProLink.Core.Client;
using ProLink.DataEntityLibrary;
using NLog;
using ProLink.Infrastructure;
using ProLink.Controls;
using ProLink.MessageBox;
using System.Windows;
using System.Linq.Expressions;

namespace ProLink.DeviceUI
{
    public class SaveBaseLineOperation : WriteHotItemsOperation, IOperation, IDisposable
    {
        /// <summary>
        /// Only hands the widget to the base operation.
        /// </summary>
        public SaveBaseLineOperation(IDeviceWidget DeviceDataConfiguration)
            : base(DeviceDataConfiguration)
        {

        }
        public override bool Execute()
        {
            return false;
        }
    }
}

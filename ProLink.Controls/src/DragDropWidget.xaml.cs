/*
 * Widget control whose Initialize runs the base widget setup and then prepares its hosted
 * DeviceWidget.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using ProLink.Core.UI;
using ProLink.Core.Configuration;
using ProLink.Core;

namespace ProLink.Controls
{
    /// <summary>
    /// Interaction logic for DragDropWidget.xaml
    /// </summary>
    public partial class DragDropWidget : ProLinkWidgetControl
    {
        public DragDropWidget()
        {
            InitializeComponent();
        }  

        public override void Initialize()
        {
            base.Initialize();

            // DeviceWidget must already be assigned, and it is initialized before it subscribes.
            DeviceWidget.Initialize();
            DeviceWidget.Subscribe();
        }
    }
}

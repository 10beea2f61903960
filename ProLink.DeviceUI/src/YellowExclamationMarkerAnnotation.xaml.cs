/*
 * A SciChart custom annotation drawn from its XAML; SmvStatisticalGraphModel adds one at the x
 * index of each aborted run.
 */
using SciChart.Charting.Visuals.Annotations;
using System.Windows;
using System.Windows.Controls;

namespace ProLink.DeviceUI
{
    /// <summary>
    /// Interaction logic for YellowExclamationMarkerAnnotation.xaml
    /// </summary>
    public partial class YellowExclamationMarkerAnnotation : CustomAnnotation
    {
        public YellowExclamationMarkerAnnotation()
        {
            InitializeComponent();
        }
    }
}

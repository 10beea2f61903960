// Stand-in for the WPF Toolkit's charting (System.Windows.Controls.DataVisualization.Charting), written for this program: the code imports the namespace and uses none of its types.
using System.Windows.Controls;

namespace System.Windows.Controls.DataVisualization.Charting
{
    /// <summary>The toolkit's chart control; here so that the namespace the code imports exists.</summary>
    public class Chart : Control { }
}

using System;
using System.Windows;
using System.Windows.Controls;

namespace ProLink.Controls
{
    /// <summary>
    /// A maximized window that shows a trend graph moved into MaximizedTrendViewContainer; on close it
    /// raises closeMaximizedTrendGraph so the owner takes the graph back.
    /// </summary>
    public class MaximizedTrendView : ProLinkWindow
    {
        public event MaximizeTrendGraphClose closeMaximizedTrendGraph;

        public MaximizedTrendView()
        {
            MaximizedTrendViewContainer = new Grid();
            Content = MaximizedTrendViewContainer;
            WindowState = WindowState.Maximized;
            Closed += MaximizedTrendView_Closed;
        }

        public Grid MaximizedTrendViewContainer { get; private set; }

        private void MaximizedTrendView_Closed(object sender, EventArgs e)
        {
            if (closeMaximizedTrendGraph != null)
                closeMaximizedTrendGraph();
        }
    }
}

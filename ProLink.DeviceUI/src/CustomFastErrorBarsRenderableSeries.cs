/*
 * Provides a SciChart error-bar series whose bars start out with a fixed narrow width.
 */
namespace ProLink.DeviceUI
{
    public class CustomFastErrorBarsRenderableSeries : SciChart.Charting.Visuals.RenderableSeries.FastErrorBarsRenderableSeries
    {
        public CustomFastErrorBarsRenderableSeries()
        {
            // Set in the constructor, so it can still be changed after construction.
            DataPointWidth = 0.03;
        }
    }
}

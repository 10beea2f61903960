/*
 * Turns the two baseline choices on the screen into one BaselinePoint value. Execute checks
 * Point1Baseline and Point2Baseline and sets the BaselinePoint definition's Value to "0" or "1"
 * for the one reading "True". It then clears the hot items whose source is Screen and returns
 * true.
 */
using ProLink.Core;
using ProLink.DataEntityLibrary;
using ProLink.Core.Configuration;
using ProLink.Core.Client; 
namespace ProLink.DeviceUI
{
    public class SelectBaselinePoint : WriteHotItemsOperation, IOperation
    {
       /// <summary>
       /// Class for Select Baseline Point
       /// </summary>
       /// <param name="DeviceDataConfiguration">DeviceDataConfiguration</param>
        public SelectBaselinePoint(IDeviceWidget DeviceDataConfiguration)
            : base(DeviceDataConfiguration)
        {
        }

        /// <summary>
        /// Method for Executing the Select Baseline Point
        /// </summary>
        /// <returns></returns>
        public override bool Execute()
        {
            var PointNames = new[] { "Point1Baseline", "Point2Baseline"};
           
            foreach (var name in PointNames)
            {
                var baseline = Device.GetDataItemDefinition("BaselinePoint");
                var Baselinepoint = _DeviceWidget.GetItem(name);
                // The value must print as exactly "True"; if both points do, Point2 runs last and
                // its "1" wins.
                if ((baseline != null) && (Baselinepoint.Value != null) && (Baselinepoint.Value.ToString() == "True"))
                {
                    switch (name)
                    {
                        case "Point1Baseline":
                            baseline.Value = "0";
                            break;

                        case "Point2Baseline":
                            baseline.Value = "1";
                            break;
                    }
                }
            }
            // Clearing runs whether or not any point was selected.
            _DeviceWidget.ClearHotItemsBySource("Screen");  
            return true;
        }
    }
}

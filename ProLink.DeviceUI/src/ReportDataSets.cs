/*
 * Holds one verification report with its test information and a state flag, with no behavior.
 */
using ProLink.DataEntityLibrary;

namespace ProLink.DeviceUI
{
    class ReportDataSets
    {
        public ReportDataSets()
        { }


        public MVReport Report { get; set; }
        public MVTestInfo TestInfo { get; set; }
        public bool MVState { get; set; }
       
    }
}

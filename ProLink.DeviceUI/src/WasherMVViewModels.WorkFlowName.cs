/*
 * Numbers the workflow states: customer info, before start, completion, aborts, offline failure,
 * and viewing reports or graphs.
 */
namespace ProLink.DeviceUI
{
    public enum WorkFlowName
    {
        CustomerInfo = 0,
        BeforeMVStart = 1,
        AfterMVComplete = 2,
        ViewPreviousReport = 3,
        ShowGraph = 4,
        ShowReport = 5,
        AfterAbort = 6,
        MVFailedOffline = 7,
        AfterManualAbort = 8
    }
}

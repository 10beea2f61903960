namespace ProLink.DeviceUI
{
    /// <summary>
    /// Values written to EnableFCFVerification (and kept in Device.MVMode) to run the meter verification, as the
    /// operations write them with literals: 1 starts it with the outputs held at their last value (RunNormalMeterVerificationOperation,
    /// RunMVOperationFromFieldBaselineOperation; FieldReferenceRunNormalMeterVerificationOperation writes 1 and keeps it as POST),
    /// 6 starts it while measuring continues, and 5 aborts it on Gen5 and FRP devices (AbortMeterVerificationOperation).
    /// </summary>
    public enum MeterVerificationMode
    {
        StartMeterVerification = 1,
        POST = 1,
        AbortMeterVerification = 5,
        ContinueMeterVerification = 6
    }

    /// <summary>
    /// EnableFCFVerification value of the field reference point run: 3, as RunMeterVerificationReferencePointOperation writes it.
    /// </summary>
    public enum MVStatus
    {
        FieldReferencePoint = 3
    }

    /// <summary>
    /// AlgorithmState values: 0 is the inactive state, the only one from which a new run starts
    /// (RunMVOperationFromFieldBaselineOperation.DoMeterVerification, MVStartPageSimulationViewModel).
    /// </summary>
    public enum AlgorithmState
    {
        Inactive = 0
    }

    /// <summary>
    /// AbortCode values: 0 no abort (every report filter takes abort code 0 as a completed run), 1 the user's abort (the one
    /// non-zero code HistoryMeterStatusViewModel gives no correction hint, like 0).
    /// </summary>
    public enum AlgorithmAbortCode
    {
        NoAbortRequest = 0,
        UserAbortRequest = 1
    }

    /// <summary>
    /// StateAtAbort values while no abort was requested, as MVFRPPageViewModel's SetAbourtStatus handles the same cases with
    /// literals: 0 idle with no results, 1 running with no results, 15 and 16 a finished run whose result the stiffness
    /// items give.
    /// </summary>
    public enum AbortState
    {
        IdleNoResults = 0,
        ActiveNoResults = 1,
        IdleWithResults = 15,
        ActiveWithResults = 16
    }

    /// <summary>
    /// StateAtAbort of a completed run: 16 (HistoryMeterStatusViewModel, MVTestResult, MVGraphSetting).
    /// </summary>
    public enum StateAtAbort
    {
        Complete = 16
    }

    /// <summary>
    /// Device.SMVResult values, as OverallStatusMediator shows them and MVFRPPageViewModel sets them ("0: PASSED, 1: ABORTED,
    /// 2: FAILED").
    /// </summary>
    public enum VerificationResult
    {
        VerificationTestPass = 0,
        VerificationAborted = 1,
        VerificationTestFail = 2
    }

    /// <summary>
    /// OutputStateDuringFCFV values: 0 outputs held at their last value, 1 held at the fault value
    /// (RunMVOperationFromFieldBaselineOperation, RunNormalMeterVerificationOperation).
    /// </summary>
    public enum OutputFCFType
    {
        Heldat_LastValue = 0,
        Heldat_Fault = 1
    }

    /// <summary>
    /// MVReport.SourceType of a run that ProLink started: 1 (MVTestResult's ProLink_Initiated).
    /// </summary>
    public enum MVDataSource
    {
        DataSourceOnline = 1
    }

    /// <summary>
    /// MVReport.SourceType of the reports the report lists leave out: 2, online MC diagnostics (MVReportPage's
    /// ReportCollectionWithbaselineCnt, which BaseLineReportControl repeats with this table, and its other report filters).
    /// </summary>
    public enum MVReportSourceType
    {
        MV = 2,
        Calibration = 2
    }

    /// <summary>
    /// MVReport.SourceType of the runs read from the device rather than started here: 2 (as MVReportSourceType).
    /// </summary>
    public enum MeterVerificationFileType
    {
        SensorFile = 2
    }

    /// <summary>
    /// Names of the meter verification data items named by nameof; each value is the item's name.
    /// </summary>
    public static class NamedTags
    {
        public const string AbortCode = "AbortCode";
    }
}

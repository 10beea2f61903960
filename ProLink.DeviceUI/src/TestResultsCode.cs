namespace ProLink.DeviceUI
{
    /// <summary>
    /// Values of the item TestResultsCode. The code of a completed test is not in the code base: it holds a number
    /// no device reports until the table joins, so DataViewGridMediator's completed branch is not taken.
    /// </summary>
    public enum TestResultsCode
    {
        Completed = 104000
    }
}

namespace ProLink.DeviceUI
{
    using System;

    /// <summary>
    /// Interface contains methods for MV start page
    /// </summary>
    public interface IMVStartPage
    {
        /// <summary>
        /// Set Zero Changed.
        /// </summary>
        /// <param name="bChanged">When set to true zero has changed</param>
        /// <param name="m_strZeroChangeDetails">Zero change details</param>
        void SetZeroChanged(bool bChanged, string m_strZeroChangeDetails);

        /// <summary>
        /// Set configuration Changed.
        /// </summary>
        /// <param name="bChanged">When set to true configuration has changed</param>
        /// <param name="m_strCfgChangeDetails">Configuration change details</param>
        void SetConfigChanged(bool bChanged, string m_strCfgChangeDetails);

        /// <summary>
        /// Set the run counter.
        /// </summary>
        /// <param name="runCounter">Run counter value</param>
        void SetRunCounter(string runCounter);
        
        /// <summary>
        /// Updates the progress.
        /// </summary>
        /// <param name="progressValue">Progress value</param>
        void UpdateProgress(int progressValue);

        /// <summary>
        /// Set start abort text.
        /// </summary>
        /// <param name="abortText">Start or abort text</param>
        void SetStartAbortText(string abortText);

        /// <summary>
        /// Resets the output behavior.
        /// </summary>
        /// <param name="value">Indicates output behaviorr options value</param>
        void ResetOutputBehavior(bool value);
   
        /// <summary>
        /// Sets the state of the algorithm.
        /// </summary>
        /// <param name="algorithmState">current algorithm state</param>
        void SetAlgorithmState(string algorithmState);

        /// <summary>
        /// Sets the MV state label.
        /// </summary>
        /// <param name="abortMessage">The abortMessage state label message</param>
        void SetMVStateLabel(string abortMessage);

        /// <summary>
        /// Sets the MV state image.
        /// </summary>
        /// <param name="abortStatus">The abort status.</param>
        void SetMVStateImage(AbortStatus abortStatus);

        /// <summary>
        /// Gets the MV status text.
        /// </summary>
        /// <returns>Returns MV status text</returns>
        string GetMVStatusText();

        /// <summary>
        /// Gets the state of the changed.
        /// </summary>
        /// <param name="zeroChanged">When zero has changed it contains true otherwise false</param>
        /// <param name="configChanged">When configure has changed it contains true otherwise false</param>
        void GetChangedStatus(out bool zeroChanged, out bool configChanged);
        
        /// <summary>
        /// Gets the state of the hold at fault.
        /// </summary>
        /// <returns>Returns hold at fault state</returns>
        bool GetHeldatFaultState();

        /// <summary>
        /// Gets the state of the hold at last.
        /// </summary>
        /// <returns>Returns hold at last state</returns>
        bool GetHeldatLastState();

        /// <summary>
        /// Gets the state of the continue.
        /// </summary>
        /// <returns>Returns continue state</returns>
        bool GetContinueState();

        /// <summary>
        /// Shows the failed MSG.
        /// </summary>
        void ShowFailedMsg();

        /// <summary>
        /// Determines wheather meter verification is in progress or not.
        /// </summary>
        /// <returns>Returns true if meter verification is in progress otherwise false</returns>
        bool IsMVInProgress();

        /// <summary>
        /// Aborts the meter verification.
        /// </summary>
        /// <param name="isViewtoCloseAfterAbort">When set to true to close view after meter verification is aborted.</param>
        void AbortMeterVerification(bool isViewtoCloseAfterAbort);

        /// <summary>
        /// Sets the visiblity for animate image.
        /// </summary>
        /// <param name="isVisble">When set to true image should be visible</param>
        void SetVisiblityforAnimatedImage(bool isVisble);

        /// <summary>
        /// MVs the completed.
        /// </summary>
        void MVCompleted();

        /// <summary>
        /// Save data to CSV
        /// </summary>
        void SaveDataToCSV();

        /// <summary>
        /// Sets the button state.
        /// </summary>
        /// <param name="status">When set to true all buttons should be enables otherwise its disabled</param>
        void SetButtonState(bool status);

        /// <summary>
        /// Save factory configuration operation.
        /// </summary>
        void SaveFactoryConfigurationOperation();

        /// <summary>
        /// Set MV abort status.
        /// </summary>
        /// <param name="status">Meter verification abort status</param>
        void SetMVAbortStatus(string status);

        /// <summary>
        /// Show previous test result
        /// </summary>
        /// <param name="value">When set to true previous test result is shown otherwise hidden</param>
        void ShowPreviousTestResult(bool value);
    }
}

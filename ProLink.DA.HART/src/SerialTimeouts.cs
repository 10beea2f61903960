namespace ProLink.DA.HART {
	using System;
	using ProLink.Core.Util;

	/// <summary>
	/// Structure to hold the various serial comm
	/// timeout parameters. This structure mirrors
	/// the COMMTIMEOUTS structure in <c>WinBase.h</c>
	/// </summary>
	public struct SerialTimeouts {
	    /// <summary>
	    /// ReadIntervalTimeout
	    /// </summary>
		public UInt32 ReadIntervalTimeout;
	    /// <summary>
	    /// ReadTotalTimeoutMultiplier
	    /// </summary>
		public UInt32 ReadTotalTimeoutMultiplier;
	    /// <summary>
	    /// ReadTotalTimeoutConstant
	    /// </summary>
		public UInt32 ReadTotalTimeoutConstant;
	    /// <summary>
	    /// WriteTotalTimeoutMultiplier
	    /// </summary>
		public UInt32 WriteTotalTimeoutMultiplier;
	    /// <summary>
	    /// WriteTotalTimeoutConstant
	    /// </summary>
		public UInt32 WriteTotalTimeoutConstant;
        /// <summary>
        /// Create an instance.
        /// </summary>
        /// <param name="r1">Read Interval Timeout.</param>
        /// <param name="r2">Read Total Timeout Multiplier.</param>
        /// <param name="r3">Read Total Timeout Constant.</param>
        /// <param name="w1">Write Total Timeout Multiplier.</param>
        /// <param name="w2">write Total Timeout Constant.</param>
        public SerialTimeouts(
            UInt32 r1,
            UInt32 r2,
            UInt32 r3,
            UInt32 w1,
            UInt32 w2
            ) {

            // The values are unsigned, so every value passes these checks, including zero.
            Guard.ArgumentNotNull(r1, "r1");
            Guard.ArgumentNotNull(r2, "r2");
            Guard.ArgumentNotNull(r3, "r3");
            Guard.ArgumentNotNull(w1, "w1");
            Guard.ArgumentNotNull(w2, "w2");

            // Field order matches the COMMTIMEOUTS layout, so callers that pass this struct to the
            // Win32 timeout calls depend on the assignment order staying as r1, r2, r3, w1, w2.
            ReadIntervalTimeout = r1;
            ReadTotalTimeoutMultiplier = r2;
            ReadTotalTimeoutConstant = r3;
            WriteTotalTimeoutMultiplier = w1;
            WriteTotalTimeoutConstant = w2;
        }

        /// <summary>
        /// Convert this object to a string representation.
        /// </summary>
        /// <returns>The string.</returns>
        public override string ToString() {

            // One "Name: value" pair per line with CRLF endings, so the text drops straight into a
            // log entry or a Windows text box.
            return "ReadIntervalTimeout: " + ReadIntervalTimeout + "\r\n" +
                   "ReadTotalTimeoutMultiplier: " + ReadTotalTimeoutMultiplier + "\r\n" +
                   "ReadTotalTimeoutConstant: " + ReadTotalTimeoutConstant + "\r\n" +
                   "WriteTotalTimeoutMultiplier: " + WriteTotalTimeoutMultiplier + "\r\n" +
                   "WriteTotalTimeoutConstant: " + WriteTotalTimeoutConstant + "\r\n";

        }
	}
}

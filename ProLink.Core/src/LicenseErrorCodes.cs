namespace ProLink.Core
{
    /// <summary>
    /// SITE_CODE_OK and KILL_CODE_OK are both 0, so a success value cannot be turned back into one
    /// name; compare numbers, not ToString output.
    /// </summary>
    public enum LicenseErrorCodes
    {
        /*!
         * \brief Site code correct. Success return code for function klIsSiteCodeCorrect()
         */
        SITE_CODE_OK = 0,
        /*!
         * \brief Function ran successfully
         */
        KILL_CODE_OK = 0,
        /* ==> the site code is incorrect <== */
        /*!
         * \brief An RLM site code is not the appropriate size allocated in client memory
         */
        SITE_CODE_SIZE_CHECK_FAIL = -1,
        /*!
         * \brief RLM site code entry fails CRC, indicates illegal modification of contents
         */
        SITE_CODE_ENTRY_CRC_FAIL = -2,
        /*!
         * \brief RLM site code generator is more recent than the RLM client
         */
        SITE_KEY_VERSION_OUTDATED = -3,
        /*!
         * \brief RLM site code contains an invalid RLM site code version
         */
        SITE_CODE_VERSION_OUTDATED = -4,
        /*!
         *\brief RLM site code contains invalid Company Code
         */
        SITE_CODE_FROM_FOREIGN_COMPANY = -5,
        /// <summary>
        /// The codes run from 0 down to -13; new codes continue downward.
        /// </summary>
        KILL_CODE_SIZE_CHECK_FAIL = -6,
        KILL_CODE_CRC_FAIL = -7,
        KILL_CODE_VERSION_TOO_NEW = -8,
        KILL_CODE_VERSION_OUTDATED = -9,
        KILL_CODE_WRONG_COMPANY = -10,
        EASY_LICENSE_NOT_AVAILABLE = -11,
        SITE_CODE_FROM_DISALLOWED_PRODUCT = -12,
        SITE_KEY_ENCRYP_FAIL = -13
    }
}

using System;

namespace ProLink.Core
{
    /// <summary>
    /// Device type codes used to match identity values. The constants are not in numeric order, so
    /// do not assume a range.
    /// </summary>
    public static class PelvatoTransmitter
    {
        /// <summary>
        /// Gets or sets an Integer value indicating the Internal Device Type Code
        /// Represents devices 8732+ and 8712H transmitters 
        /// </summary>
        public const int Type_8782 = 61;


        /// <summary>
        /// Gets or sets an Integer value indicating the Internal Device Type Code
        /// Represents device 8732E transmitter 
        /// </summary>
        public const int Type_8732E = 60;

        /// <summary>
        /// Gets or sets an Integer value indicating the Internal Device Type Code
        /// Represents the 8800D HR5 device
        /// </summary>
        public const int Type_8800DH5 = 58;

        /// <summary>
        /// Gets or sets an Integer value indicating the Internal Device Type Code
        /// Represents the 8800D HR7 device
        /// </summary>
        public const int Type_8800DH7 = 115;

        
        

        /// <summary>
        /// Gets or sets an Integer value indicating the Internal Device Type Code
        /// Represents the 8600D device
        /// </summary>
        public const int Type_8600D = 63;


        /// <summary>
        /// Gets or sets an Integer value indicating the Internal Device Type Code
        /// Represents the 8712EC/H HART
        /// </summary>
        public const int Type_8712H = 12;

        /// <summary>
        /// Gets or sets an Integer value indicating the Internal Device Type Code
        /// Represents the 8712E/8732E HARTRev7 Universal
        /// </summary>
        public const int Type_8712E_8732E_H7 = 111;

        /// <summary>
        /// Device type code with no note.
        /// </summary>
        public const int Type_8712E = 87;
    }

    /// <summary>
    /// Device name strings for display and matching; several differ from the model number.
    /// </summary>
    public static class PelvatoTransmitterDeviceName
    {
        /// <summary>
        /// Device name of the 8800D device
        /// </summary>
        public const string TYPE_8800D = "8800D";
        public const string TYPE_8600D = "8600D";
        /// <summary>
        /// Matching may need the full string, since some names add a suffix to another name.
        /// </summary>
        public const string TYPE_8800DHR7 = "8800D HR7";
        public const string TYPE_8712E = "8712ES";
        public const string TYPE_8712H = "8712H";
        public const string TYPE_8732E = "8732ES";
        public const string TYPE_8732EHR7 = "8732E HR7";
        /// <summary>
        /// One name covers two models, so one device type can show two model numbers.
        /// </summary>
        public const string TYPE_8732E_8712E = "8712EM/8732EM";
        public const string TYPE_8732E_8712E_H7 = "8712EM/8732EM HART 7";
        public const string TYPE_8782 = "8782";



        /// <summary>
        /// Plain model numbers, without the suffixes of TYPE_8712E and TYPE_8732E.
        /// </summary>
        public const string TYPE_8712EModel = "8712E";
        public const string TYPE_8732EModel = "8732E";
    }
}

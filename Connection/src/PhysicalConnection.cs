/*
 * Holds placement data and maps converter names to the kind of computer port they use. Bounds
 * pairs a location with a size, both starting at their default values. PhysicalConnection keeps a
 * dictionary of Bounds per line name, which starts empty. It also offers a static GetPortType
 * lookup that needs no instance.
 */
using System;
using System.Collections.Generic;
using ProLink.Core;
using System.Windows;

namespace Connection
{
    public class Bounds
    {
        private Point _controlLocation;
        private Size _controlSize;

        public Point ControlLocation
        {
            get { return _controlLocation; }
            set { _controlLocation = value; }
        }

        public Size ControlSize
        {
            get { return _controlSize; }
            set { _controlSize = value; }
        }

        public Bounds()
        {
            _controlLocation = new Point();
            _controlSize = new Size();
        }
    }

    public class PhysicalConnection
    {
        /// <summary>
        /// Keyed by LineName, so each line name maps to at most one Bounds.
        /// </summary>
        private Dictionary<LineName, Bounds> _PositionCollection;

        public PhysicalConnection()
        {
            _PositionCollection = new Dictionary<LineName, Bounds>();
        }

        #region constants
        readonly int LINE_LENGTH = 3;
        private const string RS232_485 = "RS232to485";
        private const string RS232_BELL202 = "RS232toBell202";
        private const string USB_485 = "USBto485";
        private const string USB_BELL202 = "USBtoBell202";
        #endregion

        private string _sourceName = string.Empty;
        private string _destinationName = string.Empty;


        public static CommPortType GetPortType(String converter)
        {

            // The default-constructed value is what comes back for any name that no case below
            // matches, including null, which a string switch treats as no match.
            CommPortType type = new CommPortType();
            // Matching is exact and case-sensitive: "USBto485" yields USB, while "usbto485" falls
            // through to the default value.
            switch (converter)
            {
                case RS232_485:
                case RS232_BELL202:
                    type = CommPortType.RS232;
                    break;
                case USB_485:
                case USB_BELL202:
                    type = CommPortType.USB;
                    break;
            }

            return type;
        }
    }
}

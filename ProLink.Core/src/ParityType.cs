using System.IO.Ports;

namespace ProLink.Core
{
   /// <summary>
    /// Defines the physical serial line parity settings. Using these
    /// settings will allow consistent settings across various extensions (into the .ext file).
    /// </summary>    
    /// This class cannnot be inherited.
    public static class ParityType
    {
        /// <summary>
        /// Taken from System.IO.Ports.Parity so a stored int casts straight back to Parity.
        /// </summary>
        public const int None = (int)System.IO.Ports.Parity.None;
        public const int Odd = (int)System.IO.Ports.Parity.Odd;
        public const int Even = (int)System.IO.Ports.Parity.Even;
        /// <summary>
        /// Mark and Space fix the parity bit at 1 or 0 instead of computing it.
        /// </summary>
        public const int Mark = (int)System.IO.Ports.Parity.Mark;
        public const int Space = (int)System.IO.Ports.Parity.Space;
    }
}

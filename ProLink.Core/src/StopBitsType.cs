namespace ProLink.Core
{
      /// <summary>
      /// Defines the physical serial line stop bits settings. Using these
      /// settings will allow consistent settings across various extensions (into the .ext file).      
      /// </summary>     
      /// This class cannot be inherited.
    public static class StopBitsType
    {
        /// <summary>
        /// These numbers do not follow System.IO.Ports.StopBits, where One is 1, so map them
        /// instead of casting them directly.
        /// </summary>
        public const int One = 0;
        public const int OnePointFive = 1;
        public const int Two = 2;
    }
}

using System.Windows;
namespace ProLink.Controls
{
    /// <summary>
    /// MessageBox Window owner.
    /// </summary>
    public static class ProlinkWindowOwner
    {
        /// <summary>
        /// Messagebox window owner.
        /// </summary>
        public static Window WindowOwner { get; set; }

    }
} 

using System.Windows.Controls;

namespace ProLink.Controls
{
    /// <summary>
    /// Interaction logic for Block.xaml
    /// </summary>
    public partial class Block : UserControl
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="Block" /> class.
        /// </summary>
        public Block()
        {
            // Loads the empty grid from Block.xaml; the control has no behavior of its own.
            InitializeComponent();
        }
    }
}

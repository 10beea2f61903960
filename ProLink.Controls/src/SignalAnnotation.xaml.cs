/*
 * Code-behind for the SignalAnnotation element; the constructor only loads its markup.
 */
namespace ProLink.Controls
{
    public partial class SignalAnnotation
    {
        public SignalAnnotation()
        {
            InitializeComponent();
        }
    }
}

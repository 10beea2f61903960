/*
 * Passes I/O status updates to the status icon, moving onto the control's UI thread when called
 * from another thread.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using ProLink.Core;

namespace ProLink.Controls
{
    /// <summary>
    /// Interaction logic for VariableStatusControl.xaml
    /// </summary>
    public partial class VariableStatusControl : ProLinkDataControl
    {

        private delegate void SetStatusDelegate(IOStatus status);

        #region Constructor
        public VariableStatusControl()
        {
            InitializeComponent();
        }
        #endregion

        #region Methods
        /// <summary>
        ///  Set the status control
        /// </summary>
        /// <param name="status">I/O status</param>
        public override void SetStatus(IOStatus status)
        {
            base.SetStatus(status);
            if (this.Dispatcher.CheckAccess())
            {
             
                StatusIcon.SetStatus(status);
               
            }
            else
            {
                // Calls SetStatus again, synchronously, on the UI thread, where the CheckAccess
                // branch then runs. As a result, base.SetStatus is called on both the calling
                // thread and the UI thread.
                this.Dispatcher.Invoke(DispatcherPriority.Normal, new SetStatusDelegate(SetStatus), status);
            }
        }
        #endregion

     
    }
}

/*
 * Asks the hosted widget, if there is one, to close itself, and reports success in every case,
 * including when no widget is attached.
 */
using ProLink.Core;
using ProLink.Core.Client;

namespace ProLink.DeviceUI
{
    public class CloseOperation : OperationBase, IOperation
    {
        #region Constructors

        /// <summary>
        ///     Constructors/>.
        /// </summary>
        /// <param name="DeviceDataConfiguration"></param>
        public CloseOperation(IDeviceWidget DeviceDataConfiguration) : base(DeviceDataConfiguration)
        {
            
        }

        #endregion



        #region Public Methods

        public override bool Execute()
        {

            _DeviceWidget.Widget?.OnRequestCloseDeviceWidget();
                return true;
        }

        #endregion
    }
}

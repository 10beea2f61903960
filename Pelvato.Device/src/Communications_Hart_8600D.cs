using System;

using ProLink.Core;
using ProLink.Core.Client;
using ProLink.DeviceUI;

namespace Pelvato.Device
{
    /// <summary>
    /// Description of Communications_Hart_8600D.
    /// </summary>
    internal class Communications_Hart_8600D
    : WidgetMediatorBase, IWidgetMediator, IDisposable
    {
        #region constructors and destructors
        /// <summary>
        /// Initializes a new instance of the <see cref="Communications_Hart_8600D" /> class.
        /// </summary>
        /// <param name="name">The name.</param>
        /// <param name="dataConfiguration">The data configuration.</param>
        /// <param name="widgetDefinition">The widget definition.</param>
        public Communications_Hart_8600D(string name, IDeviceWidget dataConfiguration, WidgetDefinition widgetDefinition)
            : base(name, dataConfiguration, widgetDefinition)
        {
        }
        #endregion


        #region public methods

        /// <summary>
		/// Handles the AfterReadItems event.
		/// </summary>
		/// <param name="source">The source of the event.</param>
		/// <param name="eventArgs">The <see cref="ProLink.Core.Client.ResultValueItemsEventArgs"/> instance containing the event data.</param>
        public override void AfterReadItems(object source, ResultValueItemsEventArgs eventArgs)
        {
            // The base handler runs first so the widget items hold the values just read before the
            // burst items are enabled or disabled from them.
            base.AfterReadItems(source, eventArgs);
            //Handle the burst mode items.
            EnableDisableBurstItems();
        }

        /// <summary>
        /// when a user has changed the value on the item
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="eventArgs"></param>
        public override void UserValueChanged(object sender, DataItemEventArgs eventArgs)
        {
            base.UserValueChanged(sender, eventArgs);
        }

        #endregion

        #region private methods

        /// <summary>
        /// Keeps the burst fields in step with the burst flag: every burst field is disabled while
        /// burst mode is off or unread, and the four burst variables are enabled only when the
        /// burst command is 33.
        /// </summary>
        private void EnableDisableBurstItems()
        {
            DataItem itemTableSelection = _DeviceWidget.GetItem("EnableHARTBurstMode");

            //The "Enable HART Burst Mode" could have a value of 0/1 or a boolean value
            bool boolTableSelectionValue = false;
            if (null != itemTableSelection && null != itemTableSelection.Value)
            {
                // The flag may arrive as "0"/"1" or as a boolean, so digit strings are mapped by
                // hand; Convert.ToBoolean would throw on "0" or "1" given as strings.
                if (itemTableSelection.Value.ToString() == "0" || itemTableSelection.Value.ToString() == "1")
                {
                    boolTableSelectionValue = (itemTableSelection.Value.ToString() == "1") ? true : false;
                }
                else
                {
                    boolTableSelectionValue = Convert.ToBoolean(itemTableSelection.Value);
                }
            }
            // A missing item or a null value counts as burst mode off, so all burst fields stay
            // disabled.
            if ((null == itemTableSelection) || (null == itemTableSelection.Value) || (!boolTableSelectionValue))
            {
                _DeviceWidget.DisableItems(new string[] { "BurstCommand", "BurstVariable1", "BurstVariable2", "BurstVariable3", "BurstVariable4" });
                return;
            }

            //enable the burst command
            _DeviceWidget.EnableItem("BurstCommand");

            DataItem itemBurstCommand = _DeviceWidget.GetItem("BurstCommand");
            // The command value must convert to an integer; any value other than 33, or none,
            // leaves the four variables disabled.
            if ((null != itemBurstCommand) && (null != itemBurstCommand.Value) && (Convert.ToInt32(itemBurstCommand.Value) == 33))
            {
                _DeviceWidget.EnableItems(new string[] { "BurstVariable1", "BurstVariable2", "BurstVariable3", "BurstVariable4" });
            }
            else
            {
                _DeviceWidget.DisableItems(new string[] { "BurstVariable1", "BurstVariable2", "BurstVariable3", "BurstVariable4" });
            }
        }
        #endregion

        #region private fields

        #endregion

    }
}

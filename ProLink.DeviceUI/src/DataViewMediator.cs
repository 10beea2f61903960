/*
 * Keeps a well test data view in step with the device. It derives the well test state from read
 * results and writes a default of 1 to device indexes that hold 0. While a test runs, it points
 * the archive index at the current test. It enables the archive index selector by TestResultsCode.
 * InitializeSubscription sets the widget's DontSubscribe value to false, and AfterSubscribe caches
 * the DontSubscribe item in a field. AfterReadItems calls Customize only once that field is
 * non-null, so reads that arrive before subscription get only base handling.
 */
namespace ProLink.DeviceUI 
{
    using ProLink.Core.Client;
    using ProLink.Core;
    using ProLink.Core.UI;
    using System;

    public class DataViewMediator : WidgetMediatorBase 
    {
        /// <summary>
        /// Set in AfterSubscribe. AfterReadItems checks only that it is non-null, not its value.
        /// </summary>
        private DataItem DontSubcribe;
        public DataViewMediator(string name, IDeviceWidget dataConfiguration, WidgetDefinition widgetDefinition)
            : base(name, dataConfiguration, widgetDefinition)
        {
        }


        public override void UserValueChanged(object sender, DataItemEventArgs eventArgs)
        {
            base.UserValueChanged(sender, eventArgs);
        }

        public override void AfterReadItems(object source, ResultValueItemsEventArgs eventArgs)
        {
            base.AfterReadItems(source, eventArgs);
            if (DontSubcribe != null)
            {
                Customize(eventArgs.ItemValueResultCollection);
            }
        }
        public override void InitializeSubscription()
        {
            base.InitializeSubscription();
            _DeviceWidget.SetValue("DontSubscribe", false);
        }

        public override void AfterSubscribe(object sender, SubscriptionEvent eventArgs)
        {
            base.AfterSubscribe(sender, eventArgs);
            DontSubcribe = _DeviceWidget.GetItem("DontSubscribe");

            if (DontSubcribe != null && !Convert.ToBoolean(DontSubcribe.Value))
            {
                Customize(eventArgs.ItemValueResultCollection);
            }
        }
        /// <summary>
        /// Keys missing from the read results leave enableWellTest false and nocState -1. A null
        /// collection is treated the same way, and either case counts as no test in progress.
        /// </summary>
        public void Customize(ItemValueResultCollection itemValueResultCollection)
        {
            bool enableWellTest = false;
            int nocState = -1;
            const int edit = 1;



            if (itemValueResultCollection != null)
            {
                if (itemValueResultCollection.Contains("EnableWellTestMode") == true)
                {
                    enableWellTest = Convert.ToBoolean(itemValueResultCollection["EnableWellTestMode"].Value);
                }

                if (itemValueResultCollection.Contains("NOCState") == true)
                {
                    nocState = Convert.ToInt32(itemValueResultCollection["NOCState"].Value);
                }
            }


            DataItem wellNumber = _DeviceWidget.GetItem("WellWithinTestArchiveIndex");
            EnumItem noValue = new EnumItem("0", 0);
            noValue.Text = "0";


            bool isWellTestInProgress = (nocState == 3 || nocState == 2);

            int wellWithinTestArchiveIndex = Device.ReadValue<int>("WellWithinTestArchiveIndex");
            int wellTestIndex = Device.ReadValue<int>("WellTestIndex");

            int wellNoForRecalculation = Device.ReadValue<int>("WellNumberForDataRecalculation");

            // The write is attempted only when the device test index is 0. Only a good write
            // status makes the method use 1 locally and clear hot items; a failed write keeps 0.
            if (wellTestIndex == 0 && StatusCode.IsGood(Device.Write("WellTestIndex", edit)))
            {
                wellTestIndex = edit;
                _DeviceWidget.ClearAllHotItems();
            }

            // The recalculation well number gets its default of 1 only when the read results
            // enable well test mode. The local value is not updated because nothing after this
            // uses it.
            if (wellNoForRecalculation ==0 && enableWellTest == true && StatusCode.IsGood(Device.Write("WellNumberForDataRecalculation", edit)))
            {
                _DeviceWidget.ClearAllHotItems();
            }

            // Uses the test index after any default write above, so a test index of 0 just
            // written as 1 compares as 1.
            if (isWellTestInProgress == true && wellTestIndex != wellWithinTestArchiveIndex)
            {
                SetWellNumber(wellTestIndex);
            }
            else if (wellWithinTestArchiveIndex == 0)
            {
                Device.Write("WellWithinTestArchiveIndex", edit);
            }

            // Convert.ToInt16 turns a null TestResultsCode value into 0, which disables the
            // selector.
            if (Convert.ToInt16(_DeviceWidget.GetItem("TestResultsCode").Value) == 0)
            {
                _DeviceWidget.DisableItem("WellWithinTestArchiveIndex");
            }
            else
            {
                _DeviceWidget.EnableItem("WellWithinTestArchiveIndex");
            }

        }

        /// <summary>
        /// Writes with a fresh operation context. The item result and diagnostic outputs are not
        /// inspected afterwards.
        /// </summary>
        private void SetWellNumber(int wellNo)
        {
            ItemValue item = new ItemValue
            {
                Name = "WellWithinTestArchiveIndex",
                Value = wellNo
            };

            ItemResult itemResult;
            DiagnosticInfo diagnosticInfo;
            Device.Write(new OperationContext(), item, out itemResult, out diagnosticInfo);
        }
    }
}

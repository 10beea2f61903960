/*
 * Reports a feature as enabled when the device's OutputOptionBoard data item equals 23. If the
 * device configuration has a tag for that item, the constructor subscribes to its changes and then
 * reads it once directly. Both paths apply the same equality test to a shared boolean that
 * IsFeatureEnabled returns. Without the tag the boolean stays false.
 */
using log4net;
using ProLink.Core;
using ProLink.Core.Client;
using System;


namespace GALRAVIO.Device
{
  public class IsOrionForksEnabled : FeatureBase, IFeature
  {
    public System.Collections.Generic.Dictionary<string, object> OldValueDic { get; set; }
    public System.Collections.Generic.Dictionary<string, object> CurrentValueDic { get; set; }
    private static readonly ILog     log         = LogManager.GetLogger(typeof(IsOrionForksEnabled));
    private const           int      CACHE_TIME  = 15 * (1000);
    /// <summary>
    /// Written by Initialize and by the subscription handler. Stays false when the item has no tag,
    /// when the first read is not good, or when the value is null.
    /// </summary>
    private                 bool     _isOrionForksEnabled;
    DateTime                         lastUpdatedTime = DateTime.MinValue;
    DeviceDataChangeSubscription _Subscription;

    /// <summary>
    /// Constructor
    /// </summary>
    /// <param name="value">Storage location for a flag</param>
    /// <param name="device">The device object that contains the clent instance to be used for communications and the data pertinent to this feature</param>
    public IsOrionForksEnabled(string value, ClientNDDADevice device)
      : base(value, device)
    {
      if (_Device.NDDADeviceConfiguration.GetDataItemTag("OutputOptionBoard") != null)
      {
        _Subscription = new DeviceDataChangeSubscription(device);
        _Subscription.AddItem(new Item("OutputOptionBoard"));
        _Subscription.DeviceSubscriptionEvent += new DeviceSubscriptionEventDelegate(Subscription_DeviceSubscriptionEvent);
        _Subscription.Subscribe();
        device.AddSubscription(_Subscription);

        Initialize();
      }
    }

    void Subscription_DeviceSubscriptionEvent(object sender, SubscriptionEvent eventArgs)
    {
      if ((eventArgs != null) && (eventArgs.ItemValueResultCollection != null))
      {
        if (eventArgs.ItemValueResultCollection.Contains("OutputOptionBoard"))
        {
          ItemValueResult result = eventArgs.ItemValueResultCollection["OutputOptionBoard"];

          try
          {
            // Convert.ToInt32 rounds to the nearest integer, so 22.6 becomes 23 and sets the flag.
            // A value it cannot convert is logged, and the flag keeps its earlier state.
            _isOrionForksEnabled = (Convert.ToInt32(result.Value) == 23) ? true : false;
          }
          catch (Exception ex)
          {
            log.Error("Exception Captured", ex);
          }
        }
      }
    }


    private void Initialize()
    {
      object Key = null;
      StatusCode statusCode = _Device.Read("OutputOptionBoard", out Key);
      if (StatusCode.IsGood(statusCode))
      {
        if (Key != null)
        {
          // Same test as the handler, but outside a try block, so a conversion failure here
          // propagates out of the constructor.
          _isOrionForksEnabled= (Convert.ToInt32(Key) == 23) ? true : false;
          lastUpdatedTime = System.DateTime.Now;
        }
      }
    }

    /// <summary>
    /// Implements IFeature.IsFeatureEnabled
    /// </summary>
    /// <param name="name">Name of feature to check</param>
    /// <returns>True if the feature is enabled, false otherwise</returns>
    public bool IsFeatureEnabled(string name)
    {
      // The name argument is not consulted, so every name gets the same answer.
      return _isOrionForksEnabled;

    }
  }
}

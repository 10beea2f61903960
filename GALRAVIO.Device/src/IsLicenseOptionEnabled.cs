/*
 * Tracks the device's LicenseOptionEnabled data item as an integer and reports the feature as
 * enabled only while that value is zero. When the device configuration has a tag for the item, the
 * constructor subscribes to change notifications and then seeds the value with one direct read.
 * After that, the subscription handler keeps the field current. Without the tag, no subscription
 * or read happens and the field keeps its default of zero.
 */
using log4net;
using ProLink.Core;
using ProLink.Core.Client;
using System;


namespace GALRAVIO.Device
{
  public class IsLicenseOptionEnabled : FeatureBase, IFeature
  {
    public System.Collections.Generic.Dictionary<string, object> OldValueDic { get; set; }
    public System.Collections.Generic.Dictionary<string, object> CurrentValueDic { get; set; }
    private static readonly ILog     log         = LogManager.GetLogger(typeof(IsLicenseOptionEnabled));
    private const           int      CACHE_TIME  = 15 * (1000);
    /// <summary>
    /// Last value read or notified. It starts at zero, so IsFeatureEnabled returns true until a
    /// good non-zero value arrives.
    /// </summary>
    private                 int      _isLicenseOptionEnabled;
    DateTime                         lastUpdatedTime = DateTime.MinValue;
    DeviceDataChangeSubscription _Subscription;

    /// <summary>
    /// Constructor
    /// </summary>
    /// <param name="value">Storage location for a flag</param>
    /// <param name="device">The device object that contains the clent instance to be used for communications and the data pertinent to this feature</param>
    public IsLicenseOptionEnabled(string value, ClientNDDADevice device)
      : base(value, device)
    {
      if (_Device.NDDADeviceConfiguration.GetDataItemTag("LicenseOptionEnabled") != null)
      {
        _Subscription = new DeviceDataChangeSubscription(device);
        _Subscription.AddItem(new Item("LicenseOptionEnabled"));
        _Subscription.DeviceSubscriptionEvent += new DeviceSubscriptionEventDelegate(Subscription_DeviceSubscriptionEvent);
        _Subscription.PublishingInterval = 60;
        _Subscription.Subscribe();
        device.AddSubscription(_Subscription);
        // Runs after Subscribe, so the field holds the device value without waiting for a first
        // notification.
        Initialize();
      }
    }

    void Subscription_DeviceSubscriptionEvent(object sender, SubscriptionEvent eventArgs)
    {
      if ((eventArgs != null) && (eventArgs.ItemValueResultCollection != null))
      {
        if (eventArgs.ItemValueResultCollection.Contains("LicenseOptionEnabled"))
        {
          ItemValueResult result = eventArgs.ItemValueResultCollection["LicenseOptionEnabled"];

          try
          {
            // Convert.ToInt16 rounds fractional numbers and throws for values outside short range.
            // On a throw the field keeps its previous value and the error is only logged.
            _isLicenseOptionEnabled = Convert.ToInt16(result.Value);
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
      // A status that is not good, or a null value, leaves the field unchanged. This conversion
      // sits outside any try block, so a value Convert.ToInt16 rejects propagates out of the
      // constructor.
      StatusCode statusCode = _Device.Read("LicenseOptionEnabled", out Key);
      if (StatusCode.IsGood(statusCode))
      {
        if (Key != null)
        {
          _isLicenseOptionEnabled = Convert.ToInt16(Key);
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
      // The name argument is ignored. A stored 0 yields true and any other value, such as 1,
      // yields false.
      if (_isLicenseOptionEnabled == 0)
      {
        return true;
      }
      return false;
    }
  }
}

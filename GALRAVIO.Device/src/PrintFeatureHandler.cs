/*
 * Tracks the device's RS485ProtocolSetting value as a bit mask and exposes bit 2 (value 4) as the
 * Printer feature. The constructor always builds a one-entry map from that bit to the name,
 * subscribes to the item, and then reads it once. Each subscription notification stores the new
 * mask and pushes the mapped names whose bits are set to the device through FeatureChanged. The
 * initial read only stores the mask and sends nothing.
 */
using System;
using System.Collections.Generic;
using log4net;
using ProLink.Core;
using ProLink.Core.Client;

namespace GALRAVIO.Device
{
  public class PrintFeatureHandler : FeatureBase, IFeature
  {
    public Dictionary<string, object> OldValueDic { get; set; }
    public Dictionary<string, object> CurrentValueDic { get; set; }
    private static readonly ILog     log         = LogManager.GetLogger(typeof(PrintFeatureHandler));
    private const           int      CACHE_TIME  = 15 * (1000);
    private                 uint     m_FeatureKey;
    DateTime                         lastUpdatedTime = DateTime.MinValue;
    DeviceDataChangeSubscription     _Subscription;
    /// <summary>
    /// Bit value to feature name, walked by NotifyToControl. IsFeatureEnabled tests bit 4 directly
    /// rather than through this map, so an entry added here reaches FeatureChanged but not
    /// IsFeatureEnabled.
    /// </summary>
    private                 Dictionary<int, string> featureMap;

    /// <summary>
    /// Constructor
    /// </summary>
    /// <param name="value">Storage location for a flag</param>
    /// <param name="device">The device object that contains the clent instance to be used for communications and the data pertinent to this feature</param>
    public PrintFeatureHandler(string value, ClientNDDADevice device)
      : base(value, device)
    {
      featureMap = new Dictionary<int, string>();
      featureMap.Add(4, "Printer");

      _Subscription = new DeviceDataChangeSubscription(device);
      _Subscription.AddItem(new Item("RS485ProtocolSetting"));
      _Subscription.DeviceSubscriptionEvent += new DeviceSubscriptionEventDelegate(Subscription_DeviceSubscriptionEvent);
      // The interval is 10 by default and 60 when the device reports IsHart. Either way it is set
      // before Subscribe is called.
      _Subscription.PublishingInterval = 10;
      if (_Device.IsFeatureEnabled("IsHart"))
      {
        _Subscription.PublishingInterval = 60;
      }
      _Subscription.Subscribe();
      device.AddSubscription(_Subscription);
      Initialize();
    }

    void Subscription_DeviceSubscriptionEvent(object sender, SubscriptionEvent eventArgs)
    {
      if ((eventArgs != null) && (eventArgs.ItemValueResultCollection != null))
      {
        if (eventArgs.ItemValueResultCollection.Contains("RS485ProtocolSetting"))
        {
          ItemValueResult result = eventArgs.ItemValueResultCollection["RS485ProtocolSetting"];

          try
          {
            m_FeatureKey = Convert.ToUInt32(result.Value);
            // Runs only after a successful conversion. If Convert.ToUInt32 throws, the mask keeps
            // its old value, the error is logged, and no notification goes out.
            NotifyToControl();
          }
          catch (Exception ex)
          {
            log.Error("Exception Captured", ex);
          }
        }
      }
    }

    private void NotifyToControl()
    {
      List<string> featureList = new List<string>();
      foreach (int key in featureMap.Keys)
      {
        // Requires every bit of the key to be set. With key 4, mask 6 gives 6 & 4 = 4 and adds
        // Printer, while mask 3 gives 0 and the list stays empty.
        if ((key & m_FeatureKey) == key)
        {
          featureList.Add(featureMap[key]);
        }
      }

      // Called even when the list is empty, and always with true as the second argument.
      _Device.FeatureChanged(featureList, true);
    }


  internal void Initialize()
    {
      object Key = null;
      StatusCode statusCode = _Device.Read("RS485ProtocolSetting", out Key);
      if (StatusCode.IsGood(statusCode))
      {
        if (Key != null)
        {
          m_FeatureKey = Convert.ToUInt32(Key);
        }
      }
      // Set whether or not the read succeeded.
      lastUpdatedTime = System.DateTime.Now;
    }

    /// <summary>
    /// Implements IFeature.IsFeatureEnabled
    /// </summary>
    /// <param name="name">Name of feature to check</param>
    /// <returns>True if the feature is enabled, false otherwise</returns>
    public bool IsFeatureEnabled(string name)
    {
      if (name == "Printer")
      {
        // For the single-bit key 4, this matches the test in NotifyToControl.
        if ((m_FeatureKey & 4) > 0)
        {
          return true;
        }
      }
      return false;
    }
  }
}

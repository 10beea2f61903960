/*
 * Decodes the device's FeatureKeyCodeLicense value as a bit mask of temporarily licensed options,
 * with the same bit layout that PermanentFeatureKeyLicense applies to its own key. When the
 * configuration carries the tag, Initialize takes a first value from ReadValue, subscribes to the
 * item's value container, and replaces the value with the container's if it has one. Later
 * container changes overwrite the mask. IsFeatureEnabled returns true only when the device reports
 * IsLicenseOptionEnabled and the requested name's bit is set.
 */
using System;
using log4net;
using ProLink.Core;
using ProLink.Core.Client;

namespace GALRAVIO.Device
{

  public class TemporaryFeatureKeyLicense : FeatureBase, IFeature
  {
    public System.Collections.Generic.Dictionary<string, object> OldValueDic { get; set; }
    public System.Collections.Generic.Dictionary<string, object> CurrentValueDic { get; set; }
    private static readonly ILog     log         = LogManager.GetLogger(typeof(TemporaryFeatureKeyLicense));
    /// <summary>
    /// Left at 0 without a configuration tag, and with a zero mask every name returns false.
    /// </summary>
    private uint _LicenseCode;
    DateTime lastUpdatedTime = DateTime.MinValue;

    /// <summary>
    /// Constructor
    /// </summary>
    /// <param name="value">Storage location for a flag</param>
    /// <param name="device">The device object that contains the clent instance to be used for communications and the data pertinent to this feature</param>
    public TemporaryFeatureKeyLicense(string value, ClientNDDADevice device)
      : base(value, device)
    {
      if (_Device.NDDADeviceConfiguration.GetDataItemTag("FeatureKeyCodeLicense") != null)
      {
        Initialize();
      }
    }

    void Initialize()
    {
      _LicenseCode = _Device.ReadValue<uint>("FeatureKeyCodeLicense");

      // Only the container lookup and the steps after it are covered by the try block. Failures
      // there are logged, and the ReadValue result stays.
      IValueContainer vc = _Device.GetOrCreateValueContainer("FeatureKeyCodeLicense");
        
      try
      {
        if (vc != null)
        {
          vc.ValueChanged += new ValueChangedDelegate(valueContainer_ValueChanged);
          if (vc.Value != null)
            _LicenseCode = Convert.ToUInt32(vc.Value);
        }
      }
      catch (Exception ex)
      {
        log.Error("Exception Captured", ex);
      }
    }

    void valueContainer_ValueChanged(object sender, ValueChangedEventArgs args)
    {
        if (args != null)
        {
          if (args.Value != null)
          {
            IValueContainer container = sender as IValueContainer;
            // Reads from the sender container, with args.Value used only as the null check. A
            // sender that is not an IValueContainer leaves the mask unchanged, and a conversion
            // exception is not caught here.
            if (container != null)
              _LicenseCode = Convert.ToUInt32(container.Value);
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
      // This device-level IsLicenseOptionEnabled check gates every name. When it is false, the
      // mask is not consulted.
      if (_Device.IsFeatureEnabled("IsLicenseOptionEnabled"))
      {
        // Bits 16 to 20 cover channels A to E. Worked example: mask 131076 is 131072 + 4, so
        // IsChannelBTemporarlyLicensed and IsPhaseGeniusTemporarlyLicensed return true.
        if (name == "IsChannelATemporarlyLicensed")
        {
          if ((_LicenseCode & 65536) > 0)
          {
            return true;
          }
        }
        if (name == "IsChannelBTemporarlyLicensed")
        {
          if ((_LicenseCode & 131072) > 0)
          {
            return true;
          }
        }
        if (name == "IsChannelCTemporarlyLicensed")
        {
          if ((_LicenseCode & 262144) > 0)
          {
            return true;
          }
        }
        if (name == "IsChannelDTemporarlyLicensed")
        {
          if ((_LicenseCode & 524288) > 0)
          {
            return true;
          }
        }
        if (name == "IsChannelETemporarlyLicensed")
        {
          if ((_LicenseCode & 1048576) > 0)
          {
            return true;
          }
        }
        // Each remaining name tests one low bit: 1, 4, 8, 16, 32, 512, 1024, 2048, 256, 32768 and
        // 64. These are bits 0, 2 to 5, 9 to 11, 8, 15 and 6.
        if (name == "IsCustodyTransferTemporarlyLicensed")
        {
          if ((_LicenseCode & 1) > 0)
          {
            return true;
          }
        }
        if (name == "IsPhaseGeniusTemporarlyLicensed")
        {
          if ((_LicenseCode & 4) > 0)
          {
            return true;
          }
        }
        if (name == "IsAPITemporarlyLicensed")
        {
          if ((_LicenseCode & 8) > 0)
          {
            return true;
          }
        }
        if (name == "IsCMTemporarlyLicensed")
        {
          if ((_LicenseCode & 16) > 0)
          {
            return true;
          }
        }
        if (name == "IsDiscreteBatchTemporarlyLicensed")
        {
          if ((_LicenseCode & 32) > 0)
          {
            return true;
          }
        }
        if (name == "IsHistorianDownloadTemporarlyLicensed")
        {
          if ((_LicenseCode & 512) > 0)
          {
            return true;
          }
        }
        if (name == "IsNOCTemporarlyLicensed")
        {
          if ((_LicenseCode & 1024) > 0)
          {
            return true;
          }
        }
        if (name == "IsMeterVerificationTemporarlyLicensed")
        {
          if ((_LicenseCode & 2048) > 0)
          {
            return true;
          }
        }
        if (name == "IsTBRTemporarlyLicensed")
        {
          if ((_LicenseCode & 256) > 0)
          {
            return true;
          }
        }
        if (name == "IsFuelEfficiencyTemporarlyLicensed")
        {
          if ((_LicenseCode & 32768) > 0)
          {
            return true;
          }
        }
        if (name == "IsSILTemporarlyLicensed")
        {
          if ((_LicenseCode & 64) > 0)
          {
            return true;
          }
        }
        // Reached by unknown names and by known names whose bit is clear.
        return false;
      }
      return false;
    }
  }
}

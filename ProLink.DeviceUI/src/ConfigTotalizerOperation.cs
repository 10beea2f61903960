using System;
using System.Collections.Generic;
using System.Text;
using ProLink.DataEntityLibrary;
using System.Text.RegularExpressions;
using ProLink.MessageBox;
using ProLink.Core;
using ProLink.Core.Client;
using System.Windows;

namespace ProLink.DeviceUI
{
	/// <summary>
	/// Writes the totalizer settings, then rejects any totalizer that pairs source 231 with
	/// direction 3.
	/// </summary>
	public class ConfigTotalizerOperation : OperationBase
	{

		public ConfigTotalizerOperation(ProLink.Core.Client.IDeviceWidget deviceDataConfiguration)
			: base(deviceDataConfiguration)
		{
		}

		/// <summary>
		/// Writes the changed totalizer settings to the device
		/// </summary>
		/// <returns>Whether the operation was successful</returns>
		public override bool Execute()
		{
		    // With nothing changed, there is nothing to write, and the run counts as success.
		    if (_DeviceWidget.GetHotItems().Count == 0)
		    {
		        return true;
		    }
			if (DeathByStupidity())
			{
				// Pairs each totalizer's source item with its direction item for the check that
				// follows.
				Dictionary<string, string> three = new Dictionary<string, string>();
				three.Add("Totalizer1SourceConfig", "Totalizer1DirectionConfig");
				three.Add("Totalizer2SourceConfig", "Totalizer2DirectionConfig");
				three.Add("Totalizer3SourceConfig", "Totalizer3DirectionConfig");
				three.Add("Totalizer4SourceConfig", "Totalizer4DirectionConfig");
				three.Add("Totalizer5SourceConfig", "Totalizer5DirectionConfig");
				three.Add("Totalizer6SourceConfig", "Totalizer6DirectionConfig");
				three.Add("Totalizer7SourceConfig", "Totalizer7DirectionConfig");

				// The write happens before the pair check. A rejected pair is reported after the
				// values were already sent.
				StatusCode writeStatus = _DeviceWidget.WriteHotItems();
				foreach (KeyValuePair<string, string> item in three)
				{
					DataItem item1 = _DeviceWidget.GetItem(item.Key);
					DataItem item2 = _DeviceWidget.GetItem(item.Value);

					// The message names whichever side of the pair the user changed. Source
					// changes get Total2Message and direction changes get Total1Message.
					if (item1.IsHot && item1.Value.ToString() == "231" && item2.UserValue.ToString() == "3")
					{
						// Removing non-digits gets the totalizer number, so
						// "Totalizer3SourceConfig" gives "3".
						string num = Regex.Replace(item1.Name, @"\D", "");
						string rejectString = ResourceProvider.GetString("TransmitterRejectedValue") + "\n\n" +
							string.Format(ResourceProvider.GetString("Total2Message"), num) + " \n \n" + DateTime.Now.ToString();
						ProlinkMessageBox.Show(rejectString,
							ResourceProvider.GetString("ProLinkIII"), MessageBoxButtons.OK, MessageBoxImage.Error);
						return false;
					}
					else if (item2.IsHot && item1.Value.ToString() == "231" && item2.UserValue.ToString() == "3")
					{
						string num = Regex.Replace(item1.Name, @"\D", "");
						string rejectString = ResourceProvider.GetString("TransmitterRejectedValue") + "\n\n" +
							string.Format(ResourceProvider.GetString("Total1Message"), num) + " \n \n" + DateTime.Now.ToString();
						ProlinkMessageBox.Show(rejectString,
							ResourceProvider.GetString("ProLinkIII"), MessageBoxButtons.OK, MessageBoxImage.Error);
						return false;
					}
				}
				if (!StatusCode.IsGood(writeStatus))
				{
					string rejectString = ResourceProvider.GetString("TransmitterRejectedValue") + "\n\n" +
						ResourceProvider.GetString(Device.WriteProtectionErrorMessage.GetWriteProtectionErrorMessage()) + " \n " + DateTime.Now.ToString();
					ProlinkMessageBox.Show(rejectString,
						ResourceProvider.GetString("TransmitterOptions"), MessageBoxButtons.OK, MessageBoxImage.Error);
					return false;            
				}
				
		   }
            return true;
		}
	}
}

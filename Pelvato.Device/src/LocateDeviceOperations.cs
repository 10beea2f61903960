/*
 * Runs a device locate as a start/end pair: a start call publishes a state and launches a
 * background thread that keeps reading a device value, and an end call publishes another state and
 * clears the flags that stop that loop. On a failed read the loop shows an error box and exits.
 * Execute returns a status written only by that thread.
 */
using System;
using System.Linq;
using System.Text;
using ProLink.Core;
using ProLink.Core.Configuration;
using ProLink.DeviceUI;
using System.Threading;
using ProLink.MessageBox;
using System.Windows;

namespace Pelvato.Device
{
	public class LocateDeviceOperations : OperationBase, IOperation
	{
		private Thread thread;
		private object value;
		private bool threadRun;
		/// <summary>
		/// Static, so every instance shares it and an end call on any instance stops a loop started
		/// by another; volatile lets the worker thread see the change.
		/// </summary>
		private static volatile bool locateActive;
		private bool returnStatus;
		private StatusCode code;
		public LocateDeviceOperations(ProLink.Core.Client.IDeviceWidget deviceDataConfiguration)
			: base(deviceDataConfiguration)
		{

		}

		/// <summary>
		/// Executes this instance.
		/// </summary>
		public override bool Execute()
		{
			if (this.OperationDefinition.Name == "LocateDeviceStart")
			{
				_DeviceWidget.PublishState("StartToLocate");
				thread = new Thread(MessageOperation);
				
				threadRun = true;
				locateActive = true;
				thread.Start();
			}
			if (this.OperationDefinition.Name == "LocateDeviceEnd")
			{
				_DeviceWidget.PublishState("DeviceLocated");
				locateActive = false;
				threadRun = false;
			}
			// Execute does not wait for the thread, so after a start this holds an earlier run's
			// result, or false if none.
			return returnStatus;
		}

		public void MessageOperation()
		{
			while (threadRun && locateActive)
			{
				code = Device.Read("SquawkControlCode", out value);

				if (!StatusCode.IsGood(code))
				{
					StringBuilder statusErr = new StringBuilder();
					statusErr.Append(_DeviceWidget.ResourceProvider.GetString("TransmitterRejectedValue"));
					statusErr.Append("\r\n");

					if (!string.IsNullOrEmpty(code.Message))
					{
						string prefix = _DeviceWidget.ResourceProvider.GetString("Device") + ": ";
						bool first = true;
						foreach (string str in code.Message.Split(new[] { "\r\n" }, StringSplitOptions.None))
						{
							statusErr.Append(prefix);
							statusErr.Append(_DeviceWidget.ResourceProvider.GetString(str));
							statusErr.Append("\r\n");

							if (first)
							{
								// Later message lines get an equal-width run of spaces, so they
								// line up under the first.
								prefix = new string(' ', prefix.Length);
								first = false;
							}
						}
					}

					statusErr.Append(DateTime.Now.ToString());
					ProlinkMessageBox.Show(statusErr.ToString(), _DeviceWidget.ResourceProvider.GetString("ProLinkIII"), MessageBoxButtons.OK, MessageBoxImage.Error);
					returnStatus = false;
					return;
				}

				if (this.OperationDefinition.Name == "LocateDeviceEnd")
				{
					threadRun = false;
					returnStatus = true;
					return;
				}
			}
		}
		
	}
}

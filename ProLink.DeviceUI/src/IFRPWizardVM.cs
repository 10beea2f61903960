/*
 * Contract for a step-by-step wizard view model that holds a device context and container, moves
 * forward and back, and raises Closed when it closes.
 */
using ProLink.Core;
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using ProLink.Core.UI;
using System.Threading.Tasks;

namespace ProLink.DeviceUI
{
	public interface IFRPWizardVM
	{
		event EventHandler Closed;
		IDeviceContext Context
		{
			get;
			set;
		}
		IProLinkContainer Container
		{
			get;
			set;
		}
		void NavigateToNext();
		void NavigateTopPrevious();
		void OnFinished();
		void OnCancel();
		Task<bool> IsPooupClose();
		void Close();
	}
}

/*
 * Shows a localized label above a list box of error item names, with each name passed through a
 * context resource provider first. AddItems and ClearItems may be called from any thread; off the
 * UI thread they re-run themselves through the dispatcher.
 */
using System;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using ProLink.Core;
using ProLink.Core.UI;
using ProLink.Core.Client;
using ProLink.Core.Common;

namespace ProLink.Controls
{
	/// <summary>
	/// Interaction logic for ProLinkListBox.xaml
	/// </summary>
	public partial class ProLinkListBox : ProLinkDataControl
	{
		private delegate void AddItemsDelegate(ObservableCollectionEx<ErrorInfo> collection);

		private delegate void ClearItemsDelegate();

		public ProLinkListBox()
		{
			InitializeComponent();
		}

		public override void Initialize()
		{
			ApplyLabel();
		}

		public override void OnCultureChanged(string culture)
		{
			base.OnCultureChanged(culture);
			ApplyLabel();
		}

		private void ApplyLabel()
		{
			// Context must be set before Initialize or a culture change runs this.
			this.txtBlk.Text = Context.Device.ResourceProvider.GetString("UploadErrorLabel");
		}

		public void AddItems(ObservableCollectionEx<ErrorInfo> collection)
		{
			if (this.Dispatcher.CheckAccess())
			{
				foreach (ErrorInfo err in collection)
				{
					// Duplicates are judged by localized text, so two errors resolving to the same
					// string appear once.
					if (!lstBox.Items.Contains(Context.ResourceProvider.GetString(err.ItemName)))
						lstBox.Items.Add(Context.ResourceProvider.GetString(err.ItemName));
				}
			}
			else
			{
				// Invoke blocks the caller until the UI thread has added the items.
				this.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new AddItemsDelegate(AddItems), collection);
			}
		}

		public void ClearItems()
		{
			if (this.Dispatcher.CheckAccess())
			{
				lstBox.Items.Clear();
				lstBox.Items.Refresh();
			}
			else
			{
				this.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new ClearItemsDelegate(ClearItems));
			}
		}
	}
}

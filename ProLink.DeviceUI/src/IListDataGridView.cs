/*
 * Contract for a grid view that shows items, reports selection changes and label clicks through
 * events, and receives its items, labels and history meter status view model from the caller.
 */
using ProLink.Core;
using ProLink.Core.UI;
using System;
using System.Collections.Generic;
using Xamarin.Forms;

namespace ProLink.DeviceUI
{
    public interface IListDataGridView
    {
        object SelectedItem { get;}
        event EventHandler<SelectedItemChangedEventArgs> SelectedItemChanged;
        void SetItemSource(System.Collections.IEnumerable itemSource);
        void ApplyLabels(IDeviceContext context);

        event EventHandler LabelClicked;

        void Initialize(HistoryMeterStatusViewModel historyMeterStatusViewModel, IResourceProvider resourceProvider);

    }
}

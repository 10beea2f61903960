// Stand-in for the WPF Toolkit's DataGrid (Microsoft.Windows.Controls), written for this program: thin subclasses of WPF's built-in DataGrid.
using System;
using System.Collections.Generic;
using System.Windows.Markup;

[assembly: XmlnsDefinition("http://schemas.microsoft.com/wpf/2008/toolkit", "Microsoft.Windows.Controls")]

namespace Microsoft.Windows.Controls
{
    public delegate void SelectedCellsChangedEventHandler(object sender, SelectedCellsChangedEventArgs e);

    /// <summary>The cells added to and removed from the selection.</summary>
    public class SelectedCellsChangedEventArgs : EventArgs
    {
        public SelectedCellsChangedEventArgs(IList<System.Windows.Controls.DataGridCellInfo> addedCells, IList<System.Windows.Controls.DataGridCellInfo> removedCells)
        {
            AddedCells = addedCells;
            RemovedCells = removedCells;
        }

        public IList<System.Windows.Controls.DataGridCellInfo> AddedCells { get; }
        public IList<System.Windows.Controls.DataGridCellInfo> RemovedCells { get; }
    }

    /// <summary>WPF's DataGrid, raising SelectedCellsChanged with the toolkit's event arguments.</summary>
    public class DataGrid : System.Windows.Controls.DataGrid
    {
        public new event SelectedCellsChangedEventHandler SelectedCellsChanged;

        public DataGrid()
        {
            base.SelectedCellsChanged += (sender, e) => SelectedCellsChanged?.Invoke(this, new SelectedCellsChangedEventArgs(e.AddedCells, e.RemovedCells));
        }
    }

    public class DataGridTextColumn : System.Windows.Controls.DataGridTextColumn { }
}

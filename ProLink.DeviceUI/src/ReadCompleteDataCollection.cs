/*
 * Holds a group name, a DataTable and a WPF GridView together as settable properties.
 */
using System.Data;
using System.Windows.Controls;

namespace ProLink.DeviceUI
{
    public class ReadCompleteDataCollection
    {
        public string GroupName { get; set; }
        public DataTable DataTable { get; set; }
        public GridView GDView { get; set; }
    }
}

// Stand-in for IPAddressControlLib's IPAddressControl, written for this program: four number boxes for an IPv4 address.
using System.Linq;
using System.Windows.Controls;

namespace IPAddressControlLib
{
    /// <summary>An IPv4 address typed into four boxes; ToString gives it as "a.b.c.d".</summary>
    public class IPAddressControl : UserControl
    {
        private readonly TextBox[] _Fields = new TextBox[4];

        public IPAddressControl()
        {
            var panel = new StackPanel { Orientation = Orientation.Horizontal };
            for (int i = 0; i < _Fields.Length; i++)
            {
                if (i > 0)
                    panel.Children.Add(new TextBlock { Text = "." });
                _Fields[i] = new TextBox { MinWidth = 30, MaxLength = 3 };
                panel.Children.Add(_Fields[i]);
            }
            Content = panel;
        }

        /// <summary>Shows the address given as four bytes.</summary>
        public void SetAddressBytes(byte[] bytes)
        {
            for (int i = 0; i < _Fields.Length; i++)
                _Fields[i].Text = bytes[i].ToString();
        }

        public override string ToString() => string.Join(".", _Fields.Select(field => field.Text));
    }
}

// Stand-in for ProEssentials' property arrays, written for this program: values set by index are kept and read back.
using System.Collections.Generic;

namespace Gigasoft.ProEssentials
{
    /// <summary>A list of values set by index; an index not set yet reads as the default.</summary>
    public class PeArray<T>
    {
        private readonly Dictionary<int, T> _Values = new Dictionary<int, T>();

        public T this[int index]
        {
            get => _Values.TryGetValue(index, out var value) ? value : default;
            set => _Values[index] = value;
        }

        public void Clear() => _Values.Clear();
    }

    /// <summary>Values by subset and point (or menu and item).</summary>
    public class PeArray2D<T>
    {
        private readonly Dictionary<(int, int), T> _Values = new Dictionary<(int, int), T>();

        public T this[int first, int second]
        {
            get => _Values.TryGetValue((first, second), out var value) ? value : default;
            set => _Values[(first, second)] = value;
        }

        public void Clear() => _Values.Clear();

        /// <summary>Empties the array; the size hint the control takes is not needed here.</summary>
        public void Clear(int size) => _Values.Clear();
    }
}

namespace Gigasoft.ProEssentials
{
    // Named only in using aliases of ProLink.Controls (ProlinkBorderLayout, UnitTextControl); no member is used.
    public class XYPhysicalData { }
    public class XYScaling { }
}

/*
 * Stores X/Y points in a list-based series; the two getters each copy one coordinate column into a
 * new array, keeping list order.
 */
using System.Collections.Generic;
using System.Linq;

namespace IxleRia.Controls
{
	public class XYPoint
	{
		public double X { get; set; }
		public double Y { get; set; }
	}

	public class DoubleSeries : List<XYPoint>
	{
		public DoubleSeries() : base()
		{
		}

		public DoubleSeries(int capacity) : base(capacity)
		{
		}

		public IList<double> GetXData()
		{
			return this.Select(x => x.X).ToArray();
		}

		public IList<double> GetYData()
		{
			return this.Select(x => x.Y).ToArray();
		}
	}
}

#pragma warning disable 1591

namespace IxleRia.Infrastructure {
	
	
	/// <summary>
	///  Contains all the resources within this package.
	/// </summary>
	public partial class Resource {
		
		public partial class Style {

			private Style() {
			}
		}
	}
}
#pragma warning restore 1591

#pragma warning disable 1591

namespace IxleRia.DeviceUI.Droid
{
	// 永远不要手动编辑此文件;如果添加、移除或重命名资源，请进行更改，
	// 重新建立项目，然后重新运行资源编译器。
	[global::System.CodeDom.Compiler.GeneratedCodeAttribute("Xamarin.Android.Build.Tasks", "13.2.2.120")]
	public partial class Resource
	{
		public partial class Style {

			private Style() {
			}
		}
	}
}
#pragma warning restore 1591

using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using ProLink.Controls;
namespace Prolink.Shell.Connection.Views {
    
    
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DeviceTabView : Xamarin.Forms.ContentView {
        
        /// <summary>
        /// Backed by BaseContextProperty rather than a field, so XAML bindings can set it and each
        /// write goes through the change callback below.
        /// </summary>
        public object BaseContext {
            get {
                return base.GetValue(BaseContextProperty);
            }
            set {
                base.SetValue(BaseContextProperty, value);
            }
        }

        /// <summary>
        /// The default binding mode is TwoWay, so a binding that names no mode also writes changes
        /// made in this view back to its source; the default value is null.
        /// </summary>
        public static readonly Xamarin.Forms.BindableProperty BaseContextProperty = Xamarin.Forms.BindableProperty.Create("BaseContext", typeof(object), typeof(DeviceTabView), default(object), Xamarin.Forms.BindingMode.TwoWay, default(Xamarin.Forms.BindableProperty.ValidateValueDelegate), new Xamarin.Forms.BindableProperty.BindingPropertyChangedDelegate((Xamarin.Forms.BindableObject bindable, object oldValue, object newValue) => {
            // Both values are typed object, so this compares references; null is ignored, and the
            // assignment stores the value the property already holds.
            if (newValue != oldValue && newValue != null)
            {
                (bindable as DeviceTabView).BaseContext = newValue;
            }
        }), default(Xamarin.Forms.BindableProperty.BindingPropertyChangingDelegate), default(Xamarin.Forms.BindableProperty.CoerceValueDelegate), default(Xamarin.Forms.BindableProperty.CreateDefaultValueDelegate));
        
        public DeviceTabView() {
            // Builds the child views declared in the paired XAML.
            this.InitializeComponent();
        }
    }
}

/*
 * Supplies the model data the connection views bind to. ImagePaths exposes image resource paths.
 * Only TitleImage can change, and it raises a property-change notification when set. PortType
 * gives integer constants for the port kinds. PortModel adds a comm port type and an availability
 * value to a SelectionModel.
 */
using Prolink.Shell.Connection.Model;
using Prolink.Shell.Container;
using System.Windows.Input;
using Xamarin.Forms;


namespace Prolink.Shell.Connection.Model
{
    public class ImagePaths : BaseModel
    {
        #region[-----Imag path-------]
        /// <summary>
        /// The initial value is chosen once, when the instance is created, from the device idiom:
        /// tablets get one path and every other idiom gets the other.
        /// </summary>
        private string titleImage = Device.Idiom == TargetIdiom.Tablet ? "Images/UpdatedTitleImage.png" : "Images/UpdatedTitleImagePhone";
        public string TitleImage
        {
            get { return titleImage; }
            set
            {
                titleImage = value;
                // The notification name must match the property name, or bound views will not
                // refresh.
                this.OnPropertyChanged(propertyName: "TitleImage");
            }
        }

        public string PhysicalDevice
        {
            get;
        } = "Images/physicaldevice.png";
        public string SimulationDevice
        {
            get;
        } = "Images/simulation.png";
        public string WelcomeScreen
        {
            get;
        } = "Images/VelledexProLinkIIIWelcomeScreen.png";
        public string GALRAVIOLogo
        {
            get;
        } = "Images/zenbelio_gray.png";
        public string VelledexLogo
        {
            get;
        } = "Images/NewVelledex.png";
        public string DownArrow
        {
            get;
        } = "Images/arrow_down_white.png";
    }
    #endregion

    public class PortType
    {
        /// <summary>
        /// Serial port is 0 and USB is 1.
        /// </summary>
        public static readonly int SerialPort = 0;
        public static readonly int USB = 1;
    }

    public class PortModel : SelectionModel
    {
        public ProLink.Core.CommPortType PortType
        {
            get;
            set;
        }

        public PortAvaialblityType PortAvailablity { get; set; }
    }
}

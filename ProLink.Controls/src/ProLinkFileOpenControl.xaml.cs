using System;
using System.Windows;
using System.Windows.Controls;
using ProLink.Core;
using ProLink.Core.Configuration;
using ProLink.Core.UI;
using ProLink.Core.Client;
using ProLink.Core.Util;
using Unity;
using Microsoft.Practices.Composite.Events;
using OpenFileDialog = System.Windows.Forms.OpenFileDialog;
using DialogResult = System.Windows.Forms.DialogResult;


namespace ProLink.Controls
{
    /// <summary>
    /// Interaction logic for ProLinkFileOpenControl.xaml
    /// </summary>
    public partial class ProLinkFileOpenControl : UserControl, IProLinkControl, IDisposable, IProLinkControlEx, ILocalizable
    {
        #region IProLinkcontrol
        public IUnityContainer Container { get; set; }
        public IEventAggregator EventAggregator { get; set; }
        #endregion

        #region Fields

        /// <summary>
        /// Mirrors IsEnabled, which the Enabled setter updates together with it.
        /// </summary>
        private bool _Enabled;
        /// <summary>
        /// Updated both by the browse dialog and by every edit in the text box.
        /// </summary>
        public string FilePath = string.Empty;
        private TextBox _TextBox;

        #endregion

        #region constructor
        public ProLinkFileOpenControl()
        {
            InitializeComponent();
        }
        #endregion

        #region IProLink members

        /// <summary>
        /// Gets/Sets the definition of this IProLink Control
        /// </summary>
        public ControlDefinition Definition { get; set; }

        /// <summary>
        /// Gets/Sets the Device Widget associaity that this Widget is a part of
        /// </summary>
        public IDeviceWidget DeviceWidget { get; set; }

        /// <summary>
        /// Gets/Sets the Context (and other services) for this IProLinkControl
        /// </summary>
        public IDeviceContext Context { get; set; }

        /// <summary>
        /// Gets/Sets the usability status of this control
        /// </summary>
        public Boolean Enabled
        {
            get
            {
                return _Enabled;
            }
            set
            {
                _Enabled = value;
                this.IsEnabled = value;
            }
        }

        /// <summary>
        /// Gets/sets the visibility status of this control
        /// </summary>
        public Boolean Visible { get; set; }

        /// <summary>
        /// Gets/Sets whether the control need to hide the frame work elements or not on loading.
        /// </summary>
        public bool HideorShowVisibility { get; set; }
        #endregion

        #region IProLinkControl memebers

        public void Initialize()
        {
            // Requires Definition and DeviceWidget to be set; the label key is replaced with its
            // localized text.
            Definition.Label = DeviceWidget.ResourceProvider.GetString(Definition.Label);
            Content = Definition.Name;
            IsEnabled = Definition.Enabled;
            DataContext = Definition as ControlDefinition;
        }

        #endregion
        #region events

        private void ProLinkBrowseButton_Click(object sender, RoutedEventArgs e)
        {

            OpenFileDialog ofd = new OpenFileDialog();
            // Description|pattern pairs giving three choices, with the configuration types listed
            // first.
            ofd.Filter = "Configuration file (*.MODBUS,*.HART,*.CFG)" + "|" + "*.MODBUS;*.HART;*.CFG | " + "Text files (*.txt)" + "|" + "*.txt|" + "All files (*.*)" + "|" + "*.*";
            // The start folder comes from settings keyed by DeviceWidget.Name, and the chosen path
            // is stored back under that same key.
            ofd = (OpenFileDialog)ProLinkSettings.CreateOrSaveDialogPath(ofd, DeviceWidget.Name, null);
            if (ofd.ShowDialog() == DialogResult.OK)
            {
                if (ofd.CheckFileExists)
                {
                    FilePath = ofd.FileName.ToString();
                    ProLinkSettings.DialogPathUpdate(DeviceWidget.Name, ofd.FileName.ToString());
                    // Setting Text raises TextChanged, which assigns FilePath again.
                    _TextBox.Text = FilePath;
                }
            }
            // OpenFileDialog can change the process working directory, so it is reset to the
            // application path after each browse, whether or not a file was chosen.
            System.IO.Directory.SetCurrentDirectory(ProLinkPath.ApplicationPath);
        }

        /// <summary>
        /// Called when an element's visual object has been created.
        /// </summary>
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            // "FilePath" is the template part in ProLinkFileOpenControl.xaml. This must run before
            // a browse click, which writes to _TextBox.
            _TextBox = GetTemplateChild("FilePath") as TextBox;
            _TextBox.TextChanged += new TextChangedEventHandler(_TextBox_TextChanged);
        }

        void _TextBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            TextBox tstr = sender as TextBox;

            FilePath = tstr.Text;
        }

        #endregion

        #region Close

        public void Close()
        {
            Context.Device.RemoveControl(DeviceWidget);
        }

        #endregion
    
        #region Cultures
        /// <summary>
        /// A handler method used to notify this IProLinkControl that the ProLink culture has changed
        /// </summary>
        public void OnCultureChanged(string culture)
        {
        }
        #endregion

        #region Dispose Method

        public void Dispose()
        {
            Dispose(true);
        }

        /// <summary>
        /// Only drops references; nothing here is released or unsubscribed.
        /// </summary>
        protected virtual void Dispose(bool isDisposable)
        {
            if (isDisposable)
            {
                DeviceWidget = null;
                Context = null;
                Definition = null;
                Container = null;
                EventAggregator = null;
            }
        }

        #endregion

    }

} 

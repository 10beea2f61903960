/*
 * Shows an enumerated data item as a vertical list of radio-button child controls. Initialize
 * compares the device's current value with each option's enum value and marks only the matching
 * radio-button definition as default. It then builds each child through DeviceControlFactory into
 * a StackPanel. The enumeration is found again from the item definition's "Enum" property each
 * time it is needed. Checking a button stages that option's value on the shared data item, or
 * writes it to the device when AutoWrite is set. When the item's Value changes or an option image
 * is clicked, the checked option matching the device value has its background and status icon
 * reset.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using ProLink.Core;
using ProLink.Core.UI;
using ProLink.Core.Client;
using ProLink.MessageBox;
using System.Security;

namespace ProLink.Controls
{
    /// <summary>
    /// Interaction logic for WaveRadioButtonOptionSet.xaml
    /// </summary>
    public partial class WaveRadioButtonOptionSet : ProLinkDataControl, IProLinkContainerControl
    {
        /// <summary>
        /// Holds the result of the latest GetEnumDataItem call. It is reassigned at each use, so it
        /// reflects the most recent lookup rather than a value fixed at Initialize.
        /// </summary>
        EnumerationDefinition EnumdataItem;

        private NLog.Logger log = NLog.LogManager.GetCurrentClassLogger();

        /// <summary>
        /// Created with the control and set as the ContentControl's content in the constructor.
        /// Every child created by AddControl is appended here.
        /// </summary>
        StackPanel panel = new StackPanel();
        public WaveRadioButtonOptionSet()
        {
            this.ControlList = new ProLinkControlCollection();
            InitializeComponent();
            ContentControl.Content = panel;
        }

        /// <summary>
        /// Returns without building children when no data item is bound. The device value is read
        /// as an int under the definition's name, and only the option whose enum value matches gets
        /// IsDefault true. For example, device value 2 with options A=1 and B=2 leaves only B as
        /// default. A child that fails to build is logged and skipped, so the remaining options
        /// still appear.
        /// </summary>
        public override void Initialize()
        {
            base.Initialize();

            if (DataItem == null)
            {
                return;
            }

            WaveOptionSetDefinition PD = Definition as WaveOptionSetDefinition;

            // -1 means no height override.
            if (PD != null && PD.Height != -1)
            {
                this.Height = PD.Height;
            }

            DataItem.PropertyChanged += DataItem_PropertyChanged;
            int  valuesbyName = this.DeviceWidget.Device.ReadValue<int>(Definition.Name);



            EnumdataItem = GetEnumDataItem();

            if (EnumdataItem != null)
            {
                foreach (EnumItemDefinition EI in EnumdataItem.Children)
                {
                    RadioButtonDefinition RD = Definition.GetElement(EI.Name) as RadioButtonDefinition;
                    if (RD != null)
                    {
                        int devicevalue = EnumdataItem.GetItemValue(RD.Name);

                        if (valuesbyName == devicevalue)
                        {
                            RD.IsDefault = true;

                        }
                        else
                        {
                            RD.IsDefault = false;
                        }

                    }
                }


            }




            foreach (ControlDefinition controlDefinition in Definition.Children)
            {
                try
                {
                    AddControl(controlDefinition);

                }

                catch (Exception ex)
                {
                   log.Error("Exception captured in WaveRadioButtonOptionSet::  Initialize(): " + ex.Message);
                }
            }
        }

        /// <summary>
        /// Only changes to Value refresh the options. Other property notifications are ignored.
        /// </summary>
        private void DataItem_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "Value")
            {              
                UpdateBackGroudandStatusonValueChanged();
            }
        }

        private void image_MouseUp(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {

            UpdateBackGroudandStatusonValueChanged();
        }

        /// <summary>
        /// For each enum option that has a radio-button control, its handlers are removed and then
        /// added again, so each is attached once however often this runs. When the device value
        /// equals the option's value and its button is checked, the background and status icon are
        /// reset, showing that the selection matches the device. A null device value skips the
        /// reset.
        /// </summary>
        private void UpdateBackGroudandStatusonValueChanged()
        {
            EnumdataItem = GetEnumDataItem();
            if (EnumdataItem != null)
            {
                foreach (EnumItemDefinition EI in EnumdataItem.Children)
                {
                    ProLinkRadioButton widget = DeviceWidget.GetControl(EI.Name) as ProLinkRadioButton;

                    if (widget != null)
                    {
                        widget.radiobutton.Checked -= radiobutton_Checked;
                        widget.radiobutton.Unchecked -= radiobutton_Unchecked;
                        widget.image.MouseUp -= image_MouseUp;
                        widget.radiobutton.Checked += radiobutton_Checked;
                        widget.radiobutton.Unchecked += radiobutton_Unchecked;
                        widget.image.MouseUp += image_MouseUp;
                        int RBValue = EnumdataItem.GetItemValue(widget.Definition.Name);
                        if (DataItem.DeviceValue != null && Convert.ToInt32(DataItem.DeviceValue) == RBValue)
                        {
                            if (widget.IsChecked())
                            {
                                widget.SetBackgroundempty();
                                widget.SetStatusIcon(IOStatus.Unknown);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Finds the widget by the button's Name and tells it that it is no longer checked.
        /// </summary>
        private void radiobutton_Unchecked(object sender, RoutedEventArgs e)
        {
            RadioButton thisbtn = sender as RadioButton;
            if (thisbtn != null)
            {
                ProLinkRadioButton thisWidget = DeviceWidget.GetControl(thisbtn.Name) as ProLinkRadioButton;
                if (thisWidget != null)
                {
                    thisWidget.RadioButtonChecked(false);
                }
            }
        }

        /// <summary>
        /// Follows a lookup chain: the item definition found by this control's name, then its
        /// "Enum" property, then the enumeration named by that property's Value in the device
        /// configuration. A missing link anywhere in the chain gives null.
        /// </summary>
        private EnumerationDefinition GetEnumDataItem()
        {
            if (Definition != null)
            {
                DataItemDefinition itemDef = this.DeviceWidget.Device.GetDataItemDefinition(Definition.Name);
                if (itemDef != null)
                {
                    if (itemDef.ContainsElement("Enum") == true)
                    {
                        PropertyDefinition Pd = itemDef.GetElement("Enum") as PropertyDefinition;
                        if (Pd != null)
                        {
                           
                                EnumerationDefinition enumDefinition = (this.DeviceWidget.Device).NDDADeviceConfiguration.GetEnumeration(Pd.Value);
                                if (enumDefinition != null)
                                {
                                    return enumDefinition;
                                }
                           
                        }                        
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Looks up the enum value of the checked option. If it differs from the device value, it
        /// is written to the device when the option or this container has AutoWrite. Either way it
        /// is then staged as the user value with the item marked hot. If it equals the device
        /// value, the value is staged, the item and widget are marked not hot and the widget's look
        /// is reset, which clears a pending change.
        /// </summary>
        private void radiobutton_Checked(object sender, RoutedEventArgs e)
        {
            RadioButton thisbtn = sender as RadioButton;
            if (thisbtn != null)
            {
                ProLinkRadioButton thisWidget = DeviceWidget.GetControl(thisbtn.Name) as ProLinkRadioButton;
                EnumdataItem = GetEnumDataItem();
                int SaveValue = 0;
                if (EnumdataItem != null)
                {
                    SaveValue = EnumdataItem.GetItemValue(thisWidget.Definition.Name);
                    if (Convert.ToInt32(DataItem.DeviceValue) != SaveValue)
                    {
                        if (thisWidget.Definition.AutoWrite == true || this.Definition.AutoWrite == true)
                        {
                            this.DeviceWidget.Device.Write(Definition.Name, SaveValue);
                        }

                        this.DataItem.SetUserValue(SaveValue);
                        this.DataItem.IsHot = true;
                    }
                    else
                    {
                        this.DataItem.SetUserValue(SaveValue);
                        thisWidget.SetBackgroundempty();
                       thisWidget.DataItem.IsHot = false;
                        this.DataItem.IsHot = false;
                        thisWidget.SetStatusIcon(IOStatus.Unknown);
                    }
                }
            }
        }

        /// <summary>
        /// After the base close, passes this container's DeviceWidget to the device's
        /// RemoveControl.
        /// </summary>
        public override void Close()
        {
            base.Close();

            Context.Device.RemoveControl(this.DeviceWidget);
        }

        #region IProLinkContainerControl Members

        public ProLinkControlCollection ControlList { get; set; }

        /// <summary>
        /// Creates the child through DeviceControlFactory, passing this container as parent, and
        /// appends it to the panel. ControlList is not updated here.
        /// </summary>
        public void AddControl(ControlDefinition controlDefinition)
        {
            UIElement element = DeviceControlFactory.CreateControl(this.DeviceWidget, this, controlDefinition, this);

            panel.Children.Add(element);
        }

        public void InsertControl(ControlDefinition controlDefinition, int Elementindex)
        {

        }

        /// <summary>
        /// Acts only when the name is in ControlList and its element is in the panel. It then
        /// removes the element from the panel, unsubscribes the item, drops it from ControlList and
        /// unregisters it from DeviceWidget. Exceptions are logged, not rethrown.
        /// </summary>
        public void RemoveControlHandler(string name)
        {
            try
            {
                if (this.ControlList.Contains(name))
                {
                    UIElement element = this.ControlList[name] as UIElement;

                    if (element != null && panel.Children.Contains(element))
                    {
                        panel.Children.Remove(element);

                        this.DeviceWidget.UnsubscribeItem(name);

                        this.ControlList.Remove(name);

                        IProLinkControl proLinkControl = element as IProLinkControl;

                        DeviceWidget.RemoveControl(proLinkControl);
                    }
                }
            }
            catch (Exception ex )
            {
                log.Error("Exception captured in WaveRadioButtonOptionSet::  RemoveControlHandler(): " + ex.Message);

            }
        }


        public void RemoveControl(string name)
        {
            // Runs the removal synchronously on the UI thread, so callers on any thread wait until
            // the panel has been updated.
            this.Dispatcher.Invoke(new RemoveControlDelegate(RemoveControlHandler), name);
        }

        delegate void RemoveControlDelegate(string name);

        #endregion
    }
}

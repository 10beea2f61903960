/*
 * A WPF combo-box control bound to a data item, with a label, a status icon and an Apply element,
 * whose layout and styling come from a control definition. Initialize reads the definition's
 * margins, editability, font weight and width, installs the item style selector and subscribes to
 * the data item's PropertyChanged. Those notifications are marshalled to the UI thread, where they
 * rebuild the style selector, update the status icon or mirror visibility. A selection writes the
 * chosen item to the data item, recolours the drop-down entries against the device value,
 * optionally writes and refreshes through the device widget, and raises SelectionChanged. Dispose
 * removes the mouse and data item handlers added earlier.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;          
using System.Windows.Media;
using System.Windows.Threading;
using NLog;
using ProLink.Core;
using ProLink.Core.Client;
using ProLink.Core.Configuration;
using System.Windows.Controls.Primitives;
using System.Linq;

namespace ProLink.Controls
{
    public partial class SelectButtonControl : ProLinkDataControl
    {
        #region Delegates
        /// <summary>
        /// Delegate types the thread-marshalling setters below use to re-invoke themselves through
        /// Dispatcher.Invoke; each matches one setter's signature.
        /// </summary>
        private delegate void SetStatusVisibilityDelegate(Visibility visibility);
        private delegate void StatusIconDelegate(Visibility visibility);
        private delegate void SetIsEditableDelegate(Boolean IsEditable);
        private delegate void SetWidthDelegate(int width);
        private delegate void SetCombotextDelegate(string text);
        #endregion Delegate

        #region Private Fields
        private readonly Logger log = LogManager.GetCurrentClassLogger();
        /// <summary>
        /// Replaced by a new instance on every SetStyleSelector call, so ItemContainerStyleSelector
        /// receives a different object each time.
        /// </summary>
        private ProLinkComboBoxItemStyleSelector TempStyleSelector = new ProLinkComboBoxItemStyleSelector();
        #endregion Private Fields

        #region Constructor
        /// <summary>
        /// default constructor initializes to plain. Other control types will be set
        /// via class attribute AttributeId.ControlType
        /// </summary>
        public SelectButtonControl()
        {
            InitializeComponent();
            // Plain is the default; Initialize switches to SelectButton when the definition is a
            // LineSelectButtonDefinition.
            ControlType = ControlStyle.Plain;
            // Subscribed here and removed again in Dispose.
            this.MouseEnter += new MouseEventHandler(ProLinkLineSelect_MouseEnter);
        }
        #endregion Constructor

        #region Other Methods

        public override void OnCultureChanged(string culture)
        {
            base.OnCultureChanged(culture);
            // Label text comes from the resource provider, so it is rebuilt for the new culture.
            ApplyLabels();
        }
        /// <summary>
        /// Builds a selector from the current data item, cast to EnumDataItem so it is null for
        /// other item types, and the combo. It also copies the selected item's text into the combo
        /// tooltip and shows Apply only while the data item is hot. It is called during
        /// initialization, on Enumeration, Status and Value changes, and when the drop-down opens
        /// on an item that is neither hot nor a device item.
        /// </summary>
        protected void SetStyleSelector()
        {
            TempStyleSelector = new ProLinkComboBoxItemStyleSelector();
            TempStyleSelector.DataItem = this.DataItem as EnumDataItem;
            TempStyleSelector.Combo = this.Combo;
            if (this.Combo.SelectedItem != null)
            {
                this.Combo.ToolTip = this.Combo.SelectedItem.ToString();
            }
            
            this.Combo.ItemContainerStyleSelector = TempStyleSelector;
            // With no data item the Apply visibility is left as it was.
            if (this.DataItem != null)
            {
                if (this.DataItem.IsHot)
                {
                    this.Apply.Visibility = System.Windows.Visibility.Visible;
                }
                else                
                {
                    this.Apply.Visibility = System.Windows.Visibility.Hidden;
                }
            }
            
        }
        /// <summary>
        /// Without a data item it returns early, leaving the control unsubscribed and with its
        /// default layout. Otherwise Definition must be set, because its Margin and Width are read
        /// without a null check.
        /// </summary>
        public override void Initialize()
        {
            base.Initialize();

            if (DataItem == null)
            {
                return;
            }

            SetStyleSelector();
            DataItem.PropertyChanged += new PropertyChangedEventHandler(DataItem_PropertyChanged);

            // A LineSelectButtonDefinition forces the SelectButton style over whatever style was
            // set before.
            if (Definition is LineSelectButtonDefinition)
            {
                ControlType = ControlStyle.SelectButton;
            }
            //propagate margin from definition, if any
            if (!string.IsNullOrWhiteSpace(Definition.Margin))
            {
                String[] thicknesses = Definition.Margin.Split(new char[] { ',' });
                Margin = new System.Windows.Thickness(Convert.ToDouble(thicknesses[0]), Convert.ToDouble(thicknesses[1]), Convert.ToDouble(thicknesses[2]), Convert.ToDouble(thicknesses[3]));
            }

            
            LineSelectButtonDefinition lineSelect = Definition as LineSelectButtonDefinition;
            if (lineSelect != null)
            {
                // Editable lists turn off text search so typed text is not completed to an item;
                // KeyUp then passes typed text to UpdateComboItemSource.
                if (lineSelect.IsEditable == true)
                {
                    this.Combo.IsEditable = true;
                    this.Combo.IsTextSearchEnabled = false;
                }
                    
                if (!string.IsNullOrWhiteSpace(lineSelect.LabelMargin))
                {
                    // Same four-part comma format as Margin, applied to the label only.
                    string[] thicknesses = lineSelect.LabelMargin.Split(new char[] { ',' });
                    Label.Margin = new System.Windows.Thickness(Convert.ToDouble(thicknesses[0]), Convert.ToDouble(thicknesses[1]), Convert.ToDouble(thicknesses[2]), Convert.ToDouble(thicknesses[3]));
                }

                if (!string.IsNullOrWhiteSpace(lineSelect.FontWeight))
                {
                    // Only these three exact, case-sensitive names are recognised; any other value
                    // leaves the label's font weight unchanged.
                    switch (lineSelect.FontWeight)
                    {
                        case "Normal":
                            this.Label.FontWeight = FontWeights.Normal;
                            break;

                        case "SemiBold":
                            this.Label.FontWeight = FontWeights.SemiBold;
                            break;

                        case "Bold":
                            this.Label.FontWeight = FontWeights.Bold;
                            break;
                    }                    
                }
            }

            // -1 means the definition gives no width. Any other width is applied as is; a Plain
            // control without one gets 110, and other styles keep the combo's existing width.
            if (Definition.Width != -1)
            {
                Combo.Width = Definition.Width;
            }
            if (ControlType == ControlStyle.Plain)
            {
                if (Definition.Width == -1)
                {
                    Combo.Width = 110;
                }
            }
            // Bindings in the markup resolve against this control's own properties.
            DataContext = this;
            // Set the TabIndex and IsTabStop values
            Combo.TabIndex = DeviceControlFactory.GetTabOrder();
            Combo.IsTabStop = true;
        }
        /// <summary>
        /// Only the Line style changes layout here; Plain and SelectButton keep their markup grid
        /// placement.
        /// </summary>
        protected override void ApplyControlState()
        {
            if (ControlType == ControlStyle.Line)
            {
                SetLineStyle();
            }
        }
        /// <summary>
        /// Controls an layout for LineSelect control type.
        /// </summary>
        /// 
        private void SetLineStyle()
        {
            // Places label, status icon and combo side by side in row 0, columns 0, 1 and 2.
            Grid.SetColumn(Label, 0);
            Grid.SetRow(Label, 0);
            Grid.SetColumn(StatusIcon, 1);
            Grid.SetRow(StatusIcon, 0);
            Grid.SetColumn(Combo, 2);
            Grid.SetRow(Combo, 0);
        }

        /// <summary>
        /// Updates the label and status icon
        /// </summary>
        protected override void ApplyLabels()
        {
            // Use definition label if it exists, otherwise use the label from the DD
            string label = !String.IsNullOrEmpty(Definition.Label) ? Definition.Label : DataItem.Definition.Label;

            // Text is the localized prefix, then the definition's delimiter, then the localized
            // label; with no prefix only the label text remains. DataItem must be set when the
            // definition has no label of its own, because its definition's label is the fallback.
            string labelText = "";
            if (!string.IsNullOrWhiteSpace(Definition.PrefixLabel))
            {
                labelText += Context.ResourceProvider.GetString(Definition.PrefixLabel);
                labelText += Definition.Delimiter;
            }
            labelText += Context.ResourceProvider.GetString(label);
            SetLabelText(labelText);
            // The Apply caption is localized with the fixed resource key "Apply".
            Apply.Content = Context.ResourceProvider.GetString("Apply");
        }
        #endregion Other Methods

        #region Public Methods
        /// <summary>
        /// The getter reads ComboGrid directly, so it needs the UI thread. The setter always goes
        /// through Dispatcher.Invoke, which blocks the caller until the UI thread has applied the
        /// value.
        /// </summary>
        public override bool Enabled
        {
            get { return ComboGrid.IsEnabled; }
            set 
            {
                    Dispatcher.Invoke((Action)(() =>
                    {
                        ComboGrid.IsEnabled = value;
                    }));
            }
        }
        /// <summary>
        /// Off the UI thread it re-invokes itself through the dispatcher and waits; on the UI
        /// thread it sets the combo width and also hides the status icon, so every width change
        /// hides the icon.
        /// </summary>
        public void SetWidth(int width)
        {
            if (Dispatcher.CheckAccess())
            {
                Combo.Width = width;
                StatusIcon.Visibility = Visibility.Hidden;
            }
            else
            {

                Dispatcher.Invoke(DispatcherPriority.Normal, new SetWidthDelegate(SetWidth), width);

            }
        }
        /// <summary>
        /// Same effect as SetStatusVisibility: only the status icon visibility changes, marshalled
        /// to the UI thread when needed.
        /// </summary>
        public void StatusIconVisibility(Visibility visibility)
        {
            if (Dispatcher.CheckAccess())
                StatusIcon.Visibility = visibility;
            else
                Dispatcher.Invoke(DispatcherPriority.Normal, new StatusIconDelegate(StatusIconVisibility), visibility);

        }
    

        /// <summary>
        /// Sets the combo's text, marshalling to the UI thread like the other setters.
        /// </summary>
        public void Combotext(string text)
        {
            if (Dispatcher.CheckAccess())
                Combo.Text = text;
            else
                Dispatcher.Invoke(DispatcherPriority.Normal, new SetCombotextDelegate(Combotext), text);
        }
        /// <summary>
        /// Toggles IsReadOnly, not IsEditable; KeyUp handles typed text only while the combo is
        /// editable and not read-only.
        /// </summary>
        public void SetEditable(Boolean IsEditable)
        {
            if (Dispatcher.CheckAccess())
                Combo.IsReadOnly = !IsEditable;
            else
                Dispatcher.Invoke(DispatcherPriority.Normal, new SetIsEditableDelegate(SetEditable), IsEditable);
        }


        /// <summary>
        /// Builds a new definition from the control's current state. Enabled reads ComboGrid, so
        /// this has to run on the UI thread.
        /// </summary>
        public override ControlDefinition CreateControlDefinition()
        {
            ControlDefinition controlDefinition = null;

            // SelectButton gets its button definition; the other types (Plain, Line) a plain select
            // definition, and their layout follows ControlType.
            if (ControlType == ControlStyle.SelectButton)
            {
                controlDefinition = new LineSelectButtonDefinition();
            }
            else
            {
                controlDefinition = new SelectDefinition();
            }

            controlDefinition.Name = ControlName;
            controlDefinition.Label = ControlLabel;
            controlDefinition.Enabled = Enabled;
            controlDefinition.Visible = Visible;

            return controlDefinition;
        }

        public void SetStatusVisibility(Visibility visibility)
        {
            if (Dispatcher.CheckAccess())
                StatusIcon.Visibility = visibility;
            else
                Dispatcher.Invoke(DispatcherPriority.Normal, new SetStatusVisibilityDelegate(SetStatusVisibility), visibility);
        }

        public override void Close()
        {
            base.Close();
        }

        #endregion Public Methods

        #region EventHandlers

        /// <summary>
        /// Event handler for DataItem data changed event including
        /// short tag or specific attribute groups.
        /// 
        /// Method which is processing the event on GUI thread.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ProcessPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Notifications from senders that are not DataItem instances are ignored.
            DataItem dataItem = sender as DataItem;
            if (dataItem == null)
            {
                return;
            }

            // Names are compared exactly. Enumeration, Status and Value all rebuild the style
            // selector, Status also updates the icon, Visible mirrors the item's visibility, and
            // any other name does nothing.
            if (e.PropertyName == "Enumeration")
            {
                SetStyleSelector();
            }

            if (e.PropertyName == "Status")
            {
                StatusIcon.SetStatus(((DataItemBase)dataItem).Status);
                SetStyleSelector();

            }

            if (e.PropertyName == "Value")
            {
                SetStyleSelector();
            }

            if (e.PropertyName == "Visible")
            {
                Visible = dataItem.Visible;

            }
        }

        /// <summary>
        /// Event handler for DataItem data changed event including
        /// short tag or specific attribute groups.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void DataItem_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            try
            {
                // Invoke blocks the notifying thread until the UI thread has handled the change,
                // so changes are handled in the order they are raised; exceptions are logged here
                // instead of reaching the data item.
                Dispatcher.Invoke(new PropertyChangedEventHandler(ProcessPropertyChanged), new object[] { sender, e });
            }
            catch (Exception ex)
            {
                log.Error("Exception Captured", ex);
            }
        }
        /// <summary>
        /// On the UI thread, clears and reloads the enumeration of an enum data item, then sets the
        /// first item's value as a manual value, so the reloaded enumeration needs at least one
        /// item. Other data item types are left untouched.
        /// </summary>
        public void RefereshEnumItems()
        {
            Dispatcher.Invoke(new Action(() =>
            {
                EnumDataItem eDi = this.DataItem as EnumDataItem;
                if (eDi != null)
                {
                    eDi.RemoveAllEnumItems();
                    eDi.RefreshEnumItems();
                    eDi.SetManualValue(eDi.Enumeration[0].Value, false);
                }
            }));
        }
        public object SelectedItem
        {
            get { return Combo.SelectedItem; }
        }

        private void Combo_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Selecting the item the data item already holds does not create a new user value.
            // DataItem is treated as an EnumDataItem here.
            EnumItem selectedItem = (sender as ComboBox).SelectedItem as EnumItem;
            if (DataItem != null)
            {
                EnumItem currentItem = (DataItem as EnumDataItem).GetCurrentDataItem();
                if (selectedItem != null && selectedItem != currentItem)
                {              
                    DataItem.SetUserValue(selectedItem);
                }
            }

            // Item colours are refreshed on every selection change, whether or not the value was
            // pushed.
            UpdateComboItems();

            if (Definition != null)
            {
                if (Definition.AutoWrite)
                {
                    DeviceWidget.WriteItem(DataItem);
                    // WriteItem runs outside the try, so only exceptions thrown by the
                    // RefreshAsync call itself are logged here.
                    try
                    {
                        DeviceWidget.RefreshAsync();                    
                    }
                    catch (Exception ex)
                    {
                        log.Error("Exception Captured", ex);
                    }
                }              
            }

            if (SelectionChanged != null)
            {
                // Subscribers receive the combo's own sender and event args.
                SelectionChanged(sender, e);
            }
        }       
        #endregion
        /// <summary>
        /// Runs the definition's operation through the device widget; a definition that is not a
        /// LineSelectButtonDefinition, or has no operation, makes the click do nothing.
        /// </summary>
        private void ButtonClick(object sender, RoutedEventArgs e)
        {
            LineSelectButtonDefinition lineSelectButtonDefinition =  Definition as LineSelectButtonDefinition;
            if(lineSelectButtonDefinition != null){
                if (lineSelectButtonDefinition.Operation != null)
                {
                    DeviceWidget.ExecuteOperation(lineSelectButtonDefinition.Operation);
                }
            }
        }
        #region overridden methods
        /// <summary>
        /// Keeps Definition in step with dependency properties: a Name change copies the new name
        /// into Definition, and setting ControlType to SelectButton replaces Definition with a new
        /// LineSelectButtonDefinition, dropping the settings of the previous one.
        /// </summary>
        protected override void OnPropertyChanged(DependencyPropertyChangedEventArgs e)
        {
            base.OnPropertyChanged(e);             
            try
            {
                {
                    // Set the name property of the definition class. The Name is needed to
                    // read the user input value from the window.
                    if (Definition != null && e.Property.Name == "Name")
                    {
                        Definition.Name = e.NewValue as String;
                    }                    

                    // If ControlType is set to Line Select, then create a Line Select definition class
                    if ((e.Property.Name == "ControlType") && (e.NewValue.ToString() == "SelectButton"))
                    {
                        Definition = new LineSelectButtonDefinition();
                    }
                }
            }
            catch (Exception ex)
            {
               
                log.Error("Exception captured at : SelectButtonControl : OnPropertyChanged event: " + ex);
            }
        }

        /// <summary>
        /// Shows the definition's localized description as help text and its localized label on the
        /// device widget. It logs and stops when the definition or widget is missing, and acts only
        /// when the event comes from this control itself.
        /// </summary>
        private void ProLinkLineSelect_MouseEnter(object sender, MouseEventArgs e)
        {
            if (Definition == null)
            {
                log.Error("SelectButtonControl :: ProLinkLineSelect_MouseEnter : Definition is Null.");
                return;
            }
            if (sender == null)
            {
                log.Error("SelectButtonControl :: ProLinkLineSelect_MouseEnter : sender is Null.");
                return;
            }
            if (DeviceWidget == null)
            {
                log.Error("SelectButtonControl :: ProLinkLineSelect_MouseEnter : DeviceWidget is Null.");
                return;
            }
            if (sender == this)
            {
                DeviceWidget.ShowControlHelp(DeviceWidget.ResourceProvider.GetString(Definition.Description));
                DeviceWidget.ShowControlLabel(DeviceWidget.ResourceProvider.GetString(Definition.Label));
            }
        }
        /// <summary>
        /// Handlers are detached only for explicit disposal. The new delegate instances still
        /// remove the earlier subscriptions, because delegate equality compares target and method.
        /// </summary>
        protected override void Dispose(bool disposable)
        {
            if (disposable)
            {
                this.MouseEnter -= new MouseEventHandler(ProLinkLineSelect_MouseEnter);
                if (DataItem != null)
                {
                    DataItem.PropertyChanged -= new PropertyChangedEventHandler(DataItem_PropertyChanged);
                }
            }
           
            base.Dispose(disposable);
        }
        #endregion
        /// <summary>
        /// Raised at the end of Combo_SelectionChanged, after the data item and auto-write steps.
        /// </summary>
        public event SelectionChangedDelegate SelectionChanged;
        /// <summary>
        /// Colours each generated drop-down container white when its item matches the data item's
        /// device value and yellow otherwise. Items without a container yet are skipped, and
        /// nothing changes while DeviceValue is null. Every combo item is cast to EnumItem; an item
        /// of another type throws, and the catch logs it.
        /// </summary>
        protected void UpdateComboItems()
        {
            try
            {
                foreach (EnumItem item in Combo.Items)
                {
                    string itemDesription = item.Name;
                    var lbi = (ComboBoxItem)(Combo.ItemContainerGenerator.ContainerFromItem(item));

                    if (lbi != null)
                    {
                        if (DataItem.DeviceValue != null)
                        {
                            // A bool data type, or a device value of "true" or "false" in any
                            // case, switches to boolean matching. For example, device value 1
                            // gives "true" and 1, so items valued "True" or "1" turn white; any
                            // other device value, such as 0, matches "false" or "0". Non-boolean
                            // values match by exact, case-sensitive string comparison.
                            if (DataItem.Definition.DataType.ToLower() == "bool" || DataItem.DeviceValue.ToString().ToLower() == "true" || DataItem.DeviceValue.ToString().ToLower() == "false")
                            {
                                String trueorfalse = "false";
                                short trueVal = 0;

                                if (DataItem.DeviceValue.ToString().ToLower() == "1" || DataItem.DeviceValue.ToString().ToLower() == "true")
                                {
                                    trueorfalse = "true";
                                    trueVal = 1;
                                }

                                if ((item.Value.ToString().ToLower() == trueorfalse.ToLower()) || (item.Value.ToString().ToLower() == trueVal.ToString().ToLower()))
                                {
                                    lbi.Background = new SolidColorBrush(Colors.White);
                                }
                                else
                                {
                                    lbi.Background = new SolidColorBrush(Colors.Yellow);
                                }
                            }
                            else if (item.Value.ToString() == DataItem.DeviceValue.ToString())
                            {
                                lbi.Background = new SolidColorBrush(Colors.White);
                            }
                            else
                            {
                                lbi.Background = new SolidColorBrush(Colors.Yellow);
                            }
                        }
                    }
                }
            }
            catch(Exception ex)
            {
                log.Error( "failed to Update ComboBox", ex);
            }
        }

        /// <summary>
        /// Initialize setting DataContext to this control also changes the inherited context of the
        /// combo, which triggers a recolour here.
        /// </summary>
        private void Combo_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            UpdateComboItems();       
        }

        /// <summary>
        /// Before the list shows, a data item that is neither hot nor a device item gets its own
        /// Value as DeviceValue, so its current value counts as matching, and the selector is
        /// rebuilt. Existing containers are recoloured, and editable definitions rebuild the item
        /// source from the typed text.
        /// </summary>
        private void Combo_DropDownOpened(object sender, EventArgs e)
        {
            try
            {

                if (DataItem != null)
                {
                    if (DataItem.IsHot == false && DataItem.IsDeviceItem == false)
                    {
                        DataItem.DeviceValue = DataItem.Value;
                        SetStyleSelector();
                    }

                    UpdateComboItems();

                    if (DataItem.Definition.IsEditable == true)
                    {
                        UpdateComboItemSource();
                    }
                }             
            }
            catch (Exception ex)
            {
                log.Error("Exception captured at : SelectButtonControl : Combo_DropDownOpened event: " + ex);
            }           
        }

        private void Combo_PreviewMouseMove(object sender, MouseEventArgs e)
        {
            // The tooltip is reset to the current text on every mouse move.
            Combo.ToolTip = Combo.Text;
        }

        private void Combo_KeyUp(object sender, KeyEventArgs e)
        {
            // Only combos the user can type into react to key presses.
            if (Combo.IsEditable == true && Combo.IsReadOnly == false)
            {
                UpdateComboItemSource();
            }   
        }

        /// <summary>
        /// Does nothing while DeviceValue is null. Typed text that equals the device value,
        /// ignoring surrounding whitespace, clears IsHot; any difference sets it, and
        /// SetStyleSelector reads IsHot for the Apply visibility.
        /// </summary>
        private void UpdateComboItemSource()
        {
            try
            {
                if (DataItem.DeviceValue == null)
                {
                    return;
                }

                // The typed text is kept aside because assigning a new ItemsSource can change
                // Combo.Text; it is restored afterwards.
                String HostVal = Combo.Text;
                if (DataItem.DeviceValue.ToString().Trim() == Combo.Text.Trim())
                {
                    DataItem.IsHot = false;
                }
                else
                {
                    DataItem.IsHot = true;
                }

                Combo.ForceCursor = true;
                EnumDataItem eDi = this.DataItem as EnumDataItem;
                if (eDi != null)
                {
                    eDi.SetDataItemValue(HostVal);
                    // The list is rebuilt from enumeration items whose definitions are visible,
                    // after the typed text has been stored into the enum data item.
                    Combo.ItemsSource = eDi.Enumeration.Where(EI => EI.EnumItemDefinition.Visible).ToList();

                    Combo.Text = HostVal;
                    Combo.ForceCursor = true;

                }
            }
            catch (Exception ee)
            {
                log.Error("Failed to Update Combox Item source in EditableSelectControl", ee);
            }
        }   
    }
}

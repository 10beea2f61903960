/*
 * A WPF combo-box control that edits one data item and shows it in one of three layouts (Plain,
 * Wave or Line), chosen from the type of its definition. Initialize reads the definition, applies
 * its margins, width and font settings, sets login-based enablement, and subscribes to the data
 * item's PropertyChanged. Those notifications are marshalled to the UI thread and handled in
 * ProcessPropertyChanged, which refreshes the style selector, the status icon and the background
 * colour. A user selection is pushed into the data item, the items are recoloured against the
 * device value, and the value is optionally written out. Dispose removes the handlers.
 */
using System;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Input;
using System.ComponentModel;
using System.Windows.Markup;
using System.Windows.Controls.Primitives;
using System.Windows.Threading;
using ProLink.Core;
using ProLink.Core.Client;
using ProLink.Core.Configuration;
using NLog;


namespace ProLink.Controls
{
	/// <summary>
	/// Interaction logic for SelectControl.xaml
	/// </summary>
	public partial class SelectControl : ProLinkDataControl,IComponentConnector
	{
		/// <summary>
		/// Replaced by a fresh selector on every SetStyleSelector call, so this first instance is
		/// only used until Initialize runs.
		/// </summary>
		private ProLinkComboBoxItemStyleSelector TempStyleSelector = new ProLinkComboBoxItemStyleSelector();
		Logger log = LogManager.GetCurrentClassLogger();
		public SelectControl()
		{
			InitializeComponent();
			ControlType = ControlStyle.Plain;
			// Hovering over the control shows its help text and label through the device widget;
			// the handler returns early while Definition is null.
			this.MouseEnter += new MouseEventHandler(ProLinkLineSelect_MouseEnter);
		}

		public override void OnCultureChanged(string culture)
		{
			base.OnCultureChanged(culture);
			// Labels are rebuilt so the resource strings are looked up again for the new culture.
			ApplyLabels();
		}
		/// <summary>
		/// Builds a new item style selector bound to the current enum data item and combo, then
		/// sets the tooltip to the selected item's text. It can be called repeatedly, on Value or
		/// Enumeration changes and when the drop-down opens.
		/// </summary>
		protected void SetStyleSelector()
		{
			TempStyleSelector = new ProLinkComboBoxItemStyleSelector();
			TempStyleSelector.DataItem = DataItem as ProLink.Core.Client.EnumDataItem;
			TempStyleSelector.Combo = Combo;

			if (Combo.SelectedItem != null)
			{
				Combo.ToolTip = Combo.SelectedItem.ToString();
			}
			Combo.ItemContainerStyleSelector = TempStyleSelector;
			if (DataItem != null)

			{
				if (DataItem.Definition != null)
				{
					// Only the item named SensorModelType is coloured. The value "LookSensor" gets
					// a fixed RGB brush. Any other value is yellow when the device value is
					// missing or its text differs from Value (for example Value "A", DeviceValue
					// "B"), and white when the two texts match.
					if (DataItem.Name == "SensorModelType")
					{
						if (DataItem.Value != null)
						{
							if (DataItem.Value.ToString() == "LookSensor")
							{
								Combo.Background = new SolidColorBrush(Color.FromRgb(245, 54, 47));
							}
							else
							{
								if (DataItem.DeviceValue == null || DataItem.Value.ToString() != DataItem.DeviceValue.ToString())
								{
									Combo.Background = Brushes.Yellow;
								}
								else
								{
									Combo.Background = Brushes.White;
								}
							}
						}
					}
				}
			} 
		}

		/// <summary>
		/// Keeps Definition.Name in step with the Name property. A ControlType change swaps in a
		/// new default definition of the matching kind, chosen by the enum name's text, so settings
		/// on the old definition are not carried over. Exceptions are logged and not rethrown.
		/// </summary>
		protected override void OnPropertyChanged(DependencyPropertyChangedEventArgs e)
		{
			base.OnPropertyChanged(e);

			try
			{
				if (Definition != null && e.Property.Name == "Name")
				{
					Definition.Name = e.NewValue as string;
				}
				if (e.Property.Name == "ControlType")
				{
					if (e.NewValue.ToString() == "Plain")
					{
						Definition = new SelectDefinition();
					}
					if (e.NewValue.ToString() == "Wave")
					{
						Definition = new WaveSelectDefinition();
					}
					if (e.NewValue.ToString() == "Line")
					{
						Definition = new LineSelectDefinition();
					}
				}
			}
			catch (Exception e1)
			{
				log.Error("Exception captured at : SelectControl : OnPropertyChanged event: " + e1);
			}

		}

		void ProLinkLineSelect_MouseEnter(object sender, MouseEventArgs e)
		{
			if (Definition == null)
			{
				return;
			}
			if (sender == this)
			{
				DeviceWidget.ShowControlHelp(DeviceWidget.ResourceProvider.GetString(Definition.Description));
				DeviceWidget.ShowControlLabel(DeviceWidget.ResourceProvider.GetString(Definition.Label));
			}
		}

		/// <summary>
		/// Maps the current ControlType to a new definition and copies the name, label, enabled and
		/// visible settings onto it. Only the three styles are mapped. A ControlWidth of 0 is
		/// treated as unset, so the definition keeps its own width.
		/// </summary>
		public override ControlDefinition CreateControlDefinition()
		{
			ControlDefinition controlDefinition=null;
			
			switch(ControlType)
			{
				case ControlStyle.Line:
					controlDefinition =  new LineSelectDefinition();
					break;
				case ControlStyle.Wave:
					controlDefinition =  new WaveSelectDefinition();
					break;
				case ControlStyle.Plain:
					controlDefinition =  new SelectDefinition();
					break;
			}
			controlDefinition.Name = ControlName;
			controlDefinition.Label = ControlLabel;
			controlDefinition.Enabled = Enabled;
			controlDefinition.Visible = Visible;
			if (ControlWidth != 0)
				controlDefinition.Width = ControlWidth;
			return controlDefinition;
		}
		/// <summary>
		/// Rearranges the grid children for the current style; the layout methods below hold the
		/// column and row choices.
		/// </summary>
		protected override void ApplyControlState()
		{
			switch (ControlType)
			{
				case ControlStyle.Line:
					SetLineStyle();
					break;
				case ControlStyle.Wave:
					SetWaveStyle();
					break;
				case ControlStyle.Plain:
					SetPlainStyle();
					break;
			}
		}

        /// <summary>
        /// The getter reads the grid's state. The setter looks up the NDDA tag on the calling
        /// thread and then applies the result on the UI thread. When an operator is logged in and
        /// the tag is not marked for standard use, the tag's operator-visibility flag replaces the
        /// requested value. For example, set true with that flag false leaves the grid disabled. In
        /// every other case the value is used as given.
        /// </summary>
        public override bool Enabled
        {
            get { return ComboGrid.IsEnabled; }
            set
            {
                var NDDADefinition = DeviceWidget.Device.NDDADeviceConfiguration.GetDataItemTag(Definition.DataItem);
                this.Dispatcher.Invoke(new Action(() =>
                {
                    if (NDDADefinition != null && Context.Device.IsFeatureEnabled("IsOperatorLoggedIn") && !NDDADefinition.IsOperatorLoginStandardUse)
                    {
                        if (NDDADefinition != null)
                        {
                            ComboGrid.IsEnabled = NDDADefinition.IsOperatorlogInFieldVisible;
                        }
                    }
                    else
                    {
                        ComboGrid.IsEnabled = value;
                    }
                }));
            }
        }
		/// <summary>
		/// Off the UI thread, this calls itself again through a synchronous Dispatcher.Invoke, so
		/// the caller waits until the width is applied. Setting a width also collapses the status
		/// icon.
		/// </summary>
		public void SetWidth(int width)
		{
			if (this.Dispatcher.CheckAccess())
			{
				Combo.Width = width;
                StatusIcon.Visibility = Visibility.Collapsed;
			}
			else
			{
				Dispatcher.Invoke(DispatcherPriority.Normal, new SetWidthDelegate(SetWidth), width);
			}
		}

		/// <summary>
		/// Marshals to the UI thread the same way SetWidth does.
		/// </summary>
		public void StatusIconVisibility(Visibility visibility)
		{
			if (this.Dispatcher.CheckAccess())
			{
				StatusIcon.Visibility = visibility;
			}
			else
			{
				Dispatcher.Invoke(DispatcherPriority.Normal, new StatusIconDelegate(StatusIconVisibility), visibility);
			}
		}
		private delegate void SetWidthDelegate(int width);
		private delegate void StatusIconDelegate(Visibility visibility);

		/// <summary>
		/// Sets the combo's text directly, marshalling to the UI thread when needed.
		/// </summary>
		public void Combotext(string text)
		{
			if (this.Dispatcher.CheckAccess())
			{
				Combo.Text = text;
			}
			else
			{
				Dispatcher.Invoke(DispatcherPriority.Normal, new SetCombotextDelegate(Combotext), text);
			}
		}
		private delegate void SetCombotextDelegate(string text);

		/// <summary>
		/// There is no dispatcher check here, so this must be called on the UI thread; WPF throws
		/// InvalidOperationException otherwise.
		/// </summary>
		public string GetComboText()
		{
			return Combo.Text;
		}

		public void SetEditable(bool IsEditable)
		{
			if (this.Dispatcher.CheckAccess())
			{
				Combo.IsReadOnly = IsEditable;
			}
			else
			{
				Dispatcher.Invoke(DispatcherPriority.Normal, new SetIsEditableDelegate(SetEditable), IsEditable);
			}
		}
		private delegate void SetIsEditableDelegate(bool IsEditable);
		/// <summary>
		/// Does nothing more than the base setup when there is no data item. The steps below are:
		/// colour and subscribe, derive ControlType from the definition type, apply layout
		/// settings, then apply login-based enablement.
		/// </summary>
		public override void Initialize()
		{
			base.Initialize();
			if (DataItem == null)
			{
				return;
			}
			SetStyleSelector();
			// The initial background for SensorModelType is set regardless of value; it is
			// recomputed later on Value and IsHot changes.
			if (DataItem.Name == "SensorModelType")
			{
				Combo.Background = new SolidColorBrush(Color.FromRgb(245, 54, 47));
			}
			// Unsubscribed in Dispose, which keeps the data item from holding this control alive.
			DataItem.PropertyChanged += new PropertyChangedEventHandler(DataItem_PropertyChanged);
			// The first matching type test decides the style.
			if (Definition is WaveSelectDefinition)
			{
				ControlType = ControlStyle.Wave;
			}
			else if (Definition is LineSelectDefinition)
			{
				ControlType = ControlStyle.Line;
			}
			else if (Definition is SelectDefinition)
			{
				ControlType = ControlStyle.Plain;
			}
			if (!string.IsNullOrWhiteSpace(Definition.Margin))
			{
				// Margin must hold at least four comma-separated numbers in left, top, right,
				// bottom order, such as "4,0,0,0". Fewer fields or non-numeric text throws here.
				string[] fields = Definition.Margin.Split(',');
				this.Margin = new System.Windows.Thickness(Convert.ToDouble(fields[0]), Convert.ToDouble(fields[1]), Convert.ToDouble(fields[2]), Convert.ToDouble(fields[3]));
			}
			if (Definition is LineSelectDefinition)
			{
				LineSelectDefinition lineDefinition = (LineSelectDefinition)Definition;
				if (lineDefinition.IsEditable)
				{
					// With text search off, typing in the editable combo is not auto-completed to
					// an existing item, so free text reaches UpdateComboItemSource as typed.
					Combo.IsEditable = true;
					Combo.IsTextSearchEnabled = false;
				}
				if (!string.IsNullOrWhiteSpace(lineDefinition.LabelMargin))
				{
					string[] fields= lineDefinition.LabelMargin.Split(',');
					Label.Margin = new System.Windows.Thickness(Convert.ToDouble(fields[0]), Convert.ToDouble(fields[1]), Convert.ToDouble(fields[2]), Convert.ToDouble(fields[3]));
				}
				if (!string.IsNullOrWhiteSpace(lineDefinition.ComboMargin))
				{
					string[] fields = lineDefinition.ComboMargin.Split(',');
					Combo.Margin = new System.Windows.Thickness(Convert.ToDouble(fields[0]), Convert.ToDouble(fields[1]), Convert.ToDouble(fields[2]), Convert.ToDouble(fields[3]));
				}
				if (!string.IsNullOrWhiteSpace(lineDefinition.FontWeight))
				{
					// Only Normal, SemiBold and Bold are recognised; any other name leaves the
					// label's weight unchanged.
					switch(lineDefinition.FontWeight)
					{
						case "Normal":
							Label.FontWeight = FontWeights.Normal;
							break;
						case "SemiBold":
							Label.FontWeight = FontWeights.SemiBold;
							break;
						case "Bold":
							Label.FontWeight = FontWeights.Bold;
							break;
					}
				}
			}
			// A width of -1 means not set in the definition; a Plain control then falls back to
			// 110.
			if (Definition.Width != -1)
			{
				Combo.Width = Definition.Width;
			}
			//If Combo Width is not defined in .xml File, then set it to 110
			if ((ControlType == ControlStyle.Plain) && (Definition.Width == -1))
			{
				Combo.Width = 110;
			}
			var NDDADefinition = DeviceWidget.Device.NDDADeviceConfiguration.GetDataItemTag(Definition.DataItem);
			// Makes bindings in the control's markup resolve against the control itself.
			this.DataContext = this;
			Combo.HorizontalAlignment = HorizontalAlignment.Left;
            // Login-based enablement applies only when the WiFi feature is on and the data item
            // has an NDDA tag. The operator rule is checked before the admin rule, and if neither
            // login feature is on, IsEnabled stays as it was.
            if (Context.Device.IsFeatureEnabled("IsWiFi") && NDDADefinition != null)
			{

				
				//Set Checkbox and Combobox Item state as per the configration in NDDA.xml File
				if (Context.Device.IsFeatureEnabled("IsOperatorLoggedIn") && !NDDADefinition.IsOperatorLoginStandardUse)
					Combo.IsEnabled = NDDADefinition.IsOperatorlogInFieldVisible;
				else 
				{
					if (Context.Device.IsFeatureEnabled("IsAdminLoggedIn"))
						Combo.IsEnabled = NDDADefinition.IsAdminlogInFieldVisible;
				}

			}
		}
		/// <summary>
		/// The control definition's label key wins; the data item definition's label is the
		/// fallback. With a prefix, the text is the translated prefix, then the delimiter, then the
		/// translated label. For example, delimiter ": " gives "&lt;prefix&gt;: &lt;label&gt;".
		/// </summary>
		protected override void ApplyLabels()
		{
			string labelkey = !string.IsNullOrEmpty(Definition.Label) ? Definition.Label :
				DataItem.Definition.Label;
			string text = "";
			if (!string.IsNullOrWhiteSpace(Definition.PrefixLabel))
			{
				text += Context.ResourceProvider.GetString(Definition.PrefixLabel);
				text += Definition.Delimiter;
			}

				text += Context.ResourceProvider.GetString(labelkey);

			
			SetLabelText(text);
		}

		/// <summary>
		/// Same effect as StatusIconVisibility, with its own delegate type.
		/// </summary>
		public void SetStatusVisibility(Visibility visibility)
		{
			if (this.Dispatcher.CheckAccess())
			{
				StatusIcon.Visibility = visibility;
			}
			else
			{
				Dispatcher.Invoke(DispatcherPriority.Normal, new SetStatusVisibilityDelegate(SetStatusVisibility), visibility);
			}
		}		
		private delegate void SetStatusVisibilityDelegate(Visibility visibility);


		public override void Close()
		{
			base.Close();
		}

		/// <summary>
		/// Wave layout puts the label across columns 1–2 of row 0 and the combo in row 2. The
		/// status icon's column depends on its visibility at the moment this runs: column 0 when
		/// visible, otherwise column 1 with a negative left margin.
		/// </summary>
		private void SetWaveStyle()
		{
			Label.Width = 180;
			Label.Margin = new Thickness(4, 0, 0, 0);
			Grid.SetColumn(Label, 1);
			Grid.SetRow(Label, 0);
			Grid.SetColumnSpan(Label, 2);
			if (StatusIcon.Visibility == Visibility.Visible)
			{
				Grid.SetColumn(StatusIcon, 0);
				Grid.SetRow(StatusIcon, 2);
			}
			else
			{
				Grid.SetColumn(StatusIcon, 1);
				Grid.SetRow(StatusIcon, 2);
				StatusIcon.Margin = new Thickness(-20, 0, 0, 0);
			}
			Grid.SetColumn(Combo, 1);
			Grid.SetRow(Combo, 2);
		}

		/// <summary>
		/// Line layout puts the label, status icon and combo side by side in row 0, columns 0 to 2.
		/// </summary>
		private void SetLineStyle()
		{
			Grid.SetColumn(Label, 0);
			Grid.SetRow(Label, 0);
			Grid.SetColumn(StatusIcon, 1);
			Grid.SetRow(StatusIcon, 0);
			Grid.SetColumn(Combo, 2);
			Grid.SetRow(Combo, 0);
		}

		/// <summary>
		/// Plain layout hides the label and lets the combo span all three columns.
		/// </summary>
		private void SetPlainStyle()
		{
			Label.Visibility= Visibility.Collapsed;
            StatusIcon.Margin = new Thickness(10, 0, 0, 0);
			Grid.SetColumn(Combo, 0);
			Grid.SetColumnSpan(Combo, 3);
			Grid.SetRow(Combo, 0);
		}


		/// <summary>
		/// Runs on the UI thread and reacts by property name. The IsHot branch mirrors
		/// SetStyleSelector's SensorModelType colouring, but it uses the item's IsHot flag instead
		/// of comparing Value with DeviceValue.
		/// </summary>
		private void ProcessPropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			DataItem item = sender as DataItem;
			if (item == null)
			{
				return;
			}
			try
			{
				if (e.PropertyName == "Enumeration")
				{
					SetStyleSelector();
				}
				if (e.PropertyName == "Status")
				{
					StatusIcon.SetStatus(item.Status);
				}
				if (e.PropertyName == "Value")
				{
					SetStyleSelector();
				}
				if (e.PropertyName == "Visible")
				{
					Visible = item.Visible;
				}
				if (e.PropertyName == "IsHot")
				{
					if (DataItem.Name == "SensorModelType")
					{
						if (DataItem.Value.ToString() == "LookSensor")
						{
							Combo.Background = new SolidColorBrush(Color.FromRgb(245, 54, 47));
						}
						else
						{
							if (item.IsHot)
							{
								Combo.Background = Brushes.Yellow;
							}
							else
							{
								Combo.Background = Brushes.White;
							}
						}
					}
				}
			}
			catch (Exception e1)
			{
				log.Error("Exception captured at : SelectControl : ProcessPropertyChanged event: "+e1);
			}
		}

		void DataItem_PropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			try{
				// Invoke is synchronous, so the thread that raised the change waits until
				// ProcessPropertyChanged has finished on the UI thread.
				this.Dispatcher.Invoke(new PropertyChangedEventHandler(ProcessPropertyChanged), sender,e);
			}
			catch (Exception exp)
			{
				log.Error("Exception Captured", exp);	
			}
		}

		/// <summary>
		/// Refereshing Items to item source
		/// </summary>
		public void RefereshEnumItems()
		{
			// Clears and rebuilds the enum items, then selects the first entry's value as a manual
			// value. This needs at least one entry after the refresh; an exception inside the
			// dispatcher call reaches the caller.
			Dispatcher.Invoke(new Action(() =>
			{
				var item = DataItem as EnumDataItem;
				if (item != null)
				{
					item.RemoveAllEnumItems();
					item.RefreshEnumItems();
					item.SetManualValue(item.Enumeration[0].Value, false);
				}
			}));
		}

        public object SelectedItem
        {
            get { return Combo.SelectedItem; }
        }

		/// <summary>
		/// Pushes the user's choice into the data item, recolours the items, optionally writes and
		/// refreshes the device, then raises SelectionChanged for outside listeners.
		/// </summary>
		private void Combo_SelectionChanged(object sender, SelectionChangedEventArgs e)
		{
			ComboBox comboBox = sender as ComboBox;
			EnumItem item = ((ComboBox)sender).SelectedItem as EnumItem;
			if (DataItem != null)
			{
				EnumItem itemTemp = ((EnumDataItem)DataItem).GetCurrentDataItem();
				if (itemTemp != null)
				{
					if (comboBox.IsEnabled == false)
					{
						Combo.ToolTip = itemTemp.ToString();
					}
				}
				// A selection that already matches the data item's current entry is not written
				// back as a user value.
				if (item != null && item != itemTemp)
				{
					DataItem.SetUserValue(item);
				}
			}
			UpdateComboItems();

			if (Definition != null && Definition.AutoWrite)
			{
				// Only the refresh is guarded; an exception from WriteItem propagates.
				DeviceWidget.WriteItem(DataItem);
				try
				{
					DeviceWidget.RefreshAsync();
				}
				catch (Exception exp)
				{
					log.Error("Exception Captured", exp);
				}
			}
			if (SelectionChanged != null)
			{
				SelectionChanged(sender, e);
			}
		}
		
		/// <summary>
		/// Colours each generated item container white when its value matches the device value and
		/// yellow otherwise. Items with no generated container yet are skipped. Bool-like values
		/// compare both word and digit forms: device value "True" or "1" makes items "true" and "1"
		/// white and the others yellow.
		/// </summary>
		protected void UpdateComboItems()
		{
			try
			{
				foreach (EnumItem item in Combo.Items)
				{
					string str = item.Name;
					ComboBoxItem comboBoxItem = (ComboBoxItem)Combo.ItemContainerGenerator.ContainerFromItem(item);
					if (comboBoxItem != null) 
					if (DataItem.DeviceValue != null)
					{
						if (DataItem.Definition.DataType.ToLower() == "bool" || DataItem.DeviceValue.ToString().ToLower() == "true" || DataItem.DeviceValue.ToString().ToLower() == "false")
						{
							string boolStateFalse = "false";
							short shortState = 0;

							if (DataItem.DeviceValue.ToString().ToLower() == "1" || DataItem.DeviceValue.ToString().ToLower() == "true")
							{
								boolStateFalse = "true";
								shortState = 1;
							}

							if ((item.Value.ToString().ToLower() == boolStateFalse.ToLower()) || (item.Value.ToString().ToLower() == shortState.ToString().ToLower()))
							{
								comboBoxItem.Background = new SolidColorBrush(Colors.White);
							}
							else
							{
								comboBoxItem.Background = new SolidColorBrush(Colors.Yellow);
							}
						}
						else if (item.Value.ToString() == DataItem.DeviceValue.ToString())
						{
							comboBoxItem.Background = new SolidColorBrush(Colors.White);
						}
						else
						{
							comboBoxItem.Background = new SolidColorBrush(Colors.Yellow);
						}
					}
				}
			}
			catch (Exception ex)
			{
				log.Error("failed to Update ComboBox", ex);
			}
		}

		private void Combo_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
		{
			// A new data context can bring new containers, so the colours are recomputed.
			UpdateComboItems();
		}
		public event SelectionChangedDelegate SelectionChanged;

		private void Combo_DropDownOpened(object sender, EventArgs e)
		{
			if (DataItem != null)
			{
				// For an item that is neither hot nor read from the device, the device value is
				// set to the current value so that nothing is shown as changed.
				if ((DataItem.IsHot == false) && (DataItem.IsDeviceItem == false))
				{
					DataItem.DeviceValue = DataItem.Value;
					SetStyleSelector();
				}
				UpdateComboItems();
				if (DataItem.Definition.IsEditable)
				{
					UpdateComboItemSource();
				}
			}
		}

		private void Combo_PreviewMouseMove(object sender, MouseEventArgs e)
		{
			// The tooltip follows the typed or selected text.
			Combo.ToolTip = Combo.Text;
		}

		//This KeyUp event will called when an user will enter the value(using
		//keyboard)in the editable selectcontrol combobox(i.e. editablecombobox) 
		private void Combo_KeyUp(object sender, KeyEventArgs e)
		{
			if ((Combo.IsEditable == true) && (Combo.IsReadOnly == false))
			{
				// UpdateComboItemSource reassigns Combo.Text, so the caret is put back at the end
				// of the typed text afterwards.
				UpdateComboItemSource();

				//below code is to move the cursor position at last location
				var textBox = (TextBox)GetDiscendantByType(Combo, typeof(TextBox));
				if (textBox != null)
				{
					textBox.CaretIndex = textBox.Text.Length;
				}
			}
		}


		/// <summary>
		/// Depth-first search that returns the first element whose runtime type equals the given
		/// type exactly; subclasses do not match. ApplyTemplate is called first so that template
		/// parts such as an editable combo's text box exist as children. It returns null when
		/// nothing is found.
		/// </summary>
		public static Visual GetDiscendantByType(Visual element, Type type)
		{
			// The first element could be null if the specified DataTemplate does not have a visual tree.
			if (element == null)
			{
				return null;
			}
			if (element.GetType() == type)
				return element;

			Visual foundElement = null;
			if (element is FrameworkElement)
			{
				(element as FrameworkElement).ApplyTemplate();
			}

			for (int i = 0; i < VisualTreeHelper.GetChildrenCount(element); i++)
			{
				foundElement = GetDiscendantByType(VisualTreeHelper.GetChild(element, i) as Visual, type);
				if (foundElement != null)
					break;
			}

			return foundElement;
		}

		/// <summary>
		/// Has no effect without a device value. IsHot compares trimmed text: device "5" with typed
		/// "5 " is not hot, while "6" is. The typed text is then stored in the enum data item.
		/// </summary>
		private void UpdateComboItemSource()
		{
			try
			{
				if (DataItem.DeviceValue == null)
				{
					return;
				}
				string text = Combo.Text;

				//Below condition will compare the device value with Combo text(which is entered by user
				//using keyboard) and confirm whether the data is dirty or not.
				if (DataItem.DeviceValue.ToString().Trim() == Combo.Text.Trim())
				{
					DataItem.IsHot = false;
				}
				else
				{
					DataItem.IsHot = true;
				}
				
				Combo.ForceCursor = true;
				{
					var item = DataItem as EnumDataItem;

					
					//below code will set the enter value(which is enterd by using
					//using keyboard) to the dataitem(manualvalue- Which needs to update)
					//as well as it will set the combo text.
					if (item != null)
					{
						item.SetDataItemValue(text);
						
						//below code will filter ans generate the item soruce(from its Enumeration which is 
						//set in xml file)based on the combotext(which is entered by user 
						//using keyboard).this line is must because it will 
						//always set the filtered item source to  combo using which we can  always
						//see defferent combo items(based on combotext entered by user using keyboard)
						//in combo.
						Combo.ItemsSource = item.Enumeration.Where(EI => EI.EnumItemDefinition.Visible).ToList();
						Combo.Text = text;
						Combo.ForceCursor = true;
					}
				}
			}
			catch (Exception ex)
			{
				log.Error("Failed to Update Combox Item source in EditableSelectControl",ex);
			}

		}
		/// <summary>
		/// Removing a newly built delegate works because delegates compare equal by target and
		/// method, so these calls detach the handlers attached earlier.
		/// </summary>
		protected override void Dispose(bool disposable)
		{
			if (disposable)
			{
				if (DataItem != null)
				{
					DataItem.PropertyChanged -= new PropertyChangedEventHandler(DataItem_PropertyChanged);
				}
				Combo.DropDownOpened -= new EventHandler(Combo_DropDownOpened);
				Combo.DataContextChanged -= new DependencyPropertyChangedEventHandler(Combo_DataContextChanged);
				Combo.SelectionChanged -= new SelectionChangedEventHandler(Combo_SelectionChanged);
			}
			base.Dispose(disposable);
		}
	}
}

/*
 * Lists the device's dashboard widgets in a menu grid and builds each one through
 * DeviceControlFactory. Initialize walks the fixed WidgetCollection and keeps only widgets that
 * the device configuration defines. It creates their UI elements into ScreenCollection and copies
 * their entries into Collection, which becomes the grid's items source. Each placeholder in the
 * grid then receives the container, event aggregator and context in its Initialized handler and
 * launches its widget by name. This flow needs the injecting constructor; the parameterless one
 * only loads the XAML.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using ProLink.Core.UI;
using Unity;
using Microsoft.Practices.Composite.Events;
using System.Collections.ObjectModel;
using ProLink.Core;

namespace ProLink.Controls
{
    public partial class WidgetMenuScreen : UserControl, IProLinkContainerControl
    {
        #region Private Members
        IUnityContainer _Container;
        IEventAggregator _EventAggregator;
        IDeviceContext _Context;
        /// <summary>
        /// Filled in the same order as Collection, with one element for each widget that had a
        /// definition.
        /// </summary>
        List<UIElement> ScreenCollection = new List<UIElement>();
        WidgetPlaceHolderControl whc;
        /// <summary>
        /// Fixed widget list, each entry with a target region. Initialize filters it only by
        /// whether a definition exists, not by WidgetState.
        /// </summary>
        public ObservableCollection<WidgetMenu> WidgetCollection = new ObservableCollection<WidgetMenu>()
        {
                new WidgetMenu{Widget = "ProcessVariablesWidget", WidgetState = true,Target = "TopWidget"},
                new WidgetMenu{ Widget = "PVCommonGroupTextWidget",WidgetState = false, Target = "TopWidget"},
                new WidgetMenu{ Widget = "DiagnosticVariablesWidget",WidgetState = true, Target = "SideWidget"},
                new WidgetMenu{ Widget = "InputVariablesWidget",WidgetState = true, Target = "SideWidget"},
                new WidgetMenu{ Widget = "OutputsScreenWidget",WidgetState = true, Target = "SideWidget"},
                new WidgetMenu{ Widget = "AlertWidget",WidgetState = true, Target = "BottomWidget"} 
        };


        public ObservableCollection<WidgetMenu> Collection = new ObservableCollection<WidgetMenu>();
        #endregion

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="WidgetMenuScreen"/> class.
        /// </summary>
        /// <param name="unityContainer">The unity container.</param>
        /// <param name="eventAggregator">The event aggregator.</param>
        /// <param name="context">The context.</param>
        public WidgetMenuScreen(IUnityContainer unityContainer, IEventAggregator eventAggregator, IDeviceContext context)
        {
            _Container = unityContainer;
            _EventAggregator = eventAggregator;
            _Context = context;
            this.ControlList = new ProLinkControlCollection();

            InitializeComponent();
          


            // Runs after InitializeComponent because it sets dgWidgetMenu.ItemsSource. It also
            // runs after the fields are stored, because widget creation and the placeholder
            // handler read them.
            Initialize();
        }
        #endregion

        public WidgetMenuScreen()
        {
            InitializeComponent();
        }

        public void Initialize()
        {
            foreach (WidgetMenu menu in WidgetCollection)
            {
                // Gives null for widgets this device does not define, and those entries are left
                // out of both Collection and ScreenCollection.
                WidgetDefinition _widgetReffDef = this._Context.Device.DeviceConfiguration.GetWidgetDefinition(menu.Widget);
                if (_widgetReffDef != null)
                {
                    UIElement _element= DeviceControlFactory.CreateWidget(this._Container, this._EventAggregator, this._Context, this, _widgetReffDef, this);
                    ScreenCollection.Add(_element);
                    Collection.Add(menu);
                                             
                }
            }

            dgWidgetMenu.ItemsSource = Collection;
          
       }

        #region ControlCollection
        public ProLinkControlCollection ControlList
        {
            get;
            set;
        }
        #endregion

        #region AddControl
        public void AddControl(ControlDefinition controlDefinition)
        {
            
        }
        #endregion

        #region RemoveControl
        public void RemoveControl(string name)
        {
            
        }
        #endregion

        #region InsertControl
        public void InsertControl(ControlDefinition controlDefinition, int Elementindex)
        {
           
        }
        #endregion

        private void WidgetPlaceHolderControl_Initialized(object sender, EventArgs e)
        {
            // The whc field keeps only the most recently initialized placeholder.
            whc = sender as WidgetPlaceHolderControl;
            if (whc != null)
            {
                whc.Context = _Context;
                whc.Container = _Container;
                whc.EventAggregator = _EventAggregator;
                WidgetMenu widgetMenu = whc.DataContext as WidgetMenu;
                if (widgetMenu != null)
                {
                    // Launches the widget named by the WidgetMenu row bound to this placeholder. A
                    // placeholder without such a data context receives the services but stays
                    // empty.
                    whc.Launch(widgetMenu.Widget);
                  
                }
            }

        }
    }

    /// <summary>
    /// Plain data row for the widget menu: a widget definition name, a state flag and a target
    /// region name.
    /// </summary>
    public class WidgetMenu
    {
        public WidgetMenu()
        {
                 
        }

        public string Widget
        {
            set;
            get;
        }

        public bool WidgetState
        {
            set;
            get;
        }

        public string Target
        {
            set;
            get;
        }
    }
}

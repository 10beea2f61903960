/*
 * Builds the item models for one marine bunker monitor group from its element definition. The
 * constructor only stores its arguments, and nothing is read until Update runs. Update walks the
 * group's children and keeps those whose IncludeIf is empty or matches the device's feature set.
 * For each kept child it localizes the label, then creates and updates an item model and appends
 * it to ItemCollection.
 */
using System.Collections.ObjectModel;
using System;
using ProLink.Controls;
using ProLink.Core;
using ProLink.Core.Client;
using ProLink.Core.Configuration;
using System.Windows.Controls;
using System.Windows.Threading;

namespace ProLink.DeviceUI
{
    public class MarineBunkerMonitorGroupModel : Control
    {
        #region Private Members

        private ClientNDDADevice _Device;
        private ElementDefinition _GroupDefinition;
        private IDeviceWidget _Widget;

        private IResourceProvider _StringProvider;

        #endregion

        #region Public Properties

        //This is is all of the individual fields in this group.
        public ObservableCollection<MarineBunkerMonitorItemModel> ItemCollection
        {
            get { return _ItemCollection; }
            set { _ItemCollection = value; }
        }
        /// <summary>
        /// Update fills this collection. Being observable, it raises change notifications as each
        /// item is appended.
        /// </summary>
        private ObservableCollection<MarineBunkerMonitorItemModel>
                _ItemCollection = new ObservableCollection<MarineBunkerMonitorItemModel>();

        protected ClientNDDADevice Device
        {
            get { return _Device; }
            set { _Device = value; }
        }

        public ElementDefinition GroupDefinition
        {
            get { return _GroupDefinition; }
            set { _GroupDefinition = value; }
        }

        #endregion

        #region Constructors / Initialization

        /// <summary>
        /// The device must be set before Update runs, because Update calls its feature-set check.
        /// The group definition also supplies the children that Update iterates.
        /// </summary>
        public MarineBunkerMonitorGroupModel(IDeviceWidget widget, ClientNDDADevice device,
                                   ElementDefinition groupDefinition, IResourceProvider stringProvider)
        {
            _Device = device;
            _GroupDefinition = groupDefinition;
            _Widget = widget;
            _StringProvider = stringProvider;
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Each call appends new item models and never clears earlier ones. Each kept definition's
        /// Label is replaced in place, so a later call looks up the already localized text as its
        /// key.
        /// </summary>
        public void Update()
        {
            foreach (IConfigurationElement element in _GroupDefinition.Children)
            {
                // Every child must be an ElementDefinition, otherwise the cast throws and the rest
                // of the group is not processed.
                ElementDefinition itemDefinition = (ElementDefinition)element;

                // If they are equal or IncludeIf is not set.  This feature set.
                if (String.IsNullOrEmpty(itemDefinition.IncludeIf) || Device.IsFeatureSetMatch(itemDefinition.IncludeIf))
                {
                    // Only LineTextDefinition items also check EnableIf. A line whose EnableIf is
                    // set but does not match the device is left out, even though it passed
                    // IncludeIf.
                    if (itemDefinition is LineTextDefinition)
                    {
                        LineTextDefinition lineItemDef = itemDefinition as LineTextDefinition;
                        if (!String.IsNullOrEmpty(lineItemDef.EnableIf))
                        {
                            if (!Device.IsFeatureSetMatch(lineItemDef.EnableIf))
                            {
                                continue;
                            }
                        }
                    }

                    // Get the localized label an assign it to the element definition.
                    itemDefinition.Label = _StringProvider.GetString(itemDefinition.Label);

                    // The item is built with the same widget and device as the group, and its own
                    // Update runs before it is added.
                    MarineBunkerMonitorItemModel newItem = new MarineBunkerMonitorItemModel(_Widget, _Device, itemDefinition);
                    newItem.Update();
                    try
                    {
                        _ItemCollection.Add(newItem);
                    }
                    catch (Exception)
                    {
                    }
                }
            }

        }

        #endregion
    }
}

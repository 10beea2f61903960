/*
 * Builds one node of a menu tree. The constructor copies a menu item definition and resolves its
 * label into a display title through the device's resource provider. Child nodes go into Children,
 * and Initialize then links every descendant back to its owner. HasItems reports whether the node
 * or anything below it has IsItem set.
 */
using ProLink.Controls.GALRAVIO.Device;
using ProLink.Controls.GALRAVIO.Lookup;
using System.ComponentModel;
using Prolink.Shell.Connection.View;
using ProLink.DA.Simulation.SimulatedVariables;
using Xamarin.Forms;
using System.Collections.Generic;
using ProLink.Core.Configuration;
using ProLink.Core;

namespace Prolink.Shell.Connection.VM
{
    public class MenuItemInfo : INotifyPropertyChanged
    {
        private List<MenuItemInfo> _Children = new List<MenuItemInfo>();

        /// <summary>
        /// Set only by Initialize on the owning node, unlike Parent, which holds the definition
        /// passed to the constructor.
        /// </summary>
        private MenuItemInfo _Parent;

        public GALRAVIODevice _Device;

#pragma warning disable CS0108 // Member hides inherited member; missing new keyword
        public event PropertyChangedEventHandler PropertyChanged;
#pragma warning restore CS0108 // Member hides inherited member; missing new keyword

        public string MenuItemName { get; set; }
        public string MenuItemLabel { get; set; }
        public bool IsItem { get; set; }
        public string TypeOf { get; set; }
        public string Title { get; set; }
        public string SmallIconPath { get; set; }
        public string Action { get; set; }


        public ProLink.Core.MenuItemDefinition MenuItemDefinition { get; set; }
        public MenuItemDefinition Parent { get; private set; }

        public MenuItemInfo()
        {

        }

        /// <summary>
        /// The device must be non-null, because its ResourceProvider turns the Label into Title.
        /// </summary>
        public MenuItemInfo(MenuItemDefinition menuItemDefinition, GALRAVIODevice device, MenuItemDefinition parent)
        {
            _Device = device;
            MenuItemName = menuItemDefinition.Name;
            MenuItemLabel = menuItemDefinition.Label;
            TypeOf = menuItemDefinition.TypeOf;
            Title = _Device.ResourceProvider.GetString(menuItemDefinition.Label);
            Action = menuItemDefinition.Action;
            MenuItemDefinition = menuItemDefinition;
            SmallIconPath = MenuItemDefinition.SmallIconPath;
            Parent = parent;
        }

        public List<MenuItemInfo> Children
        {
            get
            {
                return _Children;
            }
            set
            {
                _Children = value;
            }
        }

        /// <summary>
        /// Recurses depth-first, so one call on the root links every node in the tree; replacing
        /// Children later leaves the new nodes unlinked until this runs again.
        /// </summary>
        public void Initialize()
        {
            foreach (var child in Children)
            {
                child._Parent = this;
                child.Initialize();
            }
        }

        /// <summary>
        /// Stops at the first node with IsItem set. A null node, or a subtree with none, gives
        /// false. For example, a root and child without IsItem but a grandchild with it returns
        /// true at the grandchild.
        /// </summary>
        protected bool ContainsItems(MenuItemInfo item)
        {
            if (item != null)
            {
                if (item.IsItem)
                {
                    return true;
                }

                foreach (var child in item.Children)
                {
                    if (ContainsItems(child))
                    {
                        return true;
                    }
                }
            }

            return false;
        }

        protected void OnPropertyChanged(string prop)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(prop));
            }
        }

        /// <summary>
        /// Counts this node too, so a leaf with IsItem set returns true.
        /// </summary>
        public bool HasItems()
        {
            return ContainsItems(this);
        }
    }
}

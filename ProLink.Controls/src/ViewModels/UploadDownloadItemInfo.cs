using System;
using System.Collections.Generic;
using System.Linq;
using System.ComponentModel;
using ProLink.Core;
using SciChart.Core.Extensions;

namespace ProLink.Controls.ViewModels
{
    /// <summary>
    /// Defines a class for the Data Upload Download
    /// </summary>
    public class UploadDownloadItemInfo : INotifyPropertyChanged
    {
        /// <summary>
        /// Gets or sets a reference to the parent for a tree which is being searched
        /// </summary>
        /// <value>The search parent.</value>
        public UploadDownloadItemInfo SearchParent { get; set; }

        /// <summary>
        /// Gets or sets the children.
        /// </summary>
        /// <value>The children.</value>
        public List<UploadDownloadItemInfo> Children { get { return _Children; } set {_Children = value;} }
        /// <summary>
        /// Never null unless a caller assigns null through Children; the loops in Initialize and
        /// VerifyCheckState assume a list is present.
        /// </summary>
        private List<UploadDownloadItemInfo> _Children = new List<UploadDownloadItemInfo>();

        /// <summary>
        /// Gets or sets a value indicating whether this instance is expanded.
        /// </summary>
        /// <value><c>true</c> if this instance is expanded; otherwise, <c>false</c>.</value>
        public bool IsExpanded
        {
            get { return _IsExpanded; }
            set { _IsExpanded = value; OnPropertyChanged("IsExpanded"); }
        }

        private bool _IsExpanded;
        private UploadDownloadItemInfo _Parent;

        /// <summary>
        /// Gets or sets the data item name.
        /// </summary>
        /// <value>The data item name.</value>
        public string DataItemName { get; set; }

        /// <summary>
        /// Gets or sets the name of the data item label.
        /// </summary>
        /// <value>The name of the data item label.</value>
        public string DataItemLabel { get; set; }

        /// <summary>
        /// Gets or sets the label.
        /// </summary>
        /// <value>The label.</value>
        public string Label { get; set; }

        /// <summary>
        /// Gets or sets the type of.
        /// </summary>
        /// <value>The type of.</value>
        public string TypeOf { get; set; }

        /// <summary>
        /// Gets or sets whether this instance is intended to hold either an udo item, or a path
        /// (Either the <c>Children</c> collection will have members or this variable will be true, but not both)
        /// </summary>
        /// <value><c>true</c> if this instance is item; otherwise, <c>false</c>.</value>
        public bool IsItem { get; set; }
       
        /// <summary>
        /// Gets or sets a value indicating whether this instance is selected.
        /// </summary>
        /// <value>
        /// <c>true</c> if this instance is selected; otherwise, <c>false</c>, or null to indicate the "don't care" condition
        /// </value>
        public bool? IsSelected
        {
            get { return _isSelected; }
            // A null assignment is treated as false, so callers can't set the indeterminate state;
            // only VerifyCheckState produces null, through SetIsChecked directly.
            set { SetIsChecked(value == null ? false : value, true, true); }
        }
        /// <summary>
        /// Starts as true, so a new node counts as checked before any assignment.
        /// </summary>
        private bool? _isSelected = true;

        /// <summary>
        /// Gets or sets a value indicating whether this instance is saveenabled.
        /// </summary>
        /// <value><c>true</c> if this instance is saveenabled; otherwise, <c>false</c>.</value>
        public bool IsSaveEnabled
        {
            get { return _isSaveEnabled; }
            set { _isSaveEnabled = value; }
        }
        private bool _isSaveEnabled;

        /// <summary>
        /// Gets or sets the sensor index.
        /// </summary>
        /// <value>The sensor index.</value>
        public string SensorIndex { get; set; }

        /// <summary>
        /// Fires upon an element's value changing
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Determines if this object has any child items
        /// </summary>
        /// <returns></returns>
        public bool HasItems()
        {
            return ContainsItems(this);
        }

        /// <summary>
        /// Displays true if the items has child elements
        /// </summary>
        /// <param name="item"></param>
        /// <returns></returns>
        protected bool ContainsItems(UploadDownloadItemInfo item)
        {
            if (item != null)
            {
                if (item.IsItem)
                {
                    return true;
                }
                else
                {
                    if (item.Children.Count > 0)
                    {
                        // Every child is followed at each level, so a branch reports true if any
                        // descendant holds items.
                        return item.Children.Any(c => ContainsItems(c));
                    }
                }
            }
            return false;
        }

        #region Constructors
        /// <summary>
        /// Initializes a new instance of the <see cref="UploadDownloadItemInfo"/> class.
        /// </summary>
        public UploadDownloadItemInfo()
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="UploadDownloadItemInfo"/> class.
        /// </summary>
        /// <param name="uploadDownloadItemInfo">The upload download item info.</param>
        public UploadDownloadItemInfo(UploadDownloadItemInfo uploadDownloadItemInfo)
        {
            if (uploadDownloadItemInfo != null)
            {
                this.DataItemLabel = uploadDownloadItemInfo.DataItemLabel;
                this.DataItemName = uploadDownloadItemInfo.DataItemName;
                this.IsItem = uploadDownloadItemInfo.IsItem;
                // Runs through SetIsChecked, and since _Parent is still null here, no parent is
                // re-evaluated during the copy. Children are not copied.
                this.IsSelected = uploadDownloadItemInfo.IsSelected;
                this.Label = uploadDownloadItemInfo.Label;
                this.SensorIndex = uploadDownloadItemInfo.SensorIndex;
                this._Parent = uploadDownloadItemInfo._Parent;
                this.IsSaveEnabled = uploadDownloadItemInfo.IsSaveEnabled;
            }
        }
        #endregion Constructors
    
        #region Methods

        /// <summary>
        /// Initializes this instance and assigns all children to point
        /// back to this object
        /// </summary>
        public void Initialize()
        {
            // Re-establish the parent-child relationship
            foreach (UploadDownloadItemInfo child in Children)
            {
                // Parents are not serialized or passed in, so they must be rebuilt before
                // check-state propagation can reach upward.
                child._Parent = this;
                child.Initialize();
            }
        }

        /// <summary>
        /// Initializes the specified handler.
        /// </summary>
        /// <param name="handler">The handler.</param>
        public void Initialize(System.ComponentModel.PropertyChangedEventHandler handler, HashSet<string> promptVariableList)
        {
            var hasPromptVarChildren = false;
            // Re-establish the parent-child relationship
            foreach (var child in Children)
            {
                child._Parent = this;
                child.Initialize(handler, promptVariableList);
                // A child with a subscriber marks this node as relevant, so the handler spreads up
                // from matching items to every ancestor.
                if (child.PropertyChanged != null)
                {
                    hasPromptVarChildren = true; 
                }
            }
            // The null check keeps repeated Initialize calls from attaching the same handler
            // twice; it also means a node with any other subscriber never gets this handler.
            if ((promptVariableList.Contains(DataItemName) || hasPromptVarChildren)  && PropertyChanged == null)
            {
                PropertyChanged += new PropertyChangedEventHandler(handler);
            }
        }

        /// <summary>
        /// Sets the is checked.
        /// </summary>
        /// <param name="value">The value.</param>
        /// <param name="updateChildren">if set to <c>true</c> [update children].</param>
        /// <param name="updateParent">if set to <c>true</c> [update parent].</param>
        private void SetIsChecked(bool? value, bool updateChildren, bool updateParent)
        {
            // Stops recursion: a parent re-verifying to the state it already holds ends the walk
            // upward.
            if (value == _isSelected) return;
            _isSelected = value;

            // A null (mixed) state is never pushed down, so children keep their own values when
            // the parent becomes indeterminate.
            if (updateChildren && _isSelected.HasValue)
            {
                // Only save-enabled children follow the parent; others keep their state but still
                // count in VerifyCheckState.
                Children.Where(i => i.IsSaveEnabled).ForEachDo(c => c.SetIsChecked(_isSelected, true, false));
            }

            // Children updated from above pass updateParent false, so the parent is not
            // re-verified once for every child.
            if (updateParent && _Parent != null)
            {
                _Parent.VerifyCheckState();
                if (SearchParent != null)
                {
                    SearchParent.VerifyCheckState();
                }
            }

            OnPropertyChanged("IsSelected");
        }

        /// <summary>
        /// Verifies the check state.
        /// </summary>
        private void VerifyCheckState()
        {
            // With no children the state becomes null, marking an empty path as indeterminate.
            bool? state = null;
            for (int i = 0; i < Children.Count; ++i)
            {
                bool? current = Children[i].IsSelected;
                // For example, children true, true, false give null; true, true give true.
                if (i == 0)
                {
                    state = current;
                }
                else if (state != current)
                {
                    state = null;
                    break;
                }
            }
            SetIsChecked(state, false, true);
        }

        /// <summary>
        /// Raises a property change event
        /// </summary>
        /// <param name="prop"></param>
        private void OnPropertyChanged(string prop)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(prop));
            }
        }
        #endregion Methods
    }
}

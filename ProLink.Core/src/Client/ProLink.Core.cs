using System;
using System.Collections.Generic;
using System.Data;
using ProLink.Core.Client;
using ProLink.Core.Client.Connection;
using ProLink.Core.Common;
using ProLink.Core.Configuration;
using ProLink.Core.UI;
using ProLink.Core.Util;
using ProLink.UI;

namespace ProLink.Core.Client
{
    /// <summary>
    /// Defines an interface to work with an IDeviceWidget.
    /// </summary>
	public interface IDeviceWidget : IDisposable {
        /// <summary>
        /// Gets or sets the UI implementation of IWidget which is a higher level of interface 
        /// of IDeviceWidget
        /// </summary>
        ProLink.UI.IWidget Widget { get; set; }
        /// <summary>
        /// Gets if this device widget is IsDirty or not
        /// </summary>
        bool IsDirty { get; }
        /// <summary>
        /// Gets the name of the device widget
        /// </summary>
        string Name { get; }
        /// <summary>
        /// Gets or sets the widget definition object
        /// </summary>
        WidgetDefinition Definition { get; set; }
        /// <summary>
        /// Initialize this DeviceWidget
        /// </summary>
        void Initialize();
        /// <summary>
        /// This is the counterpart to AddControl further down the interface.
        /// </summary>
        void RemoveControl(IProLinkControl control);
        void OnWidgetLoaded();
        /// <summary>
        /// Check this before calling Subscribe when a widget may have nothing to subscribe to.
        /// </summary>
        bool CanSubscribe();
        void Subscribe();
        /// <summary>
        /// Resume and Pause belong to an existing subscription. IWidgetMediator documents pausing
        /// on deactivate and resuming on activate.
        /// </summary>
        void ResumeSubscription();
        void PauseSubscription();
        /// <summary>
        /// This returns the items chosen for subscription. GetItemsToReadCollection, declared
        /// separately, covers reads.
        /// </summary>
        ItemCollection GetItemsToSubscribeCollection();
        /// <summary>
        /// The overloads that take a string and an Item address the same subscription. A
        /// subscription can be removed only by name.
        /// </summary>
        void SubscribeItem(string itemName);
        void SubscribeItem(Item item);
        void UnsubscribeItem(string itemName);
        /// <summary>
        /// This property is get-only, so the subscription is owned by the widget and cannot be
        /// replaced from outside.
        /// </summary>
        IDeviceDataSubscription WidgetSubscription { get; }
        /// <summary>
        /// The interval is given in milliseconds as an int. For example, 1000 means one poll per
        /// second.
        /// </summary>
        void SetSubscribeInterval(int milliSeconds);
        /// <summary>
        /// Executes the speciifed event
        /// </summary>
        /// <param name="eventName"> The event to execute</param>
        bool ExecuteEvent(string eventName);
        /// <summary>
        /// Executes the given operation 
        /// </summary>
        /// <param name="operationName">The operation instance to execute</param>
        bool ExecuteOperation(string operationName);
        /// <summary>
        /// This receives the same MenuItemDefinition type that IDeviceUI.LaunchUseCase accepts.
        /// </summary>
        void ProcessMenu(MenuItemDefinition menuDefinition);
        /// <summary>
        /// This is the synchronous group refresh. Use RefreshSync and RefreshAsync for the whole
        /// widget.
        /// </summary>
        void GroupRefreshSync(ItemCollection collection);
        void AddControl(IProLinkControl control);
        /// <summary>
        /// GetControl returns one control for a name. GetControlList exists because more than one
        /// control can share a name.
        /// </summary>
        IProLinkControl GetControl(string name);
        List<IProLinkControl> GetControlList(string name);
        /// <summary>
        /// Context and Device can both be set. IDeviceContext also holds a Device, so the two can
        /// differ if they are set separately.
        /// </summary>
        IDeviceContext Context { get; set; }
        ClientNDDADevice Device { get; set; }
        IResourceProvider ResourceProvider { get; set; }
        /// <summary>
        /// Hot items are the pending values that the WriteHotItems overloads send.
        /// </summary>
        void SetHotItem(Item item);
        void SetHotItem(string itemName);
        void SetHotItems(ItemCollection itemCollection);
        void ClearHotItem(Item item);
        void ClearHotItem(string itemName);
        /// <summary>
        /// This overload accepts an ItemResult, so results coming back from a write can clear their
        /// own hot entries.
        /// </summary>
        void ClearHotItem(ItemResult itemResult);
        void ClearHotItems(ItemCollection itemResultCollection);
        /// <summary>
        /// This takes an ItemResultCollection even though the parameter of the other ClearHotItems
        /// overload has the same name.
        /// </summary>
        void ClearHotItems(ItemResultCollection itemResultCollection);
        void ClearAllHotItems();
        /// <summary>
        /// The source string groups hot items. GetHotItemsBySource reads back by the same key.
        /// </summary>
        void ClearHotItemsBySource(string source);
        ItemValue GetItemValue(string itemName);
        ItemValue GetItemValue(Item item);
        ItemValueCollection GetAllItemValueCollection();
        DataItem GetItem(string itemName);
        void ShowItem(string itemName);
        void ShowItem(DataItem dataItem);
        void HideItem(string itemName);
        void HideItem(DataItem dataItem);
        /// <summary>
        /// In this name the r of "or" is lower case, unlike ShowOrHide elsewhere.
        /// </summary>
        void ShoworHideVisibilityItem(string itemName, bool visible);
        void EnableItem(string itemName);
        void EnableItem(DataItem dataItem);
        void DisableItem(string itemName);
        void DisableItem(DataItem dataItem);
        ItemCollection GetItemsToReadCollection();
        void ShowGroup(string groupName);
        void HideGroup(string groupName);
        void EnableGroup(string groupName);
        void DisableGroup(string groupName);
        void ShowLayout(string groupName);
        void HideLayout(string groupName);
        void EnableLayout(string groupName);
        void DisableLayout(string groupName);
        void EnableControl(IProLinkControl control);
        void DisableControl(IProLinkControl group);
        void ShowControl(IProLinkControl group);
        void HideControl(IProLinkControl group);
        /// <summary>
        /// The value and its diagnostic info are passed side by side.
        /// </summary>
        void UpdateItemValue(ItemValueResult valueResult, DiagnosticInfo diagnosticInfo);
        /// <summary>
        /// The two collections are passed together. Keep them in matching order when building them.
        /// </summary>
        void UpdateItemsValue(
                                ItemValueResultCollection valueResultCollection,
                                DiagnosticInfoCollection diagnosticInfoCollection);
        
        /// <summary>
        /// The IfNotChanged forms exist next to the plain updates. Choose between them according to
        /// whether user edits must be kept.
        /// </summary>
        void UpdateItemValueIfNotChanged(
                                            ItemValueResult valueResult,
                                            DiagnosticInfo diagnosticInfo);
        void UpdateItemsValueIfNotChanged(
                                            ItemValueResultCollection valueResultCollection,
                            DiagnosticInfoCollection diagnosticInfoCollection);
        ItemValueCollection GetHotItems();
        ItemValueCollection GetHotItemsBySource(string source);
        void RefreshSync();
        void RefreshAsync();
        IOperation GetOperation(string name);
        /// <summary>
        /// The write methods report their outcome through StatusCode rather than an exception in
        /// the signature. Callers must check the returned value.
        /// </summary>
        StatusCode WriteHotItems();
        StatusCode WriteHotItems(ItemValueCollection valueCollection);
        StatusCode WriteItem(DataItem dataItem);
        /// <summary>
        /// This writes the given values and clears them, as its name states.
        /// </summary>
        StatusCode WriteItemsAndClear(ItemValueCollection valueCollection);
        object GetValue(string itemName);
        /// <summary>
        /// T must implement IConvertible, which covers the numeric primitives, bool, string and
        /// DateTime. Any conversion failure surfaces from the implementation, not from this
        /// signature.
        /// </summary>
        T GetValue<T>(string itemName) where T : IConvertible;
        /// <summary>
        /// SetValue and SetUserValue are kept apart, matching the separate DeviceValueChanged and
        /// UserValueChanged handlers on IWidgetMediator.
        /// </summary>
        void SetValue(string name, object value);
        void SetUserValue(string name, object value);
        /// <summary>
        /// This gets or creates by name, so a misspelled name produces a new item instead of a
        /// failure.
        /// </summary>
        DataItem GetOrCreateBindableDataItem(string dataItemName);
        /// <summary>
        /// These are params arrays. An empty call supplies an empty array.
        /// </summary>
        void DisableItems(params string[] toDisableItemList);
        void EnableItems(params string[] toEnableItemList);
        /// <summary>
        /// Every comparison helper requires T to implement IComparable. The type of the literal
        /// passed by the caller decides which CompareTo runs, so passing 5 and passing 5.0 can
        /// behave differently.
        /// </summary>
        bool IsValueEquals<T>(string itemName, T value) where T : IConvertible,IComparable;
        bool IsValueNotEquals<T>(string itemName, T value) where T : IConvertible, IComparable;
        /// <summary>
        /// The values parameter is an array, not params. Callers must build the array explicitly,
        /// and a null array is a different input from an empty one.
        /// </summary>
        bool IsValuesEqualsTo<T>(string itemName, params T[] values) where T : IConvertible, IComparable;
        bool IsValueGreaterThan<T>(string itemName, T value) where T : IConvertible, IComparable;
        /// <summary>
        /// The spelling Lessor is part of the member name. Every less-than helper in this interface
        /// uses it, so search for Lessor, not Less, when looking for these members.
        /// </summary>
        bool IsValueLessorThan<T>(string itemName, T value) where T : IConvertible, IComparable;
        bool IsValueGreaterThanOrEqualTo<T>(string itemName, T value) where T : IConvertible, IComparable;
        bool IsValueLessorThanOrEqualTo<T>(string itemName, T value) where T : IConvertible, IComparable;
        /// <summary>
        /// The lower bound comes before the upper bound, and both have the same type T. Whether the
        /// ends of the range count as inside is decided by the implementation.
        /// </summary>
        bool IsValueWithInRange<T>(string itemName, T lowerRange, T upperRange) where T : IConvertible, IComparable;

        /// <summary>
        /// In the conditional helpers, the item named first is the one whose value is tested. The
        /// trailing params names are the items acted on. A call that passes no names compiles and
        /// supplies an empty array.
        /// </summary>
        void DisableIfValueEqualsTo<T>(
                                        string itemName,
                                        T value,
                                        params string[] toDisableItemList) where T : IConvertible, IComparable;

        void DisableIfValueNotEqualsTo<T>(
                                            string itemName,
                                            T value,
                                            params string[] toDisableItemList) where T : IConvertible, IComparable;

        void DisableIfValueGreaterThan<T>(
                                            string itemName,
                                                T value,
                                            params string[] toDisableItemList) where T : IConvertible, IComparable;

        void DisableIfValueGreaterThanOrEqualTo<T>(
                                                    string itemName,
                                                        T value,
                                                    params string[] toDisableItemList) where T : IConvertible, IComparable;

        void DisableIfValueLessorThan<T>(
                                            string itemName,
                                                T value,
                                            params string[] toDisableItemList) where T : IConvertible, IComparable;

        void DisableIfValueLessorThanOrEqualTo<T>(
                                                    string itemName,
                                                    T value,
                                                    params string[] toDisableItemList) where T : IConvertible, IComparable;
        

        /// <summary>
        /// The Enable helpers mirror the Disable helpers, with the same parameter order. Only the
        /// name tells which action is applied.
        /// </summary>
        void EnableIfValueEqualsTo<T>(
                                        string itemName,
                                        T value,
                                        params string[] toEnableItemList) where T : IConvertible, IComparable;

        void EnableIfValueNotEqualsTo<T>(
                                        string itemName,
                                        T value,
                                        params string[] toEnableItemList) where T : IConvertible, IComparable;


        void EnableIfValueGreaterThan<T>(
                                            string itemName,
                                                T value,
                                            params string[] toEnableItemList) where T : IConvertible, IComparable;

        void EnableIfValueGreaterThanOrEqualTo<T>(
                                                    string itemName,
                                                        T value,
                                                    params string[] toEnableItemList) where T : IConvertible, IComparable;

        void EnableIfValueLessorThan<T>(
                                        string itemName,
                                            T value,
                                        params string[] toEnableItemList) where T : IConvertible, IComparable;

        void EnableIfValueLessorThanOrEqualTo<T>(
                                        string itemName,
                                            T value,
                                        params string[] toEnableItemList) where T : IConvertible, IComparable;

        /// <summary>
        /// The Show and Hide helpers use the same shape as the Enable and Disable helpers: the
        /// tested item name, the comparison value, then the affected item names.
        /// </summary>
        void ShowIfValueEqualsTo<T>(
                                        string itemName,
                                        T value,
                                        params string[] toShowItemList) where T : IConvertible, IComparable;

        void ShowIfValueNotEqualsTo<T>(
                                        string itemName,
                                        T value,
                                        params string[] toShowItemList) where T : IConvertible, IComparable;

        void ShowIfValueGreaterThan<T>(
                                        string itemName,
                                            T value,
                                        params string[] toShowItemList) where T : IConvertible, IComparable;

        void ShowIfValueGreaterThanOrEqualTo<T>(
                                                string itemName,
                                                    T value,
                                                params string[] toShowItemList) where T : IConvertible, IComparable;
        void ShowIfValueLessorThan<T>(
                                        string itemName,
                                            T value,
                                        params string[] toShowItemList) where T : IConvertible, IComparable;

        void ShowIfValueLessorThanOrEqualTo<T>(
                                            string itemName,
                                                T value,
                                            params string[] toShowItemList) where T : IConvertible, IComparable;

        void HideIfValueEqualsTo<T>(
                                string itemName,
                                    T value,
                                params string[] toHideItemList) where T : IConvertible, IComparable;

        void HideIfValueNotEqualsTo<T>(
                                    string itemName,
                                        T value,
                                    params string[] toHideItemList) where T : IConvertible, IComparable;

        void HideIfValueGreaterThan<T>(
                                        string itemName,
                                            T value,
                                        params string[] toHideItemList) where T : IConvertible, IComparable;

        void HideIfValueGreaterThanOrEqualTo<T>(
                                            string itemName,
                                                T value,
                                            params string[] toHideItemList) where T : IConvertible, IComparable;
        void HideIfValueLessorThan<T>(
                                        string itemName,
                                            T value,
                                        params string[] toHideItemList) where T : IConvertible, IComparable;

        void HideIfValueLessorThanOrEqualTo<T>(
                                            string itemName,
                                                T value,
                                            params string[] toHideItemList) where T : IConvertible, IComparable;


        /// <summary>
        /// The DeviceValue helpers have exactly the same signatures as the Value helpers. The
        /// compiler cannot catch a call to the wrong set, so choose by name with care.
        /// </summary>
        void DisableIfDeviceValueEqualsTo<T>(string itemName,
                                            T value,
                                        params string[] toDisableItemList) where T : IConvertible, IComparable;

        void DisableIfDeviceValueNotEqualsTo<T>(string itemName,
                                            T value,
                                        params string[] toDisableItemList) where T : IConvertible, IComparable;

        void DisableIfDeviceValueGreaterThan<T>(string itemName,
                                            T value,
                                        params string[] toDisableItemList) where T : IConvertible, IComparable;

        void DisableIfDeviceValueGreaterThanOrEqualTo<T>(string itemName,
                                            T value,
                                        params string[] toDisableItemList) where T : IConvertible, IComparable;

        void DisableIfDeviceValueLessorThan<T>(string itemName,
                                    T value,
                                params string[] toDisableItemList) where T : IConvertible, IComparable;

        void DisableIfDeviceValueLessorThanOrEqualTo<T>(string itemName,
                                    T value,
                                params string[] toDisableItemList) where T : IConvertible, IComparable;


        /// <summary>
        /// This group of enable helpers for device values has the same parameter order as the
        /// disable group above it.
        /// </summary>
        void EnableIfDeviceValueEqualsTo<T>(
                                        string itemName,
                                        T value,
                                        params string[] toEnableItemList) where T : IConvertible, IComparable;

        /// <summary>
        /// This member has Items in its name, unlike its neighbours. Code that looks up helpers by
        /// a naming pattern will miss it.
        /// </summary>
        void EnableItemsIfDeviceValueNotEqualsTo<T>(
                                        string itemName,
                                        T value,
                                        params string[] toEnableItemList) where T : IConvertible, IComparable;


        void EnableIfDeviceValueGreaterThan<T>(
                                        string itemName,
                                            T value,
                                        params string[] toEnableItemList) where T : IConvertible, IComparable;

        void EnableIfDeviceValueGreaterThanOrEqualTo<T>(
                                            string itemName,
                                                T value,
                                            params string[] toEnableItemList) where T : IConvertible, IComparable;

        void EnableIfDeviceValueLessorThan<T>(
                                        string itemName,
                                            T value,
                                        params string[] toEnableItemList) where T : IConvertible, IComparable;

        void EnableIfDeviceValueLessorThanOrEqualTo<T>(
                                            string itemName,
                                                T value,
                                            params string[] toEnableItemList) where T : IConvertible, IComparable;


        /// <summary>
        /// The device-value Hide helpers follow the same layout as the device-value Show and Enable
        /// helpers.
        /// </summary>
        void HideIfDeviceValueEqualsTo<T>(
                        string itemName,
                        T value,
                    params string[] toHideItemList) where T : IConvertible, IComparable;

        void HideIfDeviceValueNotEqualsTo<T>(
                    string itemName,
                        T value,
                    params string[] toHideItemList) where T : IConvertible, IComparable;

        void HideIfDeviceValueGreaterThan<T>(
                        string itemName,
                            T value,
                        params string[] toHideItemList) where T : IConvertible, IComparable;

        void HideIfDeviceValueGreaterThanOrEqualTo<T>(
                            string itemName,
                                T value,
                            params string[] toHideItemList) where T : IConvertible, IComparable;
        void HideIfDeviceValueLessorThan<T>(
                        string itemName,
                            T value,
                        params string[] toHideItemList) where T : IConvertible, IComparable;

        void HideIfDeviceValueLessorThanOrEqualTo<T>(
                            string itemName,
                                T value,
                            params string[] toHideItemList) where T : IConvertible, IComparable;

        /// <summary>
        /// The device-value Show helpers complete the set. Each comparison exists for each action,
        /// and one overload is added or removed per action.
        /// </summary>
        void ShowIfDeviceValueEqualsTo<T>(
                        string itemName,
                        T value,
                        params string[] toShowItemList) where T : IConvertible, IComparable;

        void ShowIfDeviceValueNotEqualsTo<T>(
                        string itemName,
                        T value,
                        params string[] toShowItemList) where T : IConvertible, IComparable;

        void ShowIfDeviceValueGreaterThan<T>(
                        string itemName,
                            T value,
                        params string[] toShowItemList) where T : IConvertible, IComparable;

        void ShowIfDeviceValueGreaterThanOrEqualTo<T>(string itemName,
                                                    T value,
                                                params string[] toShowItemList) where T : IConvertible, IComparable;
        void ShowIfDeviceValueLessorThan<T>(
                                        string itemName,
                                            T value,
                                        params string[] toShowItemList) where T : IConvertible, IComparable;

        void ShowIfDeviceValueLessorThanOrEqualTo<T>(
                                            string itemName,
                                                T value,
                                            params string[] toShowItemList) where T : IConvertible, IComparable;

        /// <summary>
        /// The EnableOrDisable and ShowOrHide forms carry both outcomes in one method name. Take
        /// care not to mix them up with the one-way Enable, Disable, Show and Hide forms, which
        /// have the same parameters.
        /// </summary>
        void EnableOrDisableIfValueEqualsTo<T>(string itemName,T value,params string[] toEnableOrDisableItemList) where T : IConvertible, IComparable;
        void EnableOrDisableIfValueNotEqualsTo<T>(string itemName, T value, params string[] toEnableOrDisableItemList) where T : IConvertible, IComparable;
        void EnableOrDisableIfValueGreaterThan<T>(string itemName, T value, params string[] toEnableOrDisableItemList) where T : IConvertible, IComparable;
        void EnableOrDisableIfValueGreaterThanOrEqualTo<T>(string itemName, T value, params string[] toEnableOrDisableItemList) where T : IConvertible, IComparable;
        void EnableOrDisableIfValueLessorThan<T>(string itemName, T value, params string[] toEnableOrDisableItemList) where T : IConvertible, IComparable;
        /// <summary>
        /// This member breaks the EnableOrDisableIfValue pattern by naming both Items and
        /// ItemValue. Search for it by this exact name.
        /// </summary>
        void EnableOrDisableItemsIfItemValueLessorThanOrEqualTo<T>(string itemName, T value, params string[] toEnableOrDisableItemList) where T : IConvertible, IComparable;
        void ShowOrHideIfValueEqualsTo<T>(string itemName, T value, params string[] toShowOrHideItemList) where T : IConvertible, IComparable;
        void ShowOrHideIfValueNotEqualsTo<T>(string itemName, T value, params string[] toShowOrHideItemList) where T : IConvertible, IComparable;
        void ShowOrHideIfValueGreaterThan<T>(string itemName, T value, params string[] toShowOrHideItemList) where T : IConvertible, IComparable;
        void ShowOrHideIfValueGreaterThanOrEqualTo<T>(string itemName, T value, params string[] toShowOrHideItemList) where T : IConvertible, IComparable;
        void ShowOrHideIfValueLessorThan<T>(string itemName, T value, params string[] toShowOrHideItemList) where T : IConvertible, IComparable;
        void ShowOrHideIfValueLessorThanOrEqualTo<T>(string itemName, T value, params string[] toShowOrHideItemList) where T : IConvertible, IComparable;

        /// <summary>
        /// Here the bool comes first and is followed by params names. Because of that order, a
        /// single bool argument with no names is still a valid call.
        /// </summary>
        void EnableOrDisableItems(bool value, params string[] toEnableOrDisableItemList);
        /// <summary>
        /// This is the visibility counterpart to EnableOrDisableItems and has the same argument
        /// order.
        /// </summary>
        void ShowOrHideItems(bool value, params string[] toShowOrHideItemList);

        /// <summary>
        /// MatchOne and NotMatchOne take an array of candidate values. The tested item is compared
        /// against each value in that array.
        /// </summary>
        void EnableOrDisableIfValueMatchOne<T>(string itemName,T[] values,params string[] toEnableOrDisableItemList) where T : IConvertible, IComparable;
        void EnableOrDisableIfValueNotMatchOne<T>(string itemName,T[] values,params string[] toEnableOrDisableItemList) where T : IConvertible, IComparable;
		void EnableIfValueMatchOne<T>(string itemName, T[] values, params string[] toEnableItemList) where T : IConvertible, IComparable;
		void DisableIfValueMatchOne<T>(string itemName, T[] values, params string[] toDisableItemList) where T : IConvertible, IComparable;
		/// <summary>
		/// This member has the same shape as EnableOrDisableIfValueEqualsTo but uses the
		/// device-value form. The compiler cannot stop a caller from choosing the wrong one.
		/// </summary>
		void EnableOrDisableIfDeviceValueEqualsTo<T>(string itemName, T value, params string[] toEnableItemList) where T : IConvertible, IComparable;
        /// <summary>
        /// MatchAny and NotValueMatchAny differ only by the word Not, which sits in a different
        /// position from the Enable forms.
        /// </summary>
        void ShowOrHideIfValueMatchAny<T>(
                                            string itemName,
                                            T[] values,
                                        params string[] toShowOrHideItemList) where T : IConvertible, IComparable;

        void ShowOrHideIfNotValueMatchAny<T>(
                                            string itemName,
                                            T[] values,
                                        params string[] toShowOrHideItemList) where T : IConvertible, IComparable;

        /// <summary>
        /// The lower bound comes before the upper bound. Passing them in the reverse order still
        /// compiles because both have type T.
        /// </summary>
        void EnableOrDisableIfValueBetween<T>(
                                            string itemName,
                                                T lowerRange,
                                                T upperRange,
                                            params string[] toEnableOrDisableItemList) where T : IConvertible, IComparable;

        /// <summary>
        /// This method uses the same bound order as EnableOrDisableIfValueBetween.
        /// </summary>
        void ShowOrHideIfValueBetween<T>(
                                            string itemName,
                                            T lowerRange,
                                            T upperRange,
                                          params string[] toShowOrHideItemList) where T : IConvertible, IComparable;

        void ShowIfValueMatchAny<T>(
                                        string itemName,
                                        T[] values,
                                        params string[] toShowItemList) where T : IConvertible, IComparable;

        void HideIfValueMatchAny<T>(
                                string itemName,
                                T[] values,
                                params string[] toHideItemList) where T : IConvertible, IComparable;

        /// <summary>
        /// The Groups variants take group names, not item names, as the trailing params. Passing
        /// item names here compiles but addresses a different kind of target.
        /// </summary>
        void EnableOrDisableGroupsIfValueEqualsTo<T>(
                                            string itemName,
                                                T value,
                                            params string[] toEnableOrDisableGroupList) where T : IConvertible, IComparable;

        /// <summary>
        /// This is the group form of the device-value equality check.
        /// </summary>
        void EnableOrDisableGroupsIfDeviceValueEqualsTo<T>(
                                        string itemName,
                                        T value,
                                        params string[] toEnableOrDisableGroupList) where T : IConvertible, IComparable;

        void ShowOrHideGroupsIfValueEqualsTo<T>(
                                            string itemName,
                                            T value,
                                        params string[] toShowOrHideGroupList) where T : IConvertible, IComparable;

        void ShowOrHideGroupsIfValueNotEqualsTo<T>(
                                            string itemName,
                                            T value,
                                        params string[] toShowOrHideGroupList) where T : IConvertible, IComparable;

        /// <summary>
        /// This has the same shape as ShowOrHideItems, but the names are group names.
        /// </summary>
        void ShowOrHideGroups(
                                bool value,
                            params string[] toShowOrHideGroupList);

        /// <summary>
        /// This has the same shape as EnableOrDisableItems, but the names are group names.
        /// </summary>
        void EnableOrDisableGroups(
                                    bool value,
                                params string[] toEnableOrDisableGroupList);


        /// <summary>
        /// Use this check before calling the name-based accessors if a missing item has to be
        /// handled.
        /// </summary>
        bool IsItemExists(string itemName);
        /// <summary>
        /// The store is keyed by string and holds objects. The caller of GetObject has to cast the
        /// result back to the stored type.
        /// </summary>
        void SetObject(string key, object value);
        /// <summary>
        /// This returns object, so a value type stored with SetObject comes back boxed and must be
        /// unboxed to its exact type.
        /// </summary>
        object GetObject(string key);
        /// <summary>
        /// The state name is a plain string. The publisher and any listener must agree on the exact
        /// text.
        /// </summary>
        void PublishState(string stateName);
        void SetControlState(string itemName, bool value);
        void ShowControlHelp(string text);
        /// <summary>
        /// This event pairs with ShowControlHelp, which supplies the text to the handlers.
        /// </summary>
        event HelpTextChangedDelegate HelpTextChanged;
        void ShowControlLabel(string text);
        /// <summary>
        /// This event pairs with ShowControlLabel.
        /// </summary>
        event HelpLabelChangedDelegate HelpLabelChanged;
        void SaveToPDF();
        /// <summary>
        /// SaveToPDFDelegate takes no arguments, so handlers get no sender and must already know
        /// which widget raised the event.
        /// </summary>
        event SaveToPDFDelegate SaveAsPDF;
        void Print();
        /// <summary>
        /// PrintDelegate also takes no arguments. The same handler attached to several widgets
        /// cannot tell which widget raised the event.
        /// </summary>
        event PrintDelegate OnPrint;
        /// <summary>
        /// The wizard navigation calls below are repeated on IWidgetMediator with the same names.
        /// </summary>
        void Close();
        void OnSkip();
        void OnNext();
        void OnBack();
        void OnFinish();
        void OnCancel();
        /// <summary>
        /// This is the widget-level counterpart to IWidget.CancelChanges.
        /// </summary>
        void CancelChanges();
    }
}
namespace ProLink.Core.Client.Connection
{
    /// <summary>
    /// Connection states of a device
    /// </summary>
    public enum ConnectionState
    {
        /// <summary>
        /// Device is connecting to the host
        /// </summary>
        Connecting,
        /// <summary>
        /// Device is connected to the host
        /// </summary>
        Connected,
        /// <summary>
        /// Device is not connected to the host
        /// </summary>
        NotConnected,
        /// <summary>
        /// Device has starts connecting to the host
        /// </summary>
        StartConnecting,
        /// <summary>
        /// Device connection to the host is completed
        /// </summary>
        Completed,
        /// <summary>
        /// Device has stopped connecting to host
        /// </summary>
        StopConnecting
    }
    /// <summary>
    /// Delegate to handle the device connection event
    /// </summary>
    /// <param name="sender">Sender object who generated the device connection event</param>
    /// <param name="args">Device connection event arguments</param>
    public delegate void DeviceConnectionDelegate(object sender, DeviceConnectionEventArgs args);
    /// <summary>
    /// Delegate to handle the device poll event
    /// </summary>
    /// <param name="sender">Sender object of the device poll event</param>
    /// <param name="args">Device poll event arguments</param>
    public delegate void DevicePollDelegate(object sender, DevicePollEventArgs args);

    /// <summary>
    /// Defines an interface to work with a generic Network channel, that interacts with ConnectionService 
    /// to perform multiple device connections
    /// </summary>
    public interface INetworkChannel {
        /// <summary>
        /// Opens a Network Chanel 
        /// </summary>
        /// <param name="connectionString">The specified connection string</param>
        void Open(string connectionString);
        /// <summary>
        /// Closes a network channel, by closing the port open by the Network Channel itself
        /// </summary>
        void Close();
        /// <summary>
        /// Polls all the hosts within a range specified by the DataURI within the connection string
        /// </summary>
        /// <param name="connectionString">The DataURI embedded in the connection string</param>
        /// <param name="deviceFinder">The out parameter specifying the poll results (List of DataSources)</param>
        /// <returns>
        /// Returns the status after polling
        /// status code could be success, connection failure, network down
        /// </returns>
        StatusCode Poll(string connectionString, out IDeviceFinder deviceFinder);
        /// <summary>
        /// Connects a device specified by the data URI within the connection string.
        /// </summary>
        /// <param name="connectionString">The DataURI embedded in the connection string</param>
        /// <param name="deviceConnection">
        /// This out parameter returns the data source connection of the device connected. 
        /// </param>
        /// <returns>
        /// Returns the status of device connection 
        /// status code could be success, network down, invalid connection string.
        /// </returns>
        StatusCode Connect(string connectionString, out IDataSourceConnector deviceConnection);
        /// <summary>
        /// Determines the port status
        /// </summary>
        /// <param name="portStatusList">
        /// Returns the port status list, there might be more than one port open on a network channel
        /// </param>
        /// <returns>Returns the status after getting the ports status</returns>
        StatusCode GetPortStatus(out PortStatusList portStatusList);
    }


    /// <summary>
    /// Defines an interface to work with a connection service
    /// </summary>
    public interface IConnectionService {
        /// <summary>
        /// Gets the connected client device, identified by the device id
        /// </summary>
        /// <param name="deviceID">
        /// The unique device id, which is either serial num or tag name depending the identification
        /// property set in the configuration
        /// </param>
        /// <returns>
        /// Returns the client device with given device id. Returns null if no device with that id 
        /// are connected.
        /// </returns>
        ClientNDDADevice GetDevice(string deviceID);
        /// <summary>
        /// Gets the devices connected through this connection service
        /// </summary>
        /// <returns>
        /// Returns the devices connected through this connection service. Empty collection is returned if no devices 
        /// are connected
        /// </returns>
        DeviceCollection GetDevices() ;
        /// <summary>
        /// Disconnects a device specified by the device id
        /// </summary>
        /// <param name="deviceID">The device id of the device to disconnect</param>
        void DisconnectDevice(string deviceID) ;
        /// <summary>
        /// Close is part of this interface. Its other members handle connecting, polling, and
        /// setting up a device.
        /// </summary>
        void Close() ;
        /// <summary>
        /// This takes a connector like the one that ConnectDevice returns through its out
        /// parameter.
        /// </summary>
        void LaunchDeviceFromDataSource(IDataSourceConnector dataSourceConnector) ;
        /// <summary>
        /// This operation is intended for use when a connection has been established by some other component
        /// e.g. another library. It accepts a DataSourceConnector instance and performs the setup required
        /// to get a ClientNDDADevice set up. As a general rule you should call this exactly once if on startup and the result will be used to
        /// launch the device configuration experience.
        /// </summary>
        /// <param name="dataSource">A DataSource instance obtained from the connection service via polling</param>
        /// <returns>An ClientNDDADevice instance which can be launched to start an GALRAVIO session</returns>
        IDevice SetupDevice(IDataSource dataSource);
        /// <summary>
        /// Connects a device with the given connection string, by setting up the network channel and passing over
        /// the connection string.
        /// </summary>
        /// <param name="serverUrl">The unique Server URL for the network channel</param>
        /// <param name="deviceConnectionString">
        /// The connection string contains the type of connection and DataUri.
        /// This is used to establish a connection to the device
        /// </param>
        /// <param name="deviceConnection">This out parameter returns the data source connection of the device connected.</param>
        /// <returns>
        /// Returns the status of device connection.
        /// status code could be success, connection failure, device in use, invalid connection string, 
        /// device not found (on USB channel) or network down.
        /// </returns>
        StatusCode ConnectDevice(string serverUrl, string deviceConnectionString, out IDataSourceConnector deviceConnection) ;
        /// <summary>
        /// Polls all the hosts with the given connection, by setting up the network channel and passing over
        /// the connection string.
        /// </summary>
        /// <param name="serverUrl">The unique Server URL for the network channel</param>
        /// <param name="deviceConnectionString">
        /// The connection string contains the type of connection and DataUri.
        /// This is used to perform the poll on the network
        /// </param>
        /// <param name="finder">
        /// This out parameter returns the device finder. The poll results (list of data sources) can be obtained from the device finder
        /// </param>
        /// <returns>
        /// Returns the status of poll operation.
        /// status code could be success, connection failure, device in use, or network down.
        /// </returns>
        StatusCode Poll(string serverUrl, string deviceConnectionString, out IDeviceFinder finder);

    }
}
namespace ProLink.Core.Client
{
    /// <summary>
    /// Defines an interface to work with the IFeature
    /// </summary>
    public interface IFeature : IDisposable
    {
        /// <summary>
        /// Checks wheteher the feature specified by the feature name is enabled or not
        /// </summary>
        /// <param name="name">The feature name associated with the feature</param>
        /// <returns>Returns true if the feature is enabled. False otherwise.</returns>
        bool IsFeatureEnabled(string name);
        /// <summary>
        /// Closes the Feature
        /// </summary>
        void Close();
        /// <summary>
        /// Intialize the feature by loading the existing feature settings from configuration during the launch time.
        /// </summary>
        void InitializeFeature();
        /// <summary>
        /// Gets or sets the dictionary collection to store the old values of the feature setting
        /// Key   - Represents the feature setting name.
        /// Value - Represents the feature setting value.
        /// </summary>
        /// <returns>Returns the Feature setting name.</returns>
        Dictionary<string, object> OldValueDic { get; set; }
        /// <summary>
        /// Retrives the feature setting value from the current valuedic collection.
        /// </summary>
        /// <returns>
        /// Returns the dictionary collection of feature setting value and name.
        /// </returns>
        Dictionary<string, object> CurrentValueDic { get; set; }
        /// <summary>
        /// Represents the event for notifying feature request change.
        /// </summary>
        event FeatureChangedDelegate FeatureChanged;
    }
} 
namespace ProLink.Core.Client
{
    /// <summary>
    /// Defines an interface to work with widget mediator, that mediates between a device widget and its view model
    /// </summary>
    public interface IWidgetMediator : IDisposable {
        /// <summary>
        /// Gets the over all name  of the widget
        /// </summary>
        string Name { get; }

        /// <summary>
        /// Initializes the widget mediator during initialization when the device widget is initialized.
        /// </summary>
        void Initialize();
        /// <summary>
        /// Gets or sets teh device associated with this widget mediator
        /// Note: Widget mediator and the corresponding device widget are always one to one
        /// </summary>
        ClientNDDADevice Device { get; set; }

        /// <summary>
        /// Gets or sets the provider for the resource 
        /// </summary>
        IResourceProvider StringProvider { get; set; }

        /// <summary>
        /// Initializes the subscription by setting up the list of items to be subscribed based on the configuration
        /// and widgets requirement. Subscription can be setup to either poll the NDDA for every specific interval 
        /// or can be setup for only one time read.
        /// 
        /// Pseudo Notes:
        /// Dont call this method directly. By default this is already called before OnWidgetLoaded call
        /// and the is_loaded flag is set
        /// </summary>
        void InitializeSubscription() ;
        /// <summary>
        /// Called before the widget gets closed. In this eventhandler the subscription should stop and resources used should be cleaned.
        /// </summary>
        void BeforeCloseWidget();

        /// <summary>
        /// Called when the widget gets loaded. Any widget initialization can be performed here
        /// </summary>
        void OnWidgetLoaded();

        /// <summary>
        /// Called when the widget gets activated. If the widget is active, the subscription can be resumed if its paused.
        /// </summary>
        void OnWidgetActivate();
        /// <summary>
        /// Called when the widget gets deactivated. when the widget goes into in active state the the subscription can be paused.
        /// This helps in resource savings.
        /// </summary>
        void OnWidgetDeactivate();
        /// <summary>
        /// Method to handle the after reading the items first time.
        /// </summary>
        /// <param name="source">object that that fires this event </param>
        /// <param name="eventArgs">event arguments which hold the items read result collection</param>
        void AfterReadItems(object source, ResultValueItemsEventArgs eventArgs);
        /// <summary>
        /// Method to handle the after subscribing the items 
        /// </summary>
        /// <param name="sender">object that that fires this event </param>
        /// <param name="eventArgs">event arguments which hold the items read result collection</param>
        void AfterSubscribe(object sender, SubscriptionEvent eventArgs);
        /// <summary>
        /// Handler to handle the before writing the items to network
        /// </summary>
        /// <param name="source">object that that fires this event </param>
        /// <param name="eventArgs">event arguments which hold the items write result collection</param>
        void BeforeWriteItems(object source, WriteItemsEventArgs eventArgs);
        /// <summary>
        /// Method to handle the before reading items from network
        /// </summary>
        /// <param name="itemsToReadCollection">the item collection which needs to be read</param>
        void BeforeReadItems(ItemCollection itemsToReadCollection);
        /// <summary>
        /// Method to handle the after writing the items to network
        /// </summary>
        /// <param name="source">object that that fires this event </param>
        /// <param name="eventArgs">event arguments which hold the items write result collection</param>
        void AfterWriteItems(object source, ResultItemsEventArgs eventArgs);
        /// <summary>
        /// Method to handle the data item visible removed
        /// </summary>
        /// <param name="sender">object that that fires this event </param>
        /// <param name="eventArgs">event arguments which hold the data item collection</param>
        void DataItemVisible(object sender, DataItemEventArgs eventArgs);
        /// <summary>
        /// Method to handle the pending user value changed
        /// </summary>
        /// <param name="sender">object that that fires this event </param>
        /// <param name="eventArgs">event arguments which hold the data item collection</param>
        void UserValueChanged(object sender, DataItemEventArgs eventArgs);
        /// <summary>
        /// Method to handle the data item  value changed
        /// </summary>
        /// <param name="sender">object that that fires this event </param>
        /// <param name="eventArgs">event arguments which hold the data item collection</param>
        void DeviceValueChanged(object sender, DataItemEventArgs eventArgs);
        /// <summary>
        /// Method to handle the data item removed
        /// </summary>
        /// <param name="sender">object that that fires this event </param>
        /// <param name="eventArgs">event arguments which hold the data item collection</param>
        void DataItemRemoved(object sender, DataItemEventArgs eventArgs);
        /// <summary>
        /// Method to handle the data item is hidden
        /// </summary>
        /// <param name="sender">object that that fires this event </param>
        /// <param name="eventArgs">event arguments which hold the data item collection</param>
        void DataItemHidden(object sender, DataItemEventArgs eventArgs);
        /// <summary>
        /// Method to handle the data item is enbaled.
        /// </summary>
        /// <param name="sender">object that that fires this event </param>
        /// <param name="eventArgs">event arguments which hold the data item collection</param>
        void DataItemEnabled(object sender, DataItemEventArgs eventArgs);
        /// <summary>
        /// Method to handle the data item is disabled.
        /// </summary>
        /// <param name="sender">object that that fires this event </param>
        /// <param name="eventArgs">event arguments which hold the data item collection</param>
        void DataItemDisabled(object sender, DataItemEventArgs eventArgs);
        /// <summary>
        /// Method to handle the data item is added.
        /// </summary>
        /// <param name="sender">object that that fires this event </param>
        /// <param name="eventArgs">event arguments which hold the data item collection</param>
        void DataItemAdded(object sender, DataItemEventArgs eventArgs);
        /// <summary>
        /// These navigation calls mirror the ones on IDeviceWidget. Keep the two lists in step.
        /// </summary>
        void OnSkip();
        void OnNext();
        void OnBack();
        void OnFinish();
        /// <summary>
        /// OnCancel returns nothing here. IWizardWidget adds OnCancelOperation with a bool result.
        /// </summary>
        void OnCancel();
    }
}
namespace ProLink.Core.Client
{
	/// <summary>
	/// Defines an expression evaluator.
	/// </summary>
	public interface IExpression
    {
		/// <summary>
		/// Evaluates the given expression
		/// </summary>
		/// <param name="expression">Defines the expression</param>
		/// <returns>returns Boolean</returns>
        bool Evaluate(string expression);
    }
}
namespace ProLink.Core.Client
{
    /// <summary>
    /// Defines the kinds of indexing
    /// </summary>
    public enum IndexType
    {
        /// <summary>
        /// None is zero, the default value of the enum. A field of this type that was never
        /// assigned therefore reads as None rather than Linear.
        /// </summary>
        None = 0,
        /// <summary>
        /// Casts from an int that is not 0, 1 or 2 still succeed in C#. Code that switches over
        /// IndexType needs a default branch to handle such values.
        /// </summary>
        Linear = 1,
        Matrix = 2
    }
}
namespace ProLink.Core.UI
{
    /// <summary>
    /// Controls are disposable, and Close is declared separately from Dispose.
    /// </summary>
    public interface IProLinkControl : IDisposable
    {
        /// <summary>
        /// The definition, the owning widget, and the context are all settable, so a control does
        /// not fix its owner at construction.
        /// </summary>
        ControlDefinition Definition { get; set; }
        IDeviceWidget DeviceWidget { get; set; }
        IDeviceContext Context { get; set; }
        /// <summary>
        /// Initialize is declared after the settable properties above it.
        /// </summary>
        void Initialize();
        bool Enabled { get; set; }
        bool Visible { get; set; }
        /// <summary>
        /// This is separate from Visible. The spelling HideorShow has a lower-case o.
        /// </summary>
        bool HideorShowVisibility { get; set; }
        void Close();

    }
}
namespace ProLink.Core.UI
{
    /// <summary>
    /// application component runtime definitions for the user interface.
    /// </summary>
  public interface IDeviceContext: IDisposable
  {
      /// <summary>
      /// This property tracks to see if a device is already connected
      /// </summary>
    ClientNDDADevice Device { get; set; }
    /// <summary>
    /// The resource provider also appears on IDeviceWidget and IDeviceContext, so a widget can hold
    /// a different provider from its context.
    /// </summary>
    IResourceProvider ResourceProvider { get; set; }
    ILicenseService LicenseService { get; set; }
      /// <summary>
      /// This is property tracks connection service and its session
      /// </summary>
    IConnectionService ConnectionService { get; set; }
    /// <summary>
    /// This property has type IDeviceUI even though its name is UseCaseController.
    /// </summary>
    IDeviceUI UseCaseController { get; set; }
    /// <summary>
    /// WidgetCollection holds device widgets and Widgets holds UI widgets. Use the matching Remove
    /// method for each.
    /// </summary>
    ProLink.Core.Client.DeviceWidgetCollection WidgetCollection { get; }
    ProLink.UI.UIWidgetCollection Widgets { get; }
    void RemoveUIWidget(IWidget widget);
    void RemoveWidget(IDeviceWidget widget);
    /// <summary>
    /// This looks up a device widget by name.
    /// </summary>
    IDeviceWidget GetWidget(string name);
    void AddWidget(IDeviceWidget widget);
  }
}
namespace ProLink.Core.UI
{
	/// <summary>
	/// This interface defines the methods necessary for an external launcher to get the device GUI up and 
	/// running.
	/// The main responsibilities of this interface are:
	/// - provide a "close" method that can be called from the launcher to get a graceful shutdown
	/// - Setup and present the decription widget on launch (if there is one) - mainly the expectations here are that
	///   the launcher doesn't have to know what this description needs to look like.
	/// - Provide visual indications of the current device connection status
	/// - Presents the main menu of use cases
	/// - Provides a UsecaseContext for use cases to use to get information from the device.
	/// </summary>
	public interface IDeviceUI: IDisposable
	{
        /// <summary>
        /// Gets or sets the region manager
        /// </summary>
        Microsoft.Practices.Composite.Regions.IRegionManager _regionManager { get; set; }

        /// <summary>
        /// This method launches the use case with type name
        /// It sets up initial context data like Locale and current device.
        /// </summary>
        /// <param name="useCaseName">Identifies the use case to be launched.</param>
        bool LaunchUseCase(string useCaseName);

        /// <summary>
        /// This method launches the use case with menu item definition
        /// </summary>
        void LaunchUseCase(MenuItemDefinition menuDefinition);

        /// <summary>
		/// This method launches the use device launcher with type name
		/// It sets up initial context data like Locale and current device.
		/// </summary>
		/// <param name="launcherName">Identifies the launcher to be launched.</param>
		void LaunchLauncher(string launcherName);

        /// <summary>
        /// This method launches the use device Alert of type name.
        /// </summary>
        /// <param name="useCaseName">Identifies the use case to be launched.</param>
        /// <param name="target">Identifies the current widget to be launched.</param>
        bool LaunchUseCaseforAlert(string useCaseName, string target);

		/// <summary>
		/// This method handles all the pending tasks before closing main window.
		/// </summary>
		bool PrepareToClose();
		/// <summary>
		/// This method is called from the parent to close the UI explicitly.  After this method is called,
		/// the abstract UI factory will discard all references it keeps to the concrete IDeviceUI and IDeviceContext
		/// instances.  This method must shutdown all pending tasks like poll and data updates and wait
		/// for them to send their last messages. This method must free all resources created within the IDeviceUI implementation.
		/// Because IDeviceUI implements IDisposable, this method will be called before Dispose and if all resources are freed
		/// within this method, then the IDisposable implementation will have nothing to do.
		/// A resource that really needs to be freed in the IDisposable implementation is the user session which will need to be
		/// closed.
		/// </summary>
		void Close();
        /// <summary>
        /// This method is used to give the widgets access to the device icon which is entity name by default.
        /// </summary>
        object DeviceIcon { get; }
        /// <summary>
        /// This method is used to give the widgets access to the connection type icon like host or usb.
        /// </summary>
        object ConnectionTypeIcon { get; }
        /// <summary>
        /// This is the UI-level print. It is separate from the widget PrintDelegate event.
        /// </summary>
        void Print();
        DeviceCollection GetDevices();
        /// <summary>
        /// The ref parameter lets the implementation replace the caller's collection instance as
        /// well as add status lines to it.
        /// </summary>
        void PrepareToMainWindowClose(ref System.Collections.ObjectModel.ObservableCollection<string> statusCollection);

	}

}
namespace ProLink.Core.UI
{
    /// <summary>
    /// Insterface for containers 
    /// </summary>
    public interface IProLinkContainerControl
    {
        /// <summary>
        /// Control List.
        /// </summary>
        ProLinkControlCollection ControlList { get; set; }
        /// <summary>
        /// Add control.
        /// </summary>
        /// <param name="controlDefinition">The control definition</param>
        void AddControl(ControlDefinition controlDefinition);
        /// <summary>
        /// Insert control.
        /// </summary>
        /// <param name="controlDefinition">The control definition</param>
        /// <param name="Elementindex">the position where tobe inserted</param>
        void InsertControl(ControlDefinition controlDefinition, int Elementindex);
        /// <summary>
        /// Removes the control by name
        /// </summary>
        /// <param name="name">The name of the control to be remove</param>
        void RemoveControl(string name);
    }
}
namespace ProLink.Core.UI
{
    /// <summary>
    /// Defines a ProLink Status Control.
    /// </summary>
    public interface IProLinkStatusControl : IProLinkControl, IDisposable
    {
        /// <summary>
        /// Sets the status of this control
        /// </summary>
        /// <param name="state">The status to set</param>
        void SetStatus(string state);
        /// <summary>
        /// Gets the status of this control
        /// </summary>
        /// <returns>Returns the status of this control</returns>
        string GetStatus();
    }
}
namespace ProLink.UI
{
    /// <summary>
    /// The type to pass with the RequestCloseWiget event, bacuase it is also an UI dependent type.
    /// </summary>
    public delegate void RequestCloseWidgetDelegate(object source, EventArgs ev);

    /// <summary>
    /// The type to pass with the WidgetClosed event, because it is also an UI dependent type.
    /// </summary>
    public delegate void WidgetClosedDelegate(object source, EventArgs ev);
    /// <summary>
    /// IWidget is the UI-side object that IDeviceWidget.Widget refers to.
    /// </summary>
    public interface IWidget : IDisposable {
        /// <summary>
        /// RequestCloseWidget asks for a close, while WidgetClosed reports that the close has
        /// happened.
        /// </summary>
        event RequestCloseWidgetDelegate RequestCloseWidget;
        event WidgetClosedDelegate WidgetClosed;
        /// <summary>
        /// Widget can set this property to enable or disable close widget
        /// </summary>
        bool EnableCloseWidget { get; set; }

        /// <summary>
        /// Closes widgets and prompt for save
        /// </summary>
        void OnRequestCloseDeviceWidget();
        /// <summary>
        /// CancelChanges, IsDirty and Save form the pending-edit cycle checked before closing.
        /// </summary>
        void CancelChanges();
        bool IsDirty { get; }
        /// <summary>
        /// Save returns bool, so callers must check the result before continuing a close.
        /// </summary>
        bool Save();
        /// <summary>
        /// PrepareToClose returns bool. A false result is the way to abort a close.
        /// </summary>
        bool PrepareToClose();
        void Close();        
        /// <summary>
        /// The ref status lets the implementation return a reason text alongside its bool result.
        /// </summary>
        bool IsItSafeToClose(ref string status);        
        /// <summary>
        /// Activate and Deactivate are the points where IWidgetMediator documents resuming and
        /// pausing the subscription.
        /// </summary>
        void ActivateWidget();        
        void DeactivateWidget();        
        void HideWidget() ;  
        void ShowWidget();        
        /// <summary>
        /// This is read-only and reflects the subscription state managed elsewhere.
        /// </summary>
        bool IsWidgetSubscriptionActive { get; }
        /// <summary>
        /// The string list is settable and is named after the IncludeIf property on configuration
        /// elements.
        /// </summary>
        List<string> IncludeIfCollection { get; set; }

        /// <summary>
        /// This property allows the widget to set its own header dynamically based on device info (for example).
        /// Returns an object intended to be used directly as the visual header for a widget.  That object will go through
        /// the visual transformation process for the object type it is returned as.  A TextBlock would obviously probably be
        /// a very common object to return...
        /// </summary>
        object GetWidgetHeader();
        /// <summary>
        /// Declaring this event does not make IWidget an INotifyPropertyChanged. Bindings see the
        /// event only if the implementing class also implements that interface.
        /// </summary>
        event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
    }

    /// <summary>
    /// The wizard container is a string-keyed store of objects. Readers must cast values back to
    /// the type that was stored.
    /// </summary>
    public interface IWizardContainer {
        void SetValue(string key, object value) ;
        /// <summary>
        /// This returns object, so the caller must know the stored type.
        /// </summary>
        object GetValue(string key);
    }

    /// <summary>
    /// The wizard steps pair void calls with bool Operation forms. Use the bool forms where a step
    /// may refuse to continue.
    /// </summary>
    public interface IWizardWidget : IDisposable {
        void OnNext();
        /// <summary>
        /// A false result tells the caller not to advance.
        /// </summary>
        bool OnNextOperation();
        bool OnSkipOperation();
        void OnBack();
        /// <summary>
        /// OnFinish returns bool, unlike the void OnFinish on IDeviceWidget.
        /// </summary>
        bool OnFinish();
        void OnCancel();
        bool OnCancelOperation();
        /// <summary>
        /// The container can be set, so several wizard widgets can share one container.
        /// </summary>
        IWizardContainer WizardContainer { get; set; }
    }
}


namespace ProLink.Core.Configuration
{
    /// <summary>
    /// Defines an interface to work with a generic configuration object.
    /// A configuration is the foundation of all the launch and runtime behaviors
    /// of an application.
    /// </summary>
    public interface IConfiguration: IDisposable
    {
        /// <summary>
        /// Adds a section to this configuration
        /// </summary>
        /// <param name="section">The section to add</param>
        void AddSection(Section section);
        /// <summary>
        /// Gets the section from this configuration by the section name
        /// </summary>
        /// <param name="sectionName">The name of the section</param>
        /// <returns>Returns the section with given name. null if section does not exist</returns>
        Section GetSection(string sectionName);
        /// <summary>
        /// Determines if a section exists in this configuration
        /// </summary>
        /// <param name="sectionName">The name of the section to verify</param>
        /// <returns>
        /// Returns true if the section with given name exist. Returns false if no section with given name is found
        /// </returns>
        bool HasSection(string sectionName);
        /// <summary>
        /// Removes the given section from this configuration
        /// </summary>
        /// <param name="section">The section to remove</param>
        void RemoveSection(Section section);
        /// <summary>
        /// Removes a section from this configuration by the section name
        /// </summary>
        /// <param name="sectionName">The name of the section to remove</param>
        void RemoveSection(string sectionName);
        /// <summary>
        /// Load/Initialize this configuration by loading the data from a configuration file
        /// </summary>
        /// <param name="path">The path of a configuration file</param>
        /// <returns>
        /// Returns true if the configuration is loaded properly. Returns false otherwise.
        /// </returns>
        bool Load(string path);
    }
    /// <summary>
    /// Defines an interface to work with a generic configuration element
    /// </summary>
    public interface IConfigurationElement: IDisposable
    {
        /// <summary>
        /// Gets the unique name of this element
        /// </summary>
        string Name { get; }
        /// <summary>
        /// Gets the ReadOnlyObservableConfigElementCollection child elements of this element
        /// </summary>
        ReadOnlyObservableConfigurationElementCollection Children { get;}
        /// <summary>
        /// Gets or sets the parent element of this element
        /// </summary>
        IConfigurationElement Parent { get; set; }
        /// <summary>
        ///  Gets or sets the configuration element's Depth.
        /// </summary>
        int Depth { get; set; }
        /// <summary>
        /// Gets or sets the value for configuration element IncludeIf overridden 
        /// </summary>
        string IncludeIf { get; set; }
        /// <summary>
        /// Gets or sets the configuration element's TypeOf overridden value.
        /// </summary>
        string TypeOf { get; set; }
        /// <summary>
        /// Gets or sets the configuration element's InsertBefore overridden value.
        /// </summary>
        string InsertBefore { get; set; }
        /// <summary>
        /// Gets or sets the configuration element's InsertAfter overridden value.
        /// </summary>
        string InsertAfter { get; set; }
        /// <summary>
        /// Gets or sets the configuration element's InitializeOnLoad overridden value.
        /// </summary>
        bool InitializeOnLoad { get; set; }
        /// <summary>
        /// Gets or sets the configuration element's InsertAtBeginning overridden value.
        /// </summary>
        bool InsertAtBeginning { get; set; }
        /// <summary>
        /// Gets or sets the configuration element's InsertAtEnd overridden value.
        /// </summary>
        bool InsertAtEnd { get; set; }
        /// <summary>
        /// Gets or sets the configuration element's ElementIndex overridden value.
        /// </summary>
        int ElementIndex { get; set; }
        /// <summary>
        /// Gets or sets the configuration element's priority value.
        /// </summary>
        int Priority { get; set; }
        /// <summary>
        /// Gets the configuration element specified by element name
        /// </summary>
        /// <param name="elementName">The unique name of element</param>
        /// <returns>Returns the configuration element with given name. Returns null if no element with the given name is found</returns>
        IConfigurationElement GetElement(string elementName);
        /// <summary>
        /// Determines if the element with given element name exist
        /// </summary>
        /// <param name="elementName">The unique name of the element to check</param>
        /// <returns>
        /// Returns true if a configuration element with given name exist. false otherwise.
        /// </returns>
        bool ContainsElement(string elementName);
        /// <summary>
        /// Removes a configuration element by the specified element name.
        /// </summary>
        /// <param name="elementName">The unique name of the configuration element to remove</param>
        void RemoveElement(string elementName);
        /// <summary>
        /// Removes the element specified.
        /// </summary>
        /// <param name="configElement">The configuration element to remove</param>
        void RemoveElement(IConfigurationElement configElement);
        /// <summary>
        /// Removes the element at a given position (configuration element's index).
        /// Note:Position is 0 based value.
        /// </summary>
        /// <param name="position">The index of the configuration element to remove</param>
        void RemoveElement(int position);
        /// <summary>
        /// Adds the configuration element to this element
        /// </summary>
        /// <param name="configElement">The configuration element to add</param>
        void AddElement(IConfigurationElement configElement);
        /// <summary>
        /// Inserts the given configuration element into this element at a given index of the configuration element.
        /// </summary>
        /// <param name="index">The index of this configuration element to insert</param>
        /// <param name="configElement">The configuration element to insert</param>
        void InsertElement(int index, IConfigurationElement configElement);
        /// <summary>
        /// Gets the total no., of child elements defined within this configuration element
        /// </summary>
        /// <returns>Returns the count of the child sections within this element. </returns>
        int GetElementCount();
    }
    /// <summary>
    /// Defines an interface to work with a generic section    .
    /// </summary>
    public interface ISection
    {
        /// <summary>
        /// Gets the unique name of this section
        /// </summary>
        string Name { get; }

    }

}


namespace ProLink.Core.Util
{
    /// <summary>
    /// Defines the supported types of Observable collection event
    /// </summary>
    public enum EventType
    {
        /// <summary>
        /// Object is inserted into the collection
        /// </summary>
        Insertion,
        /// <summary>
        /// Object is removed from the collection
        /// </summary>
        Removal
    }
}
namespace ProLink.Core.Common
{
    /// <summary>
    /// Devices must be added before a search can cover them. RemoveDevice takes the same instance
    /// type.
    /// </summary>
    public interface ISearchService {
        void AddDevice(ClientNDDADevice device) ;
        void RemoveDevice(ClientNDDADevice device);
        /// <summary>
        /// maxCount limits the number of rows requested. The results come back as a DataTable.
        /// </summary>
        DataTable Search(string inputString, int maxCount);
        /// <summary>
        /// This overload restricts the search to one device.
        /// </summary>
        DataTable Search(string inputString, int maxCount, ClientNDDADevice device);
        /// <summary>
        /// This gives access to the resources used to present the search results.
        /// </summary>
        IResourceProvider GetResourceProvider();
    }

}

namespace ProLink.Core.Client
{
	/// <summary>
	/// This class has constants for the constant fields found in Quick Case.
	/// These constant should stay inside the Service Tool Client code and are not
	/// generally available to all QuickCase users.
	/// </summary>
	public static class JFileStatusCode
	{
		/// <summary>
		/// This is a constant to be used as the command byte for a JFileDirFirst response.
		/// </summary>
		public const int JFileDirFirst = 0x07;
		/// <summary>
		/// This is a constant to be used as the command byte for a JFileDirNext response.
		/// </summary>
		public const int JFileDirNext = 0x08;
		/// <summary>
		/// This is a constant to be used as the command byte for a JFileDirFirstOk response.
		/// </summary>
		public const int JFileDirFirstOk = 0x31;
		/// <summary>
		/// This is a constant to be used as the command byte for a JFileDirNextOk response.
		/// </summary>
		public const int JFileDirNextOk = 0x33;
		/// <summary>
		/// This is a constant to be used as the command byte for a JFileCreateDir response.
		/// </summary>
		public const int JFileCreateDir = 0x11;
		/// <summary>
		/// This is a constant to be used as the command byte for a JFileDeleteDir response.
		/// </summary>
		public const int JFileDeleteDir = 0x0A;
		/// <summary>
		/// This is a constant to be used as the command byte for a JFileDeleteFile response.
		/// </summary>
		public const int JFileDeleteFile = 0x09;
		/// <summary>
		/// This is a constant to be used as the command byte for a JFileDeleteOk response.
		/// </summary>
		public const int JFileDeleteOk = 0x28;
		/// <summary>
		/// This is a constant to be used as the command byte for a JFileGetInfo response.
		/// </summary>
		public const int JFileGetInfo = 18;
		/// <summary>
		/// This is a constant to be used as the command byte for a JFileDiskSpace response.
		/// </summary>
		public const int JFileDiskSpace = 0x0b;
        /// <summary>
        /// This is a constant to be used as the command byte for a JFileGetPrvMsg response.
        /// </summary>
        public const int JFileGetPrvMsg = 0x72;
		/// <summary>
		/// This is a constant to be used as the command byte for a JFileReadData response.
		/// </summary>
		public const int JFileReadData = 0x01;
        /// <summary>
        /// This is a constant to be used as the command byte for a JFileOpenFileFail response.
        /// </summary>
        public const int JFileOpenFileFail = 0x27;
		/// <summary>
		/// This is a constant to be used as the command byte for a JFileStatus response.
		/// </summary>
		public const int JFileStatus = 0x10;
        /// <summary>
        /// This is a constant to be used as the command byte for a JFileWriteChunk response.
        /// </summary>
        public const int JFileWriteChunk = 0x0F;
        /// <summary>
        /// This is a constant to be used as the command byte for a JFSTAT_CRCDATA response.
        /// </summary>
        public const int JFSTAT_CRCDATA = 0x37;
        /// <summary>
        /// This is a constant to be used as the command byte for a JFileClosed response.
        /// </summary>
        public const int JFileClosed = 0x3b;
       
        /// <summary>
        /// This is a constant to be used as the command byte for a JFSTAT_LOADINGPAGE response.
        /// </summary>
        public const int JFSTAT_LOADINGPAGE = 0x3c;
        /// <summary>
		/// This is a constant to be used as the command byte for a JFileError response.
		/// </summary>
		public const int JFileError = 0x05;
        /// <summary>
        /// This is a constant to be used as the command byte for a JFileGetPreMsg response.
        /// </summary>
        public const int JFileGetPreMsg = 0x13;
        /// <summary>
        /// This is a constant to be used as the command byte for a JFileWriteToFile response.
        /// </summary>
        public const int JFileWriteToFile = 0x02; 
	}
}
namespace ProLink.Core.Client
{
    /// <summary>
    /// This class has constants for the constant fields found in GALRAVIO transmitter .
    /// </summary>
    public static class GALRAVIOTransmitter
    {
        /// <summary>
        /// These three constants should be here until our next release when the
        /// primary device definition data store is expanded to include more information.
        /// </summary>
        public const int TYPE_2700_CONFIGIO = 36;
        /// <summary>
        /// These are const fields, so every assembly that uses them copies the number in when it is
        /// compiled. Changing a value here takes effect in another assembly only after that
        /// assembly is rebuilt as well.
        /// </summary>
        public const int TYPE_1500 = 37;
        public const int TYPE_2700_ISOUTPUT = 38;
        public const int TYPE_1700_ISOUTPUT = 39;
        public const int TYPE_1700_ANALOG = 41;

        public const int TYPE_2700_ANALOG = 42;
        public const int TYPE_2700_FIELDBUS = 43;
        public const int TYPE_2700_PROFIBUS = 44;
        public const int TYPE_2750_CONFIGIO = 45;
        /// <summary>
        /// The values in this class are not listed in numeric order, so a maintainer cannot rely on
        /// position to find a free code. Check every constant for a clash before adding a new
        /// value.
        /// </summary>
        public const int TYPE_700_CORE = 40;
        public const int TYPE_800_ECP = 50;
        public const int TYPE_1400_ANALOG = 51;
        public const int TYPE_2400_ANALOG = 52;
        public const int TYPE_2400_FIELDBUS = 53;
        public const int TYPE_2400_DEVICENET = 54;
        public const int TYPE_2400_PROFIBUS = 55;
        public const int TYPE_FMT = 57;
        public const int TYPE_2200S = 58;
        public const int TYPE_FMT_PROFIBUS = 59;
        /// <summary>
        /// This code lies outside the neighbouring ranges. Code that tests model codes with range
        /// checks instead of equality will not pick it up together with the other ECP model.
        /// </summary>
        public const int TYPE_800M_ECP = 80;
        public const int TYPE_IFT_9701_03 = 30;
        public const int TYPE_RFT_9712 = 7;
        public const int TYPE_RFT_9739 = 21;
        public const int TYPE_RFT_9709 = 33;
        public const int TYPE_ALTUS_NOC = 60;
        public const int TYPE_SERIES3000 = 65;
        /// <summary>
        /// This code is above the range of a byte and sits apart from the numbered models. It
        /// stands for the whole set of models rather than for a single transmitter.
        /// </summary>
        public const int TYPE_ALL = 999;
        /// <summary>
        /// This code is also above the range of a byte. It is one less than TYPE_ALL and follows
        /// the same pattern as a group code.
        /// </summary>
        public const int TYPE_MVD = 998;
        /// <summary>
        /// This value is also used by TYPE_FORK. A switch statement cannot have a case label for
        /// each of the two constants, and a comparison against one also matches the other.
        /// </summary>
        public const int TYPE_MVD_9739 = 22;
        /// <summary>
        /// This code is larger than 255, so it does not fit in a byte. Code that holds model codes
        /// in a byte cannot represent it and would wrap it to a different number.
        /// </summary>
        public const int TYPE_2500 = 361;
        /// <summary>
        /// This code is larger than 255 as well, so it needs a type wider than a byte, just like
        /// TYPE_2500.
        /// </summary>
        public const int TYPE_2700AQIMING = 421;
        public const int TYPE_ORION = 61;
        /// <summary>
        /// This value is also used by TYPE_MVD_9739. The two cannot be told apart by value, so code
        /// that maps a model code back to a name gets the same answer for both.
        /// </summary>
        public const int TYPE_FORK = 22;
        /// <summary>
        /// This value is also used by TYPE_Mercury. A switch over model codes can carry only one of
        /// the two as a case label, and the compiler rejects a second label with the same value.
        /// </summary>
        public const int TYPE_CDM = 23;
        /// <summary>
        /// Zero is the default value of an int. An int field or local that was never assigned
        /// therefore already compares equal to TYPE_FDM.
        /// </summary>
        public const int TYPE_FDM = 0;
        public const int TYPE_Gen5 = 70;
        public const int TYPE_5700IS = 71;
        public const int TYPE_5700E = 72;
        public const int TYPE_5700F = 73;
        public const int TYPE_5700P = 74;
        /// <summary>
        /// This value is also used by TYPE_CDM. Any lookup keyed by the model code, such as a
        /// dictionary, holds only one entry for the pair.
        /// </summary>
        public const int TYPE_Mercury = 23;
        public const int TYPE_NeptuneLNG = 24;
        public const int TYPE_4200 = 75;
        public const int TYPE_1600E = 78;
        public const int TYPE_4700 = 76;
        public const int TYPE_1600C = 79;
        public const int TYPE_4700IS = 82;// 5B1-T [S] [4700-inline only] Integral process. XMTR; isolated status outputs only

    }


}
namespace ProLink.Core.Client
{
    /// <summary>
    /// Retrieves the delegate for the event which is fired when something is to be printed from
    /// the UI (Widgets).
    /// </summary>
    public delegate void PrintDelegate();
    /// <summary>
    /// Retrieves the delegate for the event which is fired when something is to be saved in 
    /// PDF format from the UI (Widgets).
    /// </summary>
    public delegate void SaveToPDFDelegate();
}
namespace ProLink.Core.Client
{
    /// <summary>
    /// Active Alert List for ZVR settings specified by the alert number.. 
    /// </summary>
    public enum ZVRActiveAlertList
    {
        /// <summary>
        /// Alert A003
        /// </summary>
        A003_SensorFailure_Active = 3,
        /// <summary>
        /// Alert A002
        /// </summary>
        A002_CPRAMFailure_Active = 2,
        /// <summary>
        /// Alert A004
        /// </summary>
        A004_TempOutOfRange_Active = 4,
        /// <summary>
        /// Alert A005
        /// </summary>
        A005_InputOverrange_Active = 5,        
        /// <summary>
        /// Alert A006
        /// </summary>
        A006_TransmitterNotCharacterized_Active = 6,        
        /// <summary>
        /// Alert A008
        /// </summary>
        A008_DensityOutOfRange_Active = 8,        
        /// <summary>
        /// Alert A009
        /// </summary>
        A009_TransmitterInitializing_Active = 9,
        /// <summary>
        /// Alert A014
        /// </summary>
        A014_TransmitterError_Active = 14,
        /// <summary>
        /// Alert A016
        /// </summary>
        A016_LineRTDTempOutOfRange_Active = 16,
        /// <summary>
        /// Alert A017
        /// </summary>
        A017_MeterRTDTempOutOfRange_Active = 17,
        /// <summary>
        /// Alert A018
        /// </summary>
        A018_TransmitterNVMFailure_Active = 18,
        /// <summary>
        /// Alert A019
        /// </summary>
        A019_RAMFailure_Active = 19,
        /// <summary>
        /// Alert A020
        /// </summary>
        A020_CalFactorUnentered_Active = 20,
        /// <summary>
        /// Alert A021.
        /// </summary>
        A021_SensrTypeIncorrect_Active = 21,
        /// <summary>
        /// Alert A022
        /// </summary>
        A022_CoreEEPROMConfigCorrupt_Active = 22,
        /// <summary>
        /// Alert A023
        /// </summary>
        A023_CoreEEPROMTotalsCorrupt_Active = 23,
        /// <summary>
        /// Alert A024
        /// </summary>
        A024_CoreEEPROMProgramCorrupt_Active = 24,
        /// <summary>
        /// Alert A025
        /// </summary>
        A025_CoreProtectedSectorFault_Active = 25,
        /// <summary>
        /// Alert A026
        /// </summary>
        A026_Sensor_XmtrCommFailure_Active = 26,
        /// <summary>
        /// Alert A028
        /// </summary>
        A028_CorePrcessWriteFailure_Active = 28,
        /// <summary>
        /// Alert A030
        /// </summary>
        A030_Hardware_SoftwareIncompatible_Active = 30,
        /// <summary>
        /// Alert A031
        /// </summary>
        A031_LowPower_Active = 31,
        /// <summary>
        /// Alert A033
        /// </summary>
        A033_TubeNotFull_Active = 33
    }
}
namespace ProLink.Core.UI
{
    /// <summary>
    /// Marks a ProLink control that shows or edits device data (text blocks, check boxes, radio
    /// buttons, switches, image status controls); its members are those of IProLinkControl.
    /// </summary>
    public interface IProLinkDataControl : IProLinkControl
    {
    }
}

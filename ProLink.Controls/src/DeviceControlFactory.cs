/*
 * Builds WPF elements for device controls and widgets from DataTemplates in application resources,
 * keyed by a definition's TypeOf, and wires them into the device model. CreateWidget loads a
 * widget template, gives it the unity container, event aggregator, definition and context, then
 * initializes it and registers it with the context. CreateControl loads a control template, stamps
 * its Uid and passes it to InitializeControl, which links it to its widget, its container control
 * and the device, and then applies the enable and visible rules. GetTabOrder hands out increasing
 * numbers from one shared counter.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using ProLink.Core;
using ProLink.Core.Client;
using ProLink.UI;
using ProLink.Core.UI;
using System.Windows.Input;
using NLog;
using ProLink.Core.Configuration;
using Unity;
using Microsoft.Practices.Composite.Events;


namespace ProLink.Controls
{
    /// <summary>
    /// Device Control factory manages IProLinkControls
    /// - creates controls
    /// - initializes them
    /// </summary>
    public class DeviceControlFactory
    {
        /// <summary>
        /// The counter starts at 10000 and only grows. The lock keeps each number unique across
        /// threads, so the first call returns 10000 and the next returns 10001.
        /// </summary>
        private static int _TabOrder = 10000;
        private static object _lock = new object();

        public static int GetTabOrder()
        {
            lock (_lock)
            {
                return _TabOrder++;
            }
        }

        private static readonly NLog.Logger log = NLog.LogManager.GetCurrentClassLogger();

        /// <summary>
        /// Returns null when item is not an ElementDefinition or when the resource found is not a
        /// DataTemplate; a missing resource key makes FindResource throw.
        /// </summary>
        public static DataTemplate SelectTemplate(object item, DependencyObject container)
        {
            if (item is ElementDefinition)
            {
                var element = item as ElementDefinition;
                return Application.Current.FindResource(element.TypeOf) as DataTemplate;
            }

            return null;
        }

        public static UIElement CreateWidget(IUnityContainer unityContainer, IEventAggregator eventAggregator, 
            IDeviceContext context, IProLinkContainerControl proLinkContainer, 
            ControlDefinition controlDefinition, DependencyObject container = null)
        {
            // The definition must resolve to a DataTemplate, since the result is dereferenced
            // immediately.
            var retval = SelectTemplate(controlDefinition, container).LoadContent() as UIElement;

            if (retval is IProLinkControlEx)
            {
                (retval as IProLinkControlEx).Container = unityContainer;
                (retval as IProLinkControlEx).EventAggregator = eventAggregator;
            }

            if (retval is IProLinkControl)
            {
                var proLink = retval as IProLinkControl;
                proLink.Definition = controlDefinition;
                proLink.Context = context;

                if (proLinkContainer != null)
                {
                    // A failure to add to the container's list is logged and skipped, so the
                    // control is still initialized and added to the context.
                    try
                    {
                        proLinkContainer.ControlList.Add(proLink);
                    }
                    catch (Exception e1)
                    {
                        log.Error("Exception Captured",e1);
                    }
                }

                // Initialize runs before the context receives proLink.DeviceWidget, so the widget
                // added is the one the control holds after initializing.
                proLink.Initialize();
                
                // context is shared among all IDeviceWidget objects
                context.AddWidget(proLink.DeviceWidget);
            }

            if (retval is IWidget)
            {
                context.Widgets.Add(retval as IWidget);
            }

            return retval;
        }

        public static void ApplyEnableRule(IProLinkControl proLinkControl)
        {
            if (proLinkControl == null)
                return;

            if (proLinkControl.Definition == null)
                return;

            // The rules apply in order, and each later one overrides the earlier ones:
            // Definition.Enabled, then Access, then EnableIf. For example, Enabled true with
            // Access "Read" and no EnableIf gives false. Any non-blank EnableIf makes the result
            // depend only on the device feature-set match. Access values other than "Read" and
            // "ReadWrite" keep the earlier value.
            proLinkControl.Enabled = proLinkControl.Definition.Enabled;

            // For now, the best place to enforce access is here.
            if (!String.IsNullOrEmpty(proLinkControl.Definition.Access))
            {
                if (proLinkControl.Definition.Access == "Read")
                    proLinkControl.Enabled = false;

                if (proLinkControl.Definition.Access == "ReadWrite")
                    proLinkControl.Enabled = true;
            }

            if (!String.IsNullOrWhiteSpace(proLinkControl.Definition.EnableIf))
            {
                proLinkControl.Enabled = proLinkControl.Context.Device.IsFeatureSetMatch(proLinkControl.Definition.EnableIf);
            }
        }

        public static void ApplyVisibleRule(IProLinkControl proLinkControl)
        {
            if (proLinkControl == null)
                return;

            if (proLinkControl.Definition == null)
                return;

            // Definition.Visible is the default, and the feature-set match replaces it entirely
            // when VisibleIf is not blank.
            proLinkControl.Visible = proLinkControl.Definition.Visible;

            if (!String.IsNullOrWhiteSpace(proLinkControl.Definition.VisibleIf))
            {
                proLinkControl.Visible = proLinkControl.Context.Device.IsFeatureSetMatch(proLinkControl.Definition.VisibleIf);
            }
        }

        public static UIElement InitializeControl(UIElement uiElement, IDeviceWidget widget, IProLinkContainerControl proLinkContainer, ControlDefinition controlDefinition, DependencyObject container)
        {
            try
            {
                //CSpec Id:967297 method to set implemented features in the container from within that selected container.
                if (uiElement is IProLinkControlEx)
                {
                    var result = uiElement as IProLinkControlEx;

                    // Child controls inherit the unity container and event aggregator only when
                    // the parent container is itself an IProLinkControlEx.
                    if (proLinkContainer != null)
                    {
                        var parentControlEx = proLinkContainer as IProLinkControlEx;

                        if (parentControlEx != null)
                        {
                            result.Container = parentControlEx.Container;
                            result.EventAggregator = parentControlEx.EventAggregator;
                        }
                    }
                }
                if (uiElement is IProLinkControl)
                {
                    var proLinkControl = uiElement as IProLinkControl;
                    proLinkControl.Definition = controlDefinition;
                    proLinkControl.DeviceWidget = widget;
                    proLinkControl.Context = widget.Context;

                    // The add is skipped when the list's Contains reports the definition's name as
                    // already present.
                    if (proLinkContainer != null && !proLinkContainer.ControlList.Contains(proLinkControl.Definition.Name))
                    {
                        proLinkContainer.ControlList.Add(proLinkControl);
                    }

                    // The control joins the widget, initializes and registers with the device
                    // before the enable and visible rules run, so the rule results are the last
                    // values this method sets.
                    widget.AddControl(proLinkControl);
                    proLinkControl.Initialize();
                    proLinkControl.Context.Device.RegisterControl(proLinkControl);
                    ApplyEnableRule(proLinkControl);
                    ApplyVisibleRule(proLinkControl);
                }
            }
            catch (Exception e1)
            {
                // Any exception is logged and the element is still returned, possibly only partly
                // wired up.
                log.Error("Exception Captured", e1);
            }
            return uiElement;
        }

        public static UIElement CreateControl(IDeviceWidget widget, IProLinkContainerControl proLinkContainer, ControlDefinition controlDefinition,
                                              DependencyObject container)
        {
            var retval = SelectTemplate(controlDefinition, container);

            // Returns null when no template is found or the definition has no DataItem;
            // SelectTemplate only yields DataTemplates, so the type test works as a null check.
            if (retval is DataTemplate && controlDefinition.DataItem != null)
            {
                var uiElement = retval.LoadContent() as UIElement;
                uiElement.Uid = controlDefinition.DataItem.ToString();

                if (uiElement is IProLinkContainerControl)
                {
                    // set the default tab navigation to Continue.
                    KeyboardNavigation.SetTabNavigation(uiElement, KeyboardNavigationMode.Continue);
                }

                return InitializeControl(uiElement, widget, proLinkContainer, controlDefinition, container);
            }

            return null;
        }
    }
}

/*
 * Keeps launched widgets in a stack whose top entry is shown as the content. Launch first asks the
 * user about unsaved changes in the current widget, then deactivates it, then either brings an
 * already open widget of that name to the top or creates a new one. A new widget is subscribed to
 * its own close request. Closing pops the top widget and shows the one below it, or empty content
 * when none is left. The service properties must be set before Launch, because definition lookup
 * and widget creation depend on them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

using NLog;

using ProLink.Core;
using ProLink.Core.Configuration;
using ProLink.Core.UI;
using ProLink.UI;

using Unity;
using Microsoft.Practices.Composite.Events;

namespace ProLink.Controls
{
    public class WidgetStackPlaceHolderContentControl : ContentControl, IWidgetLauncher, IDisposable
    {
        public IDeviceContext Context { get; set; }
        public IUnityContainer Container { get; set; }
        public IEventAggregator EventAggregator { get; set; }

        private readonly  Logger log = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// The last element is the top of the stack. Push alone does not update Content, so callers
        /// pair it with ShowWidget.
        /// </summary>
        private readonly List<IWidget> _WidgetStack = new List<IWidget>();

        public WidgetStackPlaceHolderContentControl()
        {

        }

        #region IWidgetLauncher Members

        public void Launch (string widgetName, WidgetDefinition widgetDefinition)
 {
 }

        public void Push(IWidget item)
        {
            this._WidgetStack.Add(item);
        }

        /// <summary>
        /// Returns null on an empty stack instead of throwing. List.Remove takes the first equal
        /// entry, so this removes the top only while each widget appears once, which Launch keeps
        /// by reusing existing widgets through Find and BringToTop.
        /// </summary>
        public IWidget Pop()
        {
            if (this._WidgetStack.Count > 0)
            {
                IWidget item = this._WidgetStack.Last();

                this._WidgetStack.Remove(item);
                return item;
            }
            else
            {
                return null;
            }
        }

        public IWidget Peek()
        {
            if (this._WidgetStack.Count > 0)
            {
                return this._WidgetStack.Last();
            }
            else
            {
                return null;
            }
        }

        public void Remove(IWidget item)
        {
            this._WidgetStack.Remove(item);
        }

        /// <summary>
        /// Searches from the bottom of the stack and matches only widgets that also implement
        /// IProLinkControl, comparing their definition name exactly. Other widgets never match.
        /// </summary>
        public IWidget Find(string widgetName)
        {
            foreach (IWidget widget in this._WidgetStack)
            {           
                
                if (widget is IProLinkControl && (widget as IProLinkControl).Definition.Name == widgetName)
                {
                    return widget;
                }
            }
            return null;
        }

        /// <summary>
        /// Example: a stack [A, B, C] with BringToTop(A) becomes [B, C, A], and A is activated and
        /// shown. The previous top is not deactivated here; Launch does that beforehand.
        /// </summary>
        public void BringToTop(IWidget widget)
        {
            Remove(widget);
            Push(widget);
            ShowWidget(widget);
        }

        public void Launch(string widgetName)
        {
            WidgetDefinition definition = this.Context.Device.DeviceConfiguration.GetWidgetDefinition(widgetName);

            if (definition == null)
                return;

            IWidget current = Peek();
            // Yes saves and No discards before switching. Cancel aborts the launch, leaving the
            // current widget active and shown.
            if (current != null && current.IsDirty)
            {
                MessageBox.MessageBoxResults result = MessageBox.ProlinkMessageBox.Show(Context.ResourceProvider.GetString("WidgetChangesWarning"), "ProLinkIII", MessageBox.MessageBoxButtons.YesNoCancel, MessageBoxImage.Warning);
                if (result == MessageBox.MessageBoxResults.Yes)
                    current.Save();
                if (result == MessageBox.MessageBoxResults.No)
                    current.CancelChanges();
                if (result == MessageBox.MessageBoxResults.Cancel)
                    return;
            }

            // The current widget is deactivated even when the requested name is the current widget
            // itself; BringToTop then activates it again.
            if (current != null)
                current.DeactivateWidget();

            IWidget existing = Find(definition.Name);
            if (existing != null)
            {
                BringToTop(existing);
                return;
            }
            
            UIElement item = DeviceControlFactory.CreateWidget(this.Container, this.EventAggregator, this.Context, null, definition);
            // A created element that is not an IWidget is neither pushed nor shown.
            if (item is IWidget)
            {
                IWidget widget = (IWidget)item as IWidget;
                // Ties the widget's own close request to popping it and revealing the widget
                // beneath.
                widget.RequestCloseWidget += new RequestCloseWidgetDelegate(widget_CloseWidget);
				widget.EnableCloseWidget = true;
                Push(widget);
                ShowWidget(widget);
            }
        }

        /// <summary>
        /// Passing null clears the content, which happens when the last widget is closed.
        /// </summary>
        private void ShowWidget(IWidget widget)
        {
            if (widget != null)
                widget.ActivateWidget();
            this.Content = widget;
        }

        /// <summary>
        /// A false result from PrepareToClose vetoes the close. An exception thrown from it is only
        /// logged, and the close then proceeds. The popped widget is closed when it implements
        /// IProLinkControl, and then the new top is shown.
        /// </summary>
        private void CloseAndShowPreviousWidget()
        {
            IWidget current = null;
            try
            {
                current = Peek();
                if (current != null && !current.PrepareToClose())
                {
                    return;
                }
            }
            catch (Exception Ex)
            {
                log.Error("Exception Captured", Ex);
            }

            current = Pop();
            if (current is IProLinkControl)
                (current as IProLinkControl).Close();
            
            try
            {
                IWidget previous = Peek();
                ShowWidget(previous);
            }
            catch (Exception Ex)
            {
                log.Error("Exception Captured", Ex);
            }

        }

        void widget_CloseWidget(object source, EventArgs ev)
        {
            CloseAndShowPreviousWidget();
        }

        public void Remove(string widgetName)
        {
        }

        /// <summary>
        /// Closes each stacked widget, then empties the stack and clears Content. Unlike Dispose,
        /// it does not dispose the widgets.
        /// </summary>
        public void RemoveAll()
        {
            foreach (IWidget widget in this._WidgetStack)
            {
                if (widget != null)
                    widget.Close();
            }
            this._WidgetStack.Clear();
            this.Content = null;
        }

        #endregion

        #region IDisposable Members

        public void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Each widget is closed before it is disposed, and the stack is emptied so no disposed
        /// widget can be shown again.
        /// </summary>
        private void Dispose(bool disposable)
        {
            if (disposable)
            {
                if (this._WidgetStack != null)
                {
                    foreach (var widget in this._WidgetStack)
                    {
                        if (widget != null)
                        {
                            widget.Close();
                            widget.Dispose();
                        }
                        
                    }
                    _WidgetStack.Clear();
                }

                this.Content = null;
                this.Context = null;
                this.Container = null;
                this.EventAggregator = null;
            }
        }

        #endregion
    }

}

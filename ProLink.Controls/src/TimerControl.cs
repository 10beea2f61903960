/*
 * Shows a fifteen-minute countdown as the text of a WPF text block, styled from a TimerDefinition.
 * Initialize applies font weight, alignment, width and margin, and hooks mouse-over help.
 * StartTimer resets the count and starts a one-second timer, whose tick handler rewrites the text
 * until no time is left. It then stops, shows a completion message and, in simulation for one
 * device type, writes a status value to the device. Dispose releases the timer and clears the
 * injected references.
 */
using System;
using System.Windows.Controls;
using System.Windows.Input;
using ProLink.Core;
using ProLink.Core.Client;
using ProLink.Core.UI;
using Unity;
using Microsoft.Practices.Composite.Events;
using System.Windows;

namespace ProLink.Controls
{
    public class TimerControl : TextBlock, IProLinkControl, IDisposable, IProLinkDataControl, IProLinkControlEx
    {
        private System.Windows.Forms.Timer _Timer = new System.Windows.Forms.Timer();        
        /// <summary>
        /// Holds fifteen minutes past DateTime.MinValue, used as a clock reading from which elapsed
        /// seconds are subtracted.
        /// </summary>
        private DateTime dateTime;
        /// <summary>
        /// Counts seconds elapsed since StartTimer; each tick adds one.
        /// </summary>
        private int TimerCount;
        public bool _Visible = false;
        private bool _IsExpired = true;

        public IUnityContainer Container { get; set; }
        public IEventAggregator EventAggregator { get; set; }
        public ControlDefinition Definition { get; set; }
        public IDeviceWidget DeviceWidget { get; set; }
        public IDeviceContext Context { get; set; }
        public bool Enabled { get; set; }        
        public bool HideorShowVisibility { get; set; }

        public bool Visible
        {
            get
            {
                return _Visible;
            }
            set
            {
                _Visible = value;
                // Invoke runs the Visibility change on the control's dispatcher thread and blocks
                // the caller until it finishes, so the setter can be called from another thread.
                this.Dispatcher.Invoke(new Action(() =>
                {
                    Visibility = value ? Visibility.Visible : Visibility.Collapsed;
                }));
            }
        }

        public bool IsExpired
        {
            get
            {
                return _IsExpired;
            }
            set
            {
                _IsExpired = value;
            }
        }
        public void Initialize()
        {
            
            TimerDefinition definition = Definition as TimerDefinition;
            if (definition != null)
            {
                this.TextWrapping = TextWrapping.Wrap;
                switch (definition.FontWeight)
                {
                    case "Normal":
                        this.FontWeight = FontWeights.Normal;
                        break;
                    case "SemiBold":
                        this.FontWeight = FontWeights.SemiBold;
                        break;
                    case "Bold":
                        this.FontWeight = FontWeights.Bold;
                        break;
                    default:
                        break;
                }
                if (definition.TextAlignment == "Center")
                {
                    this.HorizontalAlignment = HorizontalAlignment.Center;
                }
                if (definition.FieldWidth != null && definition.FieldWidth != "-1")
                {
                    this.Width = Convert.ToDouble(definition.FieldWidth);
                }
                if (String.IsNullOrWhiteSpace(definition.Margin))
                {
                    // Default margin used when the definition gives none.
                    this.Margin = new Thickness(-1, 5, 0, 5); //new Thickness(Left, Top, Right, Bottom)
                }

                if (!String.IsNullOrWhiteSpace(definition.Margin))
                {
                    // Expects four comma-separated numbers in the order Left, Top, Right, Bottom;
                    // fewer than four parts throws an index error.
                    string[] arrMargin = Definition.Margin.Split(',');
                    this.Margin = new Thickness(Convert.ToDouble(arrMargin[0]),
                                                Convert.ToDouble(arrMargin[1]),
                                                Convert.ToDouble(arrMargin[2]),
                                                Convert.ToDouble(arrMargin[3]));
                }
                this.MouseMove += new MouseEventHandler(ProLinkStaticTextBlock_MouseMove);             
            }

        }

        private void _Timer_Tick(object sender, EventArgs e)
        {
            TimerCount++;
            // Example: on the 61st tick, ts is 00:01:01, so remaining reads 00:13:59 and the text
            // is formatted with 13 and 59.
            TimeSpan ts = new TimeSpan(0, 0, TimerCount);
            DateTime remaining = dateTime.Subtract(ts);           
            String timer = string.Format(DeviceWidget.ResourceProvider.GetString("CalibrationTimer"), remaining.Minute, remaining.Second);                             
            Text = timer;
            // Both minutes and seconds reach zero only after 900 ticks, when remaining is back at
            // 00:00:00.
            if (remaining.TimeOfDay.Minutes <= 0)
            {
                if (remaining.TimeOfDay.Seconds <= 0)
                {
                    // StopTimer runs before the completion text is set, so no later tick
                    // overwrites that message.
                    StopTimer();
                    Text = DeviceWidget.ResourceProvider.GetString("WaitCompleted");
                    // The extra write happens only when the device runs in simulation and its type
                    // code is 61.
                    if (Context.Device.IsFeatureEnabled("IsSimulation") && ((Device)Context.Device).Identity.DeviceTypeCode == 61)
                    {
                        Context.Device.Write("FlowCalibrationGasStatus", true);
                    }
                }
            }
            DataContext = this;
        }

        private void ProLinkStaticTextBlock_MouseMove(object sender, MouseEventArgs e)
        {
            // Help and label are shown only when the definition has a description.
            if (!string.IsNullOrWhiteSpace(Definition.Description))
            {
                DeviceWidget.ShowControlHelp(DeviceWidget.ResourceProvider.GetString(Definition.Description));

                DeviceWidget.ShowControlLabel(DeviceWidget.ResourceProvider.GetString(Definition.Label));
            }
        }

        public void StartTimer()
        {
            // Restarting resets the base time and count, so each call begins again from the full
            // fifteen minutes.
            dateTime = default(DateTime);
            TimerCount = 0;
            dateTime = dateTime.AddMinutes(15);
            _Timer.Interval = 1000;
            // Removing the handler before adding it keeps repeated StartTimer calls from running
            // the tick handler more than once per second.
            _Timer.Tick -= new System.EventHandler(this._Timer_Tick);
            _Timer.Tick += new System.EventHandler(this._Timer_Tick);                      
            Text = string.Empty;
            IsExpired = false;
            _Timer.Start();            
        }

        public void StopTimer()
        {
            // The null check lets StopTimer be called after Dispose has set the timer to null.
            if (_Timer != null)
            {
                TimerCount = 0;                
                IsExpired = true;
                _Timer.Stop();                
            }
        }

        public void Close()
        {
            Context.Device.RemoveControl(DeviceWidget);
        }
        
        public void Dispose()
        {
            Dispose(true);
        }

        /// <summary>
        /// When true, drops references to the container, context and widget, disposes the timer and
        /// unhooks the mouse handler; ticks and mouse help need those references and cannot run
        /// after this.
        /// </summary>
        protected virtual void Dispose(bool isDisposable)
        {
            if (isDisposable)
            {
                DeviceWidget = null;
                Context = null;
                Definition = null;
                Container = null;
                EventAggregator = null;

                if (_Timer != null)
                {
                    _Timer.Dispose();
                    _Timer = null;
                    
                }
                this.MouseMove -= ProLinkStaticTextBlock_MouseMove;
            }
        }

    }
}

/*
 * On Next, shows which core replacement option the user picked on the NewCoreReplacementpage2
 * widget. Every option text and message on this widget is hidden first. Then, for each option
 * whose same-named control on page 2 is a checked ProLinkRadioButton, that option's text and its
 * message are shown, with _DicControl pairing each option name with its message control name. If
 * page 2's widget cannot be found, nothing on this page changes.
 */
using ProLink.Controls;
using ProLink.Core;
using ProLink.Core.Client;
using System.Collections.Generic;

namespace ProLink.DeviceUI
{
    public class NewCoreReplacementpage3Mediator:WidgetMediatorBase
    {
        #region Construction

        /// <summary>
        /// The keys must cover every name in rbName, or the lookup for a checked option throws
        /// KeyNotFoundException.
        /// </summary>
        readonly Dictionary<string, string> _DicControl = new Dictionary<string, string>();

        public NewCoreReplacementpage3Mediator(string name, IDeviceWidget dataConfiguration, WidgetDefinition widgetDefinition)
            : base(name, dataConfiguration, widgetDefinition)
        {
            _DicControl.Add("CoreOnlyReplacement", "CoreOnlyReplacementMessage");
            _DicControl.Add("PreCalibratedCoreReplacement", "PreCalibratedCoreReplacementMessage");
            _DicControl.Add("NotPreCalibratedCoreReplacement", "NotPreCalibratedCoreReplacementMessage");
            _DicControl.Add("IDontKnowCoreReplacement", "IDontKnowCoreReplacementMessage");

        }

        #endregion

        public override void OnNext()
        {
            base.OnNext();
            ShowHideControl();
        }

        private void ShowHideControl()
        {           
            var w = Device.Context.GetWidget("NewCoreReplacementpage2");
            if (w != null)
            {
                string[] lblName = { "CoreOnlyReplacementMessage", "PreCalibratedCoreReplacementMessage", "NotPreCalibratedCoreReplacementMessage", "IDontKnowCoreReplacementMessage" };
               
                // Each named control must be a ProLinkStaticTextBlock on this widget; any other
                // control, or a name that is not found, makes the as-cast null and the assignment
                // throw.
                foreach (var name in lblName)
                {
                    (_DeviceWidget.GetControl(name) as ProLinkStaticTextBlock).Visible = false;
                }
                string[] rbName = { "CoreOnlyReplacement", "PreCalibratedCoreReplacement", "NotPreCalibratedCoreReplacement", "IDontKnowCoreReplacement" };
                
                foreach (var name in rbName)
                {
                    (_DeviceWidget.GetControl(name) as ProLinkStaticTextBlock).Visible = false;
                    // The radio button is looked up on page 2's widget, not this one. A control
                    // that is not found, or one that is not a ProLinkRadioButton, leaves the
                    // option hidden. If more than one is checked, each is shown.
                    var rb = w.GetControl(name);
                    
                    if (rb != null)
                    {
                        if ((rb as ProLinkRadioButton) != null)
                        {
                            if ((rb as ProLinkRadioButton).IsChecked())
                            {
                                (_DeviceWidget.GetControl(name) as ProLinkStaticTextBlock).Visible = true;
                                (_DeviceWidget.GetControl(_DicControl[name]) as ProLinkStaticTextBlock).Visible = true;
                            }
                        }
                    }
                }

            }
        }
    }
}

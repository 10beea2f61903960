/*
 * Answers three named questions, each by comparing a different data item definition's Value string
 * with its own expected code.
 */
using System;
using System.Collections.Generic;
using ProLink.Core;
using ProLink.Core.Client;
using ProLink.Core.Configuration;
using NLog;

namespace Pelvato.Device
{
    /// <summary>
    /// Checks which scaled pulse output mode is selected
    /// </summary>
    public class IsPulseOutputModeSelected : FeatureBase, IFeature, IDisposable
    {
        public Dictionary<string, object> OldValueDic { get; set; }
        public Dictionary<string, object> CurrentValueDic { get; set; }
        public IsPulseOutputModeSelected(string value, ClientNDDADevice device)
            : base(value, device)
        {
            
        }

        /// <summary>
        /// Checks the definitions on each call; an unrecognised name returns false.
        /// </summary>
        public bool IsFeatureEnabled(string name)
        {
            var result = false;
            switch (name)
            {
                case "IsScaledVolumetricSelected":
                    // Each case has its own code: "1" for volumetric, "2" for velocity and "3" for
                    // mass. A definition holding a different code reads as not selected.
                    if (_Device.GetDataItemDefinition("PulseOutputModeScaledVolumetric").Value == "1")
                    {
                        result = true;
                    }
                    break;

                case "IsScaledVelocitySelected":
                    if (_Device.GetDataItemDefinition("PulseOutputModeScaledVelocity").Value == "2")
                    {
                        result = true;
                    }
                    break;
                case "IsScaledMassFlowRateSelected":
                    if (_Device.GetDataItemDefinition("PulseOutputModeScaledMass").Value == "3")
                    {
                        result = true;
                    }
                    break;

            }
            return result;
        }
    }
}

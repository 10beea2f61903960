/*
 * Test double for a screen's status control. SetStatus keeps the last state string and GetStatus
 * hands it back, so a test can check what a mediator or operation set; every other member is a
 * plain property or an empty lifecycle method.
 */
using ProLink.Core;
using ProLink.Core.Client;
using ProLink.Core.UI;

namespace ProLink.Tests.Density
{
    /// <summary>A screen's status indicator: keeps the state and visibility a mediator or operation sets.</summary>
    internal sealed class StatusIndicator : IProLinkStatusControl
    {
        private string _Status;
        public ControlDefinition Definition { get; set; }
        public IDeviceWidget DeviceWidget { get; set; }
        public IDeviceContext Context { get; set; }
        public bool Enabled { get; set; }
        public bool Visible { get; set; }
        public bool HideorShowVisibility { get; set; }
        public void Initialize() { }
        public void Close() { }
        public void Dispose() { }
        public void SetStatus(string state) { _Status = state; }
        /// <summary>
        /// Returns null until SetStatus has been called, and otherwise the last state passed in.
        /// </summary>
        public string GetStatus() { return _Status; }
    }
}

using System;

namespace ProLink.Controls
{
    public delegate void CloseWindowDelegate(Object sender, EventArgs args);

   

    public delegate void SelectionChangedDelegate(Object sender, System.Windows.Controls.SelectionChangedEventArgs e);

    /// <summary>
    /// Receives the control definition that is to be added.
    /// </summary>
    public delegate void AddControlDelegate(Core.ControlDefinition controlDefinition);

    public delegate void OnCancellationComplete();

    // TriggerSignaledDelegate (raised with the trigger that was signaled) is declared with Trigger.

  
}

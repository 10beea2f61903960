namespace ProLink.Controls
{
    /// <summary>
    /// An action offered for an alert (for example its acknowledge), kept by name in an
    /// AlertActionCollection.
    /// </summary>
    public class AlertAction
    {
        public string Name { get; set; }
    }
}

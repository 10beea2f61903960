namespace ProLink.Infrastructure
{
    /// <summary>
    /// Asks the host of an inline popup view to close it.
    /// </summary>
    public delegate void CloseInLinePopupViewDelegate();

    /// <summary>
    /// A view shown inline as a popup (the connection, simulation and offline screens): it raises
    /// CloseInLinePopupView when its close button is pressed, and the host then takes it away.
    /// </summary>
    public interface IInLinePopupView
    {
        event CloseInLinePopupViewDelegate CloseInLinePopupView;
    }
}

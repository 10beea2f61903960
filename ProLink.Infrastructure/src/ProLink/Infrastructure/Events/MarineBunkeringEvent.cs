namespace ProLink.Infrastructure.Events
{
    /// <summary>
    /// Empty class with no event base type, so it carries no payload and cannot be published
    /// through the event aggregator as declared.
    /// </summary>
    public class MarineBunkeringEvent
    {
    }
    
    /// <summary>
    /// Event to enable or disable Tordatra support
    /// </summary>
    public class EnableTordatraSupportEvent : Microsoft.Practices.Composite.Presentation.Events.CompositePresentationEvent<bool> 
    {
    }

    /// <summary>
    /// Payload is a string handed to subscribers; its format is set by publishers, not by this
    /// class.
    /// </summary>
    public class BunkerPrint_PrintEvent : Microsoft.Practices.Composite.Presentation.Events.CompositePresentationEvent<string>
    {
    }
}

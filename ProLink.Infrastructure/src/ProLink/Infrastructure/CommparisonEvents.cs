/*
 * Declares four composite presentation event types, each with an int payload; publishers and
 * subscribers find one another by event type.
 */
using Microsoft.Practices.Composite.Presentation.Events;

namespace ProLink.Infrastructure
{
    public class LicenseChangedEvent : CompositePresentationEvent<int>
    {
        
    }
    public class LicenseExpiryCheck : CompositePresentationEvent<int>
    {

    }
    public class LicenseRemainingTimeEvent : CompositePresentationEvent<int>
    {

    }
    public class CloseAppEvent : CompositePresentationEvent<int>
    {

    }


}

/*
 * Declares an empty GraphEvents class and a composite presentation event that carries a string.
 */
using Microsoft.Practices.Composite.Events;
using Microsoft.Practices.Composite.Presentation.Events;

namespace ProLink.Infrastructure.Events
{
    public class GraphEvents
    {
      
    }

    public class ShowMaximizedTrendViewEvent : CompositePresentationEvent<string>
    { }
}

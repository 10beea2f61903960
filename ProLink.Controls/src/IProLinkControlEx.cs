/*
 * Gives a control a settable Unity container and event aggregator.
 */
using Unity;
using Microsoft.Practices.Composite.Events;

namespace ProLink.Controls
{
    public interface IProLinkControlEx
    {
        IUnityContainer Container { get; set; }        
        IEventAggregator EventAggregator { get; set; }
    }
}

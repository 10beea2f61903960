using System;

namespace ProLink.DeviceUI
{
    /// <summary>
    /// Marks a widget mediator class with the identifier of the screen it mediates.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false)]
    public class WidgetMediatorAttribute : Attribute
    {
        public WidgetMediatorAttribute(string id)
        {
            Id = id;
        }

        public string Id { get; private set; }
    }
}

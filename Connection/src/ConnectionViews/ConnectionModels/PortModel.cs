/*
 * A selection entry that also carries a communication port's type and availability.
 */
using ProLink.Core;

namespace Connection.ConnectionViews.ConnectionModels
{
    public class PortModel : SelectionModel
    {
        public CommPortType PortType { get; set; }

        public PortAvaialblityType PortAvailablity { get; set; }
    }
}

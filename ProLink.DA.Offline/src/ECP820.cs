/*
 * Plain holder for a name, a value and a sensor index, all kept as strings.
 */
namespace ProLink.DA.Offline
{
    public class ECP820
	{
        public string Name { get; set; }

        public string Value { get; set; }

        public string SensorIndex { get; set; }
    }
}

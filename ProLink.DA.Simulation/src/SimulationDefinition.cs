/*
 * Holds one item's simulation settings, each property bound by ConfigXMLField to its configuration
 * XML attribute.
 */
using ProLink.Core.Configuration;
#pragma warning disable


namespace ProLink.DA.Simulation
{
    public class SimulationDefinition : ElementDefinition
	{
		
		public SimulationDefinition()
        {
            Simulator = "Variable";
		}
		
		/// <summary>
		/// The timer-rolled simulator parses this as "interval;v1,v2,..." and the variable
		/// simulator converts it into its starting value.
		/// </summary>
		[ConfigXMLField("simulationData")]
		public string SimulationData { get; set; }
		[ConfigXMLField("duplicateData")]
		public string DuplicateData { get; set; }
		[ConfigXMLField("simulator")]
		public string Simulator { get; set; }
		[ConfigXMLField("multiIndexDependentItem")]
		public string MultiIndexDependentItem { get; set; }
		[ConfigXMLField("bitPosition")]
		public int BitPosition
        {
            get { return _BitPosition; }
            set { _BitPosition = value; }
        }
        /// <summary>
        /// Starts at -1, below any bit index, so an unset position differs from bit 0.
        /// </summary>
        private int _BitPosition = -1;

        [ConfigXMLField("matrixDimension")]
        public string MatrixDimension { get; set; }
        [ConfigXMLField("sensor1Data")]
        public string Sensor1Data { get; set; }
        [ConfigXMLField("sensor2Data")]
        public string Sensor2Data { get; set; }


    }
}

/*
 * A configuration element that DependencyValueSimulator looks up by Name. Its action, condition
 * and performOnly are filled from matching XML fields.
 */
namespace ProLink.DA.Simulation
{
    using ProLink.Core.Configuration;

    public class ValueChangeDefinition : ElementDefinition
    {
        public ValueChangeDefinition()
        {
            // Starts as "Read" until configuration sets it.
            PerformOnly = "Read";
        }

        [ConfigXMLField("action")]
        public string Action { get; set; }

        [ConfigXMLField("condition")]
        public string Condition { get; set; }

        [ConfigXMLField("performOnly")]
        public string PerformOnly { get; set; }
    }
}

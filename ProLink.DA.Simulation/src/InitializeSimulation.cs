/*
 * Both the constructor and the static Init have empty bodies, so calling either has no effect.
 */
using Galravio.NDDA.Simulation;

namespace ProLink.DA.Simulation
{
    public class InitializeSimulation
    {
        public InitializeSimulation()
        {

        }

        public static void Init()
        {
        }
    }
}

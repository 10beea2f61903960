/*
 * Contract for reading and writing untyped object values; callers must cast whatever Read returns.
 */
namespace Galravio.NDDA.Simulation
{
    public interface IDataSimulation
    {
        object Read();
        void Write(object value);
    }
}

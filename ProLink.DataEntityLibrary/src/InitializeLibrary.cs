/*
 * Holds a library setup class whose constructor and static Init method have empty bodies.
 */
using ProLink.DataEntityLibrary;

namespace ProLink.DataEntityLibrary
{
    public class InitializeLibrary
    {
        public InitializeLibrary()
        {
        }
        /// <summary>
        /// Init runs no code, so calls to it change no state.
        /// </summary>
        public static void Init()
        {
        }
    }
}

/*
 * Neither the constructor nor the static Init method performs any work.
 */
namespace Prolink.Core
{
	public class IniticalizeCore
	{
		public IniticalizeCore ()
		{
		}


        public static void Init()
        {
        }
	}
}

/*
 * Hands out one static Logger created with the name "ProLinkIII". Both GetLogger overloads ignore
 * their argument and return that same instance.
 */
using System;
namespace PLog
{
	public class LogManager
	{
		public LogManager()
		{
		}
           
        private static Logger logger= new Logger("ProLinkIII");
        public static Logger GetLogger(string name)
        {
           
            return  logger;
        }

        public static Logger GetLogger(Type type)
        {

            return logger;
        }

      

	}
}

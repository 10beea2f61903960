/*
 * Exposes a read-only unique key string that derived classes set through protected fields.
 */
namespace ProLink.Core
{   
    using Util;
    
    public class ChannelIdentity
    {
        protected int m_HashKey;
        protected string m_uniqueKey;

        public string UniqueKey
        {
            get
            {
                return this.m_uniqueKey;
            }
        }
    }

}

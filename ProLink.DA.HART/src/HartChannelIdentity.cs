/*
 * Derives a comparable identity for a HART serial channel from a property collection: the PORT
 * value is appended to a fixed prefix, and that single key drives equality, hashing and the string
 * form.
 */
using ProLink.Core;
using ProLink.Core.Util;

namespace ProLink.DA.HART
{
    public class HartChannelIdentity : ChannelIdentity
    {
        public HartChannelIdentity(NamedProperties properties)
        {
            Guard.CollectionNotNullOrEmpty(properties, "properties");

            string portName = (string)properties["PORT"];
            string prefix = "galravio.Hart.serial";
            m_uniqueKey = prefix + "." + portName;
            // The hash is computed once here, and the key is never reassigned afterwards, so it
            // stays consistent with Equals.
            m_HashKey = m_uniqueKey.GetHashCode();

        }

        public override int GetHashCode()
        {
            return m_HashKey;
        }

        public override bool Equals(object obj)
        {
            Guard.ArgumentNotNull(obj,"obj");
            HartChannelIdentity chId = obj as HartChannelIdentity;            
            if (chId == null)
            {
                return false;
            }

            return m_uniqueKey == chId.m_uniqueKey;
        }


        public override string ToString()
        {
            return m_uniqueKey;
        }


    }
}

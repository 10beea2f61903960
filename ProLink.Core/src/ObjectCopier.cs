using System;
using System.IO;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;

namespace ProLink.Core
{
   public static class ObjectCopier
    {
       /// <summary>
       /// Perform a deep Copy of the object.
       /// </summary>
       /// <typeparam name="T">The type of object being copied.</typeparam>
       /// <param name="source">The object instance to copy.</param>
       /// <returns>The copied object.</returns>
       public static T Clone<T>(T source)
       {
           // The check is on the declared type T, so it runs before the null test. A serializable
           // T can still fail in Serialize if an object it references is not serializable.
           if (!typeof(T).IsSerializable)
           {
               throw new ArgumentException("The type must be serializable.", "source");
           }

           // Don't serialize a null object, simply return the default for that object
           if (Object.ReferenceEquals(source, null))
           {
               return default(T);
           }

           IFormatter formatter = new BinaryFormatter();
           Stream stream = new MemoryStream();
           using (stream)
           {
               formatter.Serialize(stream, source);
               // The stream must be rewound to the start. Otherwise Deserialize reads from the end
               // of what was just written.
               stream.Seek(0, SeekOrigin.Begin);
               return (T)formatter.Deserialize(stream);
           }
       }
    }
}
